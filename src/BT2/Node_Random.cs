/*
 * A leaf that succeeds with chance r, drawn again on each call.
 */
using UnityEngine;

namespace BT2
{
    public class Node_Random : Node
    {
        [MenuOrder(3.2f)]
        public const string editor_name = "通用/随机";

        [EditorName("成功几率")]
        public float r;

        public override string Tip => $"成功几率{r}";
        protected override EResult OnExec(float deltaTime)
        {
            // An r of 0 or less always fails and an r above 1 always succeeds. An r of 0.3
            // succeeds on about 30% of calls.
            if (UnityEngine.Random.value < r)
            {
                return EResult.Success;
            }
            else
            {
                return EResult.Fail;
            }
        }
    }
}
