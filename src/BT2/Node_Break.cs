/*
 * Sets breakLoop on the Node_Loop returned by GetPreNode<Node_Loop>(true, null), so that loop
 * returns Success on its next execution; fails when no loop is found.
 */
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 此类型节点不包含状态
    /// </summary>
    public class Node_Break : Node
    {
        [MenuOrder(1.5f)]
        public const string editor_name = "组合/中断循环";

        protected override EResult OnExec(float deltaTime)
        {
            Node_Loop node = GetPreNode<Node_Loop>(true, null);
            if (node == null)
            {
                return EResult.Fail;
            }

            node.breakLoop = true;
            
            return EResult.Success;
        }
    }
}
