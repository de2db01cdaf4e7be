/*
 * A decorator that executes its child again on every call. It returns Success once the child
 * succeeds, and Running for any other child result, including Fail.
 */
using UnityEngine;

namespace BT2
{
    public class Node_WaitUntil : Node
    {
        [MenuOrder(3.3f)]
        const string editor_name = "装饰/等待到";

        public override string Name => "等待到";
        public override string Description => "子节点返回Success，此节点返回Success。否则，此节点返回Running";
        protected override EResult OnExec(float deltaTime)
        {
            if (children.Count > 0 && children[0].Exec(deltaTime) == EResult.Success)
            {
                return EResult.Success;
            }
            return EResult.Running;
        }

        public override string Validate()
        {
            // Unlike the other decorators, this node requires exactly one child. With no child it
            // would stay Running for ever.
            if (children.Count != 1)
            {
                return "必须有一个子节点";
            }
            return null;
        }
    }
}
