/*
 * Base for the enemy waves of a stage. It keeps every group process in allGameProcess and the
 * indexes of the running ones in allRuningGameProcessIndex. A subclass creates its state machine,
 * named by WaveState, in OnInit. Start runs or restarts the machine at Prepare, End clears both
 * lists and moves to End, and UpdateLogic ticks the machine.
 */
using System.Collections.Generic;

public partial class GameWave
{
    #region 状态数据
    public class WaveState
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
        /// 结束阶段
        /// </summary>
        public const string End = "End";
    }
    #endregion

    #region 状态实体
    public class WaveStatePrepare : FsmState<GameWave>
    {
        public override string name => "Prepare";

        protected internal override void OnInit(IFsm<GameWave> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameWave> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    public class WaveStateUpdate : FsmState<GameWave>
    {
        public override string name => "Update";

        protected internal override void OnInit(IFsm<GameWave> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameWave> fsm)
        {
            base.OnEnter(fsm);
        }
        protected internal override void OnUpdate(IFsm<GameWave> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
        }
    }
    public class WaveStateEnd : FsmState<GameWave>
    {
        public override string name => "End";

        protected internal override void OnEnter(IFsm<GameWave> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    #endregion
    internal Fsm<GameWave> fsm;
    public GameStage stage;
    public List<WaveProcess> allGameProcess;
    protected List<int> allRuningGameProcessIndex;
    public GameWave(GameStage _stage)
    {
        stage = _stage;
        allGameProcess = new List<WaveProcess>();
        allRuningGameProcessIndex = new List<int>();
    }
    public virtual void OnInit()
    {
    }

    public virtual void Start()
    {
        if (fsm==null)
        {
            return;
        }

        // A machine that is already running is sent back to Prepare instead of being started a
        // second time.
        if (fsm.IsRunning==false)
        {
            fsm.Start(WaveState.Prepare);
        }
        else
        {
            fsm.ChangeState(WaveState.Prepare);
        }
    }
    public virtual void End()
    {
        if (fsm==null)
        {
            return;
        }

        // With allGameProcess cleared, CheckFinishAllWave returns true afterwards, since nothing
        // is left to check.
        allRuningGameProcessIndex.Clear();
        allGameProcess.Clear();
        fsm.ChangeState(WaveState.End);
    }

    public virtual bool CheckFinishAllWave()
    {
        // Finished only when no group is running and every group is marked ended; empty lists
        // count as finished.
        if (allRuningGameProcessIndex.Count!=0)
        {
            return false;
        }
        else
        {
            for (int i = 0; i < allGameProcess.Count; i++)
            {
                if (allGameProcess[i].IsEnd == false)
                {
                    return false;
                }
            }
        }
        return true;
    }
    public virtual void UpdateLogic(float elapseSeconds)
    {
        if(fsm!=null)
        {
            fsm.Update(elapseSeconds);
        }
    }
}
