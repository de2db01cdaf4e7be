/*
 * Player profile contract for protobuf-net in which every field is nullable, so a message that
 * carries only some fields decodes with the rest null; the Specified properties, true only for
 * non-null values, let the serializer skip those fields when writing.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// The player profile (1002); a later 1002 carries only the changed fields.
    /// </summary>
    [ProtoContract]
    public class pbUserInfo : IExtensible
    {
        [ProtoMember(1)]
        public int? uid { get; set; }
        public bool uidSpecified { get { return uid != null; } }

        [ProtoMember(2)]
        public string name { get; set; }
        public bool nameSpecified { get { return name != null; } }

        [ProtoMember(3)]
        public int? lv { get; set; }
        public bool lvSpecified { get { return lv != null; } }

        [ProtoMember(4)]
        public int? exp { get; set; }
        public bool expSpecified { get { return exp != null; } }

        /// <summary>
        /// gold is the only unsigned 64-bit field; the other numeric fields are 32-bit signed.
        /// </summary>
        [ProtoMember(5)]
        public ulong? gold { get; set; }
        public bool goldSpecified { get { return gold != null; } }

        [ProtoMember(6)]
        public int? diamond { get; set; }
        public bool diamondSpecified { get { return diamond != null; } }

        [ProtoMember(7)]
        public int? vigor { get; set; }
        public bool vigorSpecified { get { return vigor != null; } }

        [ProtoMember(8)]
        public int? vigor_next_ts { get; set; }
        public bool vigor_next_tsSpecified { get { return vigor_next_ts != null; } }

        [ProtoMember(9)]
        public int? create_ts { get; set; }
        public bool create_tsSpecified { get { return create_ts != null; } }

        /// <summary>
        /// Keeps fields this class does not declare when a message is read, created only on first
        /// need.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
