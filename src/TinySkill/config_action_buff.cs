/*
 * Skill action config that names buffs as a comma-separated id string, which GetBuffIds parses on
 * demand.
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
    public class config_action_buff : config_action
    {
        [EditorName("Buff Id"), ProtoMember(3, IsRequired = true, OverwriteList = true)]
        public string buffIds;

        /// <summary>
        /// Builds a new list on each call: "3,7" gives [3, 7], and null or empty gives an empty
        /// list. An empty entry such as "3,,7" makes int.Parse throw FormatException.
        /// </summary>
        public List<int> GetBuffIds()
        {
            List<int> temp = new List<int>();

            if (!string.IsNullOrEmpty(buffIds))
            {
                var temp_str = buffIds.Split(',');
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
