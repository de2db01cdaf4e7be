/*
 * Behaviour-tree action that builds a walking path from corners, which are offsets applied one
 * after another starting at the battler's current tile. Each resulting tile is clamped to the map,
 * converted to world positions and given to the battler.
 */
using System.Collections.Generic;
using UnityEngine;
using BT2;
using Fighting.PathFind;

public class WalkSpecialPath : BattlerAINode
{
    const string editor_name = "AI/怪物/按指定路线行走";
    public List<Vector2Int> corners = new List<Vector2Int>();

    protected override EResult OnExec(float deltaTime)
    {
        var points = new List<Point>();
        Point currentPoint = userData.GetMapPoint();
        Point prevPoint = new Point(0, 0);
        Point nextPoint = new Point(0, 0);
        for (int i = 0; i < corners.Count; ++i)
        {
            nextPoint.x = corners[i].x;
            nextPoint.y = corners[i].y;
            // prevPoint stays at (0,0), so every offset must have a zero x or a zero y. Any
            // diagonal offset fails the whole node.
            if(nextPoint.x != prevPoint.x && nextPoint.y != prevPoint.y)
            {
                return EResult.Fail;
            }
            // Starting at (3,4), offsets (2,0) and (0,-6) give (5,4) and then (5,-2), which is
            // clamped to (5,0).
            int x = currentPoint.x + nextPoint.x;
            x = Mathf.Clamp(x, 0, userData.mapData.DimensionX - 1);
            int y = currentPoint.y + nextPoint.y;
            y = Mathf.Clamp(y, 0, userData.mapData.DimensionY - 1);
            Point p = new Point(x, y);
            points.Add(p);
            currentPoint = p;
        }
        List<Vector3> v = userData.mapData.GetPathWorldPos(points);
        if(v != null)
        {
            userData.SetPath(ref v, false);
            return EResult.Success;
        }
        else
            return EResult.Fail;
    }
}
