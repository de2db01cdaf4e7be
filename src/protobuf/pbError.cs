/*
 * Tag 1 carries the error code, tag 2 the id of the failed request and tag 3 an optional text
 * message. For msg, Specified is only a null check, as it is for the ints, so a reply without text
 * leaves msg null.
 */
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// Error reply (1999): the failed request id and the error code.
    /// </summary>
    [ProtoContract]
    public class pbError : IExtensible
    {
        [ProtoMember(1)]
        public int? code { get; set; }
        public bool codeSpecified { get { return code != null; } }

        [ProtoMember(2)]
        public int? req_id { get; set; }
        public bool req_idSpecified { get { return req_id != null; } }

        [ProtoMember(3)]
        public string msg { get; set; }
        public bool msgSpecified { get { return msg != null; } }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
