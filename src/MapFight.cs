/*
 * Runs one fight level as a five-state machine on top of GameMap, with the states named Loading,
 * InitMap, Fight, Result and Destroy. StartMap stores the level id and enters Loading. Loading
 * resolves the level and scene config, loads the fight scene and then the level prefab, and builds
 * pools, flags and the local player. It moves to InitMap once every map data, the scene data and
 * all object pools are ready. InitMap waits for an "OnFightInitSuc" message before Fight; Fight
 * ticks every GameStage until all finish, then Result settles with the server and shows the result
 * view. Helpers alongside manage inactive drag-preview heroes, region-block footprint overlays,
 * flags and wall visuals, and the game clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using protobuf;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class MapFight : GameMap
{
   //关卡ID
    private int levelId;
    /// <summary>
    /// Written only by StartMap; the Loading state reads the field to look up levelConfig, and the
    /// result and replay code report it back to the server.
    /// </summary>
    public int LevelId
    {
        get { return levelId; }
    }

    /// <summary>
    /// Template component taken from the "GameMap" scene object in InitFightData. Every hero, flag,
    /// machine and region block is built from a clone of one of its sub-objects, so it must be set
    /// before any of those creators run.
    /// </summary>
    public table_game_map mapData;

    
    //本人
    public BattlePlayer localPlayer;
    

   
    /// <summary>
    /// Filled asynchronously when the "Line" resource finishes loading, so it stays null until that
    /// callback has run.
    /// </summary>
    public ArrowCurveTool arrowCurve;

    public GameObject wall;    //城墙
    public GameObject wallBroken;   //破损城墙
    /// <summary>
    /// Found as the "flag_appear_001_pb" child of the wall's parent; its Animator is what
    /// PlayFlagAni switches on and off.
    /// </summary>
    public GameObject flagObj;    //终点旗子

    /// <summary>
    /// Set by the Loading state from Data.Levels. InitFightData stops before the wall and flag
    /// setup if this or sceneConfig is still null.
    /// </summary>
    public config_level levelConfig;
    public config_scene sceneConfig;

    /// <summary>
    /// While true, UpdateLogic stops advancing game_time. OnChangeCachePause reacts when this pause
    /// starts or ends.
    /// </summary>
    public bool isCachePause = false;
    public bool isCouldIntoCachePause = false;
    public float cachePausetime;
    public float cachePauseAccruedTime;

    
    
    /// <summary>
    /// Together with isCachePause and isGameResult, this stops the clock and the first-block check
    /// in UpdateLogic.
    /// </summary>
    public bool isGamePause = false;
    /// <summary>
    /// Persisted per user under the PlayerPrefs key "IsFirstBlockTips_{uid}". Once it is true, the
    /// block tip is never shown again for that user.
    /// </summary>
    public bool isFirstBlockTips = false;
    public bool isBossComingPause = false;

    public FairyGUI.GComponent transfromComp;

    //关卡用时
    public float game_time = 0;
    /// <summary>
    /// User id read in InitFightData; only used here to build the per-user PlayerPrefs key.
    /// </summary>
    private int uid;
    /// <summary>
    /// An 'as' cast of the shared map, so it is null whenever the running map is not a MapFight.
    /// </summary>
    public static MapFight Instance
    {
        get { return GameMap.Instance as MapFight; }
    }


    /// <summary>
    /// Created in OnInit and filled by InitFightStage with one stage per team run. InitMap reads
    /// element 0, so at least one stage must exist before that state is entered.
    /// </summary>
    public List<GameStage> allGameStage;
    /// <summary>
    /// The first stage built whose player list contains localPlayer; it is never replaced after
    /// that.
    /// </summary>
    private GameStage localGameStage;
    public GameStage LocalGameStage
    {
        get { return localGameStage; }
    }

    #region Init
   
   

    /// <summary>
    /// levelId must be written before State.Start, because the Loading state reads it when its
    /// transition callback fires. State must already have been built by OnInit.
    /// </summary>
    public override void StartMap(int id)
    {
        this.levelId = id;
        TimeLine.Reset();
        Singleton<PendingActionManager>.Instance.PrepareForStart();
        State.Start("Loading");
        game_time = 0;
        
    }

    /// <summary>
    /// Builds the state machine only once. A repeat call runs the base init and returns, keeping
    /// the existing FSM and stage list. The state names declared by these classes are the strings
    /// that ChangeState calls use.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        if(State != null)
            return;
        allGameStage = new List<GameStage>();

        FsmState<GameMap>[] states = new FsmState<GameMap>[5];

        states[0] = new MapStateLoading();
        states[1] = new MapStateInit();
        states[2] = new MapStateFight();
        states[3] = new MapStateResult();
        states[4] = new MapStateDestroy();

        State = FsmManager.Instance.CreateFsm("GameMapFight",this, states);
    }
    
    /// <summary>
    /// Pool reused by GetRegionBlocks. Blocks created by the Show methods go into the guide or
    /// battle lists instead and are destroyed, not pooled.
    /// </summary>
    public List<RegionBlock> allRegionBlock = new List<RegionBlock>();
    public List<RegionBlock> currRegionBlock = new List<RegionBlock>();
    public List<RegionBlock> guideRegionBlock = new List<RegionBlock>();
    public List<RegionBlock> battleRegionBlock = new List<RegionBlock>();
    
    /// <summary>
    /// Keyed by card id. Each list starts with one hero at the origin and then holds one hero per
    /// troop offset; all of them are inactive. Dictionary.Add throws on a repeated key, so each id
    /// may appear once per fill.
    /// </summary>
    public Dictionary<int,List<BattleHero>> dragBattleHeroDic = new Dictionary<int, List<BattleHero>>();
    /// <summary>
    /// Picks the card source in this order: the guide map uses the constant guide cards at level 1;
    /// a level with spec_deck uses that deck at level 1 with the player's chosen queue; any other
    /// level uses the player's default team deck at the owned card level. Skill cards are skipped
    /// in the two deck branches.
    /// </summary>
    public void InitAllHeroPool(MapData map)
    {
        if (MapFight.Instance.GetType() == typeof(MapGuide))
        {
            int[] heroIds = Data.Constant.init_guide_cards;

            for (int j = 0; j < heroIds.Length; j++)
            {
                List<BattleHero> list = new List<BattleHero>();

                var item = Data.GetCardUnit(heroIds[j], 1);
                var hero = ObjectMgr.Create<BattleHero>();
                hero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                hero.transform.position = Vector3.zero;
                hero.gameObject.SetActive(false);
                list.Add(hero);
                
                // Troop offsets are Vector2Int values placed on the ground plane, with x kept as x
                // and y becoming z. For example, (1,2) gives world position (1,0,2).
                var pos = Data.GetTroopsInfo(heroIds[j], item.queue[0]);
                if (pos != null && pos.Count > 0)
                {
                    for (int i = 0; i < pos.Count; i++)
                    {
                        var tempHero = ObjectMgr.Create<BattleHero>();
                        tempHero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                        tempHero.transform.position = new Vector3(pos[i].x, 0, pos[i].y);
                        tempHero.gameObject.SetActive(false);
                        list.Add(tempHero);
                    }
                }
                dragBattleHeroDic.Add(heroIds[j], list);
            }
        }
        else
        {
            if (levelConfig.spec_deck.Length > 0)
            {
                // The player's card collection is used only to read each card's chosen queue id.
                var modle = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup")
                    .GetModel<CardGroupModel>();
                
                for (int j = 0; j < levelConfig.spec_deck.Length; j++)
                {
                    var id = levelConfig.spec_deck[j];
                    if(GameUtil.GetSubType(id) == DXSubType.Skill)
                        continue;
                    List<BattleHero> list = new List<BattleHero>();

                    var item = Data.GetCardUnit(id, 1);
                    var card = modle.GetCard(levelConfig.spec_deck[j]);
                    // If the player does not own a spec-deck card, its key is still added, but
                    // with an empty list.
                    if (card != null)
                    {
                        var hero = ObjectMgr.Create<BattleHero>();
                        hero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                        hero.transform.position = Vector3.zero;
                        hero.gameObject.SetActive(false);
                        list.Add(hero);
                        var pos = Data.GetTroopsInfo(id, card.queue_id.GetValueOrDefault());
                        if (pos != null && pos.Count > 0)
                        {
                            for (int i = 0; i < pos.Count; i++)
                            {
                                var tempHero = ObjectMgr.Create<BattleHero>();
                                tempHero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                                tempHero.transform.position = new Vector3(pos[i].x, 0, pos[i].y);
                                tempHero.gameObject.SetActive(false);
                                list.Add(tempHero);
                            }
                        }
                    }
                    dragBattleHeroDic.Add(id, list);
                }
            }
            else
            {
                var level = PresenterMgr.Instance.GetPresenter<LevelPresent>("level").GetModel<LevelModel>();
                var team = PresenterMgr.Instance.GetPresenter<TeamPresent>("team").GetModel<TeamModel>();
                var model = PresenterMgr.Instance.GetPresenter<CardGroupPresent>("cardgroup").GetModel<CardGroupModel>();

                // The deck id is treated as 1-based, so id 1 reads CardList.list[0].
                var index = level.allDungeonData.defalut_deck_id.GetValueOrDefault();
                var heroList = team.CardList.list[index - 1].card_list;
                for (int j = 0; j < heroList.Count; j++)
                {
                    int id = heroList[j];
                    // The card is fetched before the skill check. A non-skill id must be owned,
                    // because its lv and queue_id are read below.
                    var card = model.GetCard(heroList[j]);
                    if(GameUtil.GetSubType(id) == DXSubType.Skill)
                        continue;

                    List<BattleHero> list = new List<BattleHero>();
                    var item = Data.GetCardUnit(id, card.lv.GetValueOrDefault());
                    var hero = ObjectMgr.Create<BattleHero>();
                    hero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                    hero.transform.position = Vector3.zero;
                    hero.gameObject.SetActive(false);
                    list.Add(hero);

                    List<Vector2Int> pos = null;
                    // A queue_id of 0 means no queue was chosen, so the unit's first configured
                    // queue is used instead.
                    if (card.queue_id.GetValueOrDefault() == 0)
                        pos = Data.GetTroopsInfo(id, item.queue[0]);
                    else
                        pos = Data.GetTroopsInfo(id, card.queue_id.GetValueOrDefault());

                    if (pos != null && pos.Count > 0)
                    {
                        for (int i = 0; i < pos.Count; i++)
                        {
                            var tempHero = ObjectMgr.Create<BattleHero>();
                            tempHero.InitData(GameMap.Clone<table_game_hero>(mapData.hero), item, map);
                            tempHero.transform.position = new Vector3(pos[i].x, 0, pos[i].y);
                            tempHero.gameObject.SetActive(false);
                            list.Add(tempHero);
                        }
                    }
                    dragBattleHeroDic.Add(id, list);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every pooled hero object through Unity and then empties the dictionary, so
    /// InitAllHeroPool can refill it without hitting duplicate keys. The Destroy state calls it.
    /// </summary>
    public void RemoveAllHeroPool()
    {
        foreach (var item in dragBattleHeroDic)
        {
            var list = item.Value;
            for (int i = 0; i < list.Count; i++)
            {
                UnityEngine.Object.Destroy(list[i].gameObject);
            }
        }
        dragBattleHeroDic.Clear();
    }
    /// <summary>
    /// Walks the chain from level stages to stage to wave to enemy ids, and creates one
    /// GameObjectPool per enemy, named by its id, for its model. Any missing link is skipped
    /// silently. The Loading state later waits on CheckAllPoolInitFinish for these pools.
    /// </summary>
    public void InitAllMonsterPool()
    {
        var level = levelConfig;
        config_stage stageData = null;
        config_wave waveData = null;
        config_enemy enemyData = null;

        for (int j = 0; j < level.stages.Length; j++)
        {
            if (Data.Stages.TryGetValue(level.stages[j], out stageData) && Data.Waves.TryGetValue(stageData.wave_id, out waveData))
            {
                for (int i = 0; i < waveData.enemy_id.Length; i++)
                {
                    if (Data.Enemys.TryGetValue(waveData.enemy_id[i], out enemyData))
                    {
                        Singleton<GameObjectPoolManager>.Instance.CreateObjectPool<GameObjectPool>(
                            $"{waveData.enemy_id[i]}", enemyData.model);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called once by Loading, after the scene and prefab handles are done. Its order matters:
    /// mapData is found first, and then, only when both configs exist, the wall, the flag anchors
    /// and the flags themselves are set up.
    /// </summary>
    public void InitFightData()
    {
        uid = PresenterMgr.Instance.GetPresenter("user").GetModel<UserModel>().GetUserId();
        if (PlayerPrefs.HasKey($"IsFirstBlockTips_{uid}"))
        {
            isFirstBlockTips = PlayerPrefs.GetInt($"IsFirstBlockTips_{uid}") == 1;
        }

        isCachePause = false;
        // The seed is the current time as whole seconds since the Unix epoch, so each fight gets a
        // different random sequence.
        RandomManager.Seed((long) (DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)))
            .TotalSeconds);

        // Found before the config check, so the templates exist even when the early return below
        // skips the rest.
        mapData = GameObject.Find("GameMap").GetComponent<table_game_map>();
        
        if(levelConfig == null || sceneConfig == null)
            return;
    
        wall = GameObject.Find("Scenes_wall");
        if (wall != null)
        {
            // The wall's parent Animator is switched off here, so the shake plays only when
            // WallAni enables it again.
            var wall_ani = wall.transform.parent.GetComponent<Animator>();
            if (wall_ani != null)
            {
                wall_ani.enabled = false;
            }
            
            var temp = wall.transform.parent.Find("Scenes_wall_broken");
            if (temp != null)
            {
                wallBroken = temp.gameObject;
            }

            // The flag child is expected to exist whenever the wall exists, because .gameObject is
            // read without a check.
            flagObj = wall.transform.parent.Find("flag_appear_001_pb").gameObject;
        }
        
        // Collects the scene objects named flag_point_001 to flag_point_003. Each result is added
        // as found, and LoadGameFlag then reads .transform on every entry.
        for (int i = 0; i < 3; i++)
        {
            var obj = GameObject.Find($"flag_point_00{i + 1}");
            flagPos.Add(obj);
        }
        LoadGameFlag();
    }

    /// <summary>
    /// Flag anchors in scene order; list index i becomes the index passed to AddGameFlag.
    /// </summary>
    private List<GameObject> flagPos = new List<GameObject>();
    /// <summary>
    /// Creates one GameFlag per anchor and registers it with its index before Init places it on the
    /// anchor transform. It then hides all flags and starts the asynchronous arrow-line load.
    /// </summary>
    public void LoadGameFlag()
    {
        for (int i = 0; i < flagPos.Count; i++)
        {
            GameFlag flag = ObjectMgr.Create<GameFlag>();
            AddGameFlag(flag,i);
            flag.Init(GameMap.Clone<table_game_flag>(mapData.gameFlag), flagPos[i].transform);
        }
        PlayFlagAni(false);
        LoadArrowCurveTool();
    }

    private void LoadArrowCurveTool()
    {
        ResMgr.Instance.LoadGameObject("Line", (obj) =>
        {
            arrowCurve = obj.GetComponent<ArrowCurveTool>();
            arrowCurve.ShowOrHideLine(false);
        });
    }

    //生成本地玩家
    public void CreatePlayer()
    {
        // The local player is always team 0 and is registered under the user id. Its hp and coin
        // come from levelConfig. The scene data is loaded last, and the Loading state then waits
        // for sceneData and every mapData to finish.
        var p = ObjectMgr.Create<BattlePlayer>();
        p.teamId = 0;
        AddPlayer(p, PresenterMgr.Instance.GetPresenter("user").GetModel<UserModel>().GetUserId());
        var cc = new PlayerController();
        p.AttachController(cc);
        localPlayer = p;

        p.SetHp(levelConfig.hp);
        p.SetCost(levelConfig.initial_coin, levelConfig.max_coin);
       
        LoadSceneData(sceneConfig.data);
    }

    /// <summary>
    /// Builds a hero from a fresh clone of the hero template. It is neither added to a player nor
    /// registered as an actor here; the caller does that.
    /// </summary>
    public BattleHero CreateHero(config_card_unit data, int troopIndex, int _level, MapData map, bool isBattler,
        bool isPovit)
    {
        var t = ObjectMgr.Create<BattleHero>();
        t.InitData(GameMap.Clone<table_game_hero>(mapData.hero), data, troopIndex, _level, map, isBattler, isPovit);
        return t;
    }

    /// <summary>
    /// Places a machine on the first map data whose ID equals mapid, which defaults to 0. An
    /// unknown gear id or no matching map means nothing is created.
    /// </summary>
    public void CreateMachineGear(int id, int posX, int posY, int mapid = 0)
    {
        config_machine_gear tempData = null;
        Fighting.PathFind.Point p = new Fighting.PathFind.Point(posX, posY);
        if (Data.Gears.TryGetValue(id, out tempData))
        {
            for (int i = 0; i < mapDatas.Count; i++)
            {
                if (mapDatas[i].ID == mapid)
                {
                    var machine = ObjectMgr.Create<BattleMachine>();
                    machine.Init(GameMap.Clone<table_game_machine>(mapData.machine), tempData, mapDatas[i], p);
                    AddActor(machine);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Fills currRegionBlock with count blocks. Non-Dirty blocks from the pool are reused first,
    /// and the shortfall is created and appended to the pool. For example, count 5 with 3 clean
    /// blocks reuses those 3 and creates 2 more.
    /// </summary>
    public void GetRegionBlocks(int count)
    {
        int index = 0;
        List<RegionBlock> blocks = new List<RegionBlock>();
        for (int k = 0; k < allRegionBlock.Count; k++)
        {
            if (!allRegionBlock[k].Dirty)
            {
                blocks.Add(allRegionBlock[k]);
                index++;
                if (index >= count)
                {
                    break;
                }
            }
        }

        if (index < count)
        {
            for (int i = 0; i < count - index; i++)
            {
                var b = CreateRegionBlock();
                blocks.Add(b);
                allRegionBlock.Add(b);
            }
        }

        currRegionBlock = blocks;
    }

    /// <summary>
    /// The block is registered as an actor before Init receives its cloned template.
    /// </summary>
    public RegionBlock CreateRegionBlock()
    {
        var block = ObjectMgr.Create<RegionBlock>();
        AddActor(block);
        block.Init(GameMap.Clone<table_game_region_block>(mapData.block));
        return block;
    }

    /// <summary>
    /// True only when every block in currRegionBlock is Available; an empty selection returns true.
    /// </summary>
    public bool RegionBlockAvailable()
    {
        for (int i = 0; i < currRegionBlock.Count; i++)
        {
            if (!currRegionBlock[i].Available)
                return false;
        }

        return true;
    }

    /// <summary>
    /// True when any living enemy whose config has is_boss == 1 occupies the given tile.
    /// </summary>
    public bool HasEnemyBossInside(int tilex, int tiley)
    {
        Fighting.PathFind.Point p = new Fighting.PathFind.Point(tilex, tiley);
        return GameMap.Instance.Find<GameEnemy>(v =>
        {
            if (!v._dead && v.HoldMapPoint(p) && v.EnemyCfg.is_boss == 1)
            {
                return true;
            }
            return false;
        }).Count > 0;
    }
    
    /// <summary>
    /// Either way, old battle blocks are hidden first. Entering the pause then draws the footprint
    /// of each pivot hero of the local player, except during the guided cache pause, which returns
    /// with nothing drawn.
    /// </summary>
    public void OnChangeCachePause(bool isCachePause)
    {
        if (isCachePause)
        {
            HideRegionBlock();
            if (MapGuide.Instance != null && MapGuide.Instance.cachePauseGuide.IsGuide)
            {
                return;
            }

            for (int i = 0; i < localPlayer.HeroList.Count; i++)
            {
                if (localPlayer.HeroList[i].IsPovit)
                {
                    int troopId = localPlayer.HeroList[i].troopsIndex;
                    ShowRegionBlock(troopId, localPlayer.HeroList[i].TilePos.x, localPlayer.HeroList[i].TilePos.y,
                        localPlayer.HeroList[i].mapData.ID);  
                }
            }
        }
        else
        {
            HideRegionBlock();
        }
    }

    /// <summary>
    /// Mirrors ShowRegionBlock, but the blocks go into guideRegionBlock and carry the isGuide flag,
    /// so the guide's overlay is hidden separately from the battle overlay.
    /// </summary>
    public void ShowGuideRegionBlock(int troopId, int tilex, int tiley, int map,bool isGuide)
    {
        var troop = Data.AllTroops[troopId];
        var info = troop.GetTroopsInfo();

        // With Occupy 1, each troop offset gets one block. With Occupy above 1, each offset is
        // widened into a run of Occupy tiles along the troop orientation. An Occupy of 0 or less,
        // or any other orientation, draws nothing.
        if (troop.Occupy == 1)
        {
            for (int i = 0; i < info.Count; i++)
            {
                var t = CreateRegionBlock();
                guideRegionBlock.Add(t);
                t.Show(tilex + info[i].x, tiley + info[i].y, map, isGuide);
            }
        }
        else if (troop.Occupy > 1){
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    for (int j = 0; j < troop.Occupy; j++)
                    {
                        var t = CreateRegionBlock();
                        guideRegionBlock.Add(t);
                        // The run is centred with integer division. Occupy 3 gives x shifts of -1,
                        // 0 and 1, while Occupy 2 gives 0 and 1, so even widths extend to the
                        // right.
                        t.Show(tilex + info[i].x + j - (troop.Occupy - 1) / 2, tiley + info[i].y, map, isGuide);
                    }
                }
            }
            else if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    for (int j = 0; j < troop.Occupy; j++)
                    {
                        var t = CreateRegionBlock();
                        guideRegionBlock.Add(t);
                        // The vertical run uses shifts of -j + (Occupy-1)/2. Occupy 3 gives 1, 0
                        // and -1; Occupy 2 gives 0 and -1.
                        t.Show(tilex + info[i].x, tiley + info[i].y - j + (troop.Occupy - 1) / 2, map, isGuide);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guide blocks are destroyed through ObjectMgr rather than returned to allRegionBlock, so each
    /// show call creates new ones.
    /// </summary>
    public void HideGuideRegionBlock()
    {
        for (int i = 0; i < guideRegionBlock.Count; i++)
        {
            ObjectMgr.Destroy(guideRegionBlock[i]);
        }
        guideRegionBlock.Clear();
    }
    
    /// <summary>
    /// Creates new blocks on every call rather than taking them from the pool. Callers hide the
    /// previous set first, as OnChangeCachePause does, or the lists grow.
    /// </summary>
    public void ShowRegionBlock(int troopId, int tilex, int tiley, int map)
    {
        var troop = Data.AllTroops[troopId];
        var info = troop.GetTroopsInfo();

        if (troop.Occupy == 1)
        {
            for (int i = 0; i < info.Count; i++)
            {
                var t = CreateRegionBlock();
                battleRegionBlock.Add(t); 
                t.Show(tilex + info[i].x, tiley + info[i].y, map);
            }
        }
        else if (troop.Occupy > 1)
        {
            if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Horizontal)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    for (int j = 0; j < troop.Occupy; j++)
                    {
                        var t = CreateRegionBlock();
                        battleRegionBlock.Add(t);
                        t.Show(tilex + info[i].x + j - (troop.Occupy - 1) / 2, tiley + info[i].y, map);
                    }
                }
            }
            else if (troop.orientation == TroopsEditor.Troops.TroopsOrientation.Troops_Vertical)
            {
                for (int i = 0; i < info.Count; i++)
                {
                    for (int j = 0; j < troop.Occupy; j++)
                    {
                        var t = CreateRegionBlock();
                        battleRegionBlock.Add(t);
                        t.Show(tilex + info[i].x, tiley + info[i].y - j + (troop.Occupy - 1) / 2, map);      
                    }
                }
            }
        }
    }

    public void HideRegionBlock()
    {
        for (int i = 0; i < battleRegionBlock.Count; i++)
        {
            ObjectMgr.Destroy(battleRegionBlock[i]);
        }
        battleRegionBlock.Clear();
    }

    /// <summary>
    /// Splits players into runs of consecutive equal teamId and hands each run the next formation
    /// of the level's scene, with InitFightStage as the callback. For example, teams [0,0,1,1,0]
    /// make three runs using formations 0, 1 and 2. Runs beyond the formation count are skipped.
    /// players must be non-empty.
    /// </summary>
    public void LoadFormation()
    {
        var teamId = players[0].teamId;
        List<BattlePlayer> t = new List<BattlePlayer>();
        t.Add(players[0]);
        int stageCount = 0;
        config_scene pdata = null;
        for (int i = 1; i < players.Count; i++)
        {
            if (teamId != players[i].teamId)
            {
                if (Data.Scenes.TryGetValue(levelConfig.scene_id, out pdata)
                    && stageCount < pdata.formation.Length)
                {
                    LoadFormationData(pdata.formation[stageCount], t, InitFightStage);
                }
                

                t.Clear();
                teamId = players[i].teamId;
                stageCount++;
                t.Add(players[i]);
            }
            else
            {
                t.Add(players[i]);
            }
        }

        // Sends the final run, which the loop never flushes itself. t always holds at least one
        // player here.
        if (t.Count > 0)
        {
            if (Data.Scenes.TryGetValue(levelConfig.scene_id, out pdata)
                && stageCount < pdata.formation.Length)
            {
                LoadFormationData(pdata.formation[stageCount], t, InitFightStage);
            }
        }
    }

    /// <summary>
    /// Builds a FightStage for one team run; the stage's team is the first player's teamId.
    /// Triggers are cleared on every stage creation. If the fight view is already loaded, hidden or
    /// open, its wave info is refreshed to include the new stage.
    /// </summary>
    protected virtual void InitFightStage(List<BattlePlayer> ps, MapData map)
    {
        GameStage g = new FightStage(ps[0].teamId, ps, map, levelConfig);
        allGameStage.Add(g);
        TriggerManager.Instance.Clear();
        
        g.OnInit();
        
        if (localGameStage == null)
        {
            for (int i = 0; i < ps.Count; i++)
            {
                if (ps[i] == localPlayer)
                {
                    localGameStage = g;
                    break;
                }
            }
        }
        var fv = PresenterMgr.Instance.GetView("fight") as FightView;

        if (fv != null)
        {
            if (fv.State == ViewState.Hide || fv.State == ViewState.Open)
            {
                fv.InitWaveInfo();
            }
        }
    }
    
    /// <summary>
    /// formationPos is matched to mapDatas by list position before sorting; maps past its length
    /// keep their own centre. The list is then sorted by ascending ID, so later index-based code
    /// sees ID order.
    /// </summary>
    public void InitFinish_SetData()
    {
        for (int i = 0; i < mapDatas.Count; i++)
        {
            if (i < sceneData.formationPos.Length)
            {
                mapDatas[i].formation.CenterPosition = sceneData.formationPos[i];
            }
            mapDatas[i].Init();
        }
        mapDatas.Sort((a, b) => { return a.ID == b.ID ? 0 : a.ID > b.ID ? 1 : -1; });
    }
    /// <summary>
    /// Places a hero through the local player's drag controller. TroopsIndex selects an entry of
    /// the unit's queue array for that level. With no local player this does nothing.
    /// </summary>
    public void CreateInitHero(int HeroId, int TroopsIndex, int level, int holderIndex, MapData map)
    {
        if (localPlayer != null)
        {
            config_card_unit cardData = Data.GetCardUnit(HeroId, level);
            localPlayer._controller.Drag.PlaceHero(map.GetHolder(holderIndex), HeroId, cardData.queue[TroopsIndex],
                level);
        }
    }

    /// <summary>
    /// Shows the broken wall and hides the intact one; it does nothing when the scene has no broken
    /// variant.
    /// </summary>
    public void WallBrokenAni()
    {
        if (wallBroken != null)
        {
            wallBroken.SetActive(true);
            if (wall != null)
            {
                wall.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Enables the flag Animator and plays "new" on the level whose id matches
    /// open_rising_star_level, or "start" on any other. It also toggles every GameFlag object. When
    /// flagObj is null, the GameFlags are left untouched as well.
    /// </summary>
    public void PlayFlagAni(bool isShow)
    {
        if (flagObj != null)
        {
            Animator ani = flagObj.GetComponent<Animator>();
            if (ani != null)
            {
                ani.enabled = isShow;
                if (isShow)
                {
                    if (MapFight.Instance.LevelId != Data.Constant.open_rising_star_level)
                    {
                        ani.Play("start");
                    }
                    else
                    {
                        ani.Play("new");
                    }
                }
            }

            for (int i = 0; i < flags.Count; i++)
            {
                flags[i].gameObject.SetActive(isShow);
            }
        }
    }

    private bool isWallAniPlaying = false;
    /// <summary>
    /// Turns the wall parent's Animator back on, since InitFightData disabled it, and plays
    /// "wall_shake".
    /// </summary>
    public void WallAni()
    {
        if (wall != null && !isWallAniPlaying)
        {
            Animator ani = wall.transform.parent.GetComponent<Animator>();
            ani.enabled = true;
            ani.Play("wall_shake");
        }
    }

    /// <summary>
    /// Hides the head bar of every living, non-destroyed GameBattler, whichever side it is on.
    /// </summary>
    public void HideAllBattleHeadBar()
    {
        var enemys = Find<GameBattler>(a => { return !a._dead && !a.isDestroyed; });
        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].ShowOrHideHeadBar(false);
        }
    }

    /// <summary>
    /// Handles enemies trapped on a holder's tile: living, non-boss enemies that occupy the tile
    /// and whose block type is blocked there. Each one is killed or sent toward a neighbouring
    /// holder chosen from the direction in which it faces the holder.
    /// </summary>
    public void BreakOutEnemy(MapTileHolder holder)
    {
        Fighting.PathFind.Point po = new Fighting.PathFind.Point(holder.TileX, holder.TileY);

        List<GameEnemy> enemies = GameMap.Instance.Find<GameEnemy>(v =>
        {
            if (!v._dead && v.EnemyCfg.is_boss != 1 && v.HoldMapPoint(po) && holder.mapData.pathFinding.HasBlock(holder.TileX,holder.TileY,(uint)v.EnemyCfg.block_type))
            {
                return true;
            }
            return false;
        });
        if (enemies.Count > 0)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                var offset = holder.transform.position - enemies[i].position;
                // Vector3.Angle gives 0 to 180 degrees, and the sign comes from the cross product
                // with right projected on up. An offset of (0,0,1) gives cross (0,1,0), so +90; an
                // offset of (0,0,-1) gives -90.
                float angle = Vector3.Angle(offset, Vector3.right);
                var rightAngles = Vector3.Cross(offset, Vector3.right);
                angle *= Mathf.Sign(Vector3.Dot(rightAngles, Vector3.up));

                var targetIndex = holder.mapData.GetHolderIndexByAngle(angle, holder.index);
                if (targetIndex == holder.index)
                {//下一个格子点是挖掘点
                    enemies[i].Die();
                }
                else
                {//下一个格子不是挖掘点，看前方格子是否有阻挡
                    var targetHolder = holder.mapData.GetHolder(targetIndex);
                    if (targetHolder != null && targetHolder.Id > 0)
                    {
                        // Holder indices are row-major with DimensionY columns. With DimensionY
                        // 10, moving from holder 23 to target 33 gives heightOffset 1 and
                        // widthOffset 0, so the horizontal search runs.
                        int heightOffset = targetIndex / holder.mapData.DimensionY - holder.index / holder.mapData.DimensionY;
                        int widthOffset = targetIndex % holder.mapData.DimensionY - holder.index % holder.mapData.DimensionY;

                        if (heightOffset != 0)
                        {//高度发生改变，进行水平寻路
                            List<MapTileHolder> hHolders = holder.mapData.GetNearestHHolder(targetIndex, heightOffset > 0);
                            if (hHolders.Count > 0)
                            {
                                enemies[i].GetBreakOut(hHolders[0]);
                            }
                            else
                            {//如果连水平方向的寻路都没有，则直接挖死了事
                                enemies[i].Die();
                            }
                        }
                        else
                        {//垂直寻路
                            List<MapTileHolder> vHolders = holder.mapData.GetNearestVHolder(targetIndex, widthOffset > 0);
                            if (vHolders.Count > 0)
                            {
                                enemies[i].GetBreakOut(vHolders[0]);
                            }
                            else
                            {//如果连垂直方向的寻路都没有，则直接挖死了事
                                enemies[i].Die();
                            }
                        }
                    }
                    else
                    {//无阻挡，脱困正常寻路
                        enemies[i].GetBreakOut(targetHolder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the current level by sending a start request for its type: type 1 sends a dungeon
    /// start, with the last argument true only when running on a MapGuide, and type 2 sends a
    /// challenge start. Any other type sends nothing.
    /// </summary>
    public void AgainGame()
    {
        var present = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        present._openLevel = LevelId;
        if (levelConfig.type == 1)
        {
            if(MapGuide.Instance != null && MapGuide.Instance.GetType() == typeof(MapGuide)){
                present.GetModel<LevelModel>().C2S_DungeonStart(LevelId, 0, true);
            }else{
                present.GetModel<LevelModel>().C2S_DungeonStart(LevelId, 0, false);
            }
        }
        else if (levelConfig.type == 2)
        {
            PresenterMgr.Instance.GetPresenter<ChallengePresent>("challenge")
                .GetModel<ChallengeModel>()
                .C2S_ChallengeStart(LevelId, 0, true);
        }
    }

    /// <summary>
    /// Polls the two load handles each frame. After the one-time setup, it waits for the fight
    /// view, all map data, the scene data and the object pools before changing to InitMap.
    /// </summary>
    public class MapStateLoading : GameMap.State_Map
    {
        private AsyncOperationHandle<SceneInstance> asyncOperation;
        private AsyncOperationHandle<GameObject> sceneObj;
        
        /// <summary>
        /// Reset inside the transition callback, so the OnUpdate setup block runs once per entry
        /// into this state.
        /// </summary>
        private bool isAsyncDone = false;
        
        /// <summary>
        /// Field used as the loop counter in OnUpdate.
        /// </summary>
        private int temp;
        MapFight map;
        public override string name => "Loading";
        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
            map = fsm.Owner as MapFight;
        }

        /// <summary>
        /// If the level, the scene or the scene's resource name is missing, it returns before
        /// starting any load. Both handles then stay invalid, and OnUpdate keeps waiting in this
        /// state.
        /// </summary>
        void LoadScene()
        {
            int temp = map.levelId;
            string sc = null;
            var mf = GameMap.Instance as MapFight;
            if (Data.Levels.ContainsKey(temp))
            {
                mf.levelConfig = Data.Levels[temp];
                int its = mf.levelConfig.scene_id;
                if (Data.Scenes.ContainsKey(its))
                {
                    mf.sceneConfig = Data.Scenes[its];
                    sc = mf.sceneConfig.res;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            if (String.IsNullOrEmpty(sc))
            {
                return;
            }

            // The shared fight scene replaces the loaded scenes first; only after it completes is
            // the level-specific prefab requested. That is why OnUpdate requires both handles to
            // be valid and done.
            asyncOperation = ResMgr.Instance.LoadScene("FightScene", null, LoadSceneMode.Single,true);
            asyncOperation.Completed += (obj => {
                sceneObj = ResMgr.Instance.LoadGameObject(sc);
            });
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {
            base.OnLeave(fsm, isShutdown);
            // Ends the loading transition started in OnEnter and destroys the transition in its
            // completion callback.
            TransitionManager.inst.TransitionEnd(() => { TransitionManager.inst.Destroy(); });

        }

        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            base.OnEnter(fsm);
            SoundMgr.Instance.PlayBgMusic(180005);
            // Views are destroyed and the load begins only inside the transition-start callback.
            // Until then the handles are default values, so OnUpdate returns early.
            TransitionManager.inst.TransitionStart(() =>
            {
                PresenterMgr.Instance.DestroyAllViews();
                BaseView.HidCommonBg();
                LoadScene();
                isAsyncDone = false;
                
            });
            
        }
        /// <summary>
        /// Set when the fight view has finished opening and has been hidden again. The readiness
        /// checks below wait for it.
        /// </summary>
        bool fightV = false;
        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
            if (!isAsyncDone)
            {
                if (asyncOperation.IsValid() && sceneObj.IsValid() && asyncOperation.IsDone && sceneObj.IsDone)
                {
                    // Setup order matters here: the monster pools are created, then InitFightData
                    // finds mapData, wall and flags, and CreatePlayer, which needs both configs,
                    // starts the scene data load.
                    isAsyncDone = true;
                    map.InitAllMonsterPool();
                    map.InitFightData();
                    map.CreatePlayer();
                

                    PresenterMgr.Instance.OpenView("fight", false).OnComplete = () =>
                    {
                        PresenterMgr.Instance.GetView("fight").Hide();
                        fightV = true;
                    };
                }
                else
                {
                    return;
                }
            }

            if(!fightV)
                return;
            
            // Any null or unfinished map data ends this frame's check. Only when all are ready,
            // the scene data exists and the pools report finished does the state change.
            for (temp = 0; temp < map.mapDatas.Count; temp++)
            {
                if(map.mapDatas[temp] == null)
                    return;
                if(!map.mapDatas[temp].IsInitFinish)
                    return;
            }

            if(map.sceneData == null)
                return;
            
            if (!Singleton<GameObjectPoolManager>.Instance.CheckAllPoolInitFinish())
            {
                return;
            }
            fsm.Owner.State.ChangeState("InitMap");
        }
    }
    /// <summary>
    /// Waits in InitMap until the "OnFightInitSuc" message arrives. Meanwhile it starts the trigger
    /// system and, after 0.15 seconds, opens and initialises the fight view.
    /// </summary>
    public class MapStateInit : GameMap.State_Map
    {
        protected MapFight mf;
        public override string name => "InitMap";

        private float time = 0;
        
        private bool isCameraAniComplete = false;

        private bool _initFail = false;
        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
            base.OnInit(fsm);
            mf = fsm.Owner as MapFight;
            isCameraAniComplete = false;
            
            // Registered in OnInit, once for the FSM, and removed on the first message received.
            MessageCenter.AddMsgListener("OnFightInitSuc", OnFightInitSuc);
        }

        void OnFightInitSuc(KeyValuesUpdate kv)
        {
            MessageCenter.RemoveMsgListener("OnFightInitSuc", OnFightInitSuc);
            mf.ChangeState("Fight");
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {
        }

        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            base.OnEnter(fsm);
            // The trigger system is bound to the first stage, so stages must already exist when
            // this state is entered.
            TriggerManager.Instance.Init(mf.levelConfig.trigger_id, mf.allGameStage[0]);
            FightStartSceneAnims.Instance.PlayAnim();
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {

            time += elapseSeconds;
            // The fight view is opened and initialised only once, on the first update at or after
            // 0.15 seconds.
            if (time >= 0.15f && !isCameraAniComplete)
            {
                isCameraAniComplete = true;
                FightView fv = PresenterMgr.Instance.OpenView("fight", false) as FightView;
                fv.Init();
                
            }
            
            if (time > 10 && !_initFail)
            {
                _initFail = true;
            }
        }
    }

    /// <summary>
    /// Ticks every stage each frame and switches to Result on the first frame in which all of them
    /// report IsFinish.
    /// </summary>
    public class MapStateFight : GameMap.State_Map
    {
        public override string name => "Fight";

        private int index;

        private MapFight mapFight;

        private bool allFinish;

        private float _time;

        private bool isFightSuc = false;
        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
            base.OnInit(fsm);
            mapFight = fsm.Owner as MapFight;
            
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {

        }

        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            base.OnEnter(fsm);
            isFightSuc = false;
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {
            // The fight music starts after one accumulated second of this state, and only once.
            if (!isFightSuc)//延迟播放背景音
            {
                _time += elapseSeconds;
                if (_time >= 1)
                {
                    isFightSuc = true;
                    SoundMgr.Instance.PlayBgMusic(180002);
                }
            }
            // Every stage is still updated after it finishes. With an empty stage list, allFinish
            // stays true and Result follows immediately.
            allFinish = true;
            for (index = 0; index < mapFight.allGameStage.Count; index++)
            {
                mapFight.allGameStage[index].UpdateLogic(elapseSeconds);
                
                if (allFinish && !mapFight.allGameStage[index].IsFinish)
                {
                    allFinish = false;
                }
            }

            if (allFinish)
            {
                ChangeState(fsm, "Result");
            }
        }
    }

    public class MapStateResult : GameMap.State_Map
    {
        public override string name => "Result";
        ResultParam resultP;

        /// <summary>
        /// Owner map; it supplies the player hp, the kill counts, the level id and the game time
        /// for settlement.
        /// </summary>
        MapFight mf;

        private float time;

        private bool _stop = false;

        /// <summary>
        /// Computed from the local player's hp on entry; it picks the music both here and when the
        /// result view opens.
        /// </summary>
        bool isWin;
        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
            mf = fsm.Owner as MapFight;
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {
        }

        /// <summary>
        /// Marks the game as in result, which stops UpdateLogic's clock, and sends a settlement
        /// request that depends on the id's subtype. It then listens for the reply and plays win or
        /// fail animations.
        /// </summary>
        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            var FightView = PresenterMgr.Instance.GetView("fight") as FightView;
            FightView.IntoFightResult();
            
            mf.isGameResult = true;
            mf.HideAllBattleHeadBar();
            _stop = false;
            resultP = null;

            DXSubType type = GameUtil.GetSubType(mf.LevelId);
            if (type == DXSubType.Challenge)
            {
                var present = PresenterMgr.Instance.GetPresenter<ChallengePresent>("challenge").GetModel<ChallengeModel>();

                pbChallengeSettleReq req = new pbChallengeSettleReq();
                req.challenge_id = mf.LevelId;
                req.score = 0;
                req.star = mf.localPlayer.Hp;

                // The challenge id minus a fixed base gives a 1-based index into challenge_hp. The
                // score is that entry times the remaining hp, plus each killed enemy's score times
                // its kill count. For example, hp 3 with an entry of 100 and 4 kills of a 10-point
                // enemy gives 340.
                var hpOffset = mf.LevelId - 16100000;
                req.score += Data.Constant.challenge_hp[hpOffset - 1] * mf.localPlayer.Hp;
                
                foreach (var item in mf.localPlayer.killEnemys)
                {
                    config_enemy data = null;
                    if (Data.Enemys.TryGetValue(item.Key, out data))
                    {
                        req.score += data.score * item.Value;
                    }
                }
                
                present.C2S_ChallengeFinish(req);
            }
            else if (type == DXSubType.Level)
            {
                var present = PresenterMgr.Instance.GetPresenter<ResultPresent>("result").GetModel<ResultModel>();
                present.C2S_LevelResult(mf.levelConfig.id, mf.localPlayer.Hp);
            }
            
            MessageCenter.AddMsgListener("WaitResultCallBack", WaitResultCallBack);

            // Every player's heroes, on all teams, play "win" or "fail" according to the local
            // player's hp alone.
            for (int i = 0; i < mf.players.Count; i++)
            {
                for (int j = 0; j < mf.players[i].HeroList.Count; j++)
                {
                    if (mf.localPlayer.Hp> 0)
                    {
                        mf.players[i].HeroList[j].PlayAnimation("win");
                    }
                    else
                    {
                        mf.players[i].HeroList[j].PlayAnimation("fail");
                    }
                }
            }
            isWin = mf.localPlayer.Hp> 0;
            if (isWin)
            {
                SoundMgr.Instance.PlayBgMusic(183004);
            }
        }

        /// <summary>
        /// Messages with no Values are ignored and the listener stays registered. The first one
        /// with values builds the ResultParam, and OnUpdate then shows it.
        /// </summary>
        void WaitResultCallBack(KeyValuesUpdate kvu)
        {
            if (kvu.Values == null)
                return;

            MessageCenter.RemoveMsgListener("WaitResultCallBack", WaitResultCallBack);
            
            resultP = new ResultParam();
            resultP.reward = kvu.Values as pbRewardItemList;
            resultP.strar = mf.localPlayer.Hp;
            resultP.time = (int)mf.game_time;
            // A new dictionary copies the kill counts, so later changes to the player's dictionary
            // do not alter the shown result.
            resultP.killEnemys = new Dictionary<int, int>(mf.localPlayer.killEnemys);
            resultP.levelId = mf.LevelId;

            foreach (var item in mf.localPlayer.killEnemys)
            {
                resultP.enemyCount += item.Value;
            }
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {
            time += elapseSeconds;
            // The result view opens once, after more than 3 seconds in this state and only when
            // the server reply has arrived. The map is paused at the same moment.
            if (!_stop && time > 3f && resultP != null)
            {
                if (!isWin)
                {
                    SoundMgr.Instance.PlayBgMusic(180004);
                }
                else
                {
                    SoundMgr.Instance.PlayBgMusic(180003);
                }
                PresenterMgr.Instance.CloseView("fight");
                PresenterMgr.Instance.OpenView("result", false).SetParam(resultP);
                mf.Pause();
                mf.openResult = true;
                _stop = true;
            }
        }
    }
    /// <summary>
    /// Tears the fight down in order: fight view, drag-hero pool, triggers, map actors and finally
    /// the object pools.
    /// </summary>
    public class MapStateDestroy : GameMap.State_Map
    {
        public override string name => "Destroy";

        private float time;
        
        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {
        }

        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            PresenterMgr.Instance.DestroyView("fight");
            MapFight mf = fsm.Owner as MapFight;

            mf.RemoveAllHeroPool();
            TriggerManager.Instance.Clear();

            fsm.Owner.DestroyMap();
            Singleton<GameObjectPoolManager>.Instance.Destroy();
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {
            
        }
    }

    /// <summary>
    /// The base update always runs. The clock and the first-block check stop while cache-paused,
    /// paused or showing the result. game_time accumulates delta seconds and is shown to the fight
    /// view truncated to whole seconds.
    /// </summary>
    public override void UpdateLogic(float delta)
    {
        base.UpdateLogic(delta);
        
        if(isCachePause || isGamePause || isGameResult)
            return;

        game_time += delta;
        FightView fv = PresenterMgr.Instance.GetView("fight") as FightView;
        if (fv != null && fv.State == ViewState.Open)
            fv.RefreshGameTime((int) game_time);

        if (!isFirstBlockTips)
        {
            for (int i = 0; i < mapDatas.Count; i++)
            {
                if(mapDatas[i] == null)
                    continue;
                
                // The local player's map is the one whose ID equals the team id, which is 0 for
                // the local player. The first time its pathfinding reports a block, the tip flag
                // is saved, everything pauses and the tip is shown.
                if (mapDatas[i].ID == localPlayer.teamId && mapDatas[i].pathFinding.IsBlock())
                {
                    PlayerPrefs.SetInt($"IsFirstBlockTips_{uid}", 1); 
                    isFirstBlockTips = true;
                    PauseAll();
                    
                    if (fv != null && fv.State == ViewState.Open)
                        fv.ShowBlockTips();

                    break;
                }
            }
        }
    }
    #endregion
}
