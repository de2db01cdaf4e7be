/*
 * Serialized with protobuf-net, each field is a nullable int tagged 1 to 5. A field missing from
 * the message stays null. Its Specified property tells protobuf-net whether to write the field and
 * lets readers tell an unsent field from 0.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// One owned card; an update (3005) carries only the changed fields.
    /// </summary>
    [ProtoContract]
    public class pbCard : IExtensible
    {
        [ProtoMember(1)]
        public int? id { get; set; }
        public bool idSpecified { get { return id != null; } }

        [ProtoMember(2)]
        public int? lv { get; set; }
        public bool lvSpecified { get { return lv != null; } }

        [ProtoMember(3)]
        public int? step { get; set; }
        public bool stepSpecified { get { return step != null; } }

        [ProtoMember(4)]
        public int? frag { get; set; }
        public bool fragSpecified { get { return frag != null; } }

        [ProtoMember(5)]
        public int? queue_id { get; set; }
        public bool queue_idSpecified { get { return queue_id != null; } }

        /// <summary>
        /// Holds fields with unknown tags so they survive a decode and re-encode.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
