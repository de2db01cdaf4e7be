/*
 * Skill action config for showing an effect by id. It also sets how long the effect shows, where
 * it plays and when its callback fires.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_play_effect : config_action
    {
        [EditorName("特效ID"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public int effect_id;
        [EditorName("特效显示时长"), ProtoMember(2, IsRequired = true, OverwriteList = true)]
        public float effect_show_time;
        /// <summary>
        /// When true, the effect plays at the chosen target instead of at the caster.
        /// </summary>
        [EditorName("是否在选择目标处播放"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public bool isPlayInTarget;
        /// <summary>
        /// A time in the same units as effect_show_time; the callback fires at this point.
        /// </summary>
        [EditorName("特效播放回调时间"), ProtoMember(4, IsRequired = true, OverwriteList = true)]
        public float effect_action_time;
    }
}
