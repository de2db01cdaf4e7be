/*
 * Periodic area damage driven by the owner's update event from Init until Release, not by Exec.
 * Each time the accumulated time passes interval, it damages battlers of the opposing side on the
 * owner's map. It hits all of them when range is 0 or less, otherwise only those standing on one
 * of the offsets Data.GetAttackRange gives for range.
 */
using System.Collections.Generic;
using UnityEngine;
public class RangeDamage : PEffect
{
    int range = -1;
    int damageType = 1;
    float interval;
    float ratio = 0;
    List<Vector2Int> rangeList;
    public override void Init(GameBattler o, string[] param)
    {
        base.Init(o, param);
        range = int.Parse(param[0]);
        interval = float.Parse(param[1]);
        damageType = int.Parse(param[2]);
        ratio = float.Parse(param[3]);
        if (range > 0)
        {
            // Offsets are loaded only for a positive range; a range of 0 or less never reads
            // rangeList.
            rangeList = Data.GetAttackRange(range);
        }
        owner.onUpdate += CheckSkillDamage;
    }

    float _currTime = 0;

    /// <summary>
    /// Empty because the damage comes from the update hook.
    /// </summary>
    public override void Exec() {
    }

    public override void Release() {
        owner.onUpdate -= CheckSkillDamage;
        base.Release();
    }

    public void CheckSkillDamage(GameBattler gb, float delta) {
        _currTime += delta;
        if (_currTime >= interval) {
            // Subtracting keeps the overshoot, so ticks stay on the interval. At most one tick
            // happens per update, even if delta spans several intervals, and an interval of 0 or
            // less fires on every update.
            _currTime -= interval;
            // An owner that is neither Enemy nor Hero looks for battlers of type ActorType.None.
            ActorType tType = ActorType.None;
            if (owner.aType == ActorType.Enemy) {
                tType = ActorType.Hero;
            }
            if (owner.aType == ActorType.Hero) {
                tType = ActorType.Enemy;
            }

            var enemys = GameMap.Instance.GetBattlers(tType, owner.mapData);
            var opoint = owner.GetMapPoint();
            for (int i = 0; i < enemys.Count; i++) {
                var enemy = enemys[i];
                var dpoint = enemy.GetMapPoint();
                //有范围则按学长的rangeList来算
                if (range <= 0) {
                    Effect.Damage(owner, enemy, (int)damageType, ratio);
                }
                else {
                    // An enemy is hit when its map point equals the owner's point plus an offset,
                    // so an owner at (2,3) with offset (1,0) hits an enemy at (3,3). The break
                    // keeps it to one hit per tick even if offsets repeat.
                    for (int r = 0; r < rangeList.Count; r++) {
                        //一样的范围
                        if (opoint.x + rangeList[r].x == dpoint.x) {
                            if (opoint.y + rangeList[r].y == dpoint.y) {
                                //伤害
                                Effect.Damage(owner, enemy, (int)damageType, ratio);
                                break;
                            }
                        }
                    }
                }
            }

        }
    }
}
