/*
 * Holds one side of a fight: hit points, cost (the points spent to play cards), owned heroes and
 * the controller that sends its moves. UpdateLogic takes the frame delta each tick. It advances
 * the controller, any active skill effect and the next-card refresh timer, and, only while a
 * MapFight exists, the local player's cache-pause meter and cost regeneration. The Send methods
 * pass drag, upgrade and return actions to the controller, gated by MapGuide checks while
 * MapGuide.Instance exists. DragCard, DragHero, DragCardStarLvUp, DragHeroStarLvUp and RebackHero
 * carry such moves out by card, hero and tile index, where a tile index is row * DimensionY +
 * column. For the local player, each HP point corresponds to the MapFight flag at that index,
 * which ChangeHP destroys as damage lands.
 */
using System.Collections.Generic;
using UnityEngine;
using TinySkill;
using System;
using Fighting.PathFind;

public class BattlePlayer : ObjectBase
{
    /// <summary>
    /// Player id; isLocalPlayer compares it with the id from the UserModel of the "user" presenter.
    /// </summary>
    public int ID;
    private int _hp;
    private int _cost;
    /// <summary>
    /// Cost cap set by SetCost. Regeneration stops at this value and AddCost clamps to it.
    /// </summary>
    private int max_coin;
    private List<BattleHero> _heros = new List<BattleHero>();
    public PlayerController _controller;
    public GameMap map;
    public MapData mapdata;
    /// <summary>
    /// Index into MapFight.mapDatas; GetHero uses that map's DimensionY to decode tile indices.
    /// </summary>
    public int teamId;
    public Dictionary<int, int> killEnemys = new Dictionary<int, int>();

    /// <summary>
    /// While true, UpdateLogic counts showCardTime up to nextCardRefreshTime, then clears this flag
    /// and refreshes the next card once.
    /// </summary>
    public bool isShowCardBag = false;
    public float showCardTime;

    public delegate void CostChange(int cost);
    /// <summary>
    /// Invoked with the new cost total after every change through SetCost, AddCost or UseCost.
    /// </summary>
    public CostChange onCostChange;

    public delegate void CostChangeAni(int costVal, bool isAuto);
    /// <summary>
    /// Invoked from AddCost only, with the amount added rather than the total and whether the gain
    /// came from automatic regeneration.
    /// </summary>
    public CostChangeAni onCostChangeAni;

    public delegate void HpChange(int hp);
    /// <summary>
    /// Invoked by ChangeHP after the change; for the local player the value has already been
    /// floored at zero.
    /// </summary>
    public HpChange onHpChange;

    public int Hp
    {
        get
        {
            return _hp;
        }
    }

    public int Cost
    {
        get
        {
            return _cost;
        }
    }

    /// <summary>
    /// Looked up through PresenterMgr on every access, not cached.
    /// </summary>
    public bool isLocalPlayer
    {
        get
        {
            return ID == PresenterMgr.Instance.GetPresenter("user").GetModel<UserModel>().GetUserId();
        }
    }

    private int flagCount = 0;
    private Effect effect = null;
    public void Init(int _id)
    {
        ID = _id;
        flagCount = GameMap.Instance.flags.Count;
    }

    public void AddKillEnemy(int id)
    {
        // The entry is created at zero the first time an id is seen, so the increment always has a
        // key: two calls with id 7 leave killEnemys[7] at 2.
        if (!killEnemys.ContainsKey(id))
        {
            killEnemys.Add(id, 0);
        }

        killEnemys[id]++;
    }


    public void SetMapData(MapData _data)
    {
        mapdata = _data;
    }

    /// <summary>
    /// Seconds accumulated toward the next automatic cost gain. AddCost sets it to a full
    /// cost_add_cd when cost hits the cap, and UseCost resets it to zero when spending from the
    /// cap.
    /// </summary>
    private float cost_add_proress = 0;

    private float cache_count_time = 0;

