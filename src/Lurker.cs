/// <summary>
/// Deals damage at a fixed interval to every living enemy on the machine's map and tile. Init
/// parses the interval, the damage and an optional effect id from param. UpdateLogic counts curr
/// down and, when it reaches zero, resets it and calls Attack. Attack plays the attack animation,
/// damages each matching enemy and shows damage numbers when the fight view is open.
/// </summary>
public class Lurker : MachineFunction
{
    private float interval;
    private int dmg;
    private int eff_id;
    private float curr;
    private config_effect effect;

    public override void Init(int _id, BattleMachine _machine, string[] param)
    {
        base.Init(_id, _machine, param);
        interval = float.Parse(param[0]);
        dmg = int.Parse(param[1]);
        eff_id = int.Parse(param[2]);
        if (eff_id > 0)
        {
            effect = Data.GetEffect(eff_id);
        }
        // The first attack comes one full interval after Init.
        curr = interval;
    }

    public override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);
        // An interval of zero or less leaves curr non-positive, so no attack ever fires.
        if (curr > 0)
        {
            curr -= delta;
            if (curr <= 0)
            {
                // Overshoot is dropped: with interval 1 and delta 0.3, the attack fires at curr
                // -0.2 and the countdown restarts at 1.
                curr = interval;
                Attack();
            }
        }
    }

    private void Attack()
    {
        machine.PlayAnimation("attack");
        for (int i = 0; i < GameMap.Instance.actors.Count; i++)
        {
            if (GameMap.Instance.actors[i].aType == ActorType.Enemy)
            {
                var e = GameMap.Instance.actors[i] as GameEnemy;
                if (!e._dead && e.mapData == machine.map && e.GetMapPoint() == machine.TilePos)
                {
                    if (effect != null)
                    {
                        e.PlayEffect(effect.eff_path, effect.eff_point, effect.eff_time, 0.05f);
                    }
                    e.ChangeHP(-dmg);
                    var view = PresenterMgr.Instance.GetView("fight") as FightView;
                    if (view != null && view.State == ViewState.Open)
                    {
                        view.ShowDamageAni(dmg, e.transform.position, false);
                    }
                }
            }
        }
    }
}
