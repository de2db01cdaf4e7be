/*
 * Skill action config for playing an animation by name at a given speed and priority.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_play_anim : config_action
    {
        [EditorName("动作名称"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public string ani_name;
        [EditorName("速度"), ProtoMember(2, IsRequired = true, OverwriteList = true)]
        public float ani_speed;
        /// <summary>
        /// Ranks this animation against others; the comparison happens in code not shown here.
        /// </summary>
        [EditorName("优先级"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public int ani_priority;
    }
}
