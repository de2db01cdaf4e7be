/*
 * Manages status effects on a battler. UnusualCondition keeps at most one BaseUnusual per state
 * bit and builds each one through a switch on the bit value. It answers can_move, can_skill,
 * can_debuff and can_damage with false whenever any active entry refuses. Each BaseUnusual either
 * turns on at once or follows an optional UCondition polled in UpdateLogic. SetOn toggles the
 * owner's state flag and visual effect only when the on state actually changes.
 */
using System;
using System.Collections.Generic;

public class BaseUnusual
{
    public int id;
    /// <summary>
    /// The flag added to and removed from the owner; the manager also uses it as the key for
    /// finding an existing entry.
    /// </summary>
    public uint bit;
    protected GameBattler owner;
    protected config_unusual_condition data;
    public bool isOn;

    protected UCondition condition;
    protected UnityEngine.GameObject effect;
    /// <summary>
    /// Filled from the effect config the first time an effect is added and kept afterwards, so the
    /// same pool key is used when the effect is returned.
    /// </summary>
    protected string effectPath = "";       // 加载打包特效路径

    public virtual void Init(GameBattler gb, config_unusual_condition _data, object[] param)
    {
        owner = gb;
        data = _data;
        id = _data.id;
        bit = (uint)_data.bit;
        // With a condition, the state starts off and waits for UpdateLogic to find the condition
        // met; without one it turns on immediately.
        if (_data.condition != null && _data.condition.Length > 0)
        {
            // If the created object is not a UCondition, the as cast leaves condition null, and
            // the state then stays off with nothing to poll.
            condition = Activator.CreateInstance(Type.GetType(data.condition[0])) as UCondition;   //Condition's constructor function has no parameter.
            if (condition != null)
            {
                string[] cparam = null;
                if (_data.cparam != null && _data.cparam.Length > 0)
                {
                    // Only the first cparam entry is used, split on commas; e.g. "30" gives
                    // ["30"], which UCondHp reads as its ratio.
                    cparam = _data.cparam[0].Split(',');
                }
                condition.Init(owner, cparam);
            }
        }
        else
        {
            SetOn();
        }
    }

    public virtual void Release()
    {
        if (effect != null)
        {
            UnityEngine.Object.Destroy(effect);
            effect = null;
        }

        owner = null;
    }

    public virtual void UpdateLogic(float delta)
    {
        if (condition != null)
        {
            // The state follows the condition both ways: on while it is met, off once it stops
            // being met.
            if (isOn)
            {
                if (!condition.IsMet())
                {
                    SetOn(false);
                }
            }
            else
            {
                if (condition.IsMet())
                {
                    SetOn();
                }
            }
        }
    }

    public virtual void ResetParam(config_unusual_condition _data, object[] param)
    {
        data = _data;
        // Re-adding replaces data and turns the state on, even if a condition had turned it off.
        SetOn();
    }

    public virtual void SetOn(bool on = true)
    {
        // The change check keeps AddState and OnAdd from running twice on repeated SetOn(true)
        // calls.
        if (isOn != on)
        {
            if (on)
            {
                owner.AddState(bit);
                OnAdd();
            }
            else
            {
                owner.RemoveState(bit);
                OnRemove();
            }
        }
        isOn = on;
    }

    public virtual void OnAdd()
    {
        // The effect arrives through a callback, so effect can still be null right after OnAdd
        // returns.
        if (effect == null)
        {
            if (data.eff_id > 0)
            {
                var Config_Effect = Data.GetEffect(data.eff_id);
                if (Config_Effect != null && String.IsNullOrEmpty(effectPath))
                    effectPath = Config_Effect.eff_path;
                if (Config_Effect != null)
                {
                    GameBattler.GetEffectGO(Config_Effect.eff_path, delegate(UnityEngine.GameObject go)
                    {
                        if (go != null)
                        {
                            effect = go;
                            // If the owner does not play the effect, the object goes back to the
                            // pool at once.
                            if (false == owner.PlayEffect(effect, Config_Effect.eff_point))
                            {
                                Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + effectPath, effect);
                                effect = null;
                            }
                        }
                    });
                }
            }
        }
        else if (!effect.activeInHierarchy)
        {
            effect.SetActive(true);
        }
    }

    public virtual void OnRemove()
    {
        if (effect != null && effect.activeInHierarchy)
        {
            // The particle reset runs before the object is handed back to the pool.
            PSReset psreset = effect.GetComponent<PSReset>();
            if (psreset != null)
            {
                psreset.Reset();
            }

            Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + effectPath, effect);
            effect = null;
        }
    }

    /// <summary>
    /// These defaults allow everything; subclasses override them to refuse, and the manager only
    /// asks entries whose isOn is true.
    /// </summary>
    public virtual bool can_move()
    {
        return true;
    }

    public virtual bool can_skill()
    {
        return true;
    }

    public virtual bool can_damage()
    {
        return true;
    }

    public virtual bool can_debuff()
    {
        return true;
    }

    public virtual bool can_animate()
    {
        return true;
    }
}

