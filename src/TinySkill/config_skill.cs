using System.Linq;
using ProtoBuf;

namespace TinySkill
{
    /// <summary>
    /// One skill of skill.bytes. cd is in seconds; target_num limits the targets picked (0 means no
    /// limit); troop_id names the attack range table row (0 uses the user's own range).
    /// </summary>
    [ProtoContract]
    public class config_skill : SkillBase
    {
        [EditorName("技能ID"), ProtoMember(1, IsRequired = true)]
        public int id;
        [EditorName("描述"), ProtoMember(2)]
        public string describe;
        [EditorName("总帧数"), ProtoMember(3, IsRequired = true)]
        public int frame_count;
        [EditorName("帧"), ProtoMember(4, OverwriteList = true)]
        public config_skill_frame[] frames = new config_skill_frame[0];
        [EditorName("优先级"), ProtoMember(5, IsRequired = true)]
        public int priority;
        [EditorName("冷却"), ProtoMember(6, IsRequired = true)]
        public float cd;
        [EditorName("目标类型"), ProtoMember(7, IsRequired = true)]
        public ETargetType targetType = ETargetType.Enemy;
        [EditorName("目标个数"), ProtoMember(8, IsRequired = true)]
        public int target_num = 1;
        [EditorName("攻击范围ID"), ProtoMember(9, IsRequired = true)]
        public int troop_id;
        [EditorName("亡语"), ProtoMember(10, IsRequired = true)]
        public bool isDeathrattle;
        [EditorName("全屏"), ProtoMember(11, IsRequired = true)]
        public bool isAllScreen;
        [EditorName("卡牌技能"), ProtoMember(12, IsRequired = true)]
        public bool isCardSkill;
        [EditorName("限制使用"), ProtoMember(13, IsRequired = true)]
        public bool isUseLimit;

        /// <summary>
        /// Orders frames by frame_index, keeping the saved order among equal indexes, as Effect
        /// expects.
        /// </summary>
        public void Sorts()
        {
            if (frames == null)
            {
                frames = new config_skill_frame[0];
                return;
            }
            frames = frames.Where(f => f != null).OrderBy(f => f.frame_index).ToArray();
        }
    }
}
