/*
 * Behaviour-tree action that plans a path for a monster, once, and then reports how the movement
 * ends. On the first tick it picks a path by targettype, hands it to the battler and stores the
 * path's final tile as target. Later ticks return Running while the battler moves and Success only
 * if it stops on that tile.
 */
using System.Collections.Generic;
using UnityEngine;
using BT2;
using Fighting.PathFind;

public class EnemyMoveTo : BattlerAINode
{
    const string editor_name = "AI/怪物/移动到指定点";

    /// <summary>
    /// The default has every bit set, so all block kinds are included in the searches.
    /// </summary>
    public uint Blocks = ~0U;
    public MoveTarget targettype = MoveTarget.NearestEnd;
    public bool ReturnFail = false;

    /// <summary>
    /// x &lt; 0 means no path is planned. target is cleared only by ResetState, so after Success or
    /// Fail later ticks keep checking the same tile.
    /// </summary>
    Point target = new Point(-1, -1);
    public override void ResetState()
    {
        base.ResetState();
        target.x = -1;
    }
    protected override EResult OnExec(float deltaTime)
    {
        if (target.x < 0)
        {
            List<Vector3> v = null;
            if (targettype == MoveTarget.BlockOnly)
            {
                // BlockOnly plans only when aiCtrl reports the path as blocked.
                if (userData.aiCtrl.pathBlocked)
                {
                    v = userData.mapData.FindNearestBlock(userData, Blocks);
                }
                else
                {
                    return EResult.Fail; //随机了 但不是障碍
                }
            }
            if (targettype == MoveTarget.NearestEnd)
            {
                v = userData.mapData.FindPathToNearestExit(userData.GetMapPoint(), Blocks);
            }
            if (targettype == MoveTarget.ShortestEnd)
            {
                v = userData.mapData.FindShortest(userData.GetMapPoint(), Blocks);
            }
            if (v != null)
            {
                userData.SetPath(ref v, false);
                // The last path point is turned back into a map tile to become the arrival check.
                if (v.Count > 0)
                {
                    Vector3 a = v[v.Count - 1];
                    target = userData.mapData.GetMapPoint(a);
                    return EResult.Running;
                }
                else
                    return EResult.Fail;
            }
            else
                return EResult.Fail;
        }
        else
        {
            if(userData.Moving())
            {
                // ReturnFail makes the node give up during the move instead of waiting for it.
                if(ReturnFail)
                    return EResult.Fail;
                else
                    return EResult.Running;
            }
            else
            {
                if (userData.TilePos == target)
                {
                    return EResult.Success;
                }
                else
                    return EResult.Fail;
            }
        }
    }
}
