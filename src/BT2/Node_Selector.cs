/*
 * A selector that runs at most one child per call, in order. It moves to the next child on Fail or
 * Finish and stops at the first Success.
 */
namespace BT2
{
    public class Node_Selector : Node
    {
        [MenuOrder(1.01f)]
        public const string editor_name = "组合/选择";
        int _index;
        public override void ResetState()
        {
            _index = 0;
            base.ResetState();
        }

        public override string Name => "选择";
        public override string Description => "顺序执行子节点，只要有一个子节点返回Success，则此节点返回Success，如果全部执行完成也没有任何节点返回Success，则返回Fail。否则，返回Running";


        /// <summary>
        /// Moving to the next child costs a call that returns Running. For children [Fail,
        /// Success], call 1 returns Running and call 2 returns Success.
        /// </summary>
        protected override EResult OnExec(float deltaTime)
        {
            if (_index < children.Count)
            {
                EResult r = children[_index].Exec(deltaTime);
                switch (r)
                {
                    case EResult.Fail:
                        _index++;
                        return EResult.Running;
                    case EResult.Running:
                        return EResult.Running;
                    case EResult.Success:
                        return EResult.Success;
                    case EResult.Finish:
                        _index++;
                        return EResult.Running;
                }
            }
            // Once every child has failed or finished, and with no children at all, this and every
            // later call returns Finish until ResetState.
            return EResult.Finish;
        }
    }
}
