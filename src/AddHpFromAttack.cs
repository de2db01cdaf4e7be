/// <summary>
/// While hooked to the owner's attack event, changes the HP of the battler the event passes by the
/// damage times ratio, truncated, so 120 damage at 0.25 gives 30.
/// </summary>
public class AddHpFromAttack: PEffect {

    float ratio = 0;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        ratio = float.Parse(param[0]);
        owner.onAttack += OnAttack;
    }

    public override void Release() {
        owner.onAttack -= OnAttack;
        base.Release();
    }


    public void OnAttack(GameBattler battler, int dmg) {
        var hp = (int)(dmg * ratio);
        battler.ChangeHP(hp);
    }

}
