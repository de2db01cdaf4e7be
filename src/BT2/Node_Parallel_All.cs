/*
 * A composite that ticks every unfinished child on each call. Once no child is left running, it
 * turns the counts of successes and failures into a single result according to condition.
 * ResetState refills the list of running child indices and zeroes both counters. If that list is
 * empty, the node decides at once on zero counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BT2
{
    public class Node_Parallel_All : Node
    {
        [MenuOrder(1.3f)]
        public const string editor_name = "组合/All";

        [EditorName("条件")]
        public ECondition condition;

        /// <summary>
        /// Indices of children that have not yet returned Success or Fail.
        /// </summary>
        List<int> running = new List<int>();
        int success_count;
        int fail_count;

        public enum ECondition
        {
            AnySuccess,
            AnyFail,
            AllSuccess,
            AllFail,
        }

        public override string Name => "All";
        public override string Description => "并行执行子节点，如果全部子节点执行完成，结果满足条件则返回成功，否则返回失败";
        public override void ResetState()
        {
            running.Clear();
            for (int i = 0; i < children.Count; i++)
            {
                running.Add(i);
            }
            base.ResetState();
            success_count = 0;
            fail_count = 0;
        }
        protected override EResult OnExec(float deltaTime)
        {
            // The loop walks backwards so that RemoveAt(i) does not shift entries it has not
            // visited yet. Running and Finish results leave the child in the list, so it is ticked
            // again on the next call.
            for (int i = running.Count - 1; i >= 0; i--)
            {
                int idx = running[i];
                EResult r = children[idx].Exec(deltaTime);
                switch (r)
                {
                    case EResult.Fail:
                        fail_count++;
                        running.RemoveAt(i);
                        break;
                    case EResult.Success:
                        success_count++;
                        running.RemoveAt(i);
                        break;
                }
            }
            // The node reports Running until every child has succeeded or failed.
            if (running.Count > 0)
            {
                return EResult.Running;
            }

            switch (condition)
            {
                case ECondition.AnyFail:
                    if (fail_count > 0)
                        return EResult.Success;
                    else
                        return EResult.Fail;
                case ECondition.AnySuccess:
                    if (success_count > 0)
                        return EResult.Success;
                    else
                        return EResult.Fail;
                case ECondition.AllFail:
                    // With three children where two fail and one succeeds, AllFail gives Fail and
                    // AnyFail gives Success. With no children, AllSuccess and AllFail succeed
                    // because 0 == 0, while AnySuccess and AnyFail fail.
                    if (fail_count == children.Count)
                        return EResult.Success;
                    else
                        return EResult.Fail;
                case ECondition.AllSuccess:
                    if (success_count == children.Count)
                        return EResult.Success;
                    else
                        return EResult.Fail;
            }
            return EResult.Fail;
        }
    }
}
