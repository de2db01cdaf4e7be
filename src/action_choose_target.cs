/*
 * Chooses targets when this frame begins. For non-card skills it clears targets and tries a
 * type-based query (a primary list, then a fallback) or, for the default type, an order-based
 * query. Each list is reordered and handed to AddSkillTargets, stopping at the first success;
 * failing that, SelectSkill or HasTarget is called. Card skills clear and select by range and map
 * tile.
 */
using System.Collections.Generic;

public class action_choose_target : action_processor
{
    public override void begin()
    {
        base.begin();
        TinySkill.config_action_choose_target data = frame.data as TinySkill.config_action_choose_target;
        int targetNum = data.targetNum;
        TinySkill.Skill s = _effect.skill;
        if (!s.data.isCardSkill)
        {
            s.SkillTargets.Clear();
            GameBattler user = _effect.user;
            if (s != null)
            {
                List<GameBattler> targets = null;
                List<GameBattler> targets1 = null;
                if (data.target != AIPriorityType.Default)
                {
                    // Only the first comma-separated value of targetParam is used, and int.Parse
                    // throws if it is not numeric.
                    string[] scriptS = data.targetParam.Split(',');
                    if (data.target == AIPriorityType.EnemyType)
                    {
                        targets = user.aiCtrl.CalEnemyByType(s.id, int.Parse(scriptS[0]));
                        // The second query passes false; WithBuff and WithoutBuff below make the
                        // same two buff queries in opposite order.
                        targets1 = user.aiCtrl.CalEnemyByType(s.id, int.Parse(scriptS[0]), false);
                    }

                    if (data.target == AIPriorityType.WithBuff)
                    {
                        targets = user.aiCtrl.CalTargetWithBuffInfo(s.id, int.Parse(scriptS[0]), false);
                        targets1 = user.aiCtrl.CalTargetWithBuffInfo(s.id, int.Parse(scriptS[0]));
                    }

                    if (data.target == AIPriorityType.WithoutBuff)
                    {
                        targets = user.aiCtrl.CalTargetWithBuffInfo(s.id, int.Parse(scriptS[0]));
                        targets1 = user.aiCtrl.CalTargetWithBuffInfo(s.id, int.Parse(scriptS[0]), false);
                    }

                    if (targets != null)
                    {
                        if (user.aType == ActorType.Enemy)
                        {
                            user.aiCtrl.OrderByEnemy(targets);
                        }

                        // Enemy users are ordered by OrderByEnemy first, and then both kinds of
                        // user are reordered by data.order.
                        user.aiCtrl.ReorderBattler(targets, data.order);
                        if (s.AddSkillTargets(s,targets))
                            return;
                    }

                    if (targets1 != null)
                    {
                        if (user.aType == ActorType.Enemy)
                        {
                            user.aiCtrl.OrderByEnemy(targets1);
                        }

                        user.aiCtrl.ReorderBattler(targets1, data.order);
                        if (s.AddSkillTargets(s, targets1))
                            return;
                    }
                }
                else
                {
                    // Partner skills skip this branch. HpGreater queries with false and HpLess
                    // with true.
                    if (data.order != AIPriorityOrder.Default && !s.IsPartner())
                    {
                        if (data.order == AIPriorityOrder.NearestEnd)
                        {
                            targets = user.aiCtrl.CalNearestEndTarget(s.id);
                        }

                        if (data.order == AIPriorityOrder.HpGreater)
                        {
                            targets = user.aiCtrl.CalTargetWithHP(s.id, false);
                        }

                        if (data.order == AIPriorityOrder.HpLess)
                        {
                            targets = user.aiCtrl.CalTargetWithHP(s.id, true);
                        }

                        if (targets != null)
                        {
                            if (user.aType == ActorType.Enemy)
                            {
                                user.aiCtrl.OrderByEnemy(targets);
                            }
                            // This branch does not call ReorderBattler.
                            if (s.AddSkillTargets(s,targets))
                                    return;
                        }
                    }
                }

                // && binds tighter than ||, so this is (default type and default order) or a
                // partner skill. A partner whose earlier lists failed still reaches SelectSkill.
                if (data.target == AIPriorityType.Default
                    && data.order == AIPriorityOrder.Default || s.IsPartner())
                {
                    if (user.aiCtrl.SelectSkill())
                    {
                        return;
                    }
                }

                // Reached only when no earlier step returned.
                s.HasTarget();
            }
        }
        else
        {
            s.SkillTargets.Clear();
            s.SelectSkillTarget(s.range, s.mapTile);
        }
    }
}
