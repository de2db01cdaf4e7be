/*
 * Gives the account uid, the new-account flag and create_ts, all nullable 32-bit ints at tags 1 to
 * 3. is_new is an int, not a bool, so test it against 1. Each Specified property tells an absent
 * field apart from 0.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Login reply (1001). is_new is 1 for an account created by this login.
    /// </summary>
    [ProtoContract]
    public class pbLoginAck : IExtensible
    {
        [ProtoMember(1)]
        public int? uid { get; set; }
        public bool uidSpecified { get { return uid != null; } }

        [ProtoMember(2)]
        public int? is_new { get; set; }
        public bool is_newSpecified { get { return is_new != null; } }

        [ProtoMember(3)]
        public int? create_ts { get; set; }
        public bool create_tsSpecified { get { return create_ts != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
