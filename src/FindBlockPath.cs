/*
 * Behaviour-tree action that sends the battler toward the nearest block. It searches with every
 * block bit set and always succeeds, even when no path is found.
 */
using System.Collections.Generic;
using UnityEngine;
using BT2;
using Fighting.PathFind;

public class FindBlockPath : BattlerAINode
{
    const string editor_name = "AI/怪物/寻找最近阻挡处的路径";

    protected override EResult OnExec(float deltaTime)
    {
        var br = userData;
        List<Vector3> v = br.mapData.FindNearestBlock(br, uint.MaxValue);
        if (v != null)
        {
            br.SetPath(ref v, false);
        }
        return EResult.Success;
    }
}
