using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// A single 32-bit value: a card id, a request type or a server timestamp.
    /// </summary>
    [ProtoContract]
    public class pbId32 : IExtensible
    {
        [ProtoMember(1)]
        public int? id { get; set; }
        public bool idSpecified { get { return id != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
