using ProtoBuf;

namespace TinySkill
{
    /// <summary>
    /// Data of one skill frame. The concrete type travels in skill.bytes under its ProtoInclude
    /// tag, so a tag must never be reused for another action type.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(config_action_play_sound))]
    [ProtoInclude(101, typeof(config_action_add_hp))]
    [ProtoInclude(102, typeof(config_action_play_effect))]
    [ProtoInclude(103, typeof(config_action_play_anim))]
    [ProtoInclude(104, typeof(config_action_buff))]
    [ProtoInclude(105, typeof(config_action_shoot))]
    [ProtoInclude(106, typeof(config_action_attack))]
    [ProtoInclude(107, typeof(config_action_bullet_shoot))]
    [ProtoInclude(108, typeof(config_action_cardskill_attack))]
    [ProtoInclude(109, typeof(config_action_hide_point))]
    [ProtoInclude(110, typeof(config_action_random_target))]
    [ProtoInclude(111, typeof(config_action_choose_target))]
    [ProtoInclude(112, typeof(config_action_loop))]
    public class config_action
    {
    }
}
