/*
 * Skill action config for firing a bullet: its type, prefab, damage formula, free-form argument
 * string, move speed and hit sphere. The protobuf tags are not in declaration order, and the tags
 * alone identify fields on the wire.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_bullet_shoot : config_action
    {
        /// <summary>
        /// Defaults to Penetrate when no value is set.
        /// </summary>
        [EditorName("弹道类型"), ProtoMember(2, IsRequired = true)]
        public BulletType bulletType = BulletType.Penetrate;

        [EditorName("弹道资源"), ProtoMember(1, IsRequired = true)]
        public string prefab;

        /// <summary>
        /// Created up front so the nested formula is never null on a fresh instance.
        /// </summary>
        [EditorName("弹道伤害公式"), ProtoMember(4, IsRequired = true, OverwriteList = true)]
        public config_action_attack attr = new config_action_attack();

        [EditorName("弹道参数"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public string bulletArgs;

        [EditorName("弹道移动速度"), ProtoMember(5, IsRequired = true, OverwriteList = true)]
        public float move_speed;

        /// <summary>
        /// Hit sphere starts as a new default instance rather than null.
        /// </summary>
        [EditorName("弹道触碰范围"), ProtoMember(7, IsRequired = true, OverwriteList = true)]
        public Sphere sphere = new Sphere();
    }
}
