/// <summary>
/// Condition that fires once when the owner's HP drops below a threshold and withdraws once HP
/// climbs back. A threshold above 1 is absolute HP; 1 or less is a fraction of max HP. isTrigger
/// latches the crossing, so further HP changes below the line don't fire again. On recovery the
/// condition clears its met flag and asks the skill to revert.
/// </summary>
public class HpLessThan: PCondition {
    bool isTrigger = false;
    float count = 0;
    public override void Init(PassiveSkill p, GameBattler o, string[] param) {
        base.Init(p, o, param);
        count = float.Parse(param[0]);
        owner.onChangeHP += HpChanged;
    }

    void HpChanged(GameBattler b) {
        var curhp = b.hp;
        var maxhp = b.maxHP();
        if (!isTrigger) {
            if (count > 1) {
                if (curhp < (int)count) {
                    isTrigger = true;
                    Exec();
                }
            }
            else {
                // Float division: 29 of 100 HP with count 0.3 gives 0.29, which fires.
                if (curhp / (float)maxhp < count) {
                    isTrigger = true;
                    Exec();
                }
            }
        }
        else {
            if (count > 1) {
                if (curhp >= (int)count) {
                    isTrigger = false;
                    // _isOK is cleared before CheckRevert, so IsRevert already reports true during
                    // that call.
                    _isOK = false;
                    _skill.CheckRevert();
                }
            }
            else {
                if (curhp / (float)maxhp >= count) {
                    isTrigger = false;
                    _isOK = false;
                    _skill.CheckRevert();
                }
            }
        }
    }

    /// <summary>
    /// Left empty so the met flag survives the reset the skill performs after executing; only HP
    /// recovery clears it.
    /// </summary>
    public override void Reset() {
    }

    /// <summary>
    /// True only after HP has gone back over the threshold.
    /// </summary>
    public override bool IsRevert() {
        return !IsMet();
    }

    public override void Release() {
        owner.onChangeHP -= HpChanged;
        base.Release();
    }
}
