/*
 * A decorator that waits while its child runs and then returns the configured result, whatever the
 * child returned. With no child, it returns result at once.
 */
using UnityEngine;

namespace BT2
{
    public class Node_SetResult : Node
    {
        [MenuOrder(2.6f)]
        public const string editor_name = "装饰/SetResult";

        public EResult result;

        public override string Description => "子节点返回Running，则此节点返回Running。不管子节点返回什么，此节点返回设置的结果";
        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0)
            {
                if (children[0].Exec(deltaTime) == EResult.Running)
                {
                    return EResult.Running;
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// More than one child is flagged, because only the first child is ever executed.
        /// </summary>
        public override string Validate()
        {
            if (children.Count > 1)
            {
                return "只能有一个子节点";
            }
            return null;
        }
    }
}
