/*
 * A bullet fired by a battler. It builds its own scene object around a pooled model, flies in a
 * straight line to a target point, then damages and buffs enemies within range and shows an
 * explosion effect. The five-argument Init sets everything up and passes through the
 * table_game_actor overload to the GameActor base. UpdateLogic moves the bullet each tick and
 * destroys it on arrival. Only a BattleHero user starts it moving, so for any other user it stays
 * in place and never hits.
 */
using System.Collections.Generic;
using UnityEngine;
using TinySkill;

/// <summary>
/// 子弹特效脚本
/// </summary>
public class BattleProjectile : GameActor
{
    //子弹配置数据
    config_projectile _config_data;
    /// <summary>
    /// Shooter, credited with the damage and buffs on impact.
    /// </summary>
    GameBattler _user;
    GameObject model = null;

    Vector3 bulletTarget;
    Vector3 bulletDir;
    /// <summary>
    /// Set only for BattleHero users; while false, UpdateLogic does nothing past the base update.
    /// </summary>
    bool bulletMoving = false;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data">Data.</param>
    public override void Init(table_game_actor data)
    {
        // gameObject is assigned before base.Init, which receives the same data.
        gameObject = data.gameObject;
        base.Init(data);
    }

    public void Init(GameBattler user, Vector3 pos, Vector3 vel, config_projectile configData, Vector3 targetPos)
    {
        _user = user;
        _config_data = configData;
        // pos and vel arrive in the user's local space and are converted to world space.
        pos = user.TransformPoint(pos);
        vel = user.TransformVector(vel);

        // A new carrier object holds the pooled model at its origin, so moving or rotating the
        // carrier moves the model.
        GameObject go = new GameObject();
        go.name = configData.prefab;
        // The pool key is the prefab name prefixed with "enemy".
        GameObject _model = Singleton<GameObjectPoolManager>.Instance.GetGameObject("enemy" + configData.prefab, Vector3.zero, go.transform);
        this.model = _model;
        model.transform.localPosition = Vector3.zero;

        // The carrier faces along the firing velocity and is then placed at height 0.5.
        go.transform.rotation = Quaternion.FromToRotation(Vector3.forward, vel.normalized);

        go.transform.position = new Vector3(pos.x, 0.5f, pos.z);

        Init(go.AddComponent<table_game_projectile>());

        if (user is BattleHero)
        {
            bulletTarget = targetPos;
            // bulletDir is the full offset from start to target, not a unit vector.
            bulletDir = bulletTarget - transform.position;
            transform.LookAt(new Vector3(bulletTarget.x, 0.5f, bulletTarget.z));
            bulletMoving = true;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 更新位置
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public override void UpdateLogic(float deltaTime)
    {
        base.UpdateLogic(deltaTime);

        if (!bulletMoving)
            return;

        // Because bulletDir is not normalized, each second covers speed times the whole offset;
        // with speed 4 the bullet arrives in about a quarter second whatever the distance. The
        // step is cut to the remaining horizontal distance so it cannot pass the target.
        Vector3 moveDis = bulletDir * _config_data.speed * deltaTime;
        Vector3 toTarget = new Vector3(bulletTarget.x - position.x, 0, bulletTarget.z - position.z);
        if (new Vector3(moveDis.x, 0, moveDis.z).sqrMagnitude >= toTarget.sqrMagnitude)
            moveDis = toTarget;
        position += moveDis;
        // Arrival means a distance under 0.25 from the target, measured with the bullet's height
        // set to zero.
        if (Vector3.Distance(new Vector3(position.x, 0, position.z), bulletTarget) < 0.25f)//直线子弹
        {
            bulletMoving = false;

            // Damage is applied before the explosion effect loads and before the projectile is
            // destroyed.
            AttackEnemy(bulletTarget);
            
            config_effect effect = Data.AllEffects[_config_data.explode_fx.effect_id];
            
            ResMgr.Instance.LoadGameObject(effect.eff_path, (GameObject obj) =>
            {
                obj.transform.parent = GameObject.Find("GameMap").transform;
                obj.transform.position = bulletTarget;
                // A positive show time schedules the effect's destruction; otherwise the effect
                // stays in the scene.
                if (_config_data.explode_fx.effect_show_time > 0f)
                {
                    MonoBehaviour.Destroy(obj, _config_data.explode_fx.effect_show_time);
                    obj = null;
                }
            }, null);

            ObjectMgr.Destroy(this);
        }
    }

    /// <summary>
    /// 攻击敌人时伤害逻辑处理
    /// </summary>
    /// <param name="pos">Position.</param>
    void AttackEnemy(Vector3 pos)
    {
        Vector3 v = new Vector3(pos.x, 0, pos.z);

        List<GameActor> searchList = new List<GameActor>();
        // Only GameEnemy actors within range of the projectile are collected.
        Effect.OverlapSphere(this, new Sphere() { radius = _config_data.range }, ref searchList, delegate (GameActor a)
        {
            //检测是否碰撞以及碰撞时是否是攻击对象所调用
            if (a is GameEnemy)
            {
                return true;
            }
            return false;
        });
        if (searchList.Count > 0)
        {
            Program.CommonSort(searchList.ToArray(), delegate (GameActor a, GameActor b)
            {
                return Vector3.Distance(a.position, position) > Vector3.Distance(b.position, position);
            });
            // AttackEnemy is reached only from a moving bullet, and bulletMoving is set only for
            // BattleHero users, so the cast holds. Each enemy hit replays the user's attack
            // animation, takes the configured damage truncated to int, and receives every
            // configured buff.
            for (int i = 0; i < searchList.Count; i++)
            {
                //攻击播放动画
                (_user as BattleHero).attack();
                //产生伤害
                (searchList[i] as GameBattler).ApplyDamage(_user, (int)_config_data.damage, EAttackType.SkillAttack, false);

                List<int> buffList = _config_data.buff.GetBuffIds();
                if (buffList.Count > 0)
                {
                    for (int j = 0; j < buffList.Count; j++)
                    {
                        (searchList[i] as GameBattler).AddBuff(buffList[j], _user);
                    }
                }
            }
        }
    }
}
