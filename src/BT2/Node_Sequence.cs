/*
 * A sequence that runs one child per call, in order. It moves on when a child succeeds and returns
 * Success once the last child has succeeded.
 */
namespace BT2
{
    public class Node_Sequence : Node
    {
        [MenuOrder(1f)]
        public const string editor_name = "组合/顺序";
        int _index;
        public override void ResetState()
        {
            _index = 0;
            base.ResetState();
        }

        public override string Name => "顺序";
        public override string Description => "顺序执行子节点，只要有一个子节点返回Fail，则此节点返回Fail，如果全部执行完成，则返回Success。否则，返回Running";


        protected override EResult OnExec(float deltaTime)
        {
            if (_index < children.Count)
            {
                EResult r =children[_index].Exec(deltaTime);
                switch (r)
                {
                    // A failing or finishing child ends the sequence with Finish rather than Fail,
                    // and _index stays on that child.
                    case EResult.Fail:
                        return EResult.Finish;
                    case EResult.Running:
                        return EResult.Running;
                    // For children [Success, Success], call 1 returns Running and call 2 returns
                    // Success.
                    case EResult.Success:
                        _index++;
                        if (_index >= children.Count)
                        {
                            return EResult.Success;
                        }
                        return EResult.Running;
                    case EResult.Finish:
                        return EResult.Finish;
                }
            }
            // This covers an empty child list and an _index that has already passed the end.
            return EResult.Finish;
        }
    }
}
