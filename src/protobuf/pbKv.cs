using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// A key and a value, e.g. an item id and its count.
    /// </summary>
    [ProtoContract]
    public class pbKv : IExtensible
    {
        [ProtoMember(1)]
        public int? key { get; set; }
        public bool keySpecified { get { return key != null; } }

        [ProtoMember(2)]
        public int? value { get; set; }
        public bool valueSpecified { get { return value != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
