/// <summary>
/// On begin, passes the configured targetNum to InitRandomTargetNum along with true.
/// </summary>
public class action_random_target : action_processor
{
    public override void begin()
    {
        base.begin();
        int targetNum = (frame.data as TinySkill.config_action_random_target).targetNum;
        _effect.skill.InitRandomTargetNum(true, targetNum);
    }
}
