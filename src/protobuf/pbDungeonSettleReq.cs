using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Level settle request (5003); star is the remaining wall hp, 0 for a lost level.
    /// </summary>
    [ProtoContract]
    public class pbDungeonSettleReq : IExtensible
    {
        [ProtoMember(1)]
        public int? dungeon_id { get; set; }
        public bool dungeon_idSpecified { get { return dungeon_id != null; } }

        [ProtoMember(2)]
        public int? star { get; set; }
        public bool starSpecified { get { return star != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
