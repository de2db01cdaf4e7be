/*
 * Behaviour-tree action that casts the configured skillid. It waits with Running while CanUseSkill
 * is false, chooses targets, and then casts.
 */
using UnityEngine;
using BT2;
using Fighting.PathFind;

public class UseSpecialSkill : BattlerAINode
{
    const string editor_name = "AI/怪物/使用特定技能";
    public int skillid;
    protected override EResult OnExec(float deltaTime)
    {
        var skill = userData.GetSkill(skillid);
        if (skill != null)
        {
            if(!userData.CanUseSkill(skillid))
                return EResult.Running;
            userData.aiCtrl.SelectSkillTarget(skillid);
            if(userData.UseSkill(skillid))
            {
                // The current skill is cleared whether the cast succeeds or fails.
                userData.SetCurSkill(0);
                return EResult.Success;
            }
            userData.SetCurSkill(0);
            return EResult.Fail;
        }

        return EResult.Fail;
    }
}
