/// <summary>
/// Adds a fixed extra attack to every target on Exec and subtracts the same amount on Revert. A
/// parameter of 1 or more is a flat amount. A parameter below 1 is a share of the owner's base
/// attack, read once at Init and truncated: 0.2 of 250 gives 50.
/// </summary>
public class AddAttack: PEffect {
    float count = 0;
    int attack = 0;
    public override void Init(GameBattler o, string[] param) {
        base.Init(o, param);
        count = float.Parse(param[0]);
        if (count >= 1) {
            attack = (int)count;
        }
        else {
            var bat = o.base_attack;
            attack = (int)(bat * count);
        }
    }
    
    public override void Exec() {
        base.Exec();
        foreach (var bat in targets) {
            bat.ChangeExtraAttack(attack);
        }
    }

    public override void Release() {
        base.Release();
    }

    public override void Revert() {
        base.Revert();
        foreach (var bat in targets) {
            bat.ChangeExtraAttack(-attack);
        }
    }
}
