/*
 * Implements the shared combat unit of the fight map: stats built from a level-scaled template,
 * flat extras and buff modifiers, HP and shield, grid path movement, skills, buffs, pooled visual
 * effects, head bars and a small state machine made of nested state classes. Each frame,
 * UpdateLogic drives the AI controller, the current state, every skill's timers, movement, buff
 * expiry and HP regeneration, in that order. Damage enters through ApplyDamage and reaches
 * ChangeHP. A drop to zero HP moves the battler into Dying and then Dead through ChangeState,
 * which never leaves Dead and, once _dying is set, accepts only Dead. Init expects att_template,
 * level and mapData to be set beforehand, and it creates Unusual, which movement and buff adding
 * both read.
 */
using Fighting.PathFind;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Subclasses supply attack_range, hp, maxHp, base_miss_ratio and GetAttackID. The shared code also
/// branches on the concrete BattleHero and GameEnemy types for death sounds, kill credit, head bars
/// and attack ranges.
/// </summary>
public abstract class GameBattler : GameActor
{
    public AIController aiCtrl;
    /// <summary>
    /// Current state object. It is replaced only through ChangeState, which reads its id to block
    /// leaving Dead and to reset, rather than rebuild, a repeated state.
    /// </summary>
    public BattlerState state;
    /// <summary>
    /// Filled by LoadModel's callback with every Animator under the model. It stays null until the
    /// model has loaded, and the animation helpers check for that.
    /// </summary>
    protected List<Animator> animList;
    public GameObject model;                    //实例对象
    /// <summary>
    /// Child named "point" of the loaded model. PlayEffect searches under it for attach points and
    /// refuses to attach effects while it is null.
    /// </summary>
    protected Transform point;                  //bone point
    private int _pid;
    private int _curSkillId = 0;
    private int _curBulletId = 0;
    protected float _recoverTime = 0f;
    /// <summary>
    /// Set at the end of State_Dying.on_enter. From then on ApplyDamage ignores hits and
    /// ChangeState accepts only Dead.
    /// </summary>
    public bool _dying;                       //是否开始爆炸
    /// <summary>
    /// Set when State_Dead is entered. It stops movement, buff updates, HP regeneration and the
    /// living-only callbacks in UpdateLogic.
    /// </summary>
    public bool _dead;                          //是否死亡
    public float dead_time = 0f;
    /// <summary>
    /// When true, State_Dead destroys the battler at once instead of letting the body sink first.
    /// </summary>
    public bool isDeadForWall = false;      //是否是撞墙
    /// <summary>
    /// Read by State_Idle only for a BattleHero; the idle state turns the hero toward world +Z and
    /// then clears this flag.
    /// </summary>
    public bool isRotation = false;      //是否需要转向

    /// <summary>
    /// Absorbs damage before HP in ChangeHP; healing never touches it.
    /// </summary>
    private int _shield = 0;

    /// <summary>
    /// Multiplies each *_grow value of att_template in the base stat properties.
    /// </summary>
    public int level;

    /// <summary>
    /// Flat bonuses added to the level-scaled base before buff factors apply. Each one is changed
    /// through its matching ChangeExtra* method.
    /// </summary>
    public int extra_attack;
    public int extra_hp;
    public int extra_def;
    public int extra_critical_damage;
    public int extra_tenacity;
    public int extra_penetrate;
    public int extra_attack_speed;
    public int extra_critical_ratio;
    public int extra_hp_recover;

    public float extra_move_speed;

    public int extra_miss_ratio;

    /// <summary>
    /// Source of every base stat. It must be assigned before Init, which reads hp and hp_grow from
    /// it directly.
    /// </summary>
    public config_attribute att_template;

    public table_game_battler battler_data;
    public Action<bool> onActionEnd;
    /// <summary>
    /// Matched against other battlers' armyTarget lists in CanAttackBatter.
    /// </summary>
    public int armyType;

    /// <summary>
    /// Bit masks: _status is edited by AddState, RemoveState and HasState, and _resistStatus strips
    /// bits in GetAvailableState.
    /// </summary>
    private uint _status;
    private uint _resistStatus;

    public delegate void DelBattlerAction(GameBattler user);
    public delegate void DelBattlerAction2(GameBattler user, int param);
    public delegate void DelBattlerAction3(GameBattler user, GameBattler target);
    public delegate void DelBattlerUpdate(GameBattler user, float timeElapsed);
    /// <summary>
    /// onChangeHP fires from ChangeHP only when the battler survives the change. onDamage, onAttack
    /// and onAttackOther fire from ApplyDamage, onChangePos when a waypoint is reached, onDead on
    /// entering State_Dead, and onUpdate on each living frame.
    /// </summary>
    public event DelBattlerAction onChangeHP;
    public event DelBattlerAction2 onAttack;
    public event DelBattlerAction3 onAttackOther;
    public event DelBattlerAction2 onDamage;
    public event DelBattlerUpdate onUpdate;
    public event DelBattlerAction onChangePos;
    public event DelBattlerAction onDead;

    /// <summary>
    /// Grid used for tile lookup, walkability and end points. It must be set through SetMapData
    /// before Init, because InitPos reads it, and OnDestroy clears it.
    /// </summary>
    public MapData mapData;

    /// <summary>
    /// onAddBuff is called after a buff is stored. onRemoveBuff is called after the buff's
    /// on_removed and before it leaves the list.
    /// </summary>
    public Action<Buff> onAddBuff;
    public Action<Buff> onRemoveBuff;

    public UIHeadBar headBar;

    /// <summary>
    /// Remaining waypoints, consumed from the front by MoveNext. SetPath stores the caller's list
    /// object itself, so the caller sees it shrink.
    /// </summary>
    protected List<Vector3> _pathes = new List<Vector3>();
    /// <summary>
    /// Mask passed to GetTileWalkable when the next waypoint is checked; it starts with every bit
    /// set.
    /// </summary>
    protected uint _pathBlockType = uint.MaxValue;
    //Move.
    protected Point _tilePos;
    /// <summary>
    /// Row-major tile index, x * DimensionY + y. For example, tile (2, 3) on a grid with DimensionY
    /// 5 gives 13.
    /// </summary>
    protected int _currIndex;
    //when moving on map, offset position to tile center on X and Z axis.
    protected float _offsetX;
    protected float _offsetZ;
    /// <summary>
    /// Waypoint currently being walked to. _pathTargetPoint is its grid tile, which HasPath also
    /// reads.
    /// </summary>
    protected Vector3 _pathTarget;
    protected Point _pathTargetPoint;
    protected float _movespeed;
    /// <summary>
    /// Unit direction toward _pathTarget. A zero vector means not moving, which CanMove and Moving
    /// both test.
    /// </summary>
    protected Vector3 _movedirection;
    /// <summary>
    /// Direction of the previous segment, compared in MoveNext to detect a corner.
    /// </summary>
    protected Vector3 _lastdirection;
    /// <summary>
    /// Set when MoveNext finds the next waypoint unwalkable; SetPath clears it again.
    /// </summary>
    public bool PathCut = false;
    //if corner need check
    protected bool _checkCorner = false;

    /// <summary>
    /// Created in Init. CanMove and ActualAddBuff call into it without a null check, so both depend
    /// on Init having run.
    /// </summary>
    public UnusualCondition Unusual;

    private float time;

    /// <summary>
    /// Overwritten by CanUseSkill whenever a non-zero target id is given. If no actor matches, it
    /// is set to null.
    /// </summary>
    public GameActor targetActor;

    /// <summary>
    /// Skills keyed by id. sortSkills holds the same objects ordered by descending priority, and
    /// that list is the one updated every frame.
    /// </summary>
    public SortedDictionary<int, TinySkill.Skill> skills = new SortedDictionary<int, TinySkill.Skill>();

    public List<TinySkill.Skill> sortSkills = new List<TinySkill.Skill>();

    /// <summary>
    /// Holds one entry per id, because AddPassiveSkill skips duplicates. ExtraDamage sums their
    /// bonuses against a target.
    /// </summary>
    public List<PassiveSkill> allPassiveSkill = new List<PassiveSkill>();

    /// <summary>
    /// Active buffs. Every stat method sums their factor and plus fields, so adding or removing a
    /// buff changes stats immediately.
    /// </summary>
    protected List<Buff> _allBuff = new List<Buff>();

    /// <summary>
    /// Scratch lists for UpdateBuff; they are kept as fields and cleared on each call rather than
    /// allocated per frame.
    /// </summary>
    private List<Buff> update_buff_list = new List<Buff>();

    private List<int> removed_buff = new List<int>();


    protected abstract float attack_range { get; }

    public abstract int hp { get; set; }
    public abstract int maxHp { get; set; }

    public abstract int base_miss_ratio { get; }

    #region Property

    public int Pid
    {
        get { return _pid; }
        set { _pid = value; }
    }
    public int CurrentUsedSkillId { get { return _curSkillId; } }
    public int CurrentBulletId
    {
        get { return _curBulletId; }
        set { _curBulletId = value; }
    }
    public int Shield
    {
        get { return _shield; }
        set { _shield = value; }
    }

