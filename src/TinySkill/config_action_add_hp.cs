/*
 * Skill action config carrying one heal amount, stored in protobuf field 1.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_add_hp : config_action
    {
        [EditorName("恢复血量值"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public int hp_val;
    }
}
