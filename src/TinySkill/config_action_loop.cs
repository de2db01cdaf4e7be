using ProtoBuf;

namespace TinySkill
{
    /// <summary>
    /// A LOOP frame repeats its window loop_count times; Effect.GetLoopedFrameLength adds the
    /// repeats to the frame that contains it.
    /// </summary>
    [ProtoContract]
    public class config_action_loop : config_action
    {
        [EditorName("循环次数"), ProtoMember(1, IsRequired = true)]
        public int loop_count;
    }
}
