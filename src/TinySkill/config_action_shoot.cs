/*
 * Skill action config for firing a projectile with a direction and an attack radius. The
 * projectile itself is a separate nested config holding its prefab, explosion range, impact
 * effect, damage, carried buff and speed. Every nested config starts as a new instance, so a fresh
 * shoot action has no null sub-configs.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_shoot : config_action
    {
        [EditorName("弹道"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public config_projectile projectile = new config_projectile();
        [EditorName("方向"), ProtoMember(2, IsRequired = true, OverwriteList = true)]
        public Vector3 velocity;
        [EditorName("可攻击半径"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public float radiu;
    }

    /// <summary>
    /// Projectile settings nested inside a shoot action, serialized as their own protobuf message.
    /// </summary>
    [ProtoContract]
    public class config_projectile
    {
        [EditorName("弹道预设"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public string prefab;
        [EditorName("爆炸范围"), ProtoMember(2, IsRequired = true, OverwriteList = true)]
        public float range;
        [EditorName("爆炸特效"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public config_action_play_effect explode_fx = new config_action_play_effect();
        [EditorName("爆炸伤害"), ProtoMember(4, IsRequired = true, OverwriteList = true)]
        public float damage;
        /// <summary>
        /// Reuses the buff action config, so its comma-separated ids are read through GetBuffIds.
        /// </summary>
        [EditorName("爆炸携带的debuff"), ProtoMember(5, IsRequired = true, OverwriteList = true)]
        public config_action_buff buff = new config_action_buff();
        [EditorName("移动速度"), ProtoMember(6, IsRequired = true, OverwriteList = true)]
        public float speed;
    }
}
