/*
 * Behaviour-tree condition that picks the battler's next available skill, stores it with
 * SetCurSkill and tries to fill in that skill's targets. If target is not AllTarget, it asks
 * aiCtrl for a preferred list and a fallback list and adds targets from the first list that works.
 * If only order is set, it uses one list chosen by distance or HP. With no preference, or for
 * partner skills, it leaves the choice to aiCtrl.SelectSkill. The node succeeds when targets were
 * added or when the skill already has a target.
 */
using System.Collections.Generic;
using UnityEngine;
using BT2;
using TinySkill;

//判断当前技能是否可以用来放
public class ConditionUseSkill : BattlerAINode
{
    const string editor_name = "AI/是否可以使用技能";
    public AIPriorityType target = AIPriorityType.AllTarget;
    public string targetParam = "";
    public AIPriorityOrder order = AIPriorityOrder.HpNone;
    public string orderParam = "";
    protected override EResult OnExec(float deltaTime)
    {
        // Fails early when the battler cannot use skills, or when aiCtrl finds no skill (a
        // negative id).
        if(!userData.Unusual.can_skill())
            return EResult.Fail;

        int skillID = userData.aiCtrl.GetAvailableSkill();
        if(skillID < 0)
            return EResult.Fail;

        Skill skill = userData.GetSkill(skillID);
        if (skill != null)
        {
            // The selected skill is stored before targeting and stays stored even if this node
            // then fails.
            userData.SetCurSkill(skillID);
            List<GameBattler> targetBattlers = null;
            List<GameBattler> secondBattlers = null;
            if (target != AIPriorityType.AllTarget && !skill.IsPartner())
            {
                // Only the first comma-separated field is used, and it must parse as an integer;
                // int.Parse throws otherwise.
                string[] pArray = targetParam.Split(',');
                if(target == AIPriorityType.EnemyType)
                {
                    targetBattlers = userData.aiCtrl.CalEnemyByType(skill.id, int.Parse(pArray[0]), true);
                    secondBattlers = userData.aiCtrl.CalEnemyByType(skill.id, int.Parse(pArray[0]), false);
                }
                if(target == AIPriorityType.WithBuff)
                {
                    // WithBuff and WithoutBuff make the same call with the flag reversed, so each
                    // one's preferred list is the other's fallback.
                    targetBattlers = userData.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(pArray[0]), false);
                    secondBattlers = userData.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(pArray[0]), true);
                }
                if(target == AIPriorityType.WithoutBuff)
                {
                    targetBattlers = userData.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(pArray[0]), true);
                    secondBattlers = userData.aiCtrl.CalTargetWithBuffInfo(skill.id, int.Parse(pArray[0]), false);
                }
                if(targetBattlers != null)
                {
                    // Enemy battlers get OrderByEnemy before the configured ordering is applied.
                    if(userData.aType == ActorType.Enemy)
                        userData.aiCtrl.OrderByEnemy(targetBattlers);
                    userData.aiCtrl.ReorderBattler(targetBattlers, order);
                    if(skill.AddSkillTargets(skill, targetBattlers))
                        return EResult.Success;
                }
                if(secondBattlers != null)
                {
                    if(userData.aType == ActorType.Enemy)
                        userData.aiCtrl.OrderByEnemy(secondBattlers);
                    userData.aiCtrl.ReorderBattler(secondBattlers, order);
                    if(skill.AddSkillTargets(skill, secondBattlers))
                        return EResult.Success;
                }
            }
            else if (order != AIPriorityOrder.HpNone && !skill.IsPartner())
            {
                // This branch only chooses the list and does not call ReorderBattler.
                if(order == AIPriorityOrder.NearestEnd)
                {
                    targetBattlers = userData.aiCtrl.CalNearestEndTarget(skill.id);
                }
                if (order == AIPriorityOrder.HpGreater)
                {
                    targetBattlers = userData.aiCtrl.CalTargetWithHP(skill.id, false);
                }
                if (order == AIPriorityOrder.HpLess)
                {
                    targetBattlers = userData.aiCtrl.CalTargetWithHP(skill.id, true);
                }
                if (targetBattlers != null)
                {
                    if(userData.aType == ActorType.Enemy)
                        userData.aiCtrl.OrderByEnemy(targetBattlers);
                    if(skill.AddSkillTargets(skill, targetBattlers))
                        return EResult.Success;
                }
            }
            // Partner skills always reach this step, because both branches above exclude them.
            if ((target == AIPriorityType.AllTarget && order == AIPriorityOrder.HpNone) || skill.IsPartner())
            {
                if(userData.aiCtrl.SelectSkill())
                    return EResult.Success;
            }
            // This is reached when no earlier step returned Success, and it still succeeds if the
            // skill already holds a target.
            if (skill.HasTarget())
                return EResult.Success;
        }

        return EResult.Fail;
    }
}