public class UCondHp : UCondition
{
    //min ratio
    private int ratio;

    public override void Init(GameBattler b, object[] param)
    {
        base.Init(b, param);
        // param[0] must be a string holding an integer percentage; a null param array throws here.
        ratio = int.Parse((string)param[0]);
    }

    public override bool IsMet()
    {
        int _maxhp = owner.maxHP();
        // Integer comparison avoids division: with max 1000 and ratio 30, hp 299 gives 29900 <
        // 30000 and is met, while hp 300 is not.
        if (owner.hp * 100 < _maxhp * ratio)
        {
            return true;
        }
        return false;
    }
}

public class UCondition
{
    protected GameBattler owner;
    public bool isOn;

    public virtual void Init(GameBattler b, object[] param)
    {
        owner = b;
    }

    public virtual void Release()
    {
        owner = null;
    }

    public virtual bool IsMet()
    {
        // The base condition is never met.
        return false;
    }
}

public class UnusualBreak : BaseUnusual
{
}

public class UnusualCondition
{
    private GameBattler owner;

    private List<BaseUnusual> allUnusual = new List<BaseUnusual>();

    public void Init(GameBattler gb)
    {
        owner = gb;

        // Only configs marked global == 1 are added at init, with no parameters.
        foreach (config_unusual_condition cfg in Data.Unusual_Conditions.Values)
        {
            //Global
            if (cfg.global == 1)
            {
                AddUnusual(cfg.id, null);
            }
        }
    }

    public void Release()
    {
        for (int i = 0; i < allUnusual.Count; i++)
            allUnusual[i].Release();
        allUnusual.Clear();
        owner = null;
    }

    private BaseUnusual GetUnusual(int id)
    {
        BaseUnusual b = null;
        // AddUnusual passes cfg.bit as the id; a bit with no case returns null, and nothing is
        // added.
        switch ((uint)id)
        {
            case GameBattlerState.Dying:
                b = new UnusualDying();
                break;
            case GameBattlerState.Invincible:
                b = new UnusualInvincible();
                break;
            case GameBattlerState.Stop:
                b = new UnusualStop();
                break;
            case GameBattlerState.StopAni:
                b = new UnusualStopAni();
                break;
            case GameBattlerState.Violent:
                b = new UnusualViolent();
                break;
            case GameBattlerState.BreakThrough:
                b = new UnusualBreak();
                break;
        }
        return b;
    }

    public void Update(float delta)
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            allUnusual[i].UpdateLogic(delta);
        }
    }

    public bool can_move()
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            // Inactive entries never refuse; a single active refusal is enough to return false.
            if (allUnusual[i].isOn && allUnusual[i].can_move() == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool can_skill()
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].isOn && allUnusual[i].can_skill() == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool can_debuff()
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].isOn && allUnusual[i].can_debuff() == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool can_damage()
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].isOn && allUnusual[i].can_damage() == false)
            {
                return false;
            }
        }
        return true;
    }


    public bool HasUnusual(int id)
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasUnusualBit(int bit)
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].bit == bit)
            {
                return true;
            }
        }
        return false;
    }

    public void AddUnusual(int id, params object[] param)
    {
        config_unusual_condition cfg = Data.Unusual_Conditions[id];
        // States the owner resists are refused without any notice.
        if (owner.HasResistState(cfg.bit))
        {
            return;
        }

        // Adding the same bit again refreshes the existing entry through ResetParam instead of
        // stacking a second one.
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].bit == cfg.bit)
            {
                allUnusual[i].ResetParam(cfg, param);
                return;
            }
        }

        BaseUnusual b = GetUnusual(cfg.bit);
        if (b != null)
        {
            b.Init(owner, cfg, param);
            allUnusual.Add(b);
        }
    }

    public void RemoveAll()
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            // Entries are turned off but kept in the list, so a later AddUnusual reuses them
            // through ResetParam.
            allUnusual[i].SetOn(false);
        }
    }

    public void RemoveUnusual(int bit)
    {
        for (int i = 0; i < allUnusual.Count; i++)
        {
            if (allUnusual[i].bit == bit)
            {
                allUnusual[i].SetOn(false);
                // Only the first match is turned off; AddUnusual keeps bits unique, so it is the
                // only one.
                return;
            }
        }
    }
}

public class GameBattlerState
{
    /// <summary>
    /// Each state is a distinct bit (1, 2, 4, 8, 16, 32), and the same number serves as the id in
    /// GetUnusual's switch.
    /// </summary>
    public const uint Normal = (uint)0; //normal
    public const uint Dying = (uint)1; //死亡状态
    public const uint Invincible = (uint)2; //无敌状态 不受伤 不减益
    public const uint Stop = (uint)4; //不能行动状态
    public const uint Violent = (uint)8; //狂暴状态    减益取消
    public const uint StopAni = (uint)16;//暂停动画播放状态
    public const uint BreakThrough = 32; //破甲状态
}
