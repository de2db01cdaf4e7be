/*
 * Behaviour-tree action that casts the stored current skill and always succeeds.
 */
using UnityEngine;
using BT2;

public class UseSkillAction : BattlerAINode
{
    const string editor_name="AI/释放技能";

    protected override EResult OnExec(float deltaTime)
    {
        int skillID = userData.CurrentUsedSkillId;
        if (skillID > 0)
        {
            // The stored id is cleared only when the cast succeeds, so a failed cast is tried
            // again on the next tick.
            if (userData.UseSkill(skillID))
                userData.SetCurSkill(0);
        }
        return EResult.Success;
    }
}
