/*
 * Behaviour-tree action that gives the battler a path to the nearest exit, searching with every
 * block bit set. It passes true to SetPath and always succeeds, whether or not a path is found.
 */
using System.Collections.Generic;
using UnityEngine;
using BT2;
using Fighting.PathFind;

public class FindShortestPath : BattlerAINode
{
    const string editor_name = "AI/怪物/寻找到出口最短路";
    protected override EResult OnExec(float deltaTime)
    {
        var br = userData;
        var point = br.GetMapPoint();
        List<Vector3> v = br.mapData.FindPathToNearestExit(point, uint.MaxValue);
        if (v != null)
        {
            br.SetPath(ref v, true);
        }
        return EResult.Success;
    }
}
