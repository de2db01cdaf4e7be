using System.Collections.Generic;

/// <summary>
/// Gives every live skill target the frame's buffs, cast by the skill's user (none for card
/// skills).
/// </summary>
public class action_add_buff : action_processor
{
    public override void begin()
    {
        base.begin();
        TinySkill.config_action_buff data = frame.data as TinySkill.config_action_buff;
        if (data == null)
        {
            return;
        }
        List<int> buffIds = data.GetBuffIds();
        List<GameBattler> targets = new List<GameBattler>(_effect.skill.SkillTargets);
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] == null || targets[i]._dead)
            {
                continue;
            }
            for (int j = 0; j < buffIds.Count; j++)
            {
                targets[i].AddBuff(buffIds[j], _effect.user);
            }
        }
    }
}
