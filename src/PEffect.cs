using System.Collections.Generic;
/// <summary>
/// Base effect. Init stores the owner; CalTargets has to run before Exec or Revert use targets.
/// </summary>
public class PEffect
{
    protected GameBattler owner;
    protected List<GameBattler> targets;
    public virtual void Init(GameBattler o, string[] param) {
        owner = o;
    }

    public virtual void CalTargets(int team)
    {
        // team 1 targets the whole team list taken at this moment, as for the stat bonuses; any
        // other value targets only the owner.
        if (team != 1)
        {
            targets = new List<GameBattler>() { owner };
        }
        else
        {
            targets = owner.GetTeam();
        }
    }
    public virtual void Exec() { }
    public virtual void Release() { }
    public virtual void Revert() { }
    public virtual void OnAdd() { }
    public virtual int ExtraDamage(GameBattler target, int damage) { return 0; }
}
