using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace BT2
{
    /// <summary>
    /// The behaviour trees (Data.BTree, key "behavtree_ai"); Odin-serialized because the trees hold
    /// nodes of many types.
    /// </summary>
    public class NodeAsset : SerializedScriptableObject
    {
        public List<Node_Root> nodes = new List<Node_Root>();
    }
}
