/*
 * Base for a level run. It holds the players, the live enemy list, the stage process lists, a
 * GameWave and a state machine whose states are named by StageState. UpdateLogic ticks the state
 * machine first and then the wave. Subclasses build the machine and the stage lists in OnInit and
 * call Start. End records the result and switches to Success or Fail. CheckFinishAllStage reports
 * whether no stage is running and every stage and wave process has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public partial class GameStage
{
    #region 状态数据
    public class StageState
    {
        /// <summary>
        /// 准备阶段
        /// </summary>
        public const string Prepare = "Prepare";
        /// <summary>
        /// 过程阶段
        /// </summary>
        public const string Update = "Update";
        /// <summary>
        /// 成功阶段
        /// </summary>
        public const string Success = "Success";
        /// <summary>
        /// 失败阶段
        /// </summary>
        public const string Fail = "Fail";

        /// <summary>
        /// 销毁阶段
        /// </summary>
        public const string Destroy = "Destroy";

    }
    #endregion

    #region 状态实体
    public class ProcessStatePrepare : FsmState<GameStage>
    {
        public override string name => "Prepare";

        protected internal override void OnInit(IFsm<GameStage> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    public class ProcessStateUpdate : FsmState<GameStage>
    {
        public override string name => "Update";

        protected internal override void OnInit(IFsm<GameStage> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
        }
        protected internal override void OnUpdate(IFsm<GameStage> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
        }
    }
    public class ProcessStateSuccess : FsmState<GameStage>
    {
        public override string name => "Success";

        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    public class ProcessStateFail : FsmState<GameStage>
    {
        public override string name => "Fail";

        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    public class ProcessStateDestroy : FsmState<GameStage>
    {
        public override string name => "Destroy";

        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
            // The loop ends only if each OnDestroy takes the actor out of enemys, since it always
            // destroys the first entry.
            while (fsm.Owner.enemys.Count > 0)
            {
                fsm.Owner.enemys[0].OnDestroy();
            }
            fsm.Owner.enemys.Clear();
        }
    }
    #endregion

    public int ID => id;
    public int EnemyLevel => enemyLevel;
    public bool IsFinish => isFinish;

    /// <summary>
    /// 已经结束
    /// </summary>
    private bool isFinish;
    /// <summary>
    /// Enemies join through AddEnemy and leave through RemoveEnemy, which ignores actors not in the
    /// list.
    /// </summary>
    private List<GameActor> enemys = new List<GameActor>();

    private int id;
    protected int enemyLevel;
    internal Fsm<GameStage> fsm;
    protected GameWave gameWave;
    public List<BattlePlayer> player;
    protected MapData _mapData;
    public MapData mapData => _mapData;
    protected List<StageProcess> allStage;
    protected List<int> allRuningGameProcessIndex;
    public GameStage(int _id, List<BattlePlayer> p, MapData map)
    {
        id = _id;
        player = p;
        _mapData = map;
    }

    public virtual void OnInit()
    {
    }
    public int GetEnemyCount()
    {
        return enemys.Count;
    }

    public void AddEnemy(GameActor enemy)
    {
        enemys.Add(enemy);
    }
    public void RemoveEnemy(GameActor enemy)
    {
        if (enemys.Contains(enemy))
        {
            enemys.Remove(enemy);
        }
    }

    /// <summary>
    /// With a positive userId only that player's HP counts; with zero or less, any player with HP
    /// above 0 makes this true. An empty player list gives false.
    /// </summary>
    public bool CheckPlayerHaveHp(int userId = 0)
    {
        for (int i = 0; i < player.Count; i++)
        {
            if (userId > 0 && player[i].ID == userId)
            {
                if (player[i].Hp > 0)
                {
                    return true;
                }
            }
            else if (userId <= 0)
            {
                if (player[i].Hp > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// A positive userId changes only the first matching player and then stops; zero or less
    /// changes every player.
    /// </summary>
    public void ChangePlayerHp(int delta, int userId = 0)
    {
        for (int i = 0; i < player.Count; i++)
        {
            if (userId > 0 && player[i].ID == userId)
            {
                player[i].ChangeHP(delta);
                return;
            }
            else if (userId <= 0)
            {
                player[i].ChangeHP(delta);
            }
        }
    }
    /// <summary>
    /// Does nothing until a subclass has created fsm.
    /// </summary>
    public void Start()
    {
        if (fsm == null)
        {
            return;
        }

        fsm.Start(StageState.Prepare);
    }
    /// <summary>
    /// Clears the running stage list and marks the level finished before switching to Success or
    /// Fail; with no fsm nothing changes, not even isFinish.
    /// </summary>
    public void End(bool _success = true)
    {
        if (fsm == null)
        {
            return;
        }
        allRuningGameProcessIndex.Clear();
        isFinish = true;
        if (_success)
        {
            fsm.ChangeState(StageState.Success);
        }
        else
        {
            fsm.ChangeState(StageState.Fail);
        }
    }

    /// <summary>
    /// Checked in order: no stage still running, then the wave reporting all groups done, then
    /// every stage marked ended.
    /// </summary>
    public bool CheckFinishAllStage()
    {
        if (allRuningGameProcessIndex.Count != 0)
        {
            return false;
        }
        else
        {
            if (gameWave.CheckFinishAllWave()==false)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < allStage.Count; i++)
                {
                    if (allStage[i].IsEnd == false)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// The state machine runs before the wave, so a stage started this tick has handed its config
    /// to the wave before the wave updates.
    /// </summary>
    public virtual void UpdateLogic(float elapseSeconds)
    {
        if (fsm != null)
        {
            fsm.Update(elapseSeconds);
        }
        if (gameWave != null)
        {
            gameWave.UpdateLogic(elapseSeconds);
        }
    }
}
