/*
 * Skill action that applies damage to a skill's targets when the action begins. begin picks the
 * attack type first: NormalAttack when the skill id equals the user's attack ID, otherwise
 * SkillAttack. The two branches differ only in that type and in the order of two facing
 * statements. For each chosen target it either damages at once or plays the configured explosion
 * effect and deals the damage from that effect's callback. When there is exactly one target, the
 * user turns to face it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no state of its own; it reads frame.data and _effect from action_processor.
/// </summary>
public class action_attack : action_processor
{
    public override void begin()
    {
        base.begin();
        // The as-cast gives null if the frame holds another config type, and data is used below
        // without a check. So this action must be paired with a config_action_attack frame.
        TinySkill.config_action_attack data = frame.data as TinySkill.config_action_attack;

        // Matching the user's attack ID is the only test for a normal attack. The EAttackType used
        // for every Effect.Damage call follows from this choice.
        if (_effect.skill.id == _effect.user.GetAttackID()) //普通攻击
        {
            // The Sort below works in place on whatever list SkillTargets returns.
            List<GameBattler> targetsBM = _effect.skill.SkillTargets;
            if (_effect.skill.IsRandomTarget)//当随机类型时随机取相应个数的目标
            {
                // Sorting with a random comparison result shuffles the list, so the first
                // RandmonTargetNum entries become a random pick.
                targetsBM.Sort((a, b) => { return RandomManager.Range(-1, 2); });
                // The list is cut only when there are strictly more targets than RandmonTargetNum.
                // Example: 5 targets with RandmonTargetNum 3 hit the first 3 after the shuffle.
                // With 3 or 2 targets, the else branch runs and all are hit.
                if (targetsBM != null && targetsBM.Count > 0 && targetsBM.Count > _effect.skill.RandmonTargetNum)
                {
                    for (int i = 0; i < _effect.skill.RandmonTargetNum; i++)
                    {
                        // An effect_id above 0 means an explosion effect is configured, and
                        // Data.AllEffects must contain that id. An id of 0 or less damages
                        // immediately.
                        if (data.explode_fx.effect_id > 0)
                        {
                            config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                            // With isPlayInTarget false, the effect plays at the configured
                            // eff_point; when true, it plays at the target's current position. In
                            // both cases the damage happens in the callback, not here.
                            if (!data.explode_fx.isPlayInTarget)
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    // The user is checked inside the callback, whenever PlayEf
                                    // invokes it, rather than at begin. The callback receives the
                                    // target to damage.
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                    }
                                });
                            }
                            else
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                    }
                                });
                            }
                        }
                        else
                        {
                            // Without an effect, damage is applied within begin itself.
                            if (_effect.user != null)
                            {
                                Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.NormalAttack);
                            }
                        }
                    }
                }
                else
                {
                    // When there are no more targets than RandmonTargetNum, every target is hit in
                    // shuffled order.
                    for (int i = 0; i < targetsBM.Count; i++)
                    {
                        if (data.explode_fx.effect_id > 0)
                        {
                            config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                            if (!data.explode_fx.isPlayInTarget)
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                    }
                                });
                            }
                            else
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                    }
                                });
                            }
                        }
                        else
                        {
                            if (_effect.user != null)
                            {
                                Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.NormalAttack);
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-random skills hit every entry of SkillTargets in list order.
                for (int i = 0; i < targetsBM.Count; i++)
                {
                    if (data.explode_fx.effect_id > 0)
                    {
                        config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                        if (!data.explode_fx.isPlayInTarget)
                        {
                            TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                            {
                                if (_effect.user != null)
                                {
                                    Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                }
                            });
                        }
                        else
                        {
                            TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                            {
                                if (_effect.user != null)
                                {
                                    Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.NormalAttack);
                                }
                            });
                        }
                    }
                    else
                    {
                        if (_effect.user != null)
                        {
                            Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.NormalAttack);
                        }
                    }
                }
            }
            // Facing happens only with exactly one target; with several, the user keeps its
            // current rotation. Count == 1 also guarantees that index 0 exists.
            if (targetsBM.Count == 1)
            {
                if (targetsBM[0].gameObject != null)
                {
                    // In this branch LookAt comes before isRotation is set, the reverse of the
                    // skill branch; nothing runs between the two statements.
                    _effect.user.transform.LookAt(targetsBM[0].transform);
                    _effect.user.isRotation = true;
                }
            }
        }
        else //技能攻击
        {
            // Skill attacks repeat the same selection, effect and damage logic with
            // EAttackType.SkillAttack. A change to one branch must be mirrored in the other.
            List<GameBattler> targetsBM = _effect.skill.SkillTargets;
            if (_effect.skill.IsRandomTarget)//当随机类型时随机取相应个数的目标
            {
                // The same in-place random shuffle as in the normal-attack branch.
                targetsBM.Sort((a, b) => { return RandomManager.Range(-1, 2); });
                // The first RandmonTargetNum targets are hit only when more than that many exist.
                if (targetsBM != null && targetsBM.Count > 0 && targetsBM.Count > _effect.skill.RandmonTargetNum)
                {
                    for (int i = 0; i < _effect.skill.RandmonTargetNum; i++)
                    {
                        if (data.explode_fx.effect_id > 0)
                        {
                            config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                            if (!data.explode_fx.isPlayInTarget)
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                    }
                                });
                            }
                            else
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                    }
                                });
                            }
                        }
                        else
                        {
                            if (_effect.user != null)
                            {
                                Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.SkillAttack);
                            }
                        }
                    }
                }
                else
                {
                    // With RandmonTargetNum or fewer targets, all of them are hit.
                    for (int i = 0; i < targetsBM.Count; i++)
                    {
                        if (data.explode_fx.effect_id > 0)
                        {
                            config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                            if (!data.explode_fx.isPlayInTarget)
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                    }
                                });
                            }
                            else
                            {
                                TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                                {
                                    if (_effect.user != null)
                                    {
                                        Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                    }
                                });
                            }
                        }
                        else
                        {
                            if (_effect.user != null)
                            {
                                Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.SkillAttack);
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-random skill attacks hit every target in list order.
                for (int i = 0; i < targetsBM.Count; i++)
                {
                    if (data.explode_fx.effect_id > 0)
                    {
                        config_effect eff = Data.AllEffects[data.explode_fx.effect_id];
                        if (!data.explode_fx.isPlayInTarget)
                        {
                            TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, eff.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                            {
                                if (_effect.user != null)
                                {
                                    Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                }
                            });
                        }
                        else
                        {
                            TinySkill.action_play_effect.PlayEf(targetsBM[i], eff.eff_path, targetsBM[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (target) =>
                            {
                                if (_effect.user != null)
                                {
                                    Effect.Damage(_effect.user, target, data, TinySkill.EAttackType.SkillAttack);
                                }
                            });
                        }
                    }
                    else
                    {
                        if (_effect.user != null)
                        {
                            Effect.Damage(_effect.user, targetsBM[i], data, TinySkill.EAttackType.SkillAttack);
                        }
                    }
                }
            }
            // Same single-target facing rule as for normal attacks.
            if (targetsBM.Count == 1)
            {
                if (targetsBM[0].gameObject != null)
                {
                    _effect.user.isRotation = true;
                    _effect.user.transform.LookAt(targetsBM[0].transform);
                }
            }
        }
    }
}
