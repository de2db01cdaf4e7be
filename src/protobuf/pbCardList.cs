/*
 * Wraps owned pbCard entries in repeated field 1. The get-only list starts empty, so a reply with
 * no cards yields an empty list rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace protobuf
{
    /// <summary>
    /// The card collection (3001).
    /// </summary>
    [ProtoContract]
    public class pbCardList : IExtensible
    {
        [ProtoMember(1)]
        public List<pbCard> card_list { get; } = new List<pbCard>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
