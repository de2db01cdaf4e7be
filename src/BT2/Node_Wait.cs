/*
 * A leaf that adds up deltaTime and succeeds once the total reaches time. For a time of 1 with
 * 0.4-second frames, calls return Running, Running, then Success.
 */
using UnityEngine;

namespace BT2
{
    public class Node_Wait : Node
    {
        [MenuOrder(3.2f)]
        public const string editor_name = "通用/等待";

        [EditorName("等待时间")]
        public float time;

        float _timer;
        public override string Tip => $"等待：{time}";
        public override void ResetState()
        {
            base.ResetState();
            // The timer is cleared only here, so after the first Success each later call also
            // succeeds until the node is reset.
            _timer = 0;
        }
        protected override EResult OnExec(float deltaTime)
        {
            _timer += deltaTime;
            if (_timer >= time)
            {
                return EResult.Success;
            }
            return EResult.Running;
        }
    }
}
