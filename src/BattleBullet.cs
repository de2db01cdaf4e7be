/*
 * Runs a skill projectile that damages battlers by direct hit, splash, pass-through or bounce.
 * Init reads the skill's extern modes into the bulletType flag set, spawns a pooled model under a
 * new holder object at height 0.5, and aims it at the target. Each UpdateLogic moves the bullet
 * and runs the branch for its exact flag combination: most branches sphere-cast the swept segment
 * for an opposing battler, while plain Sputtering flies until it reaches or passes the target
 * point. A hit goes to OnCollisionEnter, which splashes through AttackEnemy, bounces by spawning a
 * new bullet at the next target, or damages once. GetAroundBattler filters nearby battlers by the
 * skill's target type, and ApplyDamage records each battler in curTargets before dealing damage
 * through an effect callback.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FairyGUI;
using TinySkill;
using UnityEngine;

public class BattleBullet : GameActor
{
    /// <summary>
    /// Shot settings read by every branch: move speed, sweep sphere radius and the explode effect
    /// used for both visuals and the damage callback.
    /// </summary>
    config_action_bullet_shoot _config_data;
    config_skill_frame _frame;
    // The sweep also reports the shooter's own side overlapping its start (enemies crowd one tile
    // in front of a block), so the buffer leaves room past them for the first opponent.
    private RaycastHit[] hits = new RaycastHit[32];
    /// <summary>
    /// Battlers this bullet has already damaged; isHasDamage and GetAroundBattler skip them, so a
    /// penetrating or splashing bullet hits each battler at most once.
    /// </summary>
    private List<GameBattler> curTargets = new List<GameBattler>();

    GameBattler _user;
    Effect _effect;
    Skill _skill;

    GameObject model = null;

    /// <summary>
    /// Half the map size in x and z, with the map centered on the origin; reaching it in absolute
    /// value on either axis ends the flight.
    /// </summary>
    Vector2 tileMax = new Vector2(0, 0);

    Vector3 bulletTarget;
    /// <summary>
    /// Left unnormalized, so the speed grows with the start-to-target distance.
    /// </summary>
    Vector3 bulletDir;
    bool bulletMoving = false;
    /// <summary>
    /// Start of the segment that the next sphere cast sweeps.
    /// </summary>
    Vector3 lastPos;

    /// <summary>
    /// Combination of BulletType flags from the extern modes; 0 means a plain bullet that ends on
    /// its first hit. UpdateLogic matches whole combinations, not single bits.
    /// </summary>
    BulletType bulletType = 0;

    /// <summary>
    /// Splash radius, taken from the Sputtering mode's first parameter and used by AttackEnemy.
    /// </summary>
    float boomRange = 0;
    /// <summary>
    /// Maximum number of bounces; catapultRange is the radius searched for the next bounce target.
    /// </summary>
    float catapultNum;
    float catapultRange;
    ActorType actorType;
    /// <summary>
    /// Bounces made so far in the chain, handed to each spawned successor through
    /// SetCurCatapultNum.
    /// </summary>
    int curCatapultNum = 0;
    /// <summary>
    /// Battler hit by the previous bounce; the catapult sweep ignores it and GetAroundBattler
    /// rejects it by id, so a chain never bounces straight back.
    /// </summary>
    GameBattler lastBattler = null;

    public override void Init(table_game_actor data)
    {
        // The component's object must be adopted before base.Init runs, as the base sets itself up
        // from it.
        gameObject = data.gameObject;
        base.Init(data);
    }

    /// <summary>
    /// Preconditions: effect.user and effect.skill are set. Setup must finish before bulletMoving
    /// is raised, because UpdateLogic reads every field set here.
    /// </summary>
    public void Init(Effect effect, config_action_bullet_shoot configData, Vector3 startPos, Vector3 targetPos,
        config_skill_frame frame)
    {
        _effect = effect;
        _user = _effect.user;
        _config_data = configData;
        _skill = _effect.skill;

        _frame = frame;
        actorType = _user.aType;

        // Modes OR together, so a skill can combine them; Catapult needs two extra parameters and
        // Sputtering needs one.
        var extms = _skill.allExternModes;
        for (int i = 0; i < extms.Count; i++)
        {
            if (extms[i].type == BulletType.Catapult)
            {
                bulletType |= BulletType.Catapult;
                var item = extms[i].extParams[0].ToString();
                // The first ext parameter is the bounce count, the second the bounce range.
                catapultNum = float.Parse(item);
                var item2 = extms[i].extParams[1].ToString();
                catapultRange = float.Parse(item2);
            }
            else if (extms[i].type == BulletType.Penetrate)
            {
                bulletType |= BulletType.Penetrate;
            }
            else if (extms[i].type == BulletType.Sputtering)
            {
                bulletType |= BulletType.Sputtering;
                var p = new List<object>(extms[i].extParams);
                boomRange = float.Parse(p[0].ToString());
            }
        }

        // The holder object carries position and the projectile component, and the pooled model
        // sits under it at the local origin. OnDestroy returns the model under the same "bullet_"
        // key.
        var go = new GameObject();
        go.name = configData.prefab;
        var model = Singleton<GameObjectPoolManager>.Instance.GetGameObject("bullet_" + configData.prefab, Vector3.zero, go.transform);
        this.model = model;
        model.transform.localPosition = Vector3.zero;
        go.transform.position = new Vector3(startPos.x, 0.5f, startPos.z);
        // Binding the holder's new component gives this actor its transform and pid, which the
        // following lines read, so this call must come before them.
        Init(go.AddComponent<table_game_projectile>());

        bulletTarget = targetPos;
        // Each step adds bulletDir * move_speed * deltaTime, so the bullet covers the
        // start-to-target distance in 1 / move_speed seconds whatever that distance is; for
        // example, move_speed 4 arrives after 0.25 s.
        bulletDir = bulletTarget - transform.position;
        
        // The look point uses the flight height, so the model turns only around the vertical axis.
        transform.LookAt(new Vector3(bulletTarget.x, 0.5f, bulletTarget.z));
        _user.transform.LookAt(bulletTarget);
        _user.isRotation = true;
        lastPos = transform.position;
        this.gameObject.name = "bullet_" + pid;
        // For example, if DimensionX is an integer 9, (9 + 1) / 2 gives 5, so |x| >= 5 counts as
        // off the map.
        tileMax = new Vector2((_user.mapData.DimensionX + 1) / 2, (_user.mapData.DimensionY + 1) / 2);
        bulletMoving = true;
    }

    /// <summary>
    /// Called on a freshly spawned bounce bullet after its Init, so that it continues the bounce
    /// count and ignores the battler just hit.
    /// </summary>
    public void SetCurCatapultNum(int num, GameBattler lastBattle = null)
    {
        curCatapultNum = num;
        lastBattler = lastBattle;
    }

    public override void OnDestroy()
    {
        // Uses the same pool key as Init, so the model goes back into the pool it came from.
        Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("bullet_" + _config_data.prefab, model);
        base.OnDestroy();
    }

    public override void UpdateLogic(float deltaTime)
    {
        base.UpdateLogic(deltaTime);
        // The base update may have destroyed this actor; stepping further would act on a removed
        // bullet.
        if (isDestroyed)
            return;
        // Plain bullet: the first opposing battler found in the sweep takes damage, and
        // OnCollisionEnter then destroys the bullet.
        if (bulletType == 0)
        {
            if (bulletMoving)
            {
                var newPos = bulletDir * _config_data.move_speed * deltaTime;
                position += newPos;

                bool flag = false;
                // Skips casting for movement under 0.01, which would give a near zero-length ray.
                if ((position - lastPos).magnitude > 0.01f)
                {
                    // Only the first num entries of the shared buffer belong to this cast; later
                    // slots still hold results from earlier casts.
                    var num = Physics.SphereCastNonAlloc(new Ray(lastPos, position - lastPos), _config_data.sphere.radius, hits, (position - lastPos).magnitude, LayerMask.GetMask("hitbox"));
                    for (int i = 0; i < num; i++)
                    {
                        var item = hits[i];
                        var go = item.collider.gameObject;
                        var battler = go.GetComponentInParent<table_game_battler>();
                        if (battler != null && battler.actor != null)
                        {
                            // Only a battler of another actor type counts as a hit, and the loop
                            // stops at the first one in buffer order.
                            if (battler.actor is GameBattler && battler.actor.aType != actorType)
                            {
                                OnCollisionEnter((GameBattler)battler.actor);
                                flag = true;
                                break;
                            }
                        }
                    }
                }
                // Leaving the map only ends the flight on a frame with no hit.
                if (!flag)
                {
                    if (Mathf.Abs(position.x) >= tileMax.x || Mathf.Abs(position.z) >= tileMax.y)
                    {
                        curTargets.Clear();
                        DestroyButtle();
                    }
                }
            }
        }
        else if (bulletType == BulletType.Sputtering)
        {
            // Plain Sputtering does no sweep; it explodes at the target point, damaging everything
            // within boomRange.
            if (bulletMoving)
            {
                var newPos = bulletDir * _config_data.move_speed * deltaTime;
                position += newPos;
                // Only the bullet's y is dropped, so this compares horizontal distance when the
                // target's y is 0; the tolerance is 0.5.
                if (Vector3.Distance(new Vector3(position.x, 0, position.z), bulletTarget) < 0.5f)
                {
                    bulletMoving = false;
                    AttackEnemy(bulletTarget);
                    // The explosion visual loads asynchronously under the "GameMap" object at the
                    // target. It is destroyed after effect_show_time when that is positive;
                    // otherwise it stays.
                    config_effect ec = Data.AllEffects[_config_data.attr.explode_fx.effect_id];
                    ResMgr.Instance.LoadGameObject(ec.eff_path,delegate (GameObject obj)
                    {
                        obj.transform.parent = GameObject.Find("GameMap").transform;
                        obj.transform.position = bulletTarget;
                        if (_config_data.attr.explode_fx.effect_show_time > 0)
                        {
                            GameObject.Destroy(obj, _config_data.attr.explode_fx.effect_show_time);
                            obj = null;
                        }
                        return;
                    });
                    DestroyButtle();
                }
                else
                {
                    // Past the target, the offset from it points along the flight.
                    if (Vector3.Dot((position - bulletTarget).normalized, bulletDir.normalized) > 0f)
                    {
                        bulletMoving = false;
                        AttackEnemy(bulletTarget);
                        config_effect ec = Data.AllEffects[_config_data.attr.explode_fx.effect_id];
                         ResMgr.Instance.LoadGameObject(ec.eff_path,delegate (GameObject obj)
                         {
                             obj.transform.parent = GameObject.Find("GameMap").transform;
                             obj.transform.position = bulletTarget;
                             if (_config_data.attr.explode_fx.effect_show_time > 0)
                             {
                                 GameObject.Destroy(obj, _config_data.attr.explode_fx.effect_show_time);
                                 obj = null;
                             }
                             return;
                         });
                        DestroyButtle();
                    }
                }
            }
        }
        else if (bulletType == BulletType.Penetrate)
        {
            if (bulletMoving)
            {
                var newPos = bulletDir * _config_data.move_speed * deltaTime;
                position += newPos;

                bool flag = false;
                if ((position - lastPos).magnitude > 0.01f)
                {
                    var num = Physics.SphereCastNonAlloc(new Ray(lastPos, position - lastPos), _config_data.sphere.radius, hits, (position - lastPos).magnitude, LayerMask.GetMask("hitbox"));
                    for (int i = 0; i < num; i++)
                    {
                        var item = hits[i];
                        var go = item.collider.gameObject;
                        var battler = go.GetComponentInParent<table_game_battler>();
                        if (battler != null && battler.actor != null)
                        {
                            if (battler.actor is GameBattler && battler.actor.aType != actorType)
                            {
                                OnCollisionEnter((GameBattler)battler.actor);
                                flag = true;
                                break;
                            }
                        }
                    }
                    // Advancing the sweep start means each frame casts only over its own movement.
                    lastPos = position;
                }
                if (!flag)
                {
                    if (Mathf.Abs(position.x) >= tileMax.x || Mathf.Abs(position.z) >= tileMax.y)
                    {
                        curTargets.Clear();
                        DestroyButtle();
                    }
                }
            }
        }
        else if (bulletType == BulletType.Catapult || bulletType == (BulletType.Catapult | BulletType.Penetrate))
        {
            if (bulletMoving)
            {
                var newPos = bulletDir * _config_data.move_speed * deltaTime;
                position += newPos;

                if ((position - lastPos).magnitude > 0.01f)
                {
                    var num = Physics.SphereCastNonAlloc(new Ray(lastPos, position - lastPos), _config_data.sphere.radius, hits, (position - lastPos).magnitude, LayerMask.GetMask("hitbox"));
                    for (int i = 0; i < num; i++)
                    {
                        var item = hits[i];
                        var go = item.collider.gameObject;
                        var battler = go.GetComponentInParent<table_game_battler>();
                        if (battler != null && battler.actor != null)
                        {
                            if (battler.actor is GameBattler && battler.actor.aType != actorType && (GameBattler)battler.actor != lastBattler)
                            {
                                OnCollisionEnter((GameBattler)battler.actor);
                                return;
                            }
                        }
                    }
                }
                if (Mathf.Abs(position.x) >= tileMax.x || Mathf.Abs(position.z) >= tileMax.y)
                {
                    curTargets.Clear();
                    DestroyButtle();
                }
            }
        }
        else if (bulletType == (BulletType.Penetrate | BulletType.Sputtering))
        {
            if (bulletMoving)
            {
                var newPos = bulletDir * _config_data.move_speed * deltaTime;
                position += newPos;
                bool flag = false;
                if ((position - lastPos).magnitude > 0.01f)
                {
                    var num = Physics.SphereCastNonAlloc(new Ray(lastPos, position - lastPos), _config_data.sphere.radius, hits, (position - lastPos).magnitude, LayerMask.GetMask("hitbox"));
                    for (int i = 0; i < num; i++)
                    {
                        var item = hits[i];
                        var go = item.collider.gameObject;
                        var battler = go.GetComponentInParent<table_game_actor>();
                        if (battler != null && battler.actor != null)
                        {
                            if (battler.actor is GameBattler && battler.actor.aType != actorType)
                            {
                                OnCollisionEnter((GameBattler)battler.actor);
                                flag = true;
                                break;
                            }
                        }
                    }
                    lastPos = position;
                }
                if (!flag)
                {
                    if (Mathf.Abs(position.x) >= tileMax.x || Mathf.Abs(position.z) >= tileMax.y)
                    {
                        curTargets.Clear();
                        DestroyButtle();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Damages every battler that GetAroundBattler accepts within a sphere of radius boomRange.
    /// </summary>
    void AttackEnemy(Vector3 pos)
    {
        //目标
        if (_user.gameObject != null)
        {
            var array = GetAroundBattler(new Sphere()
            {
                radius = boomRange
            });
            if (array.Count > 0)
            {
                Program.CommonSort(array.ToArray(), (a, b) =>
                 {
                     return Vector3.Distance(a.position, this.position) > Vector3.Distance(b.position, this.position);
                 });
                for (int j = 0; j < array.Count; j++)
                {
                    ApplyDamage(array[j]);
                }
            }
        }
    }

    /// <summary>
    /// Sputtering takes precedence over Catapult, which takes precedence over the single-hit path.
    /// </summary>
    void OnCollisionEnter(GameBattler battler)
    {
        //目标
        if (_user.gameObject != null)
        {
            if ((bulletType & BulletType.Sputtering) != 0)
            {
                AttackEnemy(battler.position);
                return;
            }
            else if ((bulletType & BulletType.Catapult) != 0)
            {
                // The bounce hit lands on the first battler, not yet destroyed, that
                // GetAroundBattler returns for the configured sphere; the sphere-cast battler only
                // triggers the search.
                var array = GetAroundBattler(_config_data.sphere);
                if (array.Count > 0)
                {
                    bool breakOut = false;
                    for (int i = 0; i < array.Count; i++)
                    {
                        if (array[i].isDestroyed)
                            continue;
                        breakOut = true;
                        lastBattler = array[i];
                        ApplyDamage(array[i]);
                        break;
                    }
                    if (breakOut)
                    {
                        // The count rises on every bounce hit, and a successor spawns only while
                        // the count is at most catapultNum. For example, with catapultNum 2, hits
                        // one and two spawn successors and hit three ends the chain.
                        curCatapultNum += 1;
                        if (curCatapultNum <= (int)catapultNum)
                        {
                            var pos = transform.position;
                            var nextSphere = new Sphere()
                            {
                                radius = catapultRange,
                            };
                            // The next target must lie within catapultRange and pass the same
                            // filters as before, so battlers this bullet damaged and lastBattler
                            // are excluded.
                            var nextTargets = GetAroundBattler(nextSphere);
                            if (nextTargets.Count > 0)
                            {
                                // The successor aims at the first entry of the copy after
                                // CommonSort orders it with a distance comparison against this
                                // bullet.
                                var temp = nextTargets.ToArray();
                                Program.CommonSort(temp, (a, b) =>
                                {
                                    return Vector3.Distance(a.position, this.position) > Vector3.Distance(b.position, this.position);
                                });
                                var bullet = ObjectMgr.Create<BattleBullet>();
                                GameMap.Instance.AddActor(bullet);
                                var v = temp[0].transform.position;
                                // The successor starts where this bullet is and has an empty
                                // curTargets, so only lastBattler is carried over to exclude.
                                bullet.Init(_effect, _config_data, new Vector3(pos.x, 0.5f, pos.z), new Vector3(v.x, 0.45f, v.z), _frame);
                                bullet.SetCurCatapultNum(curCatapultNum, lastBattler);
                                DestroyButtle();
                            }
                            else
                            {
                                DestroyButtle();
                            }
                        }
                        else
                        {
                            DestroyButtle();
                        }
                    }
                    else
                    {
                        DestroyButtle();
                    }
                }
                else
                {
                    DestroyButtle();
                }
            }

            else
            {
                // Single-hit path for plain and penetrating bullets; only a plain bullet ends
                // here.
                if (!isHasDamage(battler))
                    ApplyDamage(battler);
                if (bulletType == 0)
                    DestroyButtle();
            }
        }
    }
    /// <summary>
    /// Scans by reference equality, so the cost grows with the number of battlers already hit.
    /// </summary>
    public bool isHasDamage(GameBattler a)
    {
        for (int i = 0; i < curTargets.Count; i++)
        {
            if (curTargets[i] == a)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Effect.OverlapSphere fills ret with battlers that pass the predicate. Dead battlers,
    /// battlers already hit and lastBattler are rejected first; the skill's targetType decides the
    /// rest, and any type not listed rejects every battler.
    /// </summary>
    public List<GameBattler> GetAroundBattler(Sphere sphere)
    {
        var ret = new List<GameBattler>();
        Effect.OverlapSphere(this, sphere, ref ret,
            (a) =>
        {
            if (a._dead)
                return false;
            if (isHasDamage(a))
                return false;
            if (lastBattler != null)
                if (lastBattler.id == a.id)
                    return false;
            if (_skill.data.targetType == ETargetType.All)
            {
                return true;
            }
            else if (_skill.data.targetType == ETargetType.Enemy)
            {
                // A hero's enemies are exactly the GameEnemy battlers.
                if (actorType == ActorType.Hero)
                {
                    if (a is GameEnemy)
                    {
                        return true;
                    }
                }
                else if (actorType == ActorType.Enemy)
                {
                    // For an enemy shooter, any hero is a target except one linked to lastBattler
                    // through IsChildren: the hero itself when it is a pivot, or its Povit
                    // otherwise.
                    var be = a as BattleHero;
                    if (be != null)
                    {
                        //ally 队长
                        if (be.IsPovit)
                        {
                            if (lastBattler is BattleHero && be.IsChildren(lastBattler as BattleHero))
                            {
                                return false;
                            }
                        }
                        if (lastBattler is BattleHero && be.Povit.IsChildren(lastBattler as BattleHero))
                        {
                            return false;
                        }
                        //队长
                        return true;
                    }
                }
            }
            else if (_skill.data.targetType == ETargetType.Self)
            {
                if (_user == a)
                {
                    return true;
                }
            }
            else if (_skill.data.targetType == ETargetType.Group)
            {
                if (actorType == a.aType)
                {
                    if (_user is GameEnemy)
                    {
                        return true;
                    }
                    else if (_user is BattleHero)
                    {
                        if (_user != a)
                            if ((a as BattleHero).IsChildren(_user as BattleHero))
                                return true;
                    }
                }
            }
            else if (_skill.data.targetType == ETargetType.SelfAndGroup)
            {
                if (actorType == a.aType)
                {
                    if (_user is GameEnemy)
                    {
                        return true;
                    }
                    else if (_user is BattleHero)
                    {
                        if ((a as BattleHero).IsChildren(_user as BattleHero))
                            return true;
                    }
                }
            }
            else if (_skill.data.targetType == ETargetType.Friends)
            {
                if (actorType == a.aType)
                {
                    if (_user is GameEnemy)
                    {
                        return true;
                    }
                    else if (_user is BattleHero)
                    {
                        if (!(a as BattleHero).IsChildren(_user as BattleHero))
                            return true;
                    }
                }
            }
            else if (_skill.data.targetType == ETargetType.GroupAndFriends)
            {
                if (actorType == a.aType)
                {
                    if (_user is GameEnemy)
                    {
                        return true;
                    }
                    else if (_user is BattleHero)
                    {
                        if (_user != a)
                            return true;
                    }
                }
            }
            else if (_skill.data.targetType == ETargetType.AllFriends)
            {
                if (actorType == a.aType)
                {
                    return true;
                }
            }
            else if (_skill.data.targetType == ETargetType.Others)
            {
                if (_user != a)
                {
                    return true;
                }
            }
            return false;
        });
        return ret;
    }

    public void ApplyDamage(GameBattler actor)
    {
        if (!actor.isDestroyed)
        {
            // The target counts as hit even when effect_id is 0, and in that case no damage is
            // dealt from here.
            curTargets.Add(actor);
            if (_config_data.attr.explode_fx.effect_id > 0)
            {
                config_effect ec = Data.AllEffects[_config_data.attr.explode_fx.effect_id];
                // The effect plays at the configured effect point on the target, or at the
                // target's position when isPlayInTarget is set; in both cases the damage comes
                // from the callback that PlayEf invokes.
                if (!_config_data.attr.explode_fx.isPlayInTarget)
                {
                    action_play_effect.PlayEf(actor, ec.eff_path, ec.eff_point, _config_data.attr.explode_fx.effect_show_time, _config_data.attr.explode_fx.effect_action_time, delegate (GameBattler target )
                     {
                         if (_user != null)
                         {
                             // The skill decides whether the damage counts as a normal attack or a
                             // skill attack.
                             if (_skill.isNormal)
                             {
                                 Effect.Damage(_user, target, _config_data.attr, EAttackType.NormalAttack);
                             }
                             else
                             {
                                 Effect.Damage(_user, target, _config_data.attr, EAttackType.SkillAttack);
                             }
                         }
                         
                     });
                }
                else
                {
                    action_play_effect.PlayEf(actor, ec.eff_path, actor.transform.position, _config_data.attr.explode_fx.effect_show_time, _config_data.attr.explode_fx.effect_action_time,delegate (GameBattler target )
                     {
                          if (_user != null)
                         {
                                 if (_skill.isNormal)
                                 {
                                     Effect.Damage(_user, target, _config_data.attr, EAttackType.NormalAttack);
                                 }
                                 else
                                 {
                                     Effect.Damage(_user, target, _config_data.attr, EAttackType.SkillAttack);
                                 }
                         }
                     });
                }
            }

        }
    }
    public void DestroyButtle()
    {
        // Removes the bullet from the map before destroying it, so the map stops updating it.
        GameMap.Instance.RemoveActor(this);
        ObjectMgr.Destroy(this);
    }
}
