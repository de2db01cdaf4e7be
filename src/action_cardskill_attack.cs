/*
 * When the skill is a card skill, damages each current skill target by the amount for the skill's
 * level from the config's damage list. The damage lands immediately, or through the explosion
 * effect's callback when explode_fx has a positive effect id. Non-card skills do nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

public class action_cardskill_attack : action_processor
{
    public override void begin()
    {
        base.begin();
        TinySkill.config_action_cardskill_attack data = (frame.data as TinySkill.config_action_cardskill_attack);
        if (_effect.skill.isCardSkill)
        {
            // Iterates a copy of SkillTargets, so changes to the skill's list during the loop do
            // not affect it.
            List<GameBattler> sTarget = new List<GameBattler>(_effect.skill.SkillTargets);
            List<int> dmg = data.GetDamages();
            if (sTarget.Count > 0)
            {
                for (int i = 0; i < sTarget.Count; i++)
                {
                    if (data.explode_fx.effect_id > 0)
                    {
                        config_effect eo = Data.AllEffects[data.explode_fx.effect_id];
                        // When false, the effect plays at the configured eff_point; when true, it
                        // plays at the target's position at begin time.
                        if (data.explode_fx.isPlayInTarget == false)
                        {
                            TinySkill.action_play_effect.PlayEf(sTarget[i], eo.eff_path, eo.eff_point, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (GameBattler target) =>
                            {
                                // Level 1 uses the first damage entry; the index is read when the
                                // callback fires, and a level beyond the list length throws. The
                                // attacker is passed as null.
                                target.ApplyDamage(null, dmg[_effect.skill.Level - 1], TinySkill.EAttackType.SkillAttack);
                            });
                        }
                        else
                        {
                            TinySkill.action_play_effect.PlayEf(sTarget[i], eo.eff_path, sTarget[i].transform.position, data.explode_fx.effect_show_time, data.explode_fx.effect_action_time, (GameBattler target) =>
                            {
                                target.ApplyDamage(null, dmg[_effect.skill.Level - 1], TinySkill.EAttackType.SkillAttack);
                            });
                        }
                    }
                    else
                    {
                        sTarget[i].ApplyDamage(null, dmg[_effect.skill.Level - 1], TinySkill.EAttackType.SkillAttack);
                    }
                }
            }
        }
    }
}