    /// <summary>
    /// Base stats grow linearly with level. For example, a template att of 100 with att_grow 10 at
    /// level 5 gives 150. Critical ratio and HP recovery below use no growth.
    /// </summary>
    public virtual int base_attack
    {
        get { return att_template.att + level * att_template.att_grow; }
    }

    public virtual int base_attack_speed
    {
        get { return att_template.att_speed + level * att_template.att_speed_grow; }
    }

    public virtual int base_hp
    {
        get { return att_template.hp + level * att_template.hp_grow; }
    }

    public virtual int base_def
    {
        get { return att_template.def + level * att_template.def_grow; }
    }

    public virtual int base_critical_damage
    {
        get { return att_template.crit_damage + level * att_template.crit_damage_grow; }
    }

    public virtual int base_tenacity
    {
        get { return att_template.tenacity + level * att_template.tenacity_grow; }
    }

    public virtual int base_penetrate
    {
        get { return att_template.pierce + level * att_template.pierce_grow; }
    }

    public virtual int base_critical_ratio
    {
        get { return att_template.crit_radio; }
    }

    public virtual int base_hp_recover
    {
        get { return att_template.hp_recover; }
    }

    /// <summary>
    /// The ChangeExtra* methods add a signed delta. Callers remove a bonus by passing its negative,
    /// and nothing clamps the totals.
    /// </summary>
    public virtual void ChangeExtraMissRatio(int delta)
    {
        extra_miss_ratio += delta;
    }

    public virtual void ChangeExtraAttack(int delta)
    {
        extra_attack += delta;
    }

    public virtual void ChangeExtraHp(int delta)
    {
        extra_hp += delta;
    }

    public virtual void ChangeExtraDef(int delta)
    {
        extra_def += delta;
    }

    public virtual void ChangeExtraCriticalDamage(int delta)
    {
        extra_critical_damage += delta;
    }

    public virtual void ChangeExtraTenacity(int delta)
    {
        extra_tenacity += delta;
    }

    public virtual void ChangeExtraPenetrate(int delta)
    {
        extra_penetrate += delta;
    }

    public virtual void ChangeExtraAttackSpeed(int delta)
    {
        extra_attack_speed += delta;
    }

    public virtual void ChangeExtraCriRatio(int delta)
    {
        extra_critical_ratio += delta;
    }

    public virtual void ChangeExtraHpRecover(int delta)
    {
        extra_hp_recover += delta;
    }

    public virtual void ChangeExtraMoveSpeed(float delta)
    {
        extra_move_speed += delta;
    }

    /// <summary>
    /// Hook called by ChangeHP for every negative change before the shield is applied, so it runs
    /// even when the shield absorbs the whole hit.
    /// </summary>
    public virtual void OnLoseHP()
    {

    }

    /// <summary>
    /// A positive delta heals and a negative one damages. user is the damage source and only
    /// matters for kill credit when an enemy dies to a BattleHero.
    /// </summary>
    public virtual void ChangeHP(int delta, GameBattler user = null)
    {
        if (delta == 0)
            return;

        if (delta < 0)
            OnLoseHP();

        // The shield absorbs damage first. With shield 50 and delta -30, the shield drops to 20
        // and HP is untouched. With shield 30 and delta -50, the shield empties and HP takes -20.
        if (delta < 0 && _shield > 0)
        {
            if (Math.Abs(_shield) >= Math.Abs(delta))
            {
                _shield += delta;
                return;
            }
            else
            {
                delta += _shield;
                _shield = 0;
            }
        }

        // hp is the subclass's abstract property, so this write goes through its setter.
        hp += delta;
        // At zero HP the code clamps HP to 0 and plays the hero's death sound if one is
        // configured. It credits the killing hero with the enemy kill and the enemy's drop as
        // cost, reports a lost hero card, and then enters Dying. onChangeHP is not raised on this
        // path.
        if (hp <= 0)
        {
            hp = 0;
            if (this is BattleHero && (this as BattleHero)._data.die_sound > 0)
                SoundMgr.Instance.PlaySoundEffect((this as BattleHero)._data.die_sound);
            if (hp <= 0 && this is GameEnemy && user != null && user is BattleHero)
            {
                (user as BattleHero).AddKillEnemy((this as GameEnemy).EnemyCfg.id);
                (user as BattleHero).OwnerPlayer.AddCost((this as GameEnemy).EnemyCfg.drop);
            }
            // The report passes the fight type, the level id, the local player's cost, the elapsed
            // game time truncated to an int, and the hero's data id.
            if(this is BattleHero)
                Singleton<TGInterface>.Instance.FightLoseCard(Singleton<FightStatistics>.Instance.fighttype, Singleton<FightStatistics>.Instance.levelid,
                    MapFight.Instance.localPlayer.Cost, (int)((GameMap.Instance as MapFight).game_time), (this as BattleHero)._data.id);

            // Dying either dies at once or first casts a deathrattle skill; State_Dying makes that
            // choice.
            ChangeState(EState.Dying);
        }
        else
        {
            // Healing is capped at the maxHp property set in Init, not at the buff-adjusted
            // maxHP() method.
            int max = maxHp;
            if (hp > max)
                hp = max;
            if (onChangeHP != null)
                onChangeHP(this);
        }
    }

