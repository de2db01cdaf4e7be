/*
 * Skill action config that plays one sound, picked by its integer id.
 */
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_play_sound : config_action
    {
        [EditorName("音效Id"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public int sound_id;
    }
}
