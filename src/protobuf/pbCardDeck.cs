using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// One deck page: its id and the card ids in slot order.
    /// </summary>
    [ProtoContract]
    public class pbCardDeck : IExtensible
    {
        [ProtoMember(1)]
        public int? id { get; set; }
        public bool idSpecified { get { return id != null; } }

        [ProtoMember(2)]
        public List<int> card_list { get; } = new List<int>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
