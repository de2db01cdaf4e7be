/*
 * Decorator mirroring the Fail variant: Running from the first child passes through, and any other
 * outcome, or having no children at all, becomes Success.
 */
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 此类型节点不包含状态
    /// </summary>
    public class Node_AwaysSuccess : Node
    {
        [MenuOrder(2.2f)]
        public const string editor_name = "装饰/AwaysSuccess";

        public override string Description
        {
            get { return "子节点返回Running，则此节点返回Running。否则，不管子节点返回什么，此节点返回Success"; }
        }

        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0)
            {
                if (children[0].Exec(deltaTime) == EResult.Running)
                {
                    return EResult.Running;
                }

                return EResult.Success;
            }

            return EResult.Success;
        }

        public override string Validate()
        {
            // Validate returns null when the layout is acceptable and a message when more than one
            // child is attached, since any extra children would never run.
            if (children.Count > 1)
            {
                return "只能有一个子节点";
            }
            
            return null;
        }
    }
}
