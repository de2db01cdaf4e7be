/*
 * Behaviour-tree action that uses the battler's normal attack. The attack must already have
 * targets; while its CD is above zero the node waits, or fails if CDReturnFail is set.
 */
using UnityEngine;
using BT2;
using TinySkill;

public class NormalAttackAction : BattlerAINode
{
    const string editor_name = "AI/使用普攻";
    public bool CDReturnFail = false;
    protected override EResult OnExec(float deltaTime)
    {
        int skillID = userData.GetAttackID();
        Skill skill = null;
        // The attack id must be in the skills table; otherwise the node fails.
        if (!userData.skills.TryGetValue(skillID, out skill))
            return EResult.Fail;

        if (skill.SkillTargets != null && skill.SkillTargets.Count > 0)
        {
            if (skill.CD > 0)
            {
                if (CDReturnFail)
                    return EResult.Fail;
                else
                    return EResult.Running; //为了能动 所以返回Running
            }
            else
                userData.UseSkill(skillID);
        }
        else
        {
            userData.ChangeState(EState.Idle);
            return EResult.Fail; //这个时候不应该执行到
        }
        return EResult.Success;
    }
}
