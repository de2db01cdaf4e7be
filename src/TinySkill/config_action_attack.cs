using ProtoBuf;

namespace TinySkill
{
    /// <summary>
    /// Damage formula: dmg_radio times the user's damageType attribute. With an explode effect the
    /// damage lands when the effect calls back.
    /// </summary>
    [ProtoContract]
    public class config_action_attack : config_action
    {
        [EditorName("伤害属性"), ProtoMember(1, IsRequired = true)]
        public DamageAttributeType damageType = DamageAttributeType.Attack;
        [EditorName("伤害系数"), ProtoMember(2, IsRequired = true)]
        public float dmg_radio = 1f;
        [EditorName("受击特效"), ProtoMember(3, IsRequired = true)]
        public config_action_play_effect explode_fx = new config_action_play_effect();
    }
}
