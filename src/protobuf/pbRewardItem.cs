/*
 * One granted item as a protobuf-net contract; a null base_id or num means the field was absent on
 * the wire, not zero, and such a field is left off when written.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// A granted item: its item id and count.
    /// </summary>
    [ProtoContract]
    public class pbRewardItem : IExtensible
    {
        [ProtoMember(1)]
        public int? base_id { get; set; }
        public bool base_idSpecified { get { return base_id != null; } }

        [ProtoMember(2)]
        public int? num { get; set; }
        public bool numSpecified { get { return num != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
