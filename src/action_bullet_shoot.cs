/*
 * Skill action that registers a bullet mode on the skill, then spawns one BattleBullet per living
 * target. Penetrate, Sputtering and Catapult each add a mode; the last two carry values parsed
 * from bulletArgs. Bullets are created only once the prefab's object pool is initialised:
 * immediately if it already is, otherwise from the pool's completion event.
 */
using System.Collections.Generic;
using UnityEngine;

public class action_bullet_shoot : action_processor
{
    private Vector3 bulletTarget;

    public override void begin()
    {
        base.begin();
        TinySkill.config_action_bullet_shoot data = frame.data as TinySkill.config_action_bullet_shoot;
        if (data.bulletType == TinySkill.BulletType.Penetrate)
        {
            _effect.skill.AddExtMode(TinySkill.BulletType.Penetrate, null);
        }
        else if (data.bulletType == TinySkill.BulletType.Sputtering)
        {
            // Sputtering passes the first comma-separated value of bulletArgs as a float.
            _effect.skill.AddExtMode(TinySkill.BulletType.Sputtering, GetBoomRange(data));
        }
        else if (data.bulletType == TinySkill.BulletType.Catapult)
        {
            float[] vals = GetCatapultValues(data);
            // AddExtMode takes object[], so each float is boxed into its own slot.
            object[] objs = new object[vals.Length];
            for (int i = 0; i < vals.Length; i++)
            {
                objs[i] = vals[i];
            }
            _effect.skill.AddExtMode(TinySkill.BulletType.Catapult, objs);
        }

        List<GameBattler> actors = _effect.skill.SkillTargets;
        if (actors != null && actors.Count > 0)
        {
            GameObjectPool objPool = GameObjectPoolManager.Instance.CreateObjectPool<GameObjectPool>("bullet_" + data.prefab, data.prefab);
            // When the pool is not ready, the spawn loop runs later from onPoolInitComplete, and
            // _dead is checked at that later time.
            if (objPool.InitFinish)
            {
                for (int i = 0; i < actors.Count; i++)
                {
                    if (!actors[i]._dead)
                    {
                        BattleBullet bullet = ObjectMgr.Create<BattleBullet>();

                        GameMap.Instance.AddActor(bullet);

                        Vector3 targetPos = actors[i].transform.position;
                        // Each bullet starts at the user's x/z at height 0.5 and aims at the
                        // target's x/z at height 0.45, so both actors' real heights are ignored.
                        // It begins with a catapult count of 0.
                        bullet.Init(this._effect, data, new Vector3(_effect.user.position.x, 0.5f, _effect.user.position.z), new Vector3(targetPos.x, 0.45f, targetPos.z), frame);
                        bullet.SetCurCatapultNum(0);
                    }
                }
            }
            else
            {
                // The lambda captures actors and frame, so the loop reads their state when the
                // pool finishes, not at begin.
                objPool.onPoolInitComplete += () =>
                {
                    for (int i = 0; i < actors.Count; i++)
                    {
                        if (!actors[i]._dead)
                        {
                            BattleBullet bullet = ObjectMgr.Create<BattleBullet>();

                            GameMap.Instance.AddActor(bullet);

                            Vector3 targetPos = actors[i].transform.position;
                            bullet.Init(this._effect, data, new Vector3(_effect.user.position.x, 0.5f, _effect.user.position.z), new Vector3(targetPos.x, 0.45f, targetPos.z), frame);
                            bullet.SetCurCatapultNum(0);
                        }
                    }
                };
            }
        }
    }

    /// <summary>
    /// 子弹溅射半径
    /// </summary>
    public float GetBoomRange(TinySkill.config_action_bullet_shoot data)
    {
        // float.Parse uses the current culture, and non-numeric text throws FormatException.
        // Example: bulletArgs "2.5,3" gives a radius of 2.5.
        string[] strs = data.bulletArgs.Split(',');

        return float.Parse(strs[0]);
    }

    /// <summary>
    /// 获取弹射参数
    /// </summary>
    public float[] GetCatapultValues(TinySkill.config_action_bullet_shoot data)
    {
        // Every comma-separated part is parsed in order. Example: "3,0.8" gives [3, 0.8].
        string[] args = data.bulletArgs.Split(',');
        float[] result = new float[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            result[i] = float.Parse(args[i]);
        }

        return result;
    }
}
