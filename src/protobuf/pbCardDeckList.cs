/*
 * Wraps every pbCardDeck in repeated field 1. The get-only list starts empty, so protobuf-net adds
 * decoded pages to it, and an empty message gives an empty list, not null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// All deck pages (2001).
    /// </summary>
    [ProtoContract]
    public class pbCardDeckList : IExtensible
    {
        [ProtoMember(1)]
        public List<pbCardDeck> list { get; } = new List<pbCardDeck>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
