/*
 * Passive skill built from a config entry. Init creates condition and effect objects by type name,
 * runs each effect's OnAdd and may apply stat bonuses at once. Conditions call CheckCondition when
 * they are met; it runs the effects, applies the configured stat bonuses to the owner or the whole
 * team, and resets the conditions. CheckRevert undoes effects and bonuses for revertible skills.
 * With condition_flag 1 every condition must be met to activate; otherwise any single met
 * condition activates, and every condition must agree to revert.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class PassiveSkill {
    public int id;
    public GameBattler owner;
    protected config_passive _data;
    /// <summary>
    /// Tracks whether effects and bonuses are currently applied, so revertible skills don't stack
    /// bonuses and only active skills revert.
    /// </summary>
    protected bool isActive;
    protected List<PCondition> _conditions = new List<PCondition>();
	protected List<PEffect> _effects = new List<PEffect>();

	public PassiveSkill() {
		
	}

	/// <summary>
	/// Releases each condition and effect so they unhook their battler events before the lists are
	/// emptied.
	/// </summary>
	public void Realease() {
		owner = null;
		foreach (var c in _conditions) {
			c.Release();
		}
		_conditions.Clear();
		foreach (var e in _effects) {
			e.Release();
		}
		_effects.Clear();
		_data = null;
	}

	public void CheckRevert() {
        // Only a revertible skill that is currently active undoes anything, so a second call after
        // a revert does nothing.
        if (_data.revert == 1&&isActive) {
            // With condition_flag 1 one call is enough; otherwise every condition must report
            // IsRevert, and an empty condition list also passes.
            if (_data.condition_flag != 1) {
                for (int i = 0; i < _conditions.Count; i++) {
                    if (!_conditions[i].IsRevert())
                        return;
                }
            }

            for (int e = 0; e < _effects.Count; e++) {
                _effects[e].Revert();
            }

            // Bonuses applied at Init (init 1) stay; other bonuses are removed with the same
            // formula at ratio -1, recalculated from the current base stats.
            if (_data.init != 1)
            {
                CalPassiveAttribute(-1);
            }
            isActive = false;
        }
    }

	public void CheckCondition() {
        //判断条件满足规则
		if (_data.condition_flag == 1) {
			for (int i = 0; i < _conditions.Count; i++) {
				if (!_conditions[i].IsMet())
					return;
			}
		}
        //执行
		for (int e = 0; e < _effects.Count; e++) {
			// Effects run on every activation, even while the skill is already active.
			_effects[e].Exec();
		}
        // A revertible skill that is still active already carries its bonus, so the bonus is not
        // added again; a non-revertible skill adds it on every activation, and the bonuses stack.
        bool alreadyApplied = isActive && _data.revert == 1;
        isActive = true;

        if (_data.init != 1 && !alreadyApplied)
        {
            CalPassiveAttribute();
        }

        //Reset自身
        for (int i = 0; i < _conditions.Count; i++) {
            // Clears the met flags so the next activation needs fresh triggers; HpLessThan
            // overrides Reset to keep its flag.
            _conditions[i].Reset();
        }
    }

    public void Init(int _id, GameBattler battler) {
        // An unknown id leaves the skill empty, with id and owner unset.
        _data = Data.GetPassiveSkill(_id);
        if (_data != null) {
            id = _id;
            owner = battler;
            PCondition pc;
            PEffect pe;
            Type t;
            for (int i = 0; i < _data.condition.Length; i++) {
                // Type names that don't resolve, or don't derive from PCondition, are skipped;
                // cparams is read at the same index, so the two arrays must line up.
                t = Type.GetType(_data.condition[i]);
                if(t!=null)
                {
                    pc = Activator.CreateInstance(t) as PCondition;
                    if (pc != null) {
                        // Each entry is one comma-separated string, so "0.3" becomes a one-entry
                        // array.
                        pc.Init(this, battler, _data.cparams[i].Split(','));
                        _conditions.Add(pc);
                    }
                }
            }
            for (int k = 0; k < _data.effect.Length; k++) {
                t = Type.GetType(_data.effect[k]);
                if (t != null) {
                    pe = Activator.CreateInstance(t) as PEffect;
                    if (pe != null) {
                        pe.Init(battler, _data.eparams[k].Split(','));
                        // Targets are fixed here from team_sync, after Init has parsed the
                        // parameters; team 1 takes the team list as it is at this moment.
                        pe.CalTargets(_data.team_sync);
                        _effects.Add(pe);
                    }
                }
            }

            // OnAdd runs only after every effect exists, which lets effects such as ChangeTroop
            // apply themselves without any condition.
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].OnAdd();
            }

            // init 1 makes the stat bonuses permanent from creation, and activation then neither
            // applies nor removes them.
            if (_data.init == 1)
            {
                CalPassiveAttribute();
            }
        }
    }

    /// <summary>
    /// Sums the bonus damage each effect reports for this target; effects that don't override
    /// ExtraDamage add 0.
    /// </summary>
    public int GetExtraDamage(GameBattler target, int damage) {
        int hpExtra = 0;
		for (int i = 0; i < _effects.Count; i++) {
            hpExtra += _effects[i].ExtraDamage(target, damage);
		}
        return hpExtra;
    }

    public static int CalAttribute(int baseAtt,int add,int ratio)
    {
        // ratio is per mille of the base value, truncated: base 200, add 10 and ratio 150 give 30
        // + 10 = 40.
        int atYin = (int)(baseAtt * (ratio / 1000f));
        int att = add + atYin;
        return att;
    }

    /// <summary>
    /// 计算被动加属性的带来的变化
    /// </summary>
    /// <param name="ratio">结果所乘的比例系数</param>
    void CalPassiveAttribute(int ratio = 1)
    {
        // team_sync 1 applies bonuses to every battler in the owner's team and otherwise only to
        // the owner, in the same way CalTargets picks effect targets.
        List<GameBattler> affectGbs = new List<GameBattler>();

        if (_data.team_sync == 1)
        {
            affectGbs = owner.GetTeam();
        }
        else
        {
            affectGbs.Add(owner);
        }

        for (int i = 0; i < affectGbs.Count; i++)
        {
            var gb = affectGbs[i];

            // Each stat is applied only when it is configured as exactly two numbers, a flat add
            // followed by a per-mille ratio; any other length is ignored.
            if (_data.hp.Length == 2)
            {
                var hp = CalAttribute(gb.base_hp,_data.hp[0],_data.hp[1]);
                gb.ChangeExtraHp(hp * ratio);
            }

            if (_data.attack.Length == 2)
            {
                var attack = CalAttribute(gb.base_attack, _data.attack[0], _data.attack[1]);
                gb.ChangeExtraAttack(attack * ratio);
            }

            if (_data.attack_speed.Length == 2)
            {
                var attack_speed = CalAttribute(gb.base_attack_speed, _data.attack_speed[0], _data.attack_speed[1]);
                gb.ChangeExtraAttackSpeed(attack_speed * ratio);
            }

            if (_data.defense.Length == 2)
            {
                var defense = CalAttribute(gb.base_def, _data.defense[0], _data.defense[1]);
                gb.ChangeExtraDef(defense * ratio);
            }

            if (_data.cri_ratio.Length == 2)
            {
                var cri_ratio = CalAttribute(gb.base_critical_ratio, _data.cri_ratio[0], _data.cri_ratio[1]);
                gb.ChangeExtraCriRatio(cri_ratio * ratio);
            }

            if (_data.cri_damage.Length == 2)
            {
                var cri_damage = CalAttribute(gb.base_critical_damage, _data.cri_damage[0], _data.cri_damage[1]);
                gb.ChangeExtraCriticalDamage(cri_damage * ratio);
            }

            if (_data.ten.Length == 2)
            {
                var ten = CalAttribute(gb.base_tenacity, _data.ten[0], _data.ten[1]);
                gb.ChangeExtraTenacity(ten * ratio);
            }

            if (_data.hp_recover.Length == 2)
            {
                var hp_recover = CalAttribute(gb.base_hp_recover, _data.hp_recover[0], _data.hp_recover[1]);
                gb.ChangeExtraHpRecover(hp_recover * ratio);
            }

            if (_data.pen.Length == 2)
            {
                var pen = CalAttribute(gb.base_penetrate, _data.pen[0], _data.pen[1]);
                gb.ChangeExtraPenetrate(pen * ratio);
            }
            //移动速度通过base_move_speed配置两个参数的额外速度
            if (_data.move_speed.Length == 2)
            {
                // Move speed uses floats: the first value is in tenths and the second is per mille
                // of base, so base 2 with config 5 and 100 gives 0.5 + 0.2 = 0.7.
                float bms = gb.base_move_speed;
                float smallBase = _data.move_speed[0] / 10f;
                float smallRatio = bms * _data.move_speed[1] / 1000f;
                var pms = smallBase + smallRatio;
                gb.ChangeExtraMoveSpeed(pms * ratio);
            }

            if (_data.miss_ratio.Length == 2)
            {
                var miss = CalAttribute(gb.base_miss_ratio, _data.miss_ratio[0], _data.miss_ratio[1]);
                gb.ChangeExtraMissRatio(miss * ratio);
            }
        }
    }
}
