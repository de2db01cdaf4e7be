/*
 * A decorator that executes its child and reports Running as Fail. Success, Fail and Finish pass
 * through unchanged, and with no child it fails.
 */
using UnityEngine;

namespace BT2
{
    public class Node_RunningAsFail : Node
    {
        [MenuOrder(3.3f)]
        public const string editor_name = "装饰/RunningAsFail";

        public override string Name => "Running->Fail";
        public override string Description => "如果子节点返回Running,则此节点返回Fail,否则返回子节点的结果";
        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0)
            {
                EResult r = children[0].Exec(deltaTime);
                if (r == EResult.Running)
                    return EResult.Fail;
                return r;
            }
            return EResult.Fail;
        }

        /// <summary>
        /// More than one child is flagged, because only children[0] is ever run.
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
