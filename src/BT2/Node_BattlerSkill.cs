/*
 * BattlerAINode gives tree nodes shortcuts to the GameBattler stored in the root's userObject, and
 * to that battler's transform, position and rotation.
 */
using UnityEngine;

namespace BT2
{
    public abstract class BattlerAINode : Node
    {
        /// <summary>
        /// The "as" cast yields null if userObject is not a GameBattler.
        /// </summary>
        public GameBattler userData => (rootNode.userObject as GameBattler);
        
        public Transform transform => (rootNode.userObject as GameBattler).transform;

        public Vector3 position => (rootNode.userObject as GameBattler).transform.position;
        
        public Quaternion rotation => (rootNode.userObject as GameBattler).transform.rotation;
    }

    public class Node_SkillRoot : Node_Root
    {
        private const string menu_name = "添加行为";
    }
}
