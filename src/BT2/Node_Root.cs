/*
 * The root of a tree. It holds the tree's name, id, editor view offset and the runtime userObject
 * that other nodes read, and it returns its first child's result.
 */
using System;
using UnityEngine;

namespace BT2
{
    public class Node_Root : Node
    {
        [EditorName("行为树名称")]
        public string showName;

        [HideInInspector]
        public Vector2 viewOffset = Vector2.zero;

        [EditorName("编号")]
        public int id;

        /// <summary>
        /// This field is set at runtime and is not saved with the tree.
        /// </summary>
        [NonSerialized]
        public object userObject;

        public override string Description => "返回子节点的结果";
        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0)
            {
                // An exception thrown from the subtree is logged with the tree name and turned
                // into Fail, so it does not propagate out of the tree.
                try
                {
                    return children[0].Exec(deltaTime);
                }
                catch (Exception ex)
                {
                    Debug.LogError("exception " + showName);
                    Debug.LogException(ex);
                }
            }
            return EResult.Fail;
        }

        public override string Validate()
        {
            // A non-null message marks the tree invalid; null means it is valid.
            if (children.Count > 1)
            {
                return "只能有一个子节点";
            }
            return null;
        }
    }
}