    /// <summary>
    /// Every stat method has this shape: (base + extra) * (1 + sum of buff factors) + sum of buff
    /// flat bonuses, truncated by the int cast. For example, base 1000, extra 200, factors 0.1 and
    /// 0.2 and plus 50 give 1200 * 1.3 + 50 = 1610.
    /// </summary>
    public virtual int maxHP()
    {
        int v = base_hp;
        v += extra_hp;

        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].maxhp_factor;
            plus += _allBuff[i].maxhp_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }

    public virtual int attack()
    {
        int v = base_attack + extra_attack;

        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].attack_factor;
            plus += _allBuff[i].attack_plus;
        }

        return (int)(v * (1f + factor) + plus);
    }

    /// <summary>
    /// Unlike the other stats, miss ratio ignores buffs; it is just base plus extra.
    /// </summary>
    public virtual int miss_ratio()
    {
        return base_miss_ratio + extra_miss_ratio;
    }

    public virtual int defense()
    {
        int v = base_def + extra_def;

        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].def_factor;
            plus += _allBuff[i].def_plus;
        }

        return (int)(v * (1f + factor) + plus);

    }

    public virtual int critical_damage()
    {
        int v = base_critical_damage + extra_critical_damage;
        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].cri_dmg_factor;
            plus += _allBuff[i].cri_dmg_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }

    public virtual int tenacity()
    {
        int v = base_tenacity + extra_tenacity;
        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].tenacity_factor;
            plus += _allBuff[i].tenacity_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }

    public virtual int penetrate()
    {
        int v = base_penetrate + extra_penetrate;
        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].penetrate_factor;
            plus += _allBuff[i].penetrate_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }
    

    /// <summary>
    /// Returns seconds per attack, not a rate. The summed value is clamped to 50..500 and divided
    /// into 150. A value of 150 gives 1 s and 300 gives 0.5 s. Anything at or below 50 gives the 3
    /// s maximum, and 500 or more gives 0.3 s.
    /// </summary>
    public virtual float attack_speed()
    {
        float v = base_attack_speed + extra_attack_speed;
        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].attack_speed_factor;
            plus += _allBuff[i].attack_speed_plus;
        }
        float result = v * (1f + factor) + plus;
        result = Mathf.Clamp(result, 50, 500);
        //最小值为50%，3秒
        return 150f / result;
    }

    /// <summary>
    /// Starts from the speed given to SetMoveSpeed rather than from the template, and keeps the
    /// fraction. A zero or negative result makes CanMove refuse movement.
    /// </summary>
    public virtual float move_speed()
    {
        float move_speed = _movespeed + extra_move_speed;

        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].move_speed_factor;
            plus += _allBuff[i].move_speed_plus;
        }

        return move_speed * (1f + factor) + plus;
    }

    public virtual int critical_ratio()
    {
        int v = base_critical_ratio + extra_critical_ratio;
        float factor = 0f;
        int plus = 0;
        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].cri_ratio_factor;
            plus += _allBuff[i].cri_ratio_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }

    /// <summary>
    /// UpdateRecover reads this value as thousandths of maxHP per interval.
    /// </summary>
    public virtual int hp_recover()
    {
        int v = base_hp_recover + extra_hp_recover;
        float factor = 0f;
        int plus = 0;

        for (int i = 0; i < _allBuff.Count; i++)
        {
            factor += _allBuff[i].hp_recover_factor;
            plus += _allBuff[i].hp_recover_plus;
        }
        return (int)(v * (1f + factor) + plus);
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        return transform.TransformPoint(point);
    }

    public Vector3 TransformVector(Vector3 vec)
    {
        return transform.TransformVector(vec);
    }
    public List<Vector3> WalkPath { get { return _pathes; } }

    #endregion
    public void SetArmyType(int type)
    {
        armyType = type;
    }

    /// <summary>
    /// armyTarget lists the army types this battler may attack. Adding skips duplicates, and
    /// removing drops the first match.
    /// </summary>
    public void AddArmyTarget(int type)
    {
        if(!armyTarget.Contains(type))
            armyTarget.Add(type);
    }

    public void RemoveArmyTarget(int type)
    {
        armyTarget.Remove(type);
    }

    public List<int> armyTarget = new List<int>();

    /// <summary>
    /// Hostility is one-way: A can attack B when B's armyType is in A's armyTarget, whatever B's
    /// own list holds.
    /// </summary>
    public virtual bool CanAttackBatter(GameBattler other)
    {
        if (armyTarget.Contains(other.armyType))
            return true;

        return false;
    }

    /// <summary>
    /// States are bit flags. AddState sets the bits of s, and RemoveState clears them by AND-ing
    /// with s ^ uint.MaxValue, which equals ~s.
    /// </summary>
    public void AddState(uint s)
    {
        _status |= s;
    }
    //是否在左右方向移动
    public bool MovingHorizontal()
    {
        if (_movedirection == Vector3.left || _movedirection == Vector3.right)
            return true;
        return false;
    }
    /// <summary>
    /// Distance along Z only, between the battler and the map's DeadLine; it is never negative.
    /// </summary>
    public float Distance2End()
    {
        return Mathf.Abs(transform.position.z - mapData.DeadLine);
    }

    public Point TilePos { get { return _tilePos; } set { _tilePos = value; } }

    public void RemoveState(uint s)
    {
        _status &= (s ^ uint.MaxValue);
    }

    public bool HasState(uint s)
    {
        if ((_status & s) != 0)
            return true;
        return false;
    }


    public void AddResistState(uint s)
    {
        _resistStatus |= s;
    }

    public void RemoveResistState(uint s)
    {
        _resistStatus &= (s ^ uint.MaxValue);
    }

    /// <summary>
    /// Takes a bit index, not a mask: s = 3 tests the bit with value 8. ActualAddBuff passes a
    /// buff's unusual number here.
    /// </summary>
    public bool HasResistState(int s)
    {
        if ((_resistStatus & (1 << s)) != 0)
            return true;

        return false;
    }

    /// <summary>
    /// Drops resisted bits from s. With s 0b0110 and resist mask 0b0100, the result is 0b0010. XOR
    /// works here because r holds only bits already set in s.
    /// </summary>
    public uint GetAvailableState(uint s)
    {
        uint r = (s & _resistStatus);
        return s ^ r;
    }

    #region debug
    public void DebugAttribute()
    {
        string str = string.Format("单位ID:{0}, 血量:{1}, 攻击:{2}, 防御:{3}, 攻速:{4}, 韧性:{5}, 穿透:{6}, 暴击概率:{7}, 暴伤:{8}, 生命回复:{9}",
            this.transform.name, maxHp, attack(), defense(), attack_speed(), tenacity(), penetrate(), critical_ratio(), critical_damage(), hp_recover());
    }
    #endregion

    #region Init
    /// <summary>
    /// Order matters here. HP is set from the template before base.Init, and heroes get one extra
    /// HP share per troop entry, so three entries give four times the HP. maxHp is then pinned to
    /// that value.
    /// </summary>
    public override void Init(table_game_actor data)
    {
        battler_data = data as table_game_battler;
        hp = att_template.hp + level * att_template.hp_grow;
        if (this is BattleHero)
        {
            var xyInfos = Data.GetTroopsInfo((this as BattleHero)._data.id , (this as BattleHero).troopsIndex);
            hp = hp * (xyInfos.Count + 1);
        }
        maxHp = hp;
        base.Init(data);
        // Without a fight view yet, the bar is built by OnLoadFightPackageCompleted when the fight
        // message arrives, and that handler then unsubscribes itself.
        if (PresenterMgr.Instance.GetView("fight") != null)
            CreateHeadBar();
        else
            MessageCenter.AddMsgListener("fight", OnLoadFightPackageCompleted);

        InitPos();
        Unusual = new UnusualCondition();
        Unusual.Init(this);
    }

    /// <summary>
    /// The base version returns a new one-element list holding only this battler.
    /// </summary>
    public virtual List<GameBattler> GetTeam()
    {
        return new List<GameBattler>() { this };
    }

    #endregion

    /// <summary>
    /// Stores the controller and then lets it attach itself; OnDestroy reverses this with Release
    /// and OnDettach.
    /// </summary>
    public void SetAIController(AIController ctrl)
    {
        aiCtrl = ctrl;
        ctrl.OnAttach(this);
    }

    #region Skill
    /// <summary>
    /// Force-ends the effect of a running attack or skill and leaves other states alone. The cast
    /// relies on the state's id matching its class, which ChangeState sets.
    /// </summary>
    public void InteruptSkill()
    {
        if (state.id == EState.Attack)
            (state as State_Attack).effect.ForceEnd();
        else if (state.id == EState.Skill)
            (state as State_UseSkill).effect.ForceEnd();
    }

    /// <summary>
    /// Removes in place: the index advances only when the current buff is kept, so the element that
    /// shifts into slot i is not skipped. Each removed buff gets on_removed and onRemoveBuff, as in
    /// RemoveBuff.
    /// </summary>
    public void RemoveDebuff()
    {
        int i = 0;
        while (i < _allBuff.Count)
        {
            if (_allBuff[i].data.is_debuff == 1)
            {
                Buff _buff = _allBuff[i];
                _buff.on_removed();
                if (onRemoveBuff != null)
                    onRemoveBuff.Invoke(_buff);
                _allBuff.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }
    #endregion

    #region Move

    /// <summary>
    /// Caches the current tile and its row-major index; CheckTilePos keeps both up to date while
    /// moving.
    /// </summary>
    protected virtual void InitPos()
    {
        _tilePos = GetMapPoint();
        _currIndex = _tilePos.x * mapData.DimensionY + _tilePos.y;
    }

    #endregion

    #region loadModel and head bar info
    private void OnLoadFightPackageCompleted(KeyValuesUpdate kv)
    {
        CreateHeadBar();
        MessageCenter.RemoveMsgListener("fight", OnLoadFightPackageCompleted);
    }

    /// <summary>
    /// Only a team's pivot hero and enemies get a bar; other heroes keep headBar null. Bosses use
    /// the BossHP component and other enemies MonsterHP, and enemies immediately run
    /// UpdateHeadInfo.
    /// </summary>
    public void CreateHeadBar()
    {
        FairyGUI.GComponent _headcomp = null;
        if (this is BattleHero && (this as BattleHero).IsPovit)
        {
            headBar = new UIHeadBar();
            _headcomp = FairyGUI.UIPackage.CreateObject(Data.Views["fight"].package, "HeroHeadBar").asCom;
            headBar.Init(_headcomp, this);
            headBar.SetHp(hp, maxHp);
            headBar.AddComp(_headcomp);
        }
        else if (this is GameEnemy)
        {
            headBar = new UIHeadBar();
            if ((this as GameEnemy).EnemyCfg.is_boss != 1)
                _headcomp = FairyGUI.UIPackage.CreateObject(Data.Views["fight"].package, "MonsterHP").asCom;
            else
                _headcomp = FairyGUI.UIPackage.CreateObject(Data.Views["fight"].package, "BossHP").asCom;
            headBar.Init(_headcomp, this);
            headBar.SetHp(hp, maxHp);
            headBar.AddComp(_headcomp);
            UpdateHeadInfo();
        }

    }

    public void ShowOrHideHeadBar(bool isShow)
    {
        if (headBar != null)
        {
            headBar.ShowOrHideBar(isShow);
        }
    }

    /// <summary>
    /// Loading is asynchronous, so model, animList and point stay unset until the callback runs.
    /// Every Animator in the hierarchy is collected so that one call drives all of them.
    /// </summary>
    protected virtual void LoadModel(string source, Transform parent = null)
    {
        ResMgr.Instance.LoadGameObject(source, (go) =>
        {
            model = go;
            animList = new List<Animator>();
            var transList = model.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transList.Length; ++i)
            {
                var ani = transList[i].GetComponent<Animator>();
                if (ani != null)
                    animList.Add(ani);
            }
            point = model.transform.Find("point");

        }, parent);
    }
    #endregion

    /// <summary>
    /// Ignores an id that is already present, so repeated calls never stack the same passive.
    /// </summary>
    public void AddPassiveSkill(int id)
    {
        for (int i = 0; i < allPassiveSkill.Count; i++)
        {
            if (allPassiveSkill[i].id == id)
                return;
        }

        PassiveSkill skill = new PassiveSkill();
        skill.Init(id, this);
        allPassiveSkill.Add(skill);
    }

    #region 地图坐标

    public void SetMapData(MapData _data)
    {
        mapData = _data;
    }

    /// <summary>
    /// Converts the ground-plane position from GetFightPos into a grid point.
    /// </summary>
    public Point GetMapPoint()
    {
        return mapData.GetMapPoint(GetFightPos());
    }

    /// <summary>
    /// 是否占据对应的数据点
    /// </summary>
    public virtual bool HoldMapPoint(Point p)
    {
        if (p.Equals(GetMapPoint()))
            return true;
        return false;
    }

    /// <summary>
    /// 获取对应的数据点
    /// </summary>
    /// <returns></returns>
    public virtual List<Point> HoldingPoints()
    {
        List<Point> list = new List<Point>();
        list.Add(GetMapPoint());
        return list;
    }
    #endregion

    #region Path
    /// <summary>
    /// Replaces the route and starts walking it. If the first waypoint lies on the current tile it
    /// is dropped, so the battler does not walk back to its own tile first. With corner set to
    /// true, the route is cut at the first change of direction.
    /// </summary>
    public void SetPath(ref List<Vector3> path, bool corner = false)
    {
        PathCut = false;
        _pathes = path;
        _checkCorner = corner;
        if (_pathes.Count > 0 && GetMapPoint() == mapData.GetMapPoint(_pathes[0]))
        {
            _pathes.RemoveAt(0);
        }
        StartMove();
    }
    public float base_move_speed
    {
        get
        {
            return _movespeed;
        }
    }
    public void SetMoveSpeed(float speed)
    {
        _movespeed = speed;
    }
    //开始移动
    public void StartMove()
    {
        // An empty path does nothing here, leaving the state and direction unchanged.
        if (_pathes.Count > 0)
        {
            UpdateOffset();
            MoveNext();
        }
    }
    //是否有路径在移动
    public bool HasPath()
    {
        if (_pathes.Count > 0)
            return true;
        // Besides remaining waypoints, a current target on the last grid row (y = DimensionY - 1)
        // also counts as having a path.
        if (_pathTargetPoint.y == mapData.DimensionY - 1)
            return true;
        return false;
    }
    //开始下一段路径移动
    public void MoveNext()
    {
        // Precondition: _pathes is not empty. Pops the head waypoint and checks its tile against
        // _pathBlockType before walking toward it.
        _pathTarget = _pathes[0];
        _pathes.RemoveAt(0);
        _pathTargetPoint = mapData.GetMapPoint(_pathTarget);
        // An unwalkable next tile ends the route: PathCut is set, the path is cleared, the battler
        // goes Idle, and GameMap.ActiveBattlerAI is called.
        if (!mapData.pathFinding.GetTileWalkable(_pathTargetPoint.x, _pathTargetPoint.y, _pathBlockType))
        {
            PathCut = true;
            ClearPath();
            StopMove();
            GameMap.Instance.ActiveBattlerAI();
            return;
        }

        _lastdirection = _movedirection;
        _movedirection = Vector3.Normalize(_pathTarget - GetFightPos());
        transform.LookAt(_pathTarget);
        ChangeState(EState.Move);
        // On a corner-checked route, a change of direction clears the remaining waypoints, so the
        // battler stops once it reaches this waypoint. The first segment after StopMove has a zero
        // last direction and never counts as a corner.
        if (_checkCorner && _lastdirection != Vector3.zero && _lastdirection != _movedirection)
        {
            ClearPath();
        }
    }

    /// <summary>
    /// True only when no waypoints remain, the battler is not moving, and its tile is marked
    /// IsEndPoint in the formation.
    /// </summary>
    public bool ReachEndTarget()
    {
        if (_pathes.Count == 0 && !Moving())
        {
            Point currentPoint = GetMapPoint();
            if (mapData.formation.Cells[currentPoint.x, currentPoint.y].IsEndPoint)
                return true;
        }
        return false;
    }

    //根据tile定位位置，根据需要调整位置偏差
    protected void UpdateOffset()
    {
        // For example, standing at x 1.8 on a tile centred at 2.0 gives _offsetX 0.2.
        Vector3 pos = GetFightPos();
        Point tile = mapData.GetMapPoint(pos);
        Vector3 center = mapData.GetTileCenter(tile.x, tile.y);
        _offsetX = center.x - pos.x;
        _offsetZ = center.z - pos.z;
    }

    //是否可以移动
    public virtual bool CanMove()
    {
        // Movement needs a positive speed, a direction, a state that allows moving, and no Unusual
        // condition that forbids it.
        if (move_speed() <= 0) return false;
        if (_movedirection == Vector3.zero) return false;
        if (state != null && !state.can_move()) return false;
        if (!Unusual.can_move()) return false;
        return true;
    }

    //检测tilePos,更新信息
    protected virtual void CheckTilePos()
    {
        // Only a change of tile updates the cache and wakes the battler AI, so a move within one
        // tile triggers nothing.
        Point p = GetMapPoint();
        if (!p.Equals(_tilePos))
        {
            _tilePos = p;
            _currIndex = p.x * mapData.DimensionY + p.y;
            GameMap.Instance.ActiveBattlerAI();
        }
    }

    public void ClearPath()
    {
        _pathes.Clear();
    }

    /// <summary>
    /// Zeroing both directions means the first segment of the next route never counts as a corner.
    /// aiCtrl must be set, because SetDirty is called on it without a check.
    /// </summary>
    protected void StopMove()
    {
        _movedirection = Vector3.zero;
        _lastdirection = Vector3.zero;
        ChangeState(EState.Idle);
        aiCtrl.SetDirty();
    }

    /// <summary>
    /// Requires both the Move state and a non-zero direction, so a battler switched into Stun
    /// mid-route reads as not moving.
    /// </summary>
    public bool Moving()
    {
        if (state.id != EState.Move || _movedirection == Vector3.zero)
            return false;
        return true;
    }

    /// <summary>
    /// Advances along _movedirection by speed * delta. A negative dot product between the direction
    /// and the vector from the new point to the target means the step passed the waypoint. The
    /// battler then snaps onto the waypoint and either continues to the next one or stops. The Y
    /// coordinate is always kept.
    /// </summary>
    public virtual void UpdateMove(float delta)
    {
        if (_dead)
            return;
        if (CanMove())
        {
            Vector3 dis = _movedirection * delta * move_speed();
            Vector3 newPoint = GetFightPos() + dis;
            transform.LookAt(newPoint);
            if (Vector3.Dot(_movedirection, _pathTarget - newPoint) < 0)
            {
                position = new Vector3(_pathTarget.x, position.y, _pathTarget.z);
                if (onChangePos != null)
                    onChangePos(this);
                if (_pathes.Count > 0)
                {
                    MoveNext();
                }
                else
                {
                    StopMove();
                }
            }
            else
            {
                position = new Vector3(newPoint.x, position.y, newPoint.z);
            }
            CheckTilePos();
        }
    }

    #endregion

    /// <summary>
    /// Flattens the position to Y = 0 so grid lookups and direction vectors ignore height.
    /// </summary>
    public Vector3 GetFightPos()
    {
        return new Vector3(position.x, 0, position.z);
    }
    //游戏逻辑死亡
    public virtual void Die()
    {
        // Enters Dead directly. ChangeState allows this even while _dying, and nothing can leave
        // Dead afterwards.
        ChangeState(EState.Dead);
    }

    /// <summary>
    /// Compares against the buff-adjusted maxHP(), not against the maxHp property that ChangeHP
    /// clamps to.
    /// </summary>
    public bool IsMaxHp()
    {
        return hp == maxHP();
    }


    #region Update
    /// <summary>
    /// Per-frame order is base logic, AI decisions, current state, skill timers, movement, buff
    /// expiry and HP regeneration. The state still updates after death, which lets State_Dead sink
    /// and destroy the body. The Unusual, onUpdate and head bar updates stop.
    /// </summary>
    public override void UpdateLogic(float deltaTime)
    {
        base.UpdateLogic(deltaTime);
        if (aiCtrl != null)
            aiCtrl.Update(deltaTime);
        if (state != null)
            state.update(Time.deltaTime);
        for (int i = 0; i < sortSkills.Count; i++)
        {
            sortSkills[i].Update(deltaTime);
        }
        UpdateMove(deltaTime);
        UpdateBuff(deltaTime);

        UpdateRecover(deltaTime);
        if (!_dead)
        {
            if (Unusual != null)
                Unusual.Update(deltaTime);
            if (onUpdate != null)
                onUpdate(this, deltaTime);
            if (headBar != null)
                headBar.Update(deltaTime);
        }

    }

    /// <summary>
    /// Heals once per hp_recover_interval and carries leftover time over. hp_recover is in
    /// thousandths of maxHP, so 5 with maxHP 2000 heals 10 per tick. Results below 1 truncate to 0,
    /// which ChangeHP ignores.
    /// </summary>
    protected virtual void UpdateRecover(float delta)
    {
        if (_dead)
            return;

        _recoverTime += delta;
        if (_recoverTime >= Data.Constant.hp_recover_interval)
        {
            _recoverTime -= Data.Constant.hp_recover_interval;
            float p = hp_recover() / 1000f;
            int recoverValue = (int)(maxHP() * p);
            ChangeHP(recoverValue);
        }

    }

    /// <summary>
    /// Releases Unusual, drops the state, detaches the AI, destroys the head bar and returns pooled
    /// effects before the base teardown runs.
    /// </summary>
    public override void OnDestroy()
    {
        if (Unusual != null)
        {
            Unusual.Release();
            Unusual = null;
        }
        if (state != null)
        {
            state = null;
        }
        if (aiCtrl != null)
        {
            aiCtrl.Release();
            aiCtrl.OnDettach(this);
            aiCtrl = null;
        }

        if (headBar != null)
        {
            headBar.OnDestroy();
            headBar = null;
        }
        // A battler destroyed before a fight view opened (the skill editor's have none) stops
        // waiting for it, or the next fight's view would give it a head bar.
        MessageCenter.RemoveMsgListener("fight", OnLoadFightPackageCompleted);
        mapData = null;
        RemoveAllEffect();
        base.OnDestroy();
    }
    #endregion

    #region Animation
    /// <summary>
    /// Plays the same animation state on every collected Animator; it does nothing before the model
    /// has loaded.
    /// </summary>
    public void PlayAnimation(string name, float normalTime = 0, int layer = 0)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].Play(name, layer, normalTime);
            }
        }
    }

    public void SetAnimatorParam(string name, float value)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].SetFloat(name, value);
            }
        }
    }

    public void SetAnimatorParam(string name, int value)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].SetInteger(name, value);
            }
        }
    }

    public void SetAnimatorParam(string name, bool value)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                animList[i].SetBool(name, value);
            }
        }
    }

    /// <summary>
    /// Speed 0 freezes and speed 1 resumes every Animator. PauseAnimator does the same with the
    /// opposite flag sense, and State_Frozen uses that one.
    /// </summary>
    public void SetAnimationState(bool isStop)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                if (isStop)
                    animList[i].speed = 0f;
                else
                    animList[i].speed = 1f;
            }
        }
    }
    public void PauseAnimator(bool pause = true)
    {
        if (animList != null && animList.Count > 0)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                if (pause)
                    animList[i].speed = 0f;
                else
                    animList[i].speed = 1f;
            }
        }
    }
    #endregion

    /// <summary>
    /// The setter stores any actor; the getter returns null when targetActor is not a GameBattler.
    /// </summary>
    public GameBattler target//the actor this battler is heading to atk
    {
        get { return targetActor as GameBattler; }
        set { targetActor = value; }
    }

    #region Skill

    /// <summary>
    /// Ignores ids already held or missing from SkillData. The normal attack gets its cooldown from
    /// attack_speed and an initial current cooldown. sortSkills stays in descending priority: a new
    /// skill goes before the first entry with lower priority, so equal priorities keep insertion
    /// order. For example, priorities 5 and 3 plus a new 4 give 5, 4, 3.
    /// </summary>
    public void AddSkill(int id, object args = null)
    {
        if (!skills.ContainsKey(id))
        {
            if (TinySkill.SkillData.Skill.ContainsKey(id))
            {
                TinySkill.Skill skill = new TinySkill.Skill();
                if (id == GetAttackID())
                {
                    skill.Init(id, true);
                    skill.InitCD(attack_speed());
                    skill.InitCurrentCD();
                }
                else
                {
                    skill.Init(id);
                }
                skills.Add(id, skill);
                if (sortSkills.Count == 0)
                { 
                    sortSkills.Add(skill);
                    return;
                }
                bool add = false;
                for (int i = 0; i < sortSkills.Count; i++)
                {
                    if (skill.data.priority > sortSkills[i].priority)
                    {
                        add = true;
                        sortSkills.Insert(i, skill);
                        break;
                    }
                }
                if (!add)
                {
                    sortSkills.Add(skill);
                }
            }
        }
    }

    /// <summary>
    /// Removes the skill from both collections so the per-frame update and the id lookup stay
    /// consistent.
    /// </summary>
    public void RemoveSkill(int id)
    {
        TinySkill.Skill skill = null;
        if(skills.TryGetValue(id,out skill))
        {
            skills.Remove(id);
            sortSkills.Remove(skill);
        }
    }

    public TinySkill.Skill GetNormalSkill()
    {
        int id = GetAttackID();
        TinySkill.Skill result = null;
        if (skills.TryGetValue(id, out result))
        {
            return result;
        }
        return null;
    }

    public TinySkill.Skill GetSkill(int id)
    {
        TinySkill.Skill result = null;
        if (skills.TryGetValue(id, out result))
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Fails when the skill is missing, still cooling down, or forbidden by the current state. A
    /// non-zero targetId also searches the map for an actor with that pid, stores the result in
    /// targetActor, and fails when none is found.
    /// </summary>
    public virtual bool CanUseSkill(int id, int targetId = 0)
    {
        TinySkill.Skill skill = null;

        if (!skills.TryGetValue(id, out skill))
            return false;

        if (skill.CD > 0)
            return false;
        if (!state.can_skill())
            return false;
        if (targetId != 0)
        {
            targetActor = GameMap.Instance.FindOne<GameActor>(v => v.pid == targetId);
            if (targetActor == null)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Restarts the cooldown before the effect runs. Normal attacks take the current attack_speed,
    /// so speed buffs apply from the next attack; other skills use ResetCD. Normal attacks enter
    /// Attack and other skills enter Skill, and each state owns the new Effect.
    /// </summary>
    public virtual bool UseSkill(int id, int targetId = 0)
    {
        if (!CanUseSkill(id, targetId))
            return false;
        TinySkill.Skill skill = skills[id];
        if (skill.isNormal)
            skill.InitCD(attack_speed());
        else
            skill.ResetCD();
        Effect effect = new Effect();
        effect.Init(this, skill);
        if (skill.isNormal)
            ChangeState(EState.Attack, effect);
        else
        {
            ChangeState(EState.Skill, effect);
        }
        return true;
    }

    private List<GameObject> effects = new List<GameObject>();


    /// <summary>
    /// Attaches an already created object and records it in effects so that RemoveAllEffect returns
    /// it later; a null object is rejected.
    /// </summary>
    public bool PlayEffect(GameObject obj, Vector3 pos, Transform parent)
    {
        if (obj != null)
        {
            obj.transform.localPosition = pos;
            obj.transform.parent = parent;
            effects.Add(obj);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Attaches the object to the named attach point under point when that child exists, otherwise
    /// to the battler's root, at zero local offset. Returns false before the model has loaded.
    /// </summary>
    public bool PlayEffect(GameObject obj, string footPoint)
    {
        if (obj != null)
        {
            if (this.point == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(footPoint) && this.gameObject != null && this.point.Find(footPoint) != null)
            {
                obj.transform.parent = this.point.Find(footPoint);
            }
            else if (this.gameObject != null)
            {
                obj.transform.parent = this.transform;
            }
            else
            {
                return false;
            }
            obj.transform.localPosition = Vector3.zero;
            effects.Add(obj);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Effects come from a pool named "Effect_" + path. If the pool is still initialising, the
    /// fetch waits for onPoolInitComplete. The PSReset name is set to path so that RemoveEffect and
    /// RemoveAllEffect can rebuild the pool key.
    /// </summary>
    public static void GetEffectGO(string path, System.Action<GameObject> result = null)
    {
        GameObjectPool goPool = Singleton<GameObjectPoolManager>.Instance.CreateObjectPool<GameObjectPool>("Effect_" + path, path);
        GameObject go = null;
        if (goPool.InitFinish)
        {
            go = Singleton<GameObjectPoolManager>.Instance.GetGameObject("Effect_" + path, Vector3.zero);
            go.GetComponent<PSReset>().name = path;
            if (result != null)
                result(go);
        }
        else
        {
            goPool.onPoolInitComplete += () =>
            {
                go = Singleton<GameObjectPoolManager>.Instance.GetGameObject("Effect_" + path, Vector3.zero);
                go.GetComponent<PSReset>().name = path;
                if (result != null)
                    result(go);
            };
        }
    }
    /// <summary>
    /// Uses the same attachment rules as the GameObject overload, but fetches the effect
    /// asynchronously. If point is not loaded yet the callback does nothing, and if gameObject is
    /// gone the object goes back to the pool. A time above zero schedules RemoveEffect once, on a
    /// timer keyed by path and pid.
    /// </summary>
    public void PlayEffect(string path, string footPoint, float time, float action_time = 0.05f, System.Action<GameBattler> onPlayEffectComplete = null)
    {
        GetEffectGO(path, (go) =>
        {
            if (go != null)
            {
                if (this.point == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(footPoint) && this.gameObject != null && this.point.Find(footPoint) != null)
                {
                    go.transform.parent = this.point.Find(footPoint);
                }
                else if (this.gameObject != null)
                {
                    go.transform.parent = this.transform;
                }
                else
                {
                    Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + path, go);
                    return ;
                }
                go.transform.localPosition = Vector3.zero;
                effects.Add(go);
                if (time > 0)
                    TimeManager.Instance.GetTimer("Effect_" + path + "_" + pid).RegistCallBack(time, 1, RemoveEffect, go);
                // The tween on a throwaway float acts as a delay, so onPlayEffectComplete fires
                // action_time after the effect is placed.
                float currentValue = 0;
                DOTween.To(() => currentValue, x => currentValue = x, 1, action_time).OnComplete(() =>
                {
                    if (onPlayEffectComplete != null)
                        onPlayEffectComplete(this);
                });
            }
        });
    }
    /// <summary>
    /// Places the effect in world space under the map's GameMap object (the fight's level object)
    /// instead of on the battler, so it does not follow the battler.
    /// </summary>
    public void PlayEffect(string path, Vector3 pos, float time, float action_time, System.Action<GameBattler> onPlayEffectComplete = null)
    {
        GetEffectGO(path, (go) =>
        {
            if (go != null)
            {
                // The removal timer and the completion delay work as in the attach-point overload;
                // the GameMap object is looked up on each call.
                go.transform.parent = GameObject.Find("GameMap").transform;
                go.transform.position = pos;
                effects.Add(go);
                if (time > 0)
                    TimeManager.Instance.GetTimer("Effect_" + path + "_" + pid).RegistCallBack(time, 1, RemoveEffect, go);
                float currentValue = 0;
                DOTween.To(() => currentValue, x => currentValue = x, 1, action_time).OnComplete(() =>
                {
                    if (onPlayEffectComplete != null)
                        onPlayEffectComplete(this);
                });
            }
        });
    }

    public abstract int GetAttackID();

    #endregion

    #region Buff

    protected bool HasBuff(int id)
    {
        for (int i = 0; i < _allBuff.Count; i++)
        {
            if (_allBuff[i].id == id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 不要外部私自调用。
    /// </summary>
    public void ActualAddBuff(int id,GameBattler user = null)
    {
        // Filters run in this order: unknown config, debuffs blocked by Unusual or by any held
        // buff, a resisted unusual state, the same id already held, and then the same type. A
        // higher-priority buff replaces the first held buff of its type; equal or lower priority
        // is rejected.
        config_buff cfg = Data.GetBuff(id);

        if (cfg == null)
            return;

        if (cfg.is_debuff == 1)
        {
            if (!Unusual.can_debuff())
                return;
            for (int i = 0; i < _allBuff.Count; i++)
            {
                if (!_allBuff[i].can_debuff())
                    return;
            }
        }

        if (cfg.unusual > 0)
        {
            if (HasResistState(cfg.unusual))
                return;
        }

        if (HasBuff(id))
            return;

        int type = cfg.type;
        int priority = cfg.priority;
        for (int i = 0; i < _allBuff.Count; i++)
        {
            if (_allBuff[i].data.type == type)
            {
                if (priority > _allBuff[i].data.priority)
                {
                    RemoveBuff(_allBuff[i].id);
                    break;
                }
                else
                {
                    return;
                }
            }
        }

        // A buff is added while the list holds at most max_buff entries. The applier defaults to
        // this battler, and a positive unusual value also starts that condition in Unusual for the
        // buff's configured time.
        if (_allBuff.Count <= Data.Constant.max_buff)
        {
            Buff buff = new Buff();
            buff.on_add(user == null ? this : user, this, id);
            _allBuff.Add(buff);
            if (cfg.unusual > 0)
            {
                Unusual.AddUnusual(cfg.unusual, cfg.time);
            }
            if (onAddBuff != null)
                onAddBuff(buff);
        }
    }

    /// <summary>
    /// Entry point for buffs: heroes hand the id to AddTeamBuff, and every other battler goes
    /// straight to ActualAddBuff.
    /// </summary>
    public void AddBuff(int id, GameBattler user = null)
    {
        if (this is BattleHero) //给队长添加buff
        {
            (this as BattleHero).AddTeamBuff(id, user);
        }
        else
        {
            ActualAddBuff(id,user);
        }

    }

    protected Buff GetBuff(int id)
    {
        for (int i = 0; i < _allBuff.Count; i++)
        {
            if (_allBuff[i].id == id)
            {
                return _allBuff[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Removes only the first buff with this id, after its on_removed and onRemoveBuff have run.
    /// </summary>
    public void RemoveBuff(int id)
    {
        Buff _buff = GetBuff(id);
        if (_buff != null)
        {
            _buff.on_removed();
            if (onRemoveBuff != null)
                onRemoveBuff(_buff);
            _allBuff.Remove(_buff);

        }
    }

    /// <summary>
    /// Works on a copy of _allBuff, because a buff's update may add or remove buffs, and collects
    /// expired ids to remove after the loop. Only buffs whose configured time is positive count
    /// down; the others last until removed explicitly.
    /// </summary>
    protected void UpdateBuff(float deltaTime)
    {
        if (_dead)
            return;

        if (_allBuff.Count > 0)
        {
            update_buff_list.Clear();
            update_buff_list.AddRange(_allBuff);
            removed_buff.Clear();

            for (int i = 0; i < update_buff_list.Count; i++)
            {
                Buff b = update_buff_list[i];
                b.update(deltaTime);
                if (b.data.time > 0)
                {
                    b.time -= deltaTime;
                    if (b.time <= 0)
                    {
                        removed_buff.Add(b.id);
                    }
                }
            }

            for (int i = 0; i < removed_buff.Count; i++)
            {
                RemoveBuff(removed_buff[i]);
            }
        }
    }

    public bool HasBuffOfType(int type)
    {
        for (int i = 0; i < _allBuff.Count; i++)
        {
            if (_allBuff[i].data.type == type)
                return true;
        }
        return false;
    }

    #endregion
    #region Attack
    /// <summary>
    /// 应用伤害
    /// </summary>
    /// <param name="dmg"></param>
    /// <returns></returns>
    public void ApplyDamage(GameBattler battler, int dmg, TinySkill.EAttackType eAttackType = TinySkill.EAttackType.NoType, bool isCrit = false)
    {
        // Dying or dead battlers take no damage. A non-pivot hero passes the hit on to its pivot,
        // so the damage lands there, and isCrit is not forwarded.
        if (_dead || _dying)
            return;

        if(this is BattleHero && !(this as BattleHero).IsPovit)
        {
            (this as BattleHero).Povit.ApplyDamage(battler, dmg, eAttackType);
            return;
        }

        // Order of effects: the floating number and onDamage use the raw damage, and then the
        // attacker's onAttackOther fires for normal attacks. After that the attacker's passive
        // bonuses are added, HP is reduced, and onAttack receives the final amount. Zero or
        // negative damage does nothing.
        if (dmg > 0)
        {
            var fightView = PresenterMgr.Instance.GetView("fight") as FightView;
            if (fightView != null && fightView.State == ViewState.Open)
            {
                fightView.ShowDamageAni(dmg, this.transform.position, isCrit);
            }

            if(onDamage != null)
            {
                onDamage.Invoke(this,dmg);
            }

            if(eAttackType == TinySkill.EAttackType.NormalAttack && battler != null && battler.onAttackOther != null)
            {
                battler.onAttackOther(battler, this);
            }

            dmg += ExtraDamage(battler, dmg);

            ChangeHP(-dmg, battler);

            if (eAttackType == TinySkill.EAttackType.NormalAttack && battler != null && battler.onAttack != null)
            {
                battler.onAttack(battler,dmg);
            }
        }
    }

    /// <summary>
    /// Sums the bonuses of every passive on the attacker; with no attacker the bonus is 0.
    /// </summary>
    protected virtual int ExtraDamage(GameBattler user, int damage)
    {
        int r = 0;

        if (user != null)
        {
            for (int i = 0; i < user.allPassiveSkill.Count; i++)
            {
                r += user.allPassiveSkill[i].GetExtraDamage(this, damage);
            }
        }

        return r;
    }


    //打闪避攻击
    public void MissDamage()
    {
        // Shows a zero-damage number for a dodge, and only while the fight view is open; HP is not
        // touched.
        var fightView = PresenterMgr.Instance.GetView("fight") as FightView;
        if (fightView != null && fightView.State == ViewState.Open)
        {
            fightView.ShowDamageAni(0, this.transform.position, false);
        }
    }
    /// <summary>
    /// Ordinary enemies show their bar only once damaged, while bosses and all other battlers
    /// always show it.
    /// </summary>
    public void UpdateHeadInfo()
    {
        if (this is GameEnemy)
        {
            if ((this as GameEnemy).EnemyCfg.is_boss != 1)
            {
                if (headBar != null && hp != maxHp)
                {
                    headBar.ShowOrHideBar(true);
                    headBar.SetHp(hp, maxHp);
                }
            }
            else
            {
                if (headBar != null)
                {
                    headBar.ShowOrHideBar(true);
                    headBar.SetHp(hp, maxHp);
                }
            }
        }
        else
        {
            if (headBar != null)
            {
                headBar.ShowOrHideBar(true);
                headBar.SetHp(hp, maxHp);
            }
        }

    }

    /// <summary>
    /// Returns cell offsets relative to the battler's tile. Full-screen skills list every cell, so
    /// at tile (1, 2) the cell (3, 2) becomes (2, 0). Otherwise a skill's TroopID selects a range
    /// table, and after that the hero or enemy defaults apply.
    /// </summary>
    public List<Vector2Int> GetSkillAttackRange(int skillId)
    {
        var skill = skills[skillId];
        if (skill != null)
        {
            if (skill.data.isAllScreen) // 判断是不是全屏技能
            {
                List<Vector2Int> vs = new List<Vector2Int>();
                for (int i = 0; i < mapData.DimensionX; i++)
                {
                    for (int j = 0; j < mapData.DimensionY; j++)
                    {
                        vs.Add(new Vector2Int(mapData.formation.Cells[i, j].hvIndex.x - _tilePos.x, mapData.formation.Cells[i, j].hvIndex.y - _tilePos.y));
                    }
                }
                return vs;
            }
            else if (skill.TroopID > 0) //是否包含攻击范围表ID
            {
                return Data.GetAttackRange(skill.TroopID);
            }
            else if (this is BattleHero) //判断主角
            {
                var battleHero = this as BattleHero;
                return Data.GetHeroAttackRange(battleHero._data.id, battleHero._data.level, battleHero.troopsIndex);
            }
            else if (this is GameEnemy) //判断怪物
            {
                return Data.GetEnemyAttackRange((this as GameEnemy).EnemyCfg.id);
            }
        }
        return null;
    }
    #endregion
    /// <summary>
    /// Plays the configured effect only when it names an attach point, using the default completion
    /// delay.
    /// </summary>
    public void ShowEffect(int effect_id)
    {
        config_effect cfg_e = Data.GetEffect(effect_id);
        if (cfg_e != null)
        {
            if (!string.IsNullOrEmpty(cfg_e.eff_point))
            {
                PlayEffect(cfg_e.eff_path, cfg_e.eff_point, cfg_e.eff_time);
            }
        }
    }

    public void SetCurSkill(int id)
    {
        this._curSkillId = id;
    }

    public void ShowStarLvFlag(bool isShow)
    {
    }


    /// <summary>
    /// Clears the cached targets on every skill in the priority list.
    /// </summary>
    public void ResetLocalSkillTarget()
    {
        for (int i = 0; i < sortSkills.Count; i++)
        {
            sortSkills[i].ClearTargets();
        }
    }

    /// <summary>
    /// Resets each tracked object and returns it to its pool. Exceptions are swallowed per entry so
    /// the remaining entries are still processed, and the list is cleared at the end. Objects
    /// without PSReset are only dropped from the list.
    /// </summary>
    public void RemoveAllEffect()
    {
        if (effects.Count > 0)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                try
                {
                    var go = effects[i];
                    var ps = go.GetComponent<PSReset>();
                    if (ps != null)
                    {
                        ps.Reset();
                        Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + ps.name, go);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            effects.Clear();
        }
    }

    /// <summary>
    /// Used as the timer callback. Objects not tracked in effects, such as ones already returned by
    /// RemoveAllEffect, are ignored.
    /// </summary>
    public void RemoveEffect(object obj)
    {
        GameObject go = obj as GameObject;
        if (go != null && effects.Contains(go))
        {
            var ps = go.GetComponent<PSReset>();
            if (ps != null)
            {
                ps.Reset();
                Singleton<GameObjectPoolManager>.Instance.RemoveGameObject("Effect_" + ps.name, go);
            }
            effects.Remove(go);
        }
    }
    #region FSM
    /// <summary>
    /// Attack and Skill need an Effect in args[0], while Born, Frozen and Stun take an optional
    /// float duration. A state without a case returns null, and ChangeState stores that null.
    /// </summary>
    protected virtual BattlerState CreateState(EState newState, params object[] args)
    {
        BattlerState s = null;
        switch (newState)
        {
            case EState.Idle:
                s = new State_Idle();
                break;
            case EState.Dead:
                s = new State_Dead();
                break;
            case EState.Attack:
                s = new State_Attack(args[0] as Effect);
                break;
            case EState.AttackCD:
                s = new State_AttackCd();
                break;
            case EState.Skill:
                s = new State_UseSkill(args[0] as Effect);
                break;
            case EState.Born:
                s = new State_Born(args);
                break;
            case EState.Move:
                s = new State_Move();
                break;
            case EState.Dying:
                s = new State_Dying();
                break;
            case EState.Frozen:
                s = new State_Frozen(args);
                break;
            case EState.Stun:
                s = new State_Stun(args);
                break;
            case EState.Appear:
                s = new State_Appear();
                break;
        }
        return s;
    }

    /// <summary>
    /// Rules: Dead is final, and while _dying only Dead is accepted. Re-entering the current state
    /// calls reset with the new args instead of rebuilding it, so a repeated Stun or Frozen
    /// replaces the remaining time. The old state's on_leave runs before the new state is created
    /// and entered.
    /// </summary>
    public void ChangeState(EState newState, params object[] args)
    {
        if (state != null && state.id == EState.Dead)
            return;
        if (_dying && newState != EState.Dead)
            return;
        if (state != null && state.id == newState)
        {
            state.reset(args);
            return;
        }
        if (state != null)
            state.on_leave();
        state = CreateState(newState, args);
        if (state != null)
        {
            // id is assigned before on_enter because on_enter may call ChangeState again, as
            // State_Dying does through Die.
            state.id = newState;
            state.on_enter(this);
        }
    }

    /// <summary>
    /// Base state: it forbids moving and skills by default and counts the time spent in the state.
    /// </summary>
    public class BattlerState
    {
        public EState id;
        protected GameBattler _owner;
        protected object[] args1;
        public float time;
        public virtual void on_enter(GameBattler bt)
        {
            _owner = bt;
        }
        public virtual void update(float deltaTime)
        {
            time += deltaTime;
        }

        public virtual void on_leave()
        {

        }

        public virtual bool can_move()
        {
            return false;
        }

        public virtual bool can_skill()
        {
            return false;
        }

        public virtual void reset(object[] objs)
        {

        }
    }


    /// <summary>
    /// Waits for the float in args[0], or 0 when it is absent, and then goes Idle; no skills or
    /// movement are allowed meanwhile.
    /// </summary>
    public class State_Born : BattlerState
    {
        float born_ani_time = 0f;
        private float _time = 0f;
        private GameObject effect;

        public State_Born(object[] args)
        {
            if (args.Length != 0 && args[0].GetType() == typeof(float))
            {
                born_ani_time = (float)args[0];
            }
        }

        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            _time += deltaTime;
            if (_time >= born_ani_time)
            {
                _owner.ChangeState(EState.Idle);
            }
        }

        public override bool can_skill()
        {
            return false;
        }

        public override bool can_move()
        {
            return false;
        }
    }

    /// <summary>
    /// Allows moving and skills. For a hero flagged isRotation, it turns the hero toward world +Z
    /// at about 1080 degrees per second.
    /// </summary>
    public class State_Idle : BattlerState
    {
        Quaternion raw_rotation;//原本的转向
        Quaternion lookat_rotation;//要转向的角度
        private float lerp_tm = 0f;//[0, 1]插值参数
        private float per_second_rotate = 720f * 1.5f;
        private float lerp_speed = 60f; //per_second_rotate / lerp_rotate_angle;这个角度是GetComponent<Transform>().rotation的插值

        Transform m_trans;
        GameBattler m_owner;

        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            m_owner = bt;
            m_trans = bt.transform;
            Init_Rotate();
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            if (_owner is BattleHero)
            {
                if (_owner.isRotation)
                    Rotate_Func(deltaTime);
            }
        }

        public override bool can_skill()
        {
            return true;
        }

        public override bool can_move()
        {
            return true;
        }

        #region 转向
        /// <summary>
        /// Finds the +Z facing with a temporary LookAt and then restores the rotation. lerp_speed
        /// is the share of the turn done per second, so a 90-degree turn gives 1080 / 90 = 12,
        /// about 0.083 s. A zero-degree turn gives an infinite speed, so the first update snaps.
        /// </summary>
        private void Init_Rotate()
        {
            raw_rotation = m_trans.rotation;
            m_trans.LookAt(m_trans.position + new Vector3(0, 0, 0.1f));
            lookat_rotation = m_trans.rotation;
            m_trans.rotation = raw_rotation;

            float degrees = Quaternion.Angle(raw_rotation, lookat_rotation);
            lerp_speed = per_second_rotate / degrees;
            lerp_tm = 0f;
        }

        /// <summary>
        /// Lerp clamps lerp_tm to 1, and reaching 1 clears isRotation, so later Idle updates stop
        /// turning.
        /// </summary>
        private void Rotate_Func(float deltaTime)
        {
            lerp_tm += deltaTime * lerp_speed;
            m_trans.rotation = Quaternion.Lerp(raw_rotation, lookat_rotation, lerp_tm);
            if (lerp_tm >= 1f)
            {
                m_trans.rotation = lookat_rotation;
                m_owner.isRotation = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Plays the move animation and permits movement; UpdateMove does the actual stepping.
    /// </summary>
    public class State_Move : BattlerState
    {
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            _owner.PlayAnimation("move");
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
        }

        public override bool can_move()
        {
            return true;
        }

        public override bool can_skill()
        {
            return true;
        }
    }

    /// <summary>
    /// Plays the appear animation; movement is allowed but skills are not.
    /// </summary>
    public class State_Appear : BattlerState
    {
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            _owner.PlayAnimation("appear");
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
        }

        public override bool can_move()
        {
            return true;
        }

        public override bool can_skill()
        {
            return false;
        }

    }

    /// <summary>
    /// Runs a normal attack's Effect on each update and switches to AttackCD when the effect
    /// reports completion. Zero HP here without _dying set forces Dying.
    /// </summary>
    public class State_Attack : BattlerState
    {
        private Effect _effect;

        public Effect effect { get { return _effect; } }

        public TinySkill.Skill skill { get { return effect.skill; } }

        public override bool can_move()
        {
            return false;
        }

        public override bool can_skill()
        {
            return true;
        }


        public State_Attack(Effect ef)
        {
            _effect = ef;
        }

        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
        }

        public override void on_leave()
        {
            base.on_leave();
            if (_effect != null)
            {
                _effect = null;
            }

        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            if (_owner.hp == 0 && !_owner._dying)
            {
                _owner.ChangeState(EState.Dying);
                return;
            }
            if (effect != null)
            {
                if (effect.Update(deltaTime))
                {
                    _owner.ChangeState(EState.AttackCD);
                }
            }
        }
    }


    /// <summary>
    /// Its update never leaves the state by itself; a later UseSkill, which can_skill allows, or
    /// another ChangeState does.
    /// </summary>
    public class State_AttackCd : BattlerState
    {
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
        }

        public override bool can_skill()
        {
            return true;
        }

        public override bool can_move()
        {
            return false;
        }
    }

    /// <summary>
    /// Forbids new skills while the effect runs. When the effect finishes, a dying owner dies,
    /// which is how a deathrattle skill ends. Otherwise, if the owner is still in Skill state, it
    /// returns to Idle and plays idle.
    /// </summary>
    public class State_UseSkill : BattlerState
    {
        private Effect _effect;

        public Effect effect { get { return _effect; } }
        public TinySkill.Skill skill { get { return effect.skill; } }

        public override bool can_move()
        {
            return false;
        }

        public override bool can_skill()
        {
            return false;
        }

        public State_UseSkill(Effect ef)
        {
            _effect = ef;
        }

        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            bt.PlayAnimation("skill");
        }

        public override void on_leave()
        {
            base.on_leave();
            if (_effect != null)
            {
                _effect = null;
            }

        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            if (_owner.hp == 0 && !_owner._dying)
            {
                _owner.ChangeState(EState.Dying);
                return;
            }
            if (effect != null)
            {
                if (effect.Update(deltaTime))
                {
                    _effect = null;
                    if (_owner._dying)
                    {
                        _owner.Die();
                        return;
                    }
                }
            }

            // Without the state check, a state that the effect itself switched to during its
            // update would be overwritten with Idle.
            if (_effect == null && _owner != null && _owner.state.id == EState.Skill)
            {
                _owner.ChangeState(EState.Idle);
                _owner.PlayAnimation("idle");
            }
        }
    }
    /// <summary>
    /// Picks the first deathrattle skill in sortSkills order, highest priority first. Without one,
    /// Die runs at once. With one, the AI picks its target and the skill is cast. _dying is set
    /// only afterwards, so the Skill and Dead transitions made inside on_enter still pass
    /// ChangeState's _dying check.
    /// </summary>
    public class State_Dying : BattlerState
    {
        private float cur_time = 0;
        private GameBattler owner;
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            owner = bt;
            owner.ShowOrHideHeadBar(false);
            bool isBoom = true;
            int skillId = 0;
            if (bt.sortSkills.Count > 0)
            {
                for (int i = 0; i < bt.sortSkills.Count; i++)
                {
                    if (bt.sortSkills[i].data.isDeathrattle)
                    {
                        isBoom = false;
                        skillId = bt.sortSkills[i].data.id;
                        break;
                    }
                }
            }
            if (isBoom)
            {
                bt.Die();
            }
            else
            {
                cur_time = 0;
                bt.aiCtrl.SelectSkillTarget(skillId);
                if (bt.UseSkill(skillId))
                    bt.SetCurSkill(0);
            }
            owner._dying = true;
        }

        public override void on_leave()
        {
            base.on_leave();
        }
        public override void update(float deltaTime)
        {
            base.update(deltaTime);
        }

        public override bool can_skill()
        {
            return true;
        }
    }

    /// <summary>
    /// Hides parts through BattleDeadAnim if the model has one, clears conditions and effects,
    /// plays die, sets _dead and fires onDead. Heroes and wall deaths are destroyed immediately,
    /// while others stay and sink. An enemy's dead_drop_time with two or more values overrides the
    /// drop and destroy times.
    /// </summary>
    public class State_Dead : BattlerState
    {
        float drop_time = 0.9f;
        float destroy_time = 1.8f;
        private float _time = 0;
        private GameBattler owner;
        Vector3 pos;
        private bool isStartDrop = false;
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            owner = bt;
            var visible = (owner.model.GetComponent<BattleDeadAnim>());

            if (visible != null)
                visible.HideObj();
            owner.Unusual.RemoveAll();
            owner.RemoveAllEffect();
            bt.PlayAnimation("die");
            pos = owner.transform.localPosition;
            owner._dead = true;
            if (owner.onDead != null)
                owner.onDead(owner);
            if (owner is BattleHero || owner.isDeadForWall)
            {
                ObjectMgr.Destroy(owner);
                GameMap.Instance.RemoveActor(owner);
            }
            if (owner is GameEnemy && (owner as GameEnemy).EnemyCfg.dead_drop_time != null && (owner as GameEnemy).EnemyCfg.dead_drop_time.Length > 1)
            {
                drop_time = (owner as GameEnemy).EnemyCfg.dead_drop_time[0];
                destroy_time = (owner as GameEnemy).EnemyCfg.dead_drop_time[1];
            }
        }

        public override void on_leave()
        {
            base.on_leave();
        }
        /// <summary>
        /// Before drop_time the body sits 0.02 below its entry position. After drop_time, pos
        /// follows the body, so it sinks 0.02 per update until destroy_time, when it is destroyed
        /// and removed from the map.
        /// </summary>
        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            if (!owner.isDeadForWall)
            {
                _time += deltaTime;
                owner.transform.localPosition = new Vector3(pos.x, pos.y - 0.02f, pos.z);
                if (_time >= drop_time)
                {
                    isStartDrop = true;
                }
                if (isStartDrop)
                {
                    pos = owner.transform.localPosition;
                    if (_time >= destroy_time)
                    {
                        ObjectMgr.Destroy(owner);
                        GameMap.Instance.RemoveActor(owner);
                        _time = 0;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Freezes the animators for the float duration and returns to Idle when the time runs out;
    /// on_leave always resumes them.
    /// </summary>
    public class State_Frozen : BattlerState
    {
        private float _time = 0f;

        public State_Frozen(object[] args)
        {
            if (args.Length != 0 && args[0].GetType() == typeof(float))
            {
                _time = (float)args[0];
            }
        }

        /// <summary>
        /// A zero or missing duration pauses nothing, and the first update returns to Idle.
        /// </summary>
        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            if (_time > 0)
            {
                _owner.PauseAnimator();
            }
        }

        public override void on_leave()
        {
            base.on_leave();
            _owner.PauseAnimator(false);
        }

        /// <summary>
        /// A repeated freeze sets the remaining time to the new value rather than adding to it.
        /// </summary>
        public override void reset(object[] objs)
        {
            base.reset(objs);
            if (objs.Length != 0 && objs[0].GetType() == typeof(float))
            {
                _time = (float)objs[0];
            }
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            _time -= deltaTime;
            if (_time <= 0f)
            {
                _owner.ChangeState(EState.Idle);
            }
        }
    }

    /// <summary>
    /// Works like Frozen but plays the stun animation instead of pausing the animators; reset
    /// likewise replaces the remaining time.
    /// </summary>
    public class State_Stun : BattlerState
    {
        private float _time = 0f;

        public State_Stun(object[] args)
        {
            if (args.Length != 0 && args[0].GetType() == typeof(float))
            {
                _time = (float)args[0];
            }
        }

        public override void on_enter(GameBattler bt)
        {
            base.on_enter(bt);
            if (_time > 0)
            {
                bt.PlayAnimation("stun");
            }
        }

        public override void on_leave()
        {
            base.on_leave();
        }

        public override void reset(object[] objs)
        {
            base.reset(objs);
            if (objs.Length != 0 && objs[0].GetType() == typeof(float))
            {
                _time = (float)objs[0];
            }
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            _time -= deltaTime;
            if (_time <= 0f)
            {
                _owner.ChangeState(EState.Idle);
            }
        }
    }
    #endregion

}
