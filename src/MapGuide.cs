/*
 * Guided-tutorial variant of the map fight that swaps in its own init state and holds input
 * restrictions the guide turns on and off. Each restriction pairs a setter with a check, and each
 * has a default that means no restriction: -1 for the click tile, hero id 0 for hero placement,
 * and equal from and to tiles for moves. Further flags block star-up and cancelling the fight time
 * stop. Two checks tie time stop and stopping to whether guide levels are finished.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TinySkill;

public class MapGuide: MapFight {
    /// <summary>
    /// The single move allowed while a move restriction is set, given as source and target tile
    /// indices.
    /// </summary>
    public struct OnlyTileToTile {
        public int fromTileIndex;
        public int toTileIndex;
        public OnlyTileToTile(int fid, int tid) {
            fromTileIndex = fid;
            toTileIndex = tid;
        }
    }

    public struct OnlyHeroAtTile {
        public int heroId;
        public int tileIndex;
        public OnlyHeroAtTile(int hid, int tid) {
            heroId = hid;
            tileIndex = tid;
        }
    }

    public struct CachePauseGuide {
        public bool IsGuide;
        public CachePauseGuide(bool isGuide) {
            IsGuide = isGuide;
        }
    }

    public struct OnlyClickTile {
        public int tileIndex;
        public OnlyClickTile(int tid) {
            tileIndex = tid;
        }
    }

    // 只有点击特定的点，其他点击都屏蔽,默认-1则不屏蔽
    public OnlyClickTile onlyClick = new OnlyClickTile(-1);

    // 从那个位置可以到另一个位置
    public OnlyTileToTile onlyTileToTile;

    // 那个位置上可以放置那个神装
    public OnlyHeroAtTile onlyHeroAtTile;

    public CachePauseGuide cachePauseGuide;


    private bool userCantStarUp = false;

    /// <summary>
    /// 打怪时禁止时间加速
    /// </summary>
    private bool userCantCancelFightTimeStop = false;

    /// <summary>
    /// Reading this property while the flag is set also shows the guide time tip, so each check
    /// also gives the player feedback.
    /// </summary>
    public bool UserCantCancelFightTimeStop {
        get {
            if (userCantCancelFightTimeStop)
                TipsManager.inst.ShowTips(Data.GetLanguage("guide_time_tips"));
            return userCantCancelFightTimeStop;
        }
    }

    /// <summary>
    /// Null when the current GameMap is not a MapGuide, because it uses an as cast.
    /// </summary>
    public static MapGuide Instance {
        get {
            return GameMap.Instance as MapGuide;
        }
    }
    /// <summary>
    /// Five states in the order loading, guide init, fight, result, destroy; State is assigned
    /// before base.OnInit is called.
    /// </summary>
    public override void OnInit() {
        allGameStage = new();

        FsmState<GameMap>[] states = new FsmState<GameMap>[5] {
            new MapStateLoading(),
            new GuideMapStateInit(),
            new MapStateFight(),
            new MapStateResult(),
            new MapStateDestroy(),
        };

        State = FsmManager.Instance.CreateFsm("GameMapFight", this, states);
        base.OnInit();
    }

    public void SetOnlyHeroAtTile(int heroId, int holderIndex) {
        onlyHeroAtTile = new(heroId, holderIndex);
    }

    public bool CheckOnlyHeroAtTile(int heroId, int holderIndex) {
        // Hero id 0 is the unset default, so any placement passes until SetOnlyHeroAtTile is
        // called with a nonzero hero.
        if (onlyHeroAtTile.heroId == 0)
            return true;

        if (heroId == onlyHeroAtTile.heroId && holderIndex == onlyHeroAtTile.tileIndex) {
            return true;
        }

        return false;
    }

    public void SetOnlyTileToTile(int fid, int tid) {
        onlyTileToTile = new(fid, tid);
    }

    public bool CheckOnlyTileToTile(int fid, int tid) {
        // Equal from and to indices, including the default 0 and 0, count as no restriction.
        if (onlyTileToTile.fromTileIndex == onlyTileToTile.toTileIndex)
            return true;
        if (fid == onlyTileToTile.fromTileIndex && tid == onlyTileToTile.toTileIndex) {
            return true;
        }

        return false;
    }

    public void SetOnliyClickTile(int tid) {
        onlyClick.tileIndex = tid;
    }

    /// <summary>
    /// True while a click restriction is active, because -1 means clicks are not restricted.
    /// </summary>
    public bool CheckSetOnlyClickTile() {
        return !(onlyClick.tileIndex == -1);
    }

    public bool CheckOnlyClickTile(int tid) {
        if (tid == onlyClick.tileIndex) {
            return true;
        }
        return false;
    }

    public void SetUserCantCancelFightTimeStop(bool _value) {
        userCantCancelFightTimeStop = _value;
    }

    //因为初始化 TriggerManager会带配置初始化，需要这个步骤
    protected override void InitFightStage(List<BattlePlayer> ps, MapData map) {
        base.InitFightStage(ps, map);
        // Clearing after the base setup drops whatever triggers the base stage initialisation left
        // in TriggerManager; GuideMapStateInit loads the guide's own triggers later.
        TriggerManager.Instance.Clear();
    }

    public void SetUserCantStarUp(bool value) {
        userCantStarUp = value;
    }

    /// <summary>
    /// Star-up is allowed unless the guide has set userCantStarUp through SetUserCantStarUp.
    /// </summary>
    public bool CheckFightCanStarUp() {
        return !userCantStarUp;
    }

    public bool CheckFightCanTimeStop() {
        // Time stop stays locked until the first configured guide level is finished; with an empty
        // guide list it is allowed.
        var lp = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        if (Data.Constant.guide_level.Length > 0) {
            if (!lp.CheckLevelHasFinish(Data.Constant.guide_level[0])) {
                return false;
            }
        }

        return true;
    }

    public bool CheckFightCanStop() {
        // Stopping is refused only while the current level is one of the guide levels and is not
        // yet finished; every other level may stop.
        if (Data.Constant.guide_level == null || Data.Constant.guide_level.Length == 0) {
            return true;
        }
        var lp = PresenterMgr.Instance.GetPresenter<LevelPresent>("level");
        var levelId = MapFight.Instance.LevelId;

        for (var i = 0; i < Data.Constant.guide_level.Length; i++) {
            if (Data.Constant.guide_level[i] == (int)levelId) {
                if (!lp.CheckLevelHasFinish(levelId)) {
                    return false;
                }
            }
        }

        return true;
    }


    /// <summary>
    /// Init state for guide fights. It loads the guide triggers on entry, then waits for 0.15 s of
    /// accumulated update time before it sets up the fight view and moves to Fight.
    /// </summary>
    public class GuideMapStateInit: MapFight.MapStateInit {
        float time = 0;
        bool isCameraAniComplete = false;
        protected internal override void OnEnter(IFsm<GameMap> fsm) {
            base.OnEnter(fsm);
            TriggerManager.Instance.Clear();
            // Triggers come from the level's trigger_guide setting and are bound to the first game
            // stage.
            TriggerManager.Instance.Init(mf.levelConfig.trigger_guide, mf.allGameStage[0]);
        }

        protected internal override void OnUpdate(IFsm<GameMap> fsm, float elapseSeconds) {
            time += elapseSeconds;

            // isCameraAniComplete makes the view init and the state change run once, even though
            // updates keep arriving until the switch takes effect.
            if (time >= 0.15f && !isCameraAniComplete) {
                isCameraAniComplete = true;
                (PresenterMgr.Instance.GetView("fight") as FightView).Init();
                this.mf.ChangeState("Fight");
            }
        }
    }

}
