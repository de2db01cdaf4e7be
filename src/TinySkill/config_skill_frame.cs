using ProtoBuf;

namespace TinySkill
{
    /// <summary>
    /// One action of a skill: it starts after frame frame_index and stays live for frame_length
    /// frames of 1/30 s.
    /// </summary>
    [ProtoContract]
    public class config_skill_frame
    {
        [EditorName("动作"), ProtoMember(1, IsRequired = true)]
        public SkillFrameAction action;
        [EditorName("数据"), ProtoMember(2)]
        public config_action data;
        [EditorName("起始帧"), ProtoMember(3, IsRequired = true)]
        public int frame_index;
        [EditorName("持续帧数"), ProtoMember(4, IsRequired = true)]
        public int frame_length;
    }
}
