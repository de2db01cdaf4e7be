/*
 * Search request contract for protobuf-net with two optional 32-bit fields; either one left null
 * is omitted from the encoded message, as its Specified property reports.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// User search request (1004); the reply is that user's pbUserInfo.
    /// </summary>
    [ProtoContract]
    public class pbUserSearchReq : IExtensible
    {
        [ProtoMember(1)]
        public int? uid { get; set; }
        public bool uidSpecified { get { return uid != null; } }

        [ProtoMember(2)]
        public int? search { get; set; }
        public bool searchSpecified { get { return search != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
