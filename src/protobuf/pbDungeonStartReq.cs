/*
 * Asks to start a level with a chosen deck id. It uses the same tag layout as pbChallengeStartReq:
 * id 1, deck_id 2 and restart 3, with restart sent as an int. Fields left null are skipped when
 * encoding.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Level start request (5002).
    /// </summary>
    [ProtoContract]
    public class pbDungeonStartReq : IExtensible
    {
        [ProtoMember(1)]
        public int? dungeon_id { get; set; }
        public bool dungeon_idSpecified { get { return dungeon_id != null; } }

        [ProtoMember(2)]
        public int? deck_id { get; set; }
        public bool deck_idSpecified { get { return deck_id != null; } }

        [ProtoMember(3)]
        public int? restart { get; set; }
        public bool restartSpecified { get { return restart != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
