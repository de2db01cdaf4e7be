using System.Collections.Generic;
using UnityEngine;

namespace TroopsEditor
{
    /// <summary>
    /// An attack range: the cells it covers as offsets from the attacker's tile.
    /// </summary>
    public class TroopsRange : ScriptableObject
    {
        public int id;
        public List<Vector2Int> range = new List<Vector2Int>();

        public List<Vector2Int> GetAttackRange()
        {
            return range;
        }
    }
}
