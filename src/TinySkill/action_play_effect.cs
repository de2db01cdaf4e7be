using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinySkill
{
    /// <summary>
    /// Plays a config_effect: on the user at the effect's bone point, or at each target's position
    /// when isPlayInTarget. A card skill has no user, so its effect plays at the tile it was cast on.
    /// With no show time the effect lasts the frame window.
    /// </summary>
    public class action_play_effect : action_processor
    {
        public override void begin()
        {
            base.begin();
            config_action_play_effect data = frame.data as config_action_play_effect;
            config_effect eff = data != null ? Data.GetEffect(data.effect_id) : null;
            if (eff == null)
            {
                return;
            }
            float showTime = data.effect_show_time > 0 ? data.effect_show_time : frame.frame_length * Effect.FrameLength;
            if (data.isPlayInTarget)
            {
                List<GameBattler> targets = _effect.skill.SkillTargets;
                for (int i = 0; i < targets.Count; i++)
                {
                    if (targets[i] != null && !targets[i]._dead)
                    {
                        PlayEf(targets[i], eff.eff_path, targets[i].transform.position, showTime, data.effect_action_time, null);
                    }
                }
            }
            else if (_effect.user != null)
            {
                PlayEf(_effect.user, eff.eff_path, eff.eff_point, showTime, data.effect_action_time, null);
            }
            else if (_effect.skill.mapTile != null)
            {
                PlayAt(eff.eff_path, _effect.skill.mapTile.transform.position, showTime);
            }
        }

        /// <summary>
        /// Attaches the effect to target's bone point; onComplete gets target after actionTime.
        /// </summary>
        public static void PlayEf(GameBattler target, string path, string point, float showTime, float actionTime, Action<GameBattler> onComplete)
        {
            target.PlayEffect(path, point, showTime, actionTime, onComplete);
        }

        /// <summary>
        /// Places the effect at a world position; onComplete gets target after actionTime.
        /// </summary>
        public static void PlayEf(GameBattler target, string path, Vector3 pos, float showTime, float actionTime, Action<GameBattler> onComplete)
        {
            target.PlayEffect(path, pos, showTime, actionTime, onComplete);
        }

        /// <summary>
        /// An effect that belongs to no battler; it goes back to its pool after showTime.
        /// </summary>
        public static void PlayAt(string path, Vector3 pos, float showTime)
        {
            GameBattler.GetEffectGO(path, (go) =>
            {
                if (go == null)
                {
                    return;
                }
                go.transform.position = pos;
                TimeManager.Instance.GetTimer("Effect_" + path + "_" + go.GetInstanceID()).RegistCallBack(showTime, 1, (o) =>
                {
                    PSReset ps = go.GetComponent<PSReset>();
                    if (ps != null)
                    {
                        ps.Reset();
                    }
                    Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + path, go);
                });
            });
        }
    }
}
