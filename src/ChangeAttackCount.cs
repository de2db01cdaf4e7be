/*
 * Sets the owner's normal skill to the configured attack count as soon as the effect is added, and
 * again on every execution; an owner without a normal skill is left as it is.
 */
using TinySkill;
public class ChangeAttackCount: PEffect {
    int count;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        count = int.Parse(param[0]);
    }

    public override void Exec() {
        base.Exec();
        var nskill = owner.GetNormalSkill();
        if (nskill!=null) {
            nskill.AttackCount = count;
        }
    }

    public override void OnAdd() {
        Exec();
    }
}
