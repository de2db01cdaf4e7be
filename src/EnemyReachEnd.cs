/*
 * Behaviour-tree condition that succeeds exactly when the battler reports that it has reached its
 * end target.
 */
using UnityEngine;
using BT2;

public class EnemyReachEnd : BattlerAINode
{
    const string editor_name = "AI/怪物/是否到终点";

    protected override EResult OnExec(float deltaTime)
    {
        if (userData.ReachEndTarget())
        {
            return EResult.Success;
        }
        else
            return EResult.Fail;
    }
}