    private float cachePauseAccruedTime = 0.0f;

    /// <summary>
    /// HP before the latest ChangeHP; the range from _hp up to lastHp names the flags to destroy.
    /// </summary>
    private int lastHp;

    public virtual void UpdateLogic(float delta)
    {
        if (_controller != null)
        {
            _controller.Update(delta);
        }

        // The effect created by UseSkill is ticked until its Update returns true, then released.
        if (effect != null)
        {
            if (effect.Update(delta))
            {
                effect = null;
            }
        }
        #region 卡牌背包更新
        if (isShowCardBag)
        {
            showCardTime += delta;
            // On reaching nextCardRefreshTime the timer resets and the flag clears.
            // RefreshNextCard therefore runs once per showing, and only if the fight view is open
            // at that moment.
            if (showCardTime >= Data.Constant.nextCardRefreshTime)
            {
                showCardTime = 0.0f;

                isShowCardBag = false;

                var view = PresenterMgr.Instance.GetView("fight") as FightView;
                if (view != null)
                {
                    if (view.State == ViewState.Open)
                    {
                        view.RefreshNextCard();
                    }
                }
            }
        }
        #endregion

        // Cost and the pause meter belong to a fight; a map that is not a MapFight (the skill
        // editor's) has neither.
        if (MapFight.Instance == null)
        {
            return;
        }

        #region 费用计算以及战斗内逻辑处理
        //如果是本地玩家
        if (isLocalPlayer)
        {
            // cache_pause_time[0] bounds how long a pause runs, and [1] is how long the meter must
            // fill before a pause becomes available.
            if (MapFight.Instance.isCachePause == true)
            {
                //暂停中逻辑
                if (MapGuide.Instance != null && MapGuide.Instance.cachePauseGuide.IsGuide)
                {
                    // During the pause guide the bar is shown in its guide form and the pause
                    // timer does not advance.
                    FightView view = PresenterMgr.Instance.GetView("fight") as FightView;
                    if (view != null)
                    {
                        if (view.State == ViewState.Open)
                        {
                            view.ShowCachePauseBarInGuide();
                        }
                    }
                }
                else
                {
                    // Pause time advances only while the game itself is not paused. The bar shows
                    // the time left: with 5 s allowed and 2 s used it shows 3 of 5.
                    if (!MapFight.Instance.isGamePause)
                    {
                        MapFight.Instance.cachePausetime += delta;
                        FightView view = PresenterMgr.Instance.GetView("fight") as FightView;
                        if (view != null)
                        {
                            if (view.State == ViewState.Open)
                            {
                                view.ShowCachePauseBarProgress(Data.Constant.cache_pause_time[0] - MapFight.Instance.cachePausetime, Data.Constant.cache_pause_time[0]);

                                // The view switches the pause state once the allowed time is used
                                // up. This check runs only while the fight view is open.
                                if (MapFight.Instance.cachePausetime >= Data.Constant.cache_pause_time[0])
                                {
                                    view.ChangeCachePauseState();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside a pause, the meter fills until a pause becomes available; once
                // isCouldIntoCachePause is true this whole block is skipped.
                if (!MapFight.Instance.isCouldIntoCachePause)
                {
                    //开启暂停积攒逻辑
                    if (MapGuide.Instance != null && MapGuide.Instance.cachePauseGuide.IsGuide)
                    {
                        FightView view = PresenterMgr.Instance.GetView("fight") as FightView;
                        if (view != null)
                        {
                            if (view.State == ViewState.Open)
                            {
                                view.ShowCachePauseBarInGuide();
                                // In the guide, a pause is made available at once, with no
                                // accrual.
                                MapFight.Instance.isCouldIntoCachePause = true;
                                view.ChangeCachePauseBtnState();
                            }
                        }
                    }
                    else
                    {
                        if (!MapFight.Instance.isGamePause)
                        {
                            MapFight.Instance.cachePauseAccruedTime += delta;
                            FightView view = PresenterMgr.Instance.GetView("fight") as FightView;
                            if (view != null)
                            {
                                if (view.State == ViewState.Open)
                                {
                                    view.ShowCachePauseBarProgress(MapFight.Instance.cachePauseAccruedTime, Data.Constant.cache_pause_time[1]);
                                }
                            }

                            // Availability is checked whether or not the view is open. At the
                            // threshold the pause becomes available and the button state is
                            // refreshed.
                            if (MapFight.Instance.cachePauseAccruedTime >= Data.Constant.cache_pause_time[1])
                            {
                                MapFight.Instance.isCouldIntoCachePause = true;
                                view.ChangeCachePauseBtnState();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        // Cost regeneration halts during either kind of pause.
        if (MapFight.Instance.isCachePause || MapFight.Instance.isGamePause)
        {
            return;
        }

        // Example: with a cost_add_cd of 2 s and 0.5 s frames, the fourth frame reaches the
        // threshold, adds cost_add_num and restarts progress from zero, discarding any overshoot.
        if (_cost < max_coin)
        {
            cost_add_proress += delta;
            if (cost_add_proress >= Data.Constant.cost_add_cd)
            {
                cost_add_proress = 0;
                AddCost(Data.Constant.cost_add_num,true);
            }

            // Only the local player's fight view shows the regeneration bar.
            if (isLocalPlayer)
            {
                var view = PresenterMgr.Instance.GetView("fight") as FightView;
                if (view != null)
                {
                    if (view.State == ViewState.Open)
                    {
                        (PresenterMgr.Instance.GetView("fight") as FightView).RefreshCostAddBar(cost_add_proress, Data.Constant.cost_add_cd);
                    }
                }
            }
        }

    }

    public void ChangeHP(int delta)
    {
        // delta is signed: negative lowers HP and positive raises it.
        lastHp = _hp;
        _hp += delta;

        // Every negative delta is reported to TGInterface, along with the local player's cost and
        // the game time truncated to whole seconds.
        if(delta < 0)
        {
            //统计>英雄被击杀
            Singleton<TGInterface>.Instance.FightLoseFlag(Singleton<FightStatistics>.Instance.fighttype,Singleton<FightStatistics>.Instance.levelid,
                MapFight.Instance.localPlayer.Cost, (int)((GameMap.Instance as MapFight).game_time));
        }


        // Only the local player's HP is floored at zero and drives the wall, the flags and the
        // sounds.
        if (isLocalPlayer)
        {
            MapFight.Instance.WallAni();
            if (_hp <= 0)
            {
                _hp = 0;
            }
            // Destroys the flags at the indices just lost: lastHp 5 and delta -2 give _hp 3, so
            // flags[3] and flags[4] are destroyed.
            for (int i = _hp; i < lastHp; i++)
            {
                MapFight.Instance.flags[i].Destroy();
            }
            if (_hp == 0) //血为零 音乐变化
            {
                MapFight.Instance.WallBrokenAni();
                // At zero, every remaining flag is destroyed through ObjectMgr and the list is
                // cleared.
                for (int i = 0; i < MapFight.Instance.flags.Count; i++) {
                    ObjectMgr.Destroy(MapFight.Instance.flags[i]);
                }
                MapFight.Instance.flags.Clear();

                SoundMgr.Instance.PlayBgMusic(183005);
            }
            else//血不为零播音效
            {
                // One hit sound plays per point lost, so a 2-point loss plays it twice.
                for(int i = _hp;i < lastHp;i++)
                {
                    SoundMgr.Instance.PlaySoundEffect(184015, 0);
                }
            }
        }

        if (onHpChange != null)
        {
            onHpChange(_hp);
        }

        // Death hides the aim line and the hero placement preview while _controller is still set,
        // then Die detaches the controller.
        if (_hp <= 0)
        {
            MapFight.Instance.arrowCurve.ShowOrHideLine(false);
            _controller.Drag.PlaceHeroShow(false);
            Die();
        }
    }

    public void AttachController(FightController ctrl)
    {
        // The cast requires a PlayerController; OnAttach then binds the controller to this player.
        _controller = (PlayerController)ctrl;
        _controller.OnAttach(this);
    }

    public void SetDragUtil(DragUtils dragUtils)
    {
        if (_controller != null)
        {
            _controller.Drag = dragUtils;
        }
    }

    public void AddHero(BattleHero h)
    {
        _heros.Add(h);
        // The hero is given its owner through Owned after joining the list.
        h.Owned(this);
    }

    protected virtual void Die()
    {

        // The controller is detached and cleared before the map reference is dropped and ObjectMgr
        // destroys this object.
        if (_controller != null)
        {
            _controller.OnDettach(this);
            _controller = null;
        }

        map = null;

        ObjectMgr.Destroy(this);
    }

    public void HeroDie(BattleHero h)
    {
        if (_heros.Contains(h))
        {
            _heros.Remove(h);
        }
    }

    public List<BattleHero> HeroList
    {
        get { return _heros; }
    }

    /**BattlePlayer是具有一定通用性的**/
    public void SetHp(int hp)
    {
        // Sets HP directly, with no callbacks, flag changes or death check, unlike ChangeHP.
        _hp = hp;
    }

    public void SetCost(int cost, int maxCost)
    {
        // Sets both current and max cost and fires onCostChange but not onCostChangeAni; the
        // current value is not clamped to the new max here.
        _cost = cost;
        max_coin = maxCost;
        if (onCostChange != null)
        {
            onCostChange(_cost);
        }
    }

    public void AddCost(int cost,bool isAuto = false)
    {
        _cost += cost;
        // Reaching the cap pins cost at max_coin and fills progress to a full cost_add_cd. For
        // example, cost 9 with max 10 plus 3 gives 10.
        if (_cost >= max_coin)
        {
            _cost = max_coin;
            cost_add_proress = Data.Constant.cost_add_cd;
        }
        if (onCostChange != null)
        {
            onCostChange(_cost);
        }
        if (onCostChangeAni != null)
        {
            onCostChangeAni(cost, isAuto);
        }
    }

    //使用费用
    public void UseCost(int cost)
    {
        // Spending from the cap restarts regeneration from zero, since progress was held at full
        // while capped.
        if (_cost == max_coin)
        {
            ResetCostAddCd();
        }
        _cost -= cost;
        // Floors cost at zero: a cost of 2 minus 5 becomes 0.
        _cost = Mathf.Clamp(_cost, 0, _cost);
        if (onCostChange != null)
        {
            onCostChange(_cost);
        }
    }

    //重新计算增加费用的时间
    public void ResetCostAddCd()
    {
        cost_add_proress = 0;
    }

    /**技能系列**/
    public void UseSkill(int skillId, int step, int level, MapTileHolder holder)
    {
        // The card id and step select a config row. Nothing happens when its skillId is absent
        // from TinySkill.SkillData.Skill.
        config_card_skill config_data = Data.GetSkillUnit(skillId, step);

        if (TinySkill.SkillData.Skill.ContainsKey(config_data.skillId))
        {
            Skill skill = new Skill();
            skill.Init(config_data.skillId,false);
            skill.Level = level;
            // Targets are chosen from the card's attack area around the holder tile.
            skill.SelectSkillTarget(Data.GetAttackRange(config_data.att_area), holder);

            // Stored in effect and ticked by UpdateLogic; a later UseSkill replaces it.
            effect = new Effect();
            effect.Init(null, skill);
        }

    }
    /**基础功能**/
    public BattleHero GetHero(int index)
    {
        // Decodes index as row index / DimensionY and column index % DimensionY of this team's
        // map, so with DimensionY 5, index 13 is tile (2, 3). A hero matches on its TilePos or any
        // of its extraTiles, the first match wins, and null means no hero covers the tile.
        for(int i=0;i<HeroList.Count;i++)
        {
            if(HeroList[i].TilePos.x == index / MapFight.Instance.mapDatas[teamId].DimensionY && HeroList[i].TilePos.y == index % MapFight.Instance.mapDatas[teamId].DimensionY)
            {
                return HeroList[i];
            }
            List<Point> extra = HeroList[i].extraTiles;
            for(int j=0;j<extra.Count;j++)
            {
                if(extra[j].x == index / MapFight.Instance.mapDatas[teamId].DimensionY && extra[j].y == index % MapFight.Instance.mapDatas[teamId].DimensionY)
                {
                    return HeroList[i];
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Holder index of the latest upgrade request, set by DragCardStarLvUp and DragHeroStarLvUp and
    /// read by StarLvUp.
    /// </summary>
    private int holderIndex;
    /**升级**/
    public void DragCardStarLvUp(int cardId, int step, int troopIndex, int holderIndex, int mapId)
    {

        MapData map = MapFight.Instance.mapDatas[mapId];
        this.holderIndex = holderIndex;
        MapTileHolder holder = map.GetHolder(holderIndex);
        config_card card = Data.Cards[cardId];

        // Only a holder with a positive Id is handled; otherwise no card is removed and no cost is
        // spent.
        if (holder.Id > 0)
        {
            if (isLocalPlayer)
            {
                // Only the local player's card bag and fight view change.
                Data.CardBag.Remove(card.id);

                //调整飞行
                Vector3 p = UnityEngine.Camera.main.WorldToScreenPoint(holder.transform.position);
                p.y = Screen.height - p.y;//unity y轴和ngui正好相反
                // Converts the flipped screen point into FairyGUI root-local coordinates, which
                // RemoveCard receives.
                Vector2 localPos = FairyGUI.GRoot.inst.GlobalToLocal(new Vector2(p.x,p.y));
                (PresenterMgr.Instance.GetView("fight") as FightView).RemoveCard(card.id, localPos,true);
            }

            {

                // Cost is indexed by troop size minus one, so a troop of 3 pays battle_cost[2].
                TroopsEditor.Troops troops = Data.GetTroopByQueue(cardId, step, troopIndex);
                UseCost(card.battle_cost[troops.GetTroopsPeoNum() - 1]);
            }
        }
    }
    /**升级**/
    public void StarLvUp()
    {
        // Relies on holderIndex from an earlier DragCardStarLvUp or DragHeroStarLvUp, and a hero
        // must exist on that tile. Heroes at star level 3 or above are left unchanged; otherwise
        // the upgrade goes to the pivot hero, directly or through Povit.
        BattleHero hero = GetHero(holderIndex);
        if (hero.StartLv < 3)
        {
            if (hero.IsPovit)
            {
                hero.StarLvUpHero();
            }
            else
            {
                hero.Povit.StarLvUpHero();
            }
        }

    }

    /**拖牌**/
    public void DragCard(int cardId, int step, int troopIndex, int level, int holderIndex, int mapId)
    {
        MapData map = MapFight.Instance.mapDatas[mapId];
        MapTileHolder holder = map.GetHolder(holderIndex);
        config_card card = Data.Cards[cardId];
        if (isLocalPlayer)
        {
            Data.CardBag.Remove(card.id);

            //调整飞行
            Vector3 p = UnityEngine.Camera.main.WorldToScreenPoint(holder.transform.position);
            p.y = Screen.height - p.y;//unity y轴和ngui正好相反
            Vector3 localPos = FairyGUI.GRoot.inst.GlobalToLocal(p);

            (PresenterMgr.Instance.GetView("fight") as FightView).RemoveCard(cardId, localPos,false);
            //拖牌音效
            SoundMgr.Instance.PlaySoundEffect(183002, 0);
        }

        // Skill cards cast through UseSkill and always pay battle_cost[0]. Other cards are placed
        // by the drag helper and pay by troop size, as in DragCardStarLvUp. The statistic sends
        // Cost after spending.
        if (GameUtil.GetSubType(cardId) == DXSubType.Skill)
        {
            UseSkill(cardId, step, level, holder);

            //使用费用
            UseCost(card.battle_cost[0]);
            //统计 ---- 使用卡牌
            Singleton<TGInterface>.Instance.UseCard(Singleton<FightStatistics>.Instance.fighttype,Singleton<FightStatistics>.Instance.levelid,
                Cost, (int)((GameMap.Instance as MapFight).game_time),cardId);
        }
        else
        {
            _controller.Drag.DragCardInSpace(cardId, troopIndex, level, holder);

            {
                TroopsEditor.Troops troop = Data.GetTroopByQueue(cardId, step, troopIndex);
                //使用费用
                UseCost(card.battle_cost[troop.GetTroopsPeoNum() - 1]);
                //统计 ---- 使用卡牌
                Singleton<TGInterface>.Instance.UseCard(Singleton<FightStatistics>.Instance.fighttype, Singleton<FightStatistics>.Instance.levelid,
                    Cost, (int)((GameMap.Instance as MapFight).game_time), cardId);

            }
        }
    }


    /**拖动英雄**/
    public void DragHero(int heroId, int step, int troopIndex, int level, int holderIndex, int mapID)
    {
        BattleHero hero = MapFight.Instance.FindOne<BattleHero>(delegate (BattleHero v)
        {
            return v.pid == heroId;
        });
        MapTileHolder holder = MapFight.Instance.mapDatas[mapID].GetHolder(holderIndex);
        _controller.Drag.ChangeTilePos(hero, holder);
        //拖牌音效
        SoundMgr.Instance.PlaySoundEffect(183002, 0);
    }

    /**拖动英雄升级**/
    public void DragHeroStarLvUp(int heroId, int step, int troopIndex, int holderIndex, int mapId)
    {
        BattleHero hero = MapFight.Instance.FindOne<BattleHero>(delegate (BattleHero v) 
        { 
            return v.pid == heroId; 
        });
        this.holderIndex = holderIndex;
       
        MapData map = MapFight.Instance.mapDatas[mapId];
        MapTileHolder holder = map.GetHolder(holderIndex);

        // DestorySelfHero runs before StarLvUp, which upgrades whichever hero GetHero finds at
        // holderIndex.
        _controller.DestorySelfHero();
        StarLvUp();
    }

    /**英雄返回**/
    public void RebackHero(int heroId)
    {

        BattleHero hero = MapFight.Instance.FindOne<BattleHero>(delegate (BattleHero v)
        {
            return v.pid == heroId;
        });
        // The refund is indexed by star level minus one, so StartLv 2 refunds battle_cost_back[1].
        // isAuto false is passed on to onCostChangeAni.
        AddCost(Data.Cards[hero._data.id].battle_cost_back[hero.StartLv - 1],false);
        hero.Die();
    }

    /**英雄卡发送拖动**/
    public void SendDragHero(BattleHero hero, int holderIndex, MapData map)
    {
        // While a guide exists, the move is sent only if CheckOnlyTileToTile allows it from the
        // hero's current tile to holderIndex; otherwise the drag is cancelled. Without a guide it
        // is sent unchecked.
        if (MapGuide.Instance != null)
        {
            // Same row * DimensionY + column encoding that GetHero decodes.
            int index = hero.TilePos.x * map.DimensionY + hero.TilePos.y;
            if (MapGuide.Instance.CheckOnlyTileToTile(index, holderIndex))
            {
                if (_controller != null)
                {
                    // step carries the hero's data level, and level its current level.
                    _controller.SendAction(new DragHeroAction { heroId = hero.pid, step = hero._data.level, troopIndex = hero.troopsIndex, level = hero.level, holderIndex = holderIndex, mapId = map.ID });
                }
            }
            else
            {
                if (_controller != null)
                {
                    _controller.Drag.Destory();
                }
            }
        }
        else
        {
            if (_controller != null)
            {
                _controller.SendAction(new DragHeroAction { heroId = hero.pid, step = hero._data.level, troopIndex = hero.troopsIndex, level = hero.level, holderIndex = holderIndex, mapId = map.ID });
            }
        }
    }

    /**发送卡牌拖动**/
    public void SendDragCard(int cardId, int step, int troopIndex, int level, int holderIndex, int mapId)
    {
        // The card variant checks CheckOnlyHeroAtTile with the card id rather than a tile pair; a
        // failed check cancels the drag.
        if (MapGuide.Instance != null)
        {
            if (MapGuide.Instance.CheckOnlyHeroAtTile(cardId, holderIndex))
            {
                if (_controller != null)
                {
                    _controller.SendAction(new DragCardAction { cardId = cardId, step = step, troopIndex = troopIndex, level = level, holderIndex = holderIndex, mapId = mapId });
                }
            }
            else
            {
                if (_controller != null)
                {
                    _controller.Drag.Destory();
                }
            }
        }
        else
        {
            if (_controller != null)
            {
                _controller.SendAction(new DragCardAction { cardId = cardId, step = step, troopIndex = troopIndex, level = level, holderIndex = holderIndex, mapId = mapId });
            }
        }
    }

    /**发送卡片升级**/
    public void SendDragStarLvUp(int cardId, int step, int troopIndex, int holderIndex, int mapId)
    {
        // Same guide gating as SendDragCard, for a star-upgrade action, which carries no level.
        if (MapGuide.Instance != null)
        {
            if (MapGuide.Instance.CheckOnlyHeroAtTile(cardId, holderIndex))
            {
                if (_controller != null)
                {
                    _controller.SendAction(new DragCardStarLvUpAction { cardId = cardId, step = step, troopIndex = troopIndex, holderIndex = holderIndex, mapId = mapId });
                }
            }
            else
            {
                if (_controller != null)
                {
                    _controller.Drag.Destory();
                }
            }
        }
        else
        {
            if (_controller != null)
            {
                _controller.SendAction(new DragCardStarLvUpAction { cardId = cardId, step = step, troopIndex = troopIndex, holderIndex = holderIndex, mapId = mapId });
            }
        }
    }

    /**发送英雄卡的升级**/
    public void SendDragHeroStarLvUp(BattleHero hero, int holderIndex, MapData map)
    {
        // Same gating as SendDragHero, from the hero's current tile index to holderIndex.
        if (MapGuide.Instance != null)
        {
            int index = hero.TilePos.x * map.DimensionY + hero.TilePos.y;

            if (MapGuide.Instance.CheckOnlyTileToTile(index, holderIndex))
            {
                if (_controller != null)
                {
                    _controller.SendAction(new DragHeroStarLvUpAction { heroId = hero.pid, step = hero._data.level, troopIndex = hero.troopsIndex, holderIndex = holderIndex, mapId = map.ID });
                }
            }
            else
            {
                if (_controller != null)
                {
                    _controller.Drag.Destory();
                }
            }
        }
        else
        {
            if (_controller != null)
            {
                _controller.SendAction(new DragHeroStarLvUpAction { heroId = hero.pid, step = hero._data.level, troopIndex = hero.troopsIndex, holderIndex = holderIndex, mapId = map.ID });
            }
        }
    }

    public void SendRebackHero(BattleHero hero)
    {
        // Returning a hero has no guide check; without a controller nothing is sent.
        if (_controller != null)
        {
            _controller.SendAction(new RebackHeroAction { heroId = hero.pid });
        }
    }
}
