/*
 * Skill action config for a card-skill hit. It holds a comma-separated damage string, which
 * GetDamages parses into integers, and a nested effect config for the impact visual.
 */
using System;
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;


namespace TinySkill
{
    [ProtoContract]
    public class config_action_cardskill_attack : config_action
    {
        [EditorName("伤害值列表"), ProtoMember(1, IsRequired = true, OverwriteList = true)]
        public string dmgList;

        /// <summary>
        /// Defaults to a new effect config, so the nested effect is never null on a fresh instance.
        /// </summary>
        [EditorName("受击特效"), ProtoMember(5, IsRequired = true, OverwriteList = true)]
        public config_action_play_effect explode_fx = new config_action_play_effect();

        /// <summary>
        /// "10,20,30" gives [10, 20, 30], and null or empty gives an empty list. Each call builds a
        /// fresh list, and a non-numeric entry makes int.Parse throw.
        /// </summary>
        public List<int> GetDamages()
        {
            List<int> temp = new List<int>();

            if (!string.IsNullOrEmpty(dmgList))
            {
                var temp_str = dmgList.Split(',');
                if (temp_str != null && temp_str.Length > 0)
                {
                    for (int i = 0; i < temp_str.Length; ++i)
                    {
                        temp.Add(int.Parse(temp_str[i]));
                    }
                }
            }

            return temp;
        }
    }
}
