/// <summary>
/// Base for passive-skill trigger conditions. Init binds the condition to its skill and owner, Exec
/// marks it met once and asks the skill to check its conditions, and Reset clears the mark.
/// IsRevert is false by default, so when condition_flag is not 1, a single condition that keeps
/// this default stops the skill's revert.
/// </summary>
public class PCondition
{
    protected GameBattler owner;
    public bool _isOK = false;
    protected PassiveSkill _skill;
    public virtual void Init(PassiveSkill p, GameBattler o, string[] param)
    {
        owner = o;
        _skill = p;
    }

    protected virtual void Exec()
    {
        if (!_isOK)
        {
            _isOK = true;
            _skill.CheckCondition();
        }
    }
    public virtual void Release()
    {
        owner = null;
        _skill = null;
    }

    public virtual void Reset()
    {
        _isOK = false;
    }

    public virtual bool IsMet()
    {
        return _isOK;
    }

    public virtual bool IsRevert()
    {
        return false;
    }
}
