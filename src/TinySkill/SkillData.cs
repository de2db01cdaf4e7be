using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf.Meta;
using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// The skill table, read from the protobuf TextAsset "skill" (a list of config_skill). Skill
    /// stays null until Load has finished.
    /// </summary>
    public class SkillData
    {
        public static Dictionary<int, config_skill> Skill;

        private static bool _typesRegistered;

        /// <summary>
        /// Unity's Vector3 carries no protobuf contract; config_action_shoot stores one, so its
        /// fields are declared to the default model before any skill data is read.
        /// </summary>
        public static void RegisterTypes()
        {
            if (_typesRegistered)
            {
                return;
            }
            _typesRegistered = true;
            if (!RuntimeTypeModel.Default.IsDefined(typeof(Vector3)))
            {
                RuntimeTypeModel.Default.Add(typeof(Vector3), false).Add(1, "x").Add(2, "y").Add(3, "z");
            }
        }

        public static config_skill GetSkill(int id)
        {
            config_skill result = null;
            if (Skill != null)
            {
                Skill.TryGetValue(id, out result);
            }
            return result;
        }

        /// <summary>
        /// Loads "skill" through ResMgr and replaces the table; onComplete runs once it is in place.
        /// </summary>
        public static void Load(Action onComplete = null)
        {
            RegisterTypes();
            ResMgr.Instance.LoadAsset<TextAsset>("skill", (asset) =>
            {
                if (asset != null)
                {
                    Init(asset.bytes);
                }
                else
                {
                    Debug.LogError("skill table not found");
                    Skill = new Dictionary<int, config_skill>();
                }
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// A later skill with the same id replaces the earlier one.
        /// </summary>
        public static void Init(byte[] bytes)
        {
            RegisterTypes();
            List<config_skill> skillList;
            using (var stream = new MemoryStream(bytes))
            {
                skillList = ProtoBuf.Serializer.Deserialize<List<config_skill>>(stream);
            }
            var table = new Dictionary<int, config_skill>();
            foreach (var s in skillList)
            {
                s.Sorts();
                table[s.id] = s;
            }
            Skill = table;
        }
    }
}
