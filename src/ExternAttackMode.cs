/*
 * Keeps the raw parameter list and, when added and on each execution, hands it to the owner's
 * normal skill as an extra attack mode. The first entry is parsed as the BulletType and the
 * remaining entries become that mode's parameters.
 */
using TinySkill;
using System.Collections.Generic;
public class ExternAttackMode: PEffect {
    string[] allparam;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        allparam = param;
    }


    public override void Exec() {
        base.Exec();
        var nskill = owner.GetNormalSkill();
        if (nskill != null) {
            var eparams = allparam;
            if (eparams != null) {
                var stype = int.Parse(eparams[0]);
                // Works on a copy, so removing the type entry leaves allparam whole for later
                // executions; "3,a,b" becomes type 3 with parameters a and b.
                List<string> prs = new List<string>(allparam);
                prs.RemoveAt(0);
                eparams = prs.ToArray();
                nskill.AddExtMode((BulletType)stype, eparams);
            }
        }
    }

    public override void OnAdd() {
        Exec();
    }
}
