/*
 * When added and on each execution, points the owner's normal skill at troop tid, and for a
 * BattleHero owner also changes its attack range with the same id; owners without a normal skill
 * are left unchanged.
 */
using TinySkill;
public class ChangeTroop: PEffect {
    public int tid;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        tid = int.Parse(param[0]);
    }


    public override void Exec() {
        base.Exec();
        var nskill = owner.GetNormalSkill();
        if (nskill != null) {
            nskill.TroopID = tid;
            if (owner is BattleHero) {
                (owner as BattleHero).ChangeAttackRange(tid);
            }
        }
    }

    public override void OnAdd() {
        Exec();
    }
}
