/// <summary>
/// Supplies bonus damage only against targets that carry a given state (first parameter 0) or a
/// buff of a given type (any other value). The bonus is extra as a flat amount when the third
/// parameter is 0, otherwise extra per mille of the incoming damage.
/// </summary>
public class DeepDamage: PEffect {
    public int StateOrBuff;
    public int eparam;
    public int NumOrRatio;
    public int extra;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        StateOrBuff = int.Parse(param[0]);
        eparam = int.Parse(param[1]);
        NumOrRatio = int.Parse(param[2]);
        extra = int.Parse(param[3]);
    }

    public override int ExtraDamage(GameBattler target, int damage) {
        if (StateOrBuff == 0) {
            if (!target.HasState((uint)eparam)) {
                return 0;
            }
        }
        else {
            if (!target.HasBuffOfType(eparam)) {
                return 0;
            }
        }

        if (NumOrRatio == 0) {
            return extra;
        }
        else {
            // Integer math with the multiply first: 450 damage with extra 200 gives 90000 / 1000 =
            // 90.
            return damage * extra / 1000;
        }
    }
}
