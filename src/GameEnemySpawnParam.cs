/*
 * Serializable spawn entry holding a time and a grid position; AdjustParam clamps x into 0 to
 * Dimension.x - 1 of the formation and leaves y unchanged.
 */
using System;
using TinySkill;
using UnityEngine;

[Serializable]
public struct GameEnemySpawnParam
{
    public int time;
    public Vector2Int pos;
    
    public void AdjustParam(Formation map)
    {
        if (pos.x < 0)
            pos = new Vector2Int(0, pos.y);
        else if (pos.x >= map.Dimension.x)
            pos = new Vector2Int(map.Dimension.x - 1, pos.y);
    }
}
