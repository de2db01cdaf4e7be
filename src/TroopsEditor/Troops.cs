using System;
using System.Collections.Generic;
using UnityEngine;

namespace TroopsEditor
{
    /// <summary>
    /// A troop formation: the cells its members stand on as offsets from the pivot (0,0), how many
    /// tiles each member takes (Occupy, laid out along orientation) and the base block shown under
    /// the pivot. The attack range of the whole troop comes from CurTroopsRange.
    /// </summary>
    public class Troops : ScriptableObject
    {
        public enum TroopsOrientation
        {
            Troops_Horizontal,
            Troops_Vertical,
        }

        public int id;
        public List<Vector2Int> troopsInfo = new List<Vector2Int>();
        public int Occupy = 1;
        public TroopsOrientation orientation = TroopsOrientation.Troops_Horizontal;
        public int holder_id;
        public Vector3 holder_position;
        public Vector3Int holder_rotation;

        [NonSerialized]
        public TroopsRange CurTroopsRange;

        [NonSerialized]
        private List<Vector2Int> _attackRange = new List<Vector2Int>();

        /// <summary>
        /// Member cells with the pivot first and no duplicates.
        /// </summary>
        public List<Vector2Int> GetTroopsInfo()
        {
            List<Vector2Int> list = new List<Vector2Int> { Vector2Int.zero };
            for (int i = 0; i < troopsInfo.Count; i++)
            {
                if (!list.Contains(troopsInfo[i]))
                {
                    list.Add(troopsInfo[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Member cells without the pivot, as a new list for the formation preview of the UI.
        /// </summary>
        public List<Vector2Int> GetTroopsInfoByUI()
        {
            List<Vector2Int> list = GetTroopsInfo();
            list.RemoveAt(0);
            return list;
        }

        public int GetTroopsPeoNum()
        {
            return GetTroopsInfo().Count;
        }

        /// <summary>
        /// Shift from the tile under the pointer to the pivot, so that a dragged troop is centred on
        /// the pointer: members at x 0..2 give (-1, 0).
        /// </summary>
        public Vector2Int GetTroopsOffset()
        {
            List<Vector2Int> list = GetTroopsInfo();
            int minX = 0, maxX = 0, minY = 0, maxY = 0;
            for (int i = 0; i < list.Count; i++)
            {
                minX = Mathf.Min(minX, list[i].x);
                maxX = Mathf.Max(maxX, list[i].x);
                minY = Mathf.Min(minY, list[i].y);
                maxY = Mathf.Max(maxY, list[i].y);
            }

            return new Vector2Int(-((minX + maxX) / 2), -((minY + maxY) / 2));
        }

        /// <summary>
        /// Rebuilds the troop's attack range: CurTroopsRange laid around every member, relative to
        /// the pivot, each cell once.
        /// </summary>
        public void OnTroopsRangeChange()
        {
            if (_attackRange == null)
            {
                _attackRange = new List<Vector2Int>();
            }

            _attackRange.Clear();
            if (CurTroopsRange == null)
            {
                return;
            }

            List<Vector2Int> members = GetTroopsInfo();
            List<Vector2Int> range = CurTroopsRange.GetAttackRange();
            for (int i = 0; i < members.Count; i++)
            {
                for (int j = 0; j < range.Count; j++)
                {
                    Vector2Int cell = new Vector2Int(members[i].x + range[j].x, members[i].y + range[j].y);
                    if (!_attackRange.Contains(cell))
                    {
                        _attackRange.Add(cell);
                    }
                }
            }
        }

        public List<Vector2Int> GetAttackRange()
        {
            return _attackRange;
        }
    }
}
