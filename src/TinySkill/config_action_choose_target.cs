/*
 * Skill action config for picking targets. It sets how many targets to pick, a priority filter and
 * an ordering, each with its own string parameter.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_choose_target : config_action
    {
        /// <summary>
        /// Defaults to one target.
        /// </summary>
        [EditorName("目标个数"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public int targetNum = 1;
        [EditorName("目标类型"), ProtoMember(2, IsRequired = true, OverwriteList = true)]
        public AIPriorityType target;
        /// <summary>
        /// Starts as an empty string rather than null, as orderParam does.
        /// </summary>
        [EditorName("目标类型参数"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public string targetParam = "";
        [EditorName("排序类型"), ProtoMember(4, IsRequired = true, OverwriteList = true)]
        public AIPriorityOrder order;
        [EditorName("排序类型参数"), ProtoMember(5, IsRequired = true, OverwriteList = true)]
        public string orderParam = "";
    }
}
