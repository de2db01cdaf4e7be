/*
 * Decorator that swaps its first child's Success and Fail while passing any other result, such as
 * Running, through unchanged; with no children it returns Fail.
 */
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 此类型节点不包含状态
    /// </summary>
    public class Node_Not : Node
    {
        [MenuOrder(2.2f)]
        public const string editor_name = "装饰/取反";

        /// <summary>
        /// The name is fixed here regardless of what base.Name would give.
        /// </summary>
        public override string Name
        {
            get { return "取反"; }
        }

        public override string Description
        {
            get { return "如果子节点返回Success，则此节点返回Fail；如果子节点返回Fail，则此节点返会Success；否则，返回子节点的结果"; }
        }

        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0)
            {
                var res = children[0].Exec(deltaTime);
                if (res == EResult.Success)
                {
                    return EResult.Fail;
                }
                
                if (res == EResult.Fail)
                {
                    return EResult.Success;
                }

                return res;
            }

            return EResult.Fail;
        }

        public override string Validate()
        {
            // Only the first child is ever executed, so more than one child is flagged.
            if (children.Count > 1)
            {
                return "只能有一个子节点";
            }
            
            return null;
        }
    }
}
