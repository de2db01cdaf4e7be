/*
 * Trigger condition comparing an enemy's or hero's health with a threshold. The first check after
 * init only finds the battler, searching enemy table ids first and then heroes; a hero that is not
 * the pivot is swapped for its Povit. That first call returns false, and later calls reuse the
 * cached battler. A value above 1 is compared as raw hp, and a value in (0, 1] as the hp/maxHp
 * ratio.
 */
using UnityEngine;

public class ActorHpCond : ICondition
{
    GameStage stage;
    int id = 0;//英雄/敌人id , < 0
    string cod;//条件 >
    float value;//占比 0.5,血量 500
    int temp;
    GameBattler battle;

    public void init(GameStage _stage, string[] param)
    {
        stage = _stage;
        if (param != null && param.Length > 0) int.TryParse(param[0], out id);
        if (param != null && param.Length > 1) cod = param[1];
        if (param != null && param.Length > 2) float.TryParse(param[2], out value);
    }

    public bool check()
    {
        if (stage == null)
        {
            return false;
        }
        temp = 0;

        // If no battler matches the id, this lookup runs again on every call and check keeps
        // returning false.
        if (battle == null)
        {
            if (battle == null)
            {
                battle = GameMap.Instance.FindOne<GameEnemy>((obj) =>
                {
                    if (obj != null && obj.EnemyCfg.id == id)
                    {
                        return true;
                    }
                    return false;
                });
            }

            if (battle == null)
            {
                battle = GameMap.Instance.FindOne<BattleHero>((obj) =>
                {
                    if (obj != null && obj._data.id == id)
                    {
                        battle = obj;
                        return true;
                    }
                    return false;
                });
            }

            if (battle != null && battle.GetType() == typeof(BattleHero) && !(battle as BattleHero).IsPovit)
            {
                battle = (battle as BattleHero).Povit;
            }
        }
        else
        {
            if (cod == ">")
            {
                // A value of exactly 1 falls through to the ratio branch, so it is never read as 1
                // hp.
                if (value > 1f)
                {
                    if (battle.hp > value)
                    {
                        return true;
                    }
                    return false;
                }
                if (value > 0)
                {
                    // Example: hp 300 of maxHp 1000 gives 0.3, so ">" 0.5 fails and "<" 0.5
                    // passes; a value of 0 or below makes both operators false.
                    if ((float)battle.hp / battle.maxHp > value)
                    {
                        return true;
                    }
                }
            }
            else if (cod == "<")
            {
                if (value > 1f)
                {
                    if (battle.hp < value)
                    {
                        return true;
                    }
                    return false;
                }
                if (value > 0)
                {
                    if ((float)battle.hp / battle.maxHp < value)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
