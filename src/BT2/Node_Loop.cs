/*
 * Repeats its first child until the child fails, a set number of successful passes completes, or a
 * Node_Break sets breakLoop. Each success that does not end the loop resets the child and reports
 * Running, so the next pass happens on the following tick instead of in the same call.
 */
using System;
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 循环执行它的子节点，直到它的子节点至执行结束（成功或者失败为止）
    /// </summary>
    public class Node_Loop : Node
    {
        [MenuOrder(1.1f)]
        public const string editor_name = "组合/循环";

        [EditorName("循环次数")]
        [EditorDescription("0表示无限循环")]
        public int loop_count = 1;

        /// <summary>
        /// Set from outside by Node_Break and cleared only by ResetState; NonSerialized keeps it
        /// out of saved data.
        /// </summary>
        [NonSerialized]
        public bool breakLoop = false;

        private int _count;

        public override string Description
        {
            get { return "循环执行子节点，子节点返回Success，表示执行一次循环，循环结束，此节点返回Success。子节点返回Fail，此节点中断循环，返回Fail。子节点返回Running,此节点返回Running"; }
        }

        public override string Validate()
        {
            if (children.Count == 1)
            {
                return "";
            }

            return "需要一个子节点";
        }

        public override void ResetState()
        {
            base.ResetState();
            
            breakLoop = false;
            _count = 0;
        }

        protected override EResult OnExec(float deltaTime)
        {
            if (breakLoop)
            {
                return EResult.Success;
            }
            
            if (children.Count >= 1)
            {
                var res = children[0].Exec(deltaTime);
                if (res == EResult.Fail)
                {
                    return EResult.Fail;
                }
                else if (res == EResult.Running)
                {
                    return EResult.Running;
                }

                // Example: with loop_count 3, the third Success makes _count 3 and the node
                // succeeds; with 0 the check is skipped and it loops until the child fails or a
                // break arrives.
                _count++;
                if (loop_count != 0 && _count >= loop_count)
                {
                    return EResult.Success;
                }

                children[0].ResetState();
                return EResult.Running;
            }

            return EResult.Fail;
        }
    }
}
