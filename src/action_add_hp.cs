/// <summary>
/// Skill action that, when it begins, changes the HP of the effect's user (not a target) by the
/// configured hp_val. update and end only defer to the base class.
/// </summary>
public class action_add_hp : action_processor
{
    public override void begin()
    {
        base.begin();

        TinySkill.config_action_add_hp data = this.frame.data as TinySkill.config_action_add_hp;
        GameBattler target = _effect.user;
        if (target != null)
        {
            target.ChangeHP(data.hp_val);
        }
    }

    public override bool update(float deltaTime)
    {
        return base.update(deltaTime);
    }

    public override void end()
    {
        base.end();
    }
}
