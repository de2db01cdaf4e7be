/*
 * A composite that ticks its children together and returns the first child result that matches
 * condition, or Running if none matches. Children are never removed from running, so finished
 * children are executed again on each call.
 */
using System.Collections.Generic;

namespace BT2
{
    public class Node_Parallel_Any : Node
    {
        [MenuOrder(1.4f)]
        public const string editor_name = "组合/Any";

        [EditorName("条件")]
        public ECondition condition = ECondition.AnySuccess;

        List<int> running = new List<int>();

        public enum ECondition
        {
            AnySuccess,
            AnyFail,
            AnyFinish,
        }

        public override string Name => "Any";
        public override string Description => "并行执行子节点，只要有一个子节点执行完成，则返回子节点的结果";
        public override void ResetState()
        {
            running.Clear();
            for (int i = 0; i < children.Count; i++)
            {
                running.Add(i);
            }
            base.ResetState();
        }
        protected override EResult OnExec(float deltaTime)
        {
            // Children are visited from the highest index down. A matching result returns at once,
            // so the children with lower indices are not ticked on that call.
            for (int i = running.Count - 1; i >= 0; i--)
            {
                int idx = running[i];
                EResult r = children[idx].Exec(deltaTime);
                switch (condition)
                {
                    case ECondition.AnyFail:
                        if (r == EResult.Fail)
                            return r;
                        break;
                    case ECondition.AnySuccess:
                        if (r == EResult.Success)
                            return r;
                        break;
                    case ECondition.AnyFinish:
                        if (r != EResult.Running)
                            return r;
                        break;
                }
            }
            // With no children, or with no matching result, the node stays Running.
            return EResult.Running;
        }
    }
}
