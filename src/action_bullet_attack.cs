/*
 * Fires projectiles at skill targets when the action begins. begin keeps only live targets within
 * range, records their positions, then fetches the projectile's object pool by prefab name. If the
 * pool is ready, Shoot runs at once. Otherwise it runs later from the pool's init-complete event,
 * using the captured user, data and positions, so Shoot first checks that the user and the map
 * still exist.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires one projectile (config_action_shoot) from the user at each live skill target within radiu
/// (any distance when radiu is 0). The projectile explodes at the target's position.
/// </summary>
public class action_bullet_attack : action_processor
{
    public override void begin()
    {
        base.begin();
        TinySkill.config_action_shoot data = frame.data as TinySkill.config_action_shoot;
        GameBattler user = _effect.user;
        if (data == null || user == null || GameMap.Instance == null)
        {
            return;
        }
        List<Vector3> targetPositions = new List<Vector3>();
        List<GameBattler> targets = _effect.skill.SkillTargets;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] == null || targets[i]._dead)
            {
                continue;
            }
            Vector3 pos = targets[i].transform.position;
            // Distance ignores height: a target at (3, 9, 4) and a user at (0, 0, 0) are 5 apart,
            // so radiu 5 keeps the target.
            if (data.radiu > 0 && Vector3.Distance(new Vector3(pos.x, 0, pos.z), new Vector3(user.position.x, 0, user.position.z)) > data.radiu)
            {
                continue;
            }
            targetPositions.Add(pos);
        }
        if (targetPositions.Count == 0)
        {
            return;
        }

        GameObjectPool pool = Singleton<GameObjectPoolManager>.Instance.CreateObjectPool<GameObjectPool>("enemy" + data.projectile.prefab, data.projectile.prefab);
        if (pool.InitFinish)
        {
            Shoot(user, data, targetPositions);
        }
        else
        {
            // Projectiles aim at the positions recorded now, even if targets move before the pool
            // finishes loading.
            pool.onPoolInitComplete += () => Shoot(user, data, targetPositions);
        }
    }

    private static void Shoot(GameBattler user, TinySkill.config_action_shoot data, List<Vector3> targetPositions)
    {
        if (user._dead || user.isDestroyed || GameMap.Instance == null)
        {
            return;
        }
        for (int i = 0; i < targetPositions.Count; i++)
        {
            BattleProjectile projectile = ObjectMgr.Create<BattleProjectile>();
            GameMap.Instance.AddActor(projectile);
            projectile.Init(user, Vector3.zero, data.velocity, data.projectile, targetPositions[i]);
        }
    }
}
