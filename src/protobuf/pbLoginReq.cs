/*
 * Login request contract for protobuf-net; a null field is left off the wire, as its Specified
 * property, true only for non-null values, tells the serializer.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Login request (1001).
    /// </summary>
    [ProtoContract]
    public class pbLoginReq : IExtensible
    {
        [ProtoMember(1)]
        public string account { get; set; }
        public bool accountSpecified { get { return account != null; } }

        [ProtoMember(2)]
        public string token { get; set; }
        public bool tokenSpecified { get { return token != null; } }

        [ProtoMember(3)]
        public int? channel { get; set; }
        public bool channelSpecified { get { return channel != null; } }

        /// <summary>
        /// Unknown fields read from the wire are kept here, created lazily on first need.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
