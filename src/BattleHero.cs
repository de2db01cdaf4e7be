/*
 * Represents a player's placed hero on the tile map. A hero is either a pivot, which leads a
 * troop, or a member that forwards team-wide requests to its pivot. The pivot's children list
 * holds the whole troop, itself first. Through that list the pivot claims, frees and moves the map
 * tiles of every member, shares one HP pool, raises star level, spreads team buffs and clears the
 * troop when it dies. InitData must run before placement, because it sets _data, troopsIndex and
 * the pivot flag that Init and SetTilePosIndex read.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using Fighting.PathFind;
using UnityEngine;
public class BattleHero : GameBattler
{
    public config_card_unit _data;

    private table_game_hero data;

    private config_card _card;

    private List<BattleHero> children = new List<BattleHero>();

    

    /// <summary>
    /// Not read anywhere in this class; attack range is tracked through AttackRangeId instead.
    /// </summary>
    private List<int> _attackRange = new List<int>();
    /// <summary>
    /// Tiles the hero covers besides _tilePos when its troop occupies more than one tile;
    /// SetTilePosIndex rebuilds it on every placement.
    /// </summary>
    public List<Point> extraTiles = new List<Point>();
    private Material mat;

    private BattlePlayer _player;

    private int star_lv;
    
    private bool isPovit = false;
    private BattleHero povit = null;


    private int _hp;
    private int _maxHp;

    public bool isDragState = false;

    public int AttackRangeId;

    /// <summary>
    /// Filled only on a pivot: a zero offset for the pivot itself, then one x/y pair per troop
    /// member from the troop table.
    /// </summary>
    private List<Int32[]> PosBlock = new List<Int32[]>();

    /// <summary>
    /// Scratch list reused by HoldingPoints, so each call overwrites the contents returned by the
    /// previous call.
    /// </summary>
    private List<Point> AllPos = new List<Point>();


    protected override float attack_range
    {
        get { return 1; }
    }


    public BattlePlayer OwnerPlayer
    {
        get { return _player; }
    }

    public override int base_miss_ratio
    {
        get { return 0; }
    }


    public int StartLv
    {
        get { return star_lv; }
    }


    public bool IsPovit
    {
        get { return isPovit; }
    }


    public BattleHero Povit
    {
        get
        {
            return povit;
        }
    }

    public List<int[]> GetPosBlock()
    {
        return PosBlock;
    }

    public override int hp
    {
        get { return _hp; }
        set { _hp = value; }
    }

    public override int maxHp
    {
        get { return _maxHp; }
        set { _maxHp = value; }
    }

   

    /// <summary>
    /// Returns the main tile followed by every extra tile, in one shared list instance that callers
    /// should not keep across calls.
    /// </summary>
    public override List<Point> HoldingPoints()
    {
        AllPos.Clear();
        AllPos.Add(_tilePos);
        foreach (var p in extraTiles)
        {
            AllPos.Add(p);
        }
        return AllPos;
    }

    public override bool HoldMapPoint(Point p)
    {
        if (_tilePos == p)
            return true;
        for (int i = 0; i < extraTiles.Count; i++)
        {
            if (extraTiles[i] == p)
                return true;
        }

        return false;
    }

    public void AddKillEnemy(int id)
    {
        if (_player != null)
        {
            _player.AddKillEnemy(id);
        }
    }

    public void SetPovit(BattleHero h)
    {
        povit = h;
    }


    public List<BattleHero> AllChildren
    {
        get { return this.children; }
    }

    /// <summary>
    /// Membership is decided by pid equality rather than by reference; a null hero or an empty
    /// troop gives false.
    /// </summary>
    public bool IsChildren(BattleHero hero)
    {
        if (hero != null && children != null && children.Count > 0)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (hero.pid == children[i].pid)
                {
                    return true;
                }
            }
        }

        return false;
    }


    public bool IsLocalHero
    {
        get { return this._player.isLocalPlayer; }
    }



    /// <summary>
    /// The model loads through a callback, so base.Init and the fields set after it may already
    /// have run when the model, animators, material and hit point are assigned.
    /// </summary>
    public override void Init(table_game_actor actorData)
    {
        gameObject = actorData.gameObject;
        data = actorData as table_game_hero;
        star_lv = 1;

        // Adds the normal attack, then ExcSkill adds every skill unlocked at star 1, since star_lv
        // has just been reset to 1.
        AddSkill(_data.normal_att);
        ExcSkill();

        _card = Data.Cards[_data.id];
        ResMgr.Instance.LoadGameObject(_card.model, new Action<GameObject>((obj) =>
        {
            obj.transform.localPosition = Vector3.zero;
            model = obj;
            animList = new List<Animator>();
            foreach (var tran in model.GetComponentsInChildren<Transform>())
            {
                Animator anim = tran.GetComponent<Animator>();
                if (anim != null) animList.Add(anim);
            }

            // Assumes the model has a SkinnedMeshRenderer; .material gives a per-renderer copy, so
            // the hit flash affects only this hero. Pooled heroes are inactive when their model
            // arrives, so inactive children are searched too.
            mat = model.GetComponentInChildren<SkinnedMeshRenderer>(true).material;
            point = model.transform.Find("point");
           
            // Only heroes created as battlers get the drop-in animation, spawn effect, AI
            // controller and star-level effect; other instances get the model alone.
            if (isBattler)
            {
                ChangeState(EState.Born, 0.5f);

                PlayAnimation("drop", 0);

                ShowEffect(19000001);

                SetAIController(new AIController());
                aiCtrl.SetAI(this._data.ai_id);

                GameBattler.GetEffectGO(Data.AllEffects[19000043].eff_path, new Action<GameObject>(eff =>
                {
                    startLvEffect = eff;
                    // The star-level effect is created hidden; ShowStarLvEffect(true) reveals it
                    // later.
                    ShowStarLvEffect(false);
                    PlayEffect(eff, new Vector3(transform.position.x, 0, transform.position.z), transform.parent);
                }));
            }
        }), transform);

        base.Init(data);

        aType = ActorType.Hero;

        isDragState = false;

    }

    /// <summary>
    /// A hit on the pivot makes each troop member, the pivot included, flash its material.
    /// </summary>
    public override void OnLoseHP()
    {
        base.OnLoseHP();
        for (int i = 0; i < children.Count; i++)
        {
            children[i].JudgeMat();
        }
    }

    /// <summary>
    /// Starts a flash only when none is running and the shader value has returned to 0, so repeated
    /// hits during a flash do not restart it.
    /// </summary>
    public void JudgeMat()
    {
        if (mat != null && !matFlag)
        {
            if (mat.GetFloat("_HitColorint") == 0)
            {
                matFlag = true;
                matDirection = 1;
                this.shakeTime = 0;
            }
        }
    }

    /// <summary>
    /// Moves _HitColorint at 10 units per second. At a delta of 0.02 it rises 0.2 per frame,
    /// reaches 1 after five frames, and stays there until matTime has built up 0.05 s. It then
    /// falls back to 0. Each return to 0 counts one pulse, and after two pulses the flash stops.
    /// </summary>
    private void UpdateMat(float delta)
    {
        if (matFlag && mat != null)
        {
            float _num = mat.GetFloat("_HitColorint");
            _num += delta * 10 * matDirection;
            if (_num >= 1)
            {
                _num = 1;
                matTime += delta;
                if (matTime >= 0.05f)
                {
                    matDirection = -1;
                }
            }

            if (_num <= 0)
            {
                _num = 0;
                matTime = 0;
                this.shakeTime += 1;
                if (shakeTime >= 2)
                {
                    matFlag = false;
                    shakeTime = 0;
                }
                else
                {
                    matDirection = 1;
                }
            }

            mat.SetFloat("_HitColorint", _num);
        }
    }

    float matDirection = 1;
    private bool matFlag;
    private float matTime;
    private int shakeTime = 0;

    public override int GetAttackID()
    {
        return _data.normal_att;
    }

    /// <summary>
    /// Sums maxHP() over every troop member. An empty children list, as on a non-pivot, gives 0.
    /// </summary>
    public int MaxHp()
    {
        int hp = 0;
        for (int i = 0; i < AllChildren.Count; i++)
        {
            hp += AllChildren[i].maxHP();
        }

        return hp;
    }

    /// <summary>
    /// A member passes the buff to its pivot; the pivot applies it to each member, itself included.
    /// A member with no pivot drops the buff.
    /// </summary>
    public void AddTeamBuff(int buffid, GameBattler user = null)
    {
        if (!IsPovit)
        {
            if (Povit != null)
                Povit.AddTeamBuff(buffid, user);
        }
        else
        {
            for (int i = 0; i < AllChildren.Count; i++)
            {
                AllChildren[i].ActualAddBuff(buffid , user); 
            }
        }
    }

    public void ChangeLocalDragState(bool isDrag)
    {
        this.isDragState = isDrag;
    }



    /// <summary>
    /// Routed through the pivot so the whole troop switches drag state together; only
    /// ChangeLocalDragState sets a single hero.
    /// </summary>
    public void ChangeDragState(bool isDrag)
    {
        if (isPovit)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].ChangeLocalDragState(isDrag);
            }
        }
        else
        {
            if (povit != null)
            {
                povit.ChangeDragState(isDrag);
            }
        }
    }


    /// <summary>
    /// A pivot returns a new list of its members. A member returns its pivot's list, and a hero
    /// with no pivot gets null.
    /// </summary>
    public override List<GameBattler> GetTeam()
    {
        if (IsPovit)
        {
            List<GameBattler> list = new List<GameBattler>();
            foreach (var h in AllChildren)
            {
                list.Add(h);
            }

            return list;
        }
        else
        {
            if (this.Povit != null)
                return this.povit.GetTeam();
        }

        return null;
    }

    public void Owned(BattlePlayer p)
    {
        _player = p;
    }


    /// <summary>
    /// For a pivot, the hero adds itself as the first child before Init runs, and PosBlock gets its
    /// own zero offset followed by each troop member's offset. With no att_target configured, the
    /// hero targets army types 0 and 1.
    /// </summary>
    public void InitData(table_game_actor data, config_card_unit _hero , int troopsIndex,   int _level , MapData mapData,  bool isBattler  , bool _isPovit = false)
    {
        _data = _hero;
        level = _level;
        this.isBattler = isBattler;
        SetArmyType(0);
        if (_data.att_target == null || _data.att_target.Length == 0)
        {
            AddArmyTarget(0);
            AddArmyTarget(1);
        }
        else
        {
            for (int i = 0; i < _data.att_target.Length; i++)
            {
                AddArmyTarget(_data.att_target[i]);
            }
        }

        // When the attribute id is missing, TryGetValue leaves att_template at its default value.
        Data.Attributes.TryGetValue(_data.attribute, out att_template);

        isPovit = _isPovit;

        this.troopsIndex = troopsIndex;

        AttackRangeId = _data.att_area;
        SetMapData(mapData);

        if (isPovit)
        {
            children.Add(this);
            PosBlock.Add(new int[2]);
            var troops = Data.GetTroopsInfo(_data.id, troopsIndex);
            if (troops != null && troops.Count > 0)
            {
                for (int i = 0; i < troops.Count; i++)
                {
                    int[] vector = new int[2] {troops[i].x, troops[i].y};
                    PosBlock.Add(vector);
                }
            }
        }

        Init(data);
    }

    /// <summary>
    /// Lighter setup that skips level, targets, troop and pivot data, so the hero is never a pivot
    /// and has no children.
    /// </summary>
    public void InitData(table_game_actor data, config_card_unit _hero, MapData map)
    {
        _data = _hero;

        Data.Attributes.TryGetValue(_data.attribute, out att_template);

        SetMapData(map);

        Init(data);
    }

    /// <summary>
    /// Index is row-major with y fastest. With DimensionY 10, tile (3,4) gives 34, and the other
    /// overload recovers 34/10 = 3 and 34%10 = 4.
    /// </summary>
    public void SetTilePosIndex(int tx, int ty, MapData map , BattlePlayer player)
    {
        int index = map.DimensionY * tx + ty;
        this.SetTilePosIndex(index, map , player);

        ShowEffect(19000001);
    }

    /// <summary>
    /// Claims every tile in the troop footprint: marks it unwalkable, records the hero id and
    /// owner, and calls BreakOutEnemy with that tile's holder. Only the pivot registers the region
    /// block and moves its head bar. The footprint size and orientation come from the troop table,
    /// keyed by card id, level and troopsIndex.
    /// </summary>
    public void SetTilePosIndex(int index , MapData map , BattlePlayer player)
    {
        SetMapData(map);
        TilePos = new Fighting.PathFind.Point(index / map.DimensionY, index % map.DimensionY);

        TroopsEditor.Troops troops = Data.GetTroopByQueue(_data.id, _data.level, this.troopsIndex);

        Vector3 tilePos = map.GetTileCenter(index);
        // Cleared first so the extra tiles match only the new placement.
        extraTiles.Clear();
        if (troops.Occupy == 1)
        {

            transform.position = new Vector3(tilePos.x, transform.position.y, tilePos.z);
            map.SetTileWalkable(TilePos.x, TilePos.y, false);
            map.SetHolderHeroId(TilePos.x, TilePos.y, _data.id , player);
            if (isPovit)
            {
                map.SetHolderRegionBlock(TilePos.x, TilePos.y, troops.holder_id, troops.holder_position, troops.holder_rotation);
                headBar.RefreshBarPos();
            }

            MapFight.Instance.BreakOutEnemy(map.GetHolder(index));
        }
        else
        {
            // A horizontal footprint is centred on TilePos.x and covers x-(n-1)/2 to
            // x-(n-1)/2+n-1. With Occupy 3 at x = 5 it covers tiles 4, 5 and 6; with Occupy 2 it
            // covers 5 and 6. The model is shifted 0.5*(n-1) in x from the first tile's centre.
            if (troops.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                var occupy = troops.Occupy;
                tilePos = map.GetTileCenter(this.TilePos.x - ((occupy - 1) / 2), this.TilePos.y);
                transform.position = new Vector3(tilePos.x, transform.position.y, tilePos.z) +
                                     new Vector3(0.5f * (troops.Occupy - 1), 0, 0);
                for (int i = 0; i < occupy; i++)
                {
                    int new_x = this.TilePos.x + i - (occupy - 1) / 2;
                    int new_y = this.TilePos.y;
                    map.SetTileWalkable(new_x, new_y, false);
                    map.SetHolderHeroId(new_x, new_y, _data.id , player);
                    // The tile at index (n-1)/2 equals TilePos, so it is left out of extraTiles;
                    // HoldingPoints already adds it as _tilePos.
                    if (i != (occupy - 1) / 2)
                    {
                        this.extraTiles.Add(new Point(new_x, new_y));
                    }

                    MapFight.Instance.BreakOutEnemy(map.GetHolder(new_x, new_y));
                }

                if (isPovit)
                {
                    // The region block is keyed by the first tile of the footprint, the same key
                    // DestroySelfHero and ChangeTilePos use when removing it.
                    map.SetHolderRegionBlock(TilePos.x - ((occupy - 1) / 2), TilePos.y, troops.holder_id, troops.holder_position, troops.holder_rotation);
                    headBar.RefreshBarPos();
                }
            }
            else
            {
                // A vertical footprint runs from y+(n-1)/2 down through n tiles. With Occupy 3 at
                // y = 5 it covers 6, 5 and 4, and the model is shifted 0.5*(n-1) along z.
                var occupy = troops.Occupy;
                transform.position = new Vector3(tilePos.x, transform.position.y, tilePos.z) +
                                     new Vector3(0, 0, 0.5f * (troops.Occupy - 1));
                for (int i = 0; i < occupy; i++)
                {
                    int new_x = this.TilePos.x ;
                    int new_y = this.TilePos.y - i + (occupy - 1) / 2;
                    map.SetTileWalkable(new_x, new_y, false);
                    map.SetHolderHeroId(new_x, new_y, _data.id , player);
                    if (i != (occupy - 1) / 2)
                    {
                        this.extraTiles.Add(new Point(new_x, new_y));
                    }

                    MapFight.Instance.BreakOutEnemy(map.GetHolder(new_x, new_y));

                }
                
                if (isPovit)
                {
                    // Keyed by the footprint's top tile, y+(n-1)/2, matching the removal calls.
                    map.SetHolderRegionBlock(TilePos.x, TilePos.y + ((occupy - 1) / 2), troops.holder_id, troops.holder_position,   troops.holder_rotation);
                    headBar.RefreshBarPos();
                }
            }
        }
    }

    /// <summary>
    /// x and y are offsets, not absolute coordinates. Every target tile is checked before anything
    /// changes, so a blocked or out-of-bound tile leaves the troop where it was. Next, every old
    /// tile and region block is released, and only after that are the new tiles claimed. Claiming
    /// after releasing keeps overlapping old and new tiles from being freed after they are taken.
    /// </summary>
    public void ChangeTilePos(int x, int y, MapData mapdata)
    {
        int baseX = TilePos.x;
        int baseY = TilePos.y;

        int newX = baseX + x;
        int newY = baseY + y;
        bool noCanuse = false;
        TroopsEditor.Troops troops = Data.GetTroopByQueue(_data.id, _data.level, this.troopsIndex);
        // Single-tile troops move each member by the same offset, so their relative layout is
        // kept.
        if (troops.Occupy == 1)
        {
            for (int i = 0; i < this.children.Count; i++)
            {
                int cx = this.children[i].TilePos.x + x;
                int cy = this.children[i].TilePos.y + y;
                if ((mapdata.IsSceneCanUse(cx, cy) == false) || mapdata.OutOfBound(cx, cy))
                {
                    noCanuse = true;
                    break;
                }
            }

            if (noCanuse) return;
            for (int i = 0; i < this.children.Count; i++)
            {
                if (this.children[i].isPovit)
                {
                    mapdata.RemoveHolderRegionBlock(this.children[i].TilePos.x, this.children[i].TilePos.y);
                }

                mapdata.SetTileWalkable(this.children[i].TilePos.x, this.children[i].TilePos.y, true);
                mapdata.SetHolderHeroId(this.children[i].TilePos.x, this.children[i].TilePos.y, 0, this.OwnerPlayer);
            }

            for (int i = 0; i < this.children.Count; i++)
            {
                this.children[i].SetTilePosIndex(this.children[i].TilePos.x + x, this.children[i].TilePos.y + y,
                    mapdata, this.OwnerPlayer);
                this.children[i].RefreshStarLvEffectPos();
                this.children[i].RefreshStarLvUpEffectPos();
            }
        }
        else if (troops.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
        {
            for (int i = 0; i < this.children.Count; i++)
            {
                int _occupy = troops.Occupy;
                for (int k = 0; k < _occupy; k++)
                {
                    int _childX  = newX + k - (_occupy - 1) / 2;
                    int _childY  = newY ;
                    if ((mapdata.IsSceneCanUse(_childX, _childY) == false) || mapdata.OutOfBound(_childX, _childY))
                    {
                        noCanuse = true;
                        return;
                    }
                }
            }
            for (int i = 0; i < this.children.Count; i++)
            {
                int _occupy = troops.Occupy;
                for (int k = 0; k < _occupy; k++)
                {
                    int _childX  = baseX + k - (_occupy - 1) / 2;
                    int _childY  = baseY ;
                    mapdata.SetTileWalkable(_childX, _childY, true);
                    mapdata.SetHolderHeroId(_childX, _childY, 0, this.OwnerPlayer);
                }

                if (this.children[i].isPovit)
                {
                    mapdata.RemoveHolderRegionBlock(this.children[i].TilePos.x - ((_occupy - 1) / 2), this.children[i].TilePos.y);
                }
            }

            for (int i = 0; i < this.children.Count; i++)
            {
                this.children[i].SetTilePosIndex(newX, newY, mapdata, this.OwnerPlayer);
                this.children[i].RefreshStarLvEffectPos();
                this.children[i].RefreshStarLvUpEffectPos();
            }
        }
        else if (troops.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
        {
            for (int i = 0; i < this.children.Count; i++)
            {
                int _occupy = troops.Occupy;
                for (int k = 0; k < _occupy; k++)
                {
                    int _childX  = newX  ;
                    int _childY  = newY - k + (_occupy - 1) / 2 ;
                    if ((mapdata.IsSceneCanUse(_childX, _childY) == false) || mapdata.OutOfBound(_childX, _childY))
                    {
                        noCanuse = true;
                        return;
                    }
                }
            }
            for (int i = 0; i < this.children.Count; i++)
            {
                int _occupy = troops.Occupy;
                for (int k = 0; k < _occupy; k++)
                {
                    int _childX  = baseX ;
                    int _childY  = baseY - k + (_occupy - 1) / 2 ;
                    mapdata.SetTileWalkable(_childX, _childY, true);
                    mapdata.SetHolderHeroId(_childX, _childY, 0, this.OwnerPlayer);
                }

                if (this.children[i].isPovit)
                {
                    mapdata.RemoveHolderRegionBlock(this.children[i].TilePos.x , this.children[i].TilePos.y + ((_occupy -1) / 2));
                }
            }

            for (int i = 0; i < this.children.Count; i++)
            {
                // Passes a flat index built as newX*DimensionY+newY, which the index overload
                // splits back into the same x and y.
                this.children[i].SetTilePosIndex(newX * mapdata.DimensionY + newY, mapdata, this.OwnerPlayer);
                this.children[i].RefreshStarLvEffectPos();
                this.children[i].RefreshStarLvUpEffectPos();
            }
        }
    }


    /// <summary>
    /// Called on any member, it reaches the pivot, which resets the skill target of each member.
    /// </summary>
    public void ResetSkillTarget()
    {
        if (IsPovit)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].ResetLocalSkillTarget();
            }
        }
        else
        {
            povit.ResetSkillTarget();
        }
    }

    public void AddChild(BattleHero hero)
    {
        if (!children.Contains(hero))
        {
            children.Add(hero);
        }
    }

    /// <summary>
    /// Troop members share the pivot's HP, so damage or healing to any member is applied to the
    /// pivot.
    /// </summary>
    public override void ChangeHP(int delta, GameBattler user = null)
    {
        if (IsPovit)
        {
            base.ChangeHP(delta , user);
        }
        else
        {
            povit.ChangeHP(delta , user);
        }
    }

    /// <summary>
    /// Always runs on the pivot. Listeners get the old and new star level, and each member gains
    /// one star and re-runs ExcSkill for newly unlocked skills.
    /// </summary>
    public void StarLvUpHero()
    {
        if (!IsPovit)
        {
            povit.StarLvUpHero();
        }
        else
        {
            if (onStarLvUp != null)
            {
                onStarLvUp.Invoke(this.star_lv, this.star_lv + 1);
            }
            for (int i = 0; i < children.Count;i++)
            {
                children[i].star_lv += 1;
                children[i].ExcSkill();

                if (children[i].IsPovit)
                {
                    children[i].headBar.ChangeStarLevel(children[i].star_lv);
                
                    // The pivot's new total is the sum of all members' maxHP(), and the change
                    // passed on is that total minus current hp. With a sum of 300 and hp of 250,
                    // ChangeHP receives +50.
                    int newMaxHp = 0;
                    for (int j = 0; j < children.Count;j++)
                    {
                        newMaxHp += children[j].maxHP();
                        
                    }

                    children[i].ChangeHP(newMaxHp - hp);
                }
                
                children[i].PlayAnimation("level up", 0);
                children[i].ShowStarLvUpEffect();
            }

            SoundMgr.Instance.PlaySoundEffect(182002);
            Singleton<FightStatistics>.Instance.Upgrade();
            Singleton<TGInterface>.Instance.FightUpgradeCard(Singleton<FightStatistics>.Instance.fighttype, Singleton<FightStatistics>.Instance.levelid,  MapFight.Instance.localPlayer.Cost, (int)(GameMap.Instance as MapFight).game_time,  _data.id);
        }
    }


    public Action<int, int> onStarLvUp;
    
    public int troopsIndex;

    private bool isBattler;

    public override void UpdateLogic(float deltaTime)
    {
        base.UpdateLogic(deltaTime);
        UpdateMat(deltaTime);
    }

    public override void FixedUpdateLogic(float deltaTime)
    {
        base.FixedUpdateLogic(deltaTime);
    }

    /// <summary>
    /// The troop's tiles are released before the owner hears of the death and before base death
    /// handling runs.
    /// </summary>
    public override void Die()
    {
        DestroySelfHero();

        if (_player != null)
        {
            _player.HeroDie(this);
        }
        base.Die();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (startLvEffect != null)
        {
            RemoveEffect(startLvEffect);
            startLvEffect = null;
        }

        if (startLvUpEffect != null)
        {
            RemoveEffect(startLvUpEffect);
            startLvUpEffect = null;
        }
    }

    /// <summary>
    /// On the pivot it clears the drag attack-range display, frees every member's footprint and
    /// region block, and removes itself from index 0 of children. It then calls Die on the first
    /// remaining member until the list is empty, and reactivates battler AI on the map.
    /// </summary>
    public void DestroySelfHero()
    {
        if (!isPovit)
        {
            povit.DestroySelfHero();
        }
        else
        {
            _player._controller.Drag.RemoveAttackRange();

            if (mapData != null && IsPovit)
            {
                TroopsEditor.Troops troops = Data.GetTroopByQueue(_data.id, _data.level, troopsIndex);
                if (troops.Occupy == 1)
                {

                    for (int i = 0; i < children.Count; i++)
                    {
                        mapData.SetTileWalkable(children[i].TilePos.x, children[i].TilePos.y, true);
                        mapData.SetHolderHeroId(children[i].TilePos.x, children[i].TilePos.y, 0 , OwnerPlayer);
                    }

                    mapData.RemoveHolderRegionBlock(TilePos.x, TilePos.y);
                }
                else if (troops.Occupy > 1)
                {
                    if (troops.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
                    {
                        for (int child = 0; child < children.Count; child++)
                        {
                            int occupy = troops.Occupy;
                            for (int i = 0; i < occupy; i++)
                            {
                                // Same footprint arithmetic as SetTilePosIndex, applied to each
                                // member's tile so every claimed tile is freed.
                                int new_x = children[child].TilePos.x + i - (occupy - 1) / 2;
                                int new_y = children[child].TilePos.y;
                                mapData.SetTileWalkable(new_x, new_y, true);
                                mapData.SetHolderHeroId(new_x, new_y, 0 , OwnerPlayer);

                            }
                        }
                        mapData.RemoveHolderRegionBlock(TilePos.x - (troops.Occupy - 1) / 2, TilePos.y);
                    }
                    else if (troops.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
                    {
                        for (int child = 0; child < children.Count; child++)
                        {
                            int occupy = troops.Occupy;
                            for (int i = 0; i < occupy; i++)
                            {
                                int new_x = children[child].TilePos.x ;
                                int new_y = children[child].TilePos.y - i + (occupy - 1) / 2;
                                mapData.SetTileWalkable(new_x, new_y, true);
                                mapData.SetHolderHeroId(new_x, new_y, 0 , OwnerPlayer);
                            }
                        }
                        mapData.RemoveHolderRegionBlock(TilePos.x , TilePos.y + (troops.Occupy - 1) / 2);
                    }
                }
            }

            if (children.Count > 0)
            {
                children.RemoveAt(0);
            }
            while (children.Count > 0)
            {
                children[0].Die();
            }

            GameMap.Instance.ActiveBattlerAI();
        }

    }

    /// <summary>
    /// Returns every enemy whose distance from this hero is strictly less than radiu.
    /// </summary>
    public List<GameEnemy> CheckAroundEnemy(float radiu)
    {
        return MapFight.Instance.Find<GameEnemy>(a =>
        {
            if (a != null && Vector3.Distance(a.position, this.position) < radiu)
            {
                return true;
            }

            return false;
        }, null);
    }

    /// <summary>
    /// Each row of skills and passive_skills is read as [skill id, star level needed]. A row whose
    /// needed level is at most star_lv is added.
    /// </summary>
    public void ExcSkill()
    {
        if (_data.skills != null && _data.skills.GetLength(0)> 0)
        {
            for (int i = 0; i < _data.skills.GetLength(0); i++)
            {
                if (star_lv >= _data.skills[i][1])
                {
                    AddSkill(_data.skills[i][0]);
                }
            }
        }

        if (_data.passive_skills != null && _data.passive_skills.GetLength(0) > 0)
        {
            for (int i = 0; i < _data.passive_skills.GetLength(0); i++)
            {
                if (star_lv >= _data.passive_skills[i][1])
                {
                    AddPassiveSkill(_data.passive_skills[i][0]);
                }
            }
        }
    }
    
    
    public void ShowStarLvUpUI(bool isshow = false)
    {
        if (headBar != null)
        {
            headBar.ShowOrHideStarLv(isshow);
        }
    }


    /// <summary>
    /// Creates a new level-up effect at ground height under the hero's parent and stores it in
    /// starLvUpEff, which RemoveStarLvUpEff clears.
    /// </summary>
    public void ShowStarLvUpEffect()
    {
        GameBattler.GetEffectGO(Data.AllEffects[19000002].eff_path, new Action<GameObject>(eff=>
        {
            starLvUpEff = eff;
            PlayEffect(eff, new Vector3(transform.position.x, 0, transform.position.z), transform.parent);
        }));
    }
    

    public void RemoveStarLvUpEff()
    {
        RemoveEffect(starLvUpEff);
        starLvUpEff = null;
    }
    
    
    private GameObject starLvUpEff;
    private GameObject startLvEffect;
    private GameObject startLvUpEffect;

    public void ShowStarLvEffect(bool isShow = false)
    {
        if (startLvEffect != null)
        {
            startLvEffect.SetActive(isShow);
        }
    }
    
    public void RefreshStarLvEffectPos()
    {
        if (startLvEffect != null)
        {
            startLvEffect.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }


    /// <summary>
    /// This overload toggles startLvUpEffect, a different field from the starLvUpEff that the
    /// parameterless overload creates.
    /// </summary>
    public void ShowStarLvUpEffect(bool isShow)
    {
        if (startLvUpEffect != null)
        {
            startLvUpEffect.SetActive(isShow);
        }
    }
    
    public void RefreshStarLvUpEffectPos()
    {
        if (startLvUpEffect != null)
        {
            startLvUpEffect.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }

    public void ChangeAttackRange(int newRangeId)
    {
        if (AttackRangeId != newRangeId)
        {
            AttackRangeId = newRangeId;
        }
    }
}
