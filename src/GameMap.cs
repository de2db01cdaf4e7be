/*
 * Runs one battle map as the current global instance. It owns the actors, players, flags and
 * per-formation map data, ticks them each frame and drives a state machine. ChangeMap destroys the
 * previous map before creating the next one through ObjectMgr, whose OnInit makes the new map
 * Instance, and OnDestroy tears everything down and clears Instance. Formation and scene data
 * arrive through asynchronous loads that call back into MapFight. The pause helpers toggle the
 * global pause and the battler animators, while Pause and Resume only gate the per-frame update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;


/// <summary>
/// Animation priority levels: death outranks every other state, and idle and run are the lowest.
/// </summary>
public class AniamtionPriority
{
    public const int Dead = 25;
    public const int Idle = 5;
    public const int Default = 10;
    public const int Hit = 10;
    public const int Skill = 10;
    public const int Run = 5;
}
public class GameMap : ObjectBase, IPauseObj
{
    public class MapState
    {
        public const string Loading = "Loading";
        public const string InitMap = "InitMap";
        public const string Fight = "Fight";
        public const string Destroy = "Destroy";
        public const string Result = "Result";
    }

    /// <summary>
    /// Base class for the map's states; it keeps the owning state machine so subclasses can switch
    /// states from it.
    /// </summary>
    public abstract class State_Map : FsmState<GameMap>
    {
        protected IFsm<GameMap> fsm;

        protected internal override void OnInit(IFsm<GameMap> fsm)
        {
            base.OnInit(fsm);
            this.fsm = fsm;
        }

        protected internal override void OnEnter(IFsm<GameMap> fsm)
        {
            base.OnEnter(fsm);
        }

        protected internal override void OnLeave(IFsm<GameMap> fsm, bool isShutdown)
        {
            base.OnLeave(fsm, isShutdown);
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
        }
    }

    public List<GameActor> actors = new List<GameActor>();
    public List<BattlePlayer> players = new List<BattlePlayer>();
    public List<MapData> mapDatas = new List<MapData>();
    public List<GameFlag> flags = new List<GameFlag>();
    protected List<GameActor> tickActors = new List<GameActor>();
    protected List<BattlePlayer> tickPlayers = new List<BattlePlayer>();
#pragma warning disable 0618
    internal Fsm<GameMap> State;
#pragma warning restore 0618
    public static GameMap Instance;
    protected bool _started;
    protected int actorID = -1;
    public SceneData sceneData;
    protected bool _Pause = false;
    public bool isGameResult = false;
    public bool openResult = false;

    public void PauseAll()
    {
        PauseManager.Instance.PauseGame();

        MapFight.Instance.isGamePause = true;

        // Every non-null battler's animator is frozen along with the global pause.
        List<GameBattler> battlers = MapFight.Instance.Find<GameBattler>((v) => v != null);
        for (int i = 0; i < battlers.Count; i++)
        {
            battlers[i].PauseAnimator(true);
        }
    }

    public void BossComingPause()
    {
        PauseManager.Instance.PauseGame();

        MapFight.Instance.isBossComingPause = true;

        List<GameBattler> battlers = MapFight.Instance.Find<GameBattler>((v) => v != null);
        for (int i = 0; i < battlers.Count; i++)
        {
            // Only enemies not flagged as boss are frozen, so the boss and all non-enemy battlers
            // keep animating during this pause.
            if (battlers[i] is GameEnemy && (battlers[i] as GameEnemy).EnemyCfg.is_boss != 1)
                battlers[i].PauseAnimator(true);
        }
    }

    public void BossComingResume()
    {
        PauseManager.Instance.ResumeGame();

        MapFight.Instance.isBossComingPause = false;

        List<GameBattler> battlers = MapFight.Instance.Find<GameBattler>((v) => v != null);
        for (int i = 0; i < battlers.Count; i++)
        {
            battlers[i].PauseAnimator(false);
        }
    }

    public void ResumeAll()
    {
        MapFight.Instance.isGamePause = false;

        // While the cached pause is active, the game stays paused and the animators stay frozen;
        // only isGamePause is cleared.
        if (MapFight.Instance.isCachePause) { return; }
        PauseManager.Instance.ResumeGame();

        List<GameBattler> battlers = MapFight.Instance.Find<GameBattler>((v) => v != null);
        for (int i = 0; i < battlers.Count; i++)
        {
            battlers[i].PauseAnimator(false);
        }
    }

    /// <summary>
    /// This flag only gates UpdateLogic: players and triggers still tick, but the state machine,
    /// actors and map data stop.
    /// </summary>
    public void Pause()
    {
        _Pause = true;
    }

    public void Resume()
    {
        _Pause = false;
    }

    public virtual void StartMap(int id)
    {
    }

    public virtual void EndMap()
    {
        // Does nothing once the state machine is missing or destroyed, as it is after OnDestroy
        // clears it.
        if (State == null || State.IsDestroyed) { return; }

        // The teardown, the load of the main scene and the opening of the main view all run when
        // the transition invokes this callback.
        TransitionManager.inst.TransitionStart(
            () =>
            {
                DestroyMap();
                ResMgr.Instance.LoadScene("main", null, LoadSceneMode.Single, true);
                PresenterMgr.Instance.CloseAllViews();
                BaseView.ShowCommonBg();
                PresenterMgr.Instance.OpenView("main", false);
            });

    }

    /// <summary>
    /// The old map is destroyed first, so only one map is live at a time. Create runs OnInit, which
    /// already sets Instance, and the assignment here sets it again.
    /// </summary>
    public static T ChangeMap<T>() where T : GameMap, new()
    {
        if (Instance != null)
            Instance.DestroyMap();

        Instance = ObjectMgr.Create<T>();
        return Instance as T;
    }
    /// <summary>
    /// Destroys whatever map is Instance, which may not be this one; ObjectMgr then calls
    /// OnDestroy, which clears Instance.
    /// </summary>
    public virtual void DestroyMap()
    {
        if (Instance != null)
        {
            ObjectMgr.Destroy(Instance);
        }
    }

    protected void LoadFormationData(string formation, List<BattlePlayer> player, Action<List<BattlePlayer>, MapData> callBack)
    {
        if (string.IsNullOrEmpty(formation)) { return; }
        // A null slot is reserved before the asynchronous load. The callback writes the loaded
        // data at the index equal to the first player's teamId, so that index must already exist
        // when the callback runs.
        mapDatas.Add(null);
        ResMgr.Instance.LoadAsset<Formation>(formation, (obj) =>
        {
            MapData mapData = ObjectMgr.Create<MapData>();
            mapData.ID = player[0].teamId;
            mapData.SetFormationData(obj);

            mapDatas[mapData.ID] = mapData;

            // The flag animation plays unless this is the rising-star level and a MapGuide
            // instance exists.
            if (Data.Constant.open_rising_star_level != MapFight.Instance.LevelId)
            {
                MapFight.Instance.PlayFlagAni(true);
            }
            else
            {
                if (MapGuide.Instance == null)
                {
                    MapFight.Instance.PlayFlagAni(true);
                }
            }

            MapFight.Instance.InitFinish_SetData();
            MapFight.Instance.InitAllHeroPool(mapData);

            if (callBack != null)
            {
                callBack(player, mapData);
            }
        });
    }

    protected void LoadSceneData(string scene)
    {
        // An empty name loads nothing, so MapFight.LoadFormation is never called.
        if (string.IsNullOrEmpty(scene)) { return; }
        ResMgr.Instance.LoadAsset<SceneData>(scene, (obj) =>
        {
            sceneData = obj;
            MapFight.Instance.LoadFormation();
        });
    }

    public override void OnInit()
    {
        // Instance is set before base.OnInit runs and before the map registers for pausing.
        Instance = this;

        base.OnInit();
        PauseManager.Instance.AddObj(this);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        PauseManager.Instance.RemoveObj(this);

        // Actors are destroyed from a copy because RemoveActor changes the actors list.
        List<GameActor> tarr = new List<GameActor>();
        tarr.AddRange(actors);
        foreach (var i in tarr)
        {
            ObjectMgr.Destroy(i);
            RemoveActor(i);
        }

        foreach (var i in mapDatas)
        {
            ObjectMgr.Destroy(i);
        }
        mapDatas.Clear();

        tarr.Clear();
        tarr.AddRange(flags);
        foreach (var i in tarr)
        {
            ObjectMgr.Destroy(i);
            flags.Remove(i as GameFlag);
        }

        // The state machine is switched to the Destroy state before the state machine itself is
        // destroyed.
        if (State != null)
        {
            State.ChangeState(MapState.Destroy);
            FsmManager.Instance.DestroyFsm(State);
            State = null;
        }

        Instance = null;
    }

    public virtual void Start()
    {

    }

    public virtual void UpdateLogic(float delta)
    {
        // Start runs once, on the first update.
        if (!_started)
        {
            _started = true;
            Start();
        }

        TickPlayers(delta);
        TriggerManager.Instance.UpdateLogic();

        // During the result phase, at most four actors are destroyed per frame: ct counts from 1
        // to 4, then the fifth pass breaks. When a frame finds no actors left, the map data is
        // destroyed and cleared.
        if (openResult)
        {
            
            int ct = 0;
            List<GameActor> tarr = new List<GameActor>();
            tarr.AddRange(actors);
            foreach (var i in tarr)
            {
                if (ct > 3)
                {
                    break;
                }
                ct++;

                ObjectMgr.Destroy(i);
                RemoveActor(i);
            }

            if(ct == 0)
            {
                foreach (var i in mapDatas)
                {
                    ObjectMgr.Destroy(i);
                }
                mapDatas.Clear();
            }
        }

        // Pause stops the update here, after players and triggers have already ticked.
        if (_Pause)
        {
            return;
        }

        if (State != null)
        {
            State.Update(delta);
        }

        // After the result is decided, the state machine still updates, but actors and map data no
        // longer tick.
        if (isGameResult)
        {
            return;
        }

        TickActors(delta);

        for (int i = 0; i < mapDatas.Count; i++)
        {
            if (mapDatas[i] != null)
                mapDatas[i].UpdateLogic(delta);
        }
    }

    public void AddPlayer(BattlePlayer player, int id)
    {
        players.Add(player);
        player.Init(id);
        player.map = this;
    }

    public void RemovePlayer(BattlePlayer player)
    {
        players.Remove(player);
    }

    /// <summary>
    /// Removes only the first player with that id.
    /// </summary>
    public void RemovePlayer(int id)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].ID == id)
            {
                players.RemoveAt(i);
                break;
            }
        }
    }

    public BattlePlayer FindPlayer(int id)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].ID == id)
            {
                return players[i];
            }
        }
        return null;
    }

    public void AddGameFlag(GameFlag flag, int id)
    {
        flags.Add(flag);
        flag.InitId(id);
    }

    public void RemoveGameFlag(int id)
    {
        for (int i = 0; i < flags.Count; i++)
        {
            if (flags[i].ID == id)
            {
                flags.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// 检查场景中是否中存在敌人
    /// </summary>
    /// <returns></returns>
    public bool CheckEnemyCount()
    {
        // Only exact GameEnemy instances count, not derived types; the first and last actors are
        // checked before the middle ones.
        if (actors.Count == 0)
        {
            return false;
        }

        if (actors[0].GetType() == typeof(GameEnemy))
        {
            return true;
        }

        if (actors[actors.Count - 1].GetType() == typeof(GameEnemy))
        {
            return true;
        }

        for (int i = 1; i < actors.Count - 1; i++)
        {
            if (actors[i].GetType() == typeof(GameEnemy))
            {
                return true;
            }
        }
        return false;
    }


    public void AddActor(GameActor actor, int id = -1)
    {
        // When no explicit id is given (a negative id), ids are handed out downward from -1: -1,
        // -2, -3 and so on. They therefore never clash with explicit ids, which are 0 or more.
        int pid = id;
        if (pid < 0)
        {
            pid = actorID;
            actorID--;
        }
        actors.Add(actor);
        actor.map = this;
        actor.pid = pid;
        actor.pName = pid.ToString();
    }

    public void RemoveActor(GameActor actor)
    {
        // Actors that belong to another map, or to no map, are ignored.
        if (actor.map == this)
        {
            actor.map = null;
            if (actors.Contains(actor))
            {
                actors.Remove(actor);
            }
        }
    }

    public void TickActors(float deltaTime)
    {
        // The loop ticks a snapshot, so actors added during it wait for the next frame, and actors
        // removed during it still finish this frame's tick.
        tickActors.AddRange(actors);
        for (int i = 0; i < tickActors.Count; i++)
        {
            var actor = tickActors[i];
            if (actor != null)
            {
                actor.UpdateLogic(deltaTime);
            }
        }
        tickActors.Clear();
    }

    public void TickPlayers(float deltaTime)
    {
        // Players are also ticked from a snapshot, for the same reason.
        tickPlayers.AddRange(players);
        for (int i = 0; i < tickPlayers.Count; i++)
        {
            tickPlayers[i].UpdateLogic(deltaTime);
        }
        tickPlayers.Clear();
    }

    /// <summary>
    /// Shared result buffer: each GetBattlers call clears and refills it, so callers must copy the
    /// list if they keep it past the next call.
    /// </summary>
    List<GameBattler> tempBattlers = new List<GameBattler>();
    public List<GameBattler> GetBattlers(ActorType aType, MapData map)
    {
        tempBattlers.Clear();
        for (int i = 0; i < actors.Count; i++)
        {
            if (actors[i] is GameBattler && actors[i].aType == aType && (actors[i] as GameBattler).mapData == map)
            {
                tempBattlers.Add(actors[i] as GameBattler);
            }
        }

        return tempBattlers;
    }

    public void ActiveBattlerAI()
    {
    }

    /// <summary>
    /// Keeps actors that are of type T and pass cond, in actors order unless sort is given; a null
    /// cond keeps every actor of type T.
    /// </summary>
    public List<T> Find<T>(Func<T, bool> cond = null, Comparison<T> sort = null) where T : GameActor
    {
        var target = new List<T>();
        for (int i = 0; i < actors.Count; i++)
        {
            var actor = actors[i] as T;
            if (actor != null)
            {
                if (cond == null || cond(actor))
                {
                    target.Add(actor);
                }
            }
        }
        if (sort != null)
        {
            target.Sort(sort);
        }
        return target;
    }

    /// <summary>
    /// Returns the first match after sorting, or null when nothing matches.
    /// </summary>
    public T FindOne<T>(Func<T, bool> cond = null, Comparison<T> sort = null) where T : GameActor
    {
        var list = Find<T>(cond, sort);
        if (list.Count <= 0)
        {
            return default(T);
        }
        return list[0];
    }

    /// <summary>
    /// Instantiates the prefab's whole GameObject and returns the copy's component of type T.
    /// </summary>
    public static T Clone<T>(T prefab) where T : MonoBehaviour
    {
        return GameObject.Instantiate(prefab.gameObject).GetComponent<T>();
    }

    /// <summary>
    /// Ignored when no state machine exists.
    /// </summary>
    public void ChangeState(string name)
    {
        if (State != null)
        {
            State.ChangeState(name);
        }
    }
}
