/// <summary>
/// Hooks the owner's attack event from Init until Release. On each attack it rolls
/// RandomManager.Range(0, 100) and gives the attacked battler buff buffid when the roll is below
/// ratio, so with ratio 30 a roll of 29 adds the buff and a roll of 30 does not.
/// </summary>
public class AddBuff: PEffect {
    public int ratio;
    public int buffid;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        ratio = int.Parse(param[0]);
        buffid = int.Parse(param[1]);
        owner.onAttackOther += AttackOther;
    }

    public override void Release() {
        base.Release();
        owner.onAttackOther -= AttackOther;
    }

    public void AttackOther(GameBattler user, GameBattler other) {
        var ra = RandomManager.Range(0, 100);
        if (ra < ratio) {
            other.AddBuff(buffid);
        }
    }
}
