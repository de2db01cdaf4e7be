/*
 * Behaviour-tree action that calls Die on the node's battler and always reports Success.
 */
using TinySkill;
using UnityEngine;

namespace BT2
{
    /// <summary>
    /// 怪物自爆
    /// </summary>
    public class ActionDie : BattlerAINode
    {
        const string editor_name = "AI/销毁或者死亡";
        protected override EResult OnExec(float deltaTime)
        {
            userData.Die();
            return EResult.Success;
        }
    }
}
