/*
 * Skill action config picking a random number of targets, one by default.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_random_target : config_action
    {
        [EditorName("随机目标个数"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public int targetNum = 1;
    }
}
