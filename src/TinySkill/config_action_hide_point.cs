/*
 * Skill action config naming the path of a node to hide.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_hide_point : config_action
    {
        [EditorName("所需隐藏节点路径"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public string point_path;

    }
}
