using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Level progress (5001, partial updates too): the default deck, the cleared levels, the claimed
    /// chapter boxes (key chapter id, value boxes claimed) and the last idle reward claim time.
    /// </summary>
    [ProtoContract]
    public class pbDungeonData : IExtensible
    {
        [ProtoMember(1)]
        public int? defalut_deck_id { get; set; }
        public bool defalut_deck_idSpecified { get { return defalut_deck_id != null; } }

        [ProtoMember(2)]
        public List<pbDungeon> dungeon_list { get; } = new List<pbDungeon>();

        [ProtoMember(3)]
        public List<pbKv> chapter_list { get; } = new List<pbKv>();

        [ProtoMember(4)]
        public int? idle_rewards_take_ts { get; set; }
        public bool idle_rewards_take_tsSpecified { get { return idle_rewards_take_ts != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
