public partial class FightWave : GameWave
{
    #region 状态实体
    public class FightWaveStatePrepare : GameWave.WaveStatePrepare
    {
        public override string name => "Prepare";

        FightWave fw;
        protected internal override void OnInit(IFsm<GameWave> fsm)
        {
            base.OnInit(fsm);
            fw = fsm.Owner as FightWave;
        }
        protected internal override void OnEnter(IFsm<GameWave> fsm)
        {
            base.OnEnter(fsm);
            ChangeState(fsm, WaveState.Update);
        }
    }
    public class FightWaveStateUpdate : GameWave.WaveStateUpdate
    {
        public override string name => "Update";

        FightWave fw;
        FightWaveProcess fwp;
        protected internal override void OnInit(IFsm<GameWave> fsm)
        {
            base.OnInit(fsm);
            fw = fsm.Owner as FightWave;
        }
        protected internal override void OnEnter(IFsm<GameWave> fsm)
        {
            base.OnEnter(fsm);
            // Starting from -1 makes StartOneGroup begin with group 0.
            fw.curProcessIndex = -1;
            fw.StartOneGroup();
        }
        int tempIndex;
        protected internal override void OnUpdate(IFsm<GameWave> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
            // A null group list ends the wave on the first tick.
            if (fw.allGameProcess == null)
            {
                fw.End();
                return;
            }

            // The next group opens once the newest one has reached its lifetime, the same test that
            // finishes it. The groups run one after another, but their end checks can overlap.
            if (fw.curProcessIndex >= 0 && fw.curProcessIndex < fw.allGameProcess.Count)
            {
                fwp = fw.allGameProcess[fw.curProcessIndex] as FightWaveProcess;
                if (fwp.ExitTime >= fwp.LifeTime)
                {
                    fw.StartOneGroup();
                }
            }
            tempIndex = 0;
            // Same removal pattern as the stage loop: the index steps back after RemoveAt so the
            // shifted entry is not skipped.
            while (tempIndex < fw.allRuningGameProcessIndex.Count)
            {
                fwp = fw.allGameProcess[fw.allRuningGameProcessIndex[tempIndex]] as FightWaveProcess;
                fwp.UpdateLogic(elapseSeconds);
                if (fwp.CheckFinish())
                {
                    fw.EndOneGroup(fwp);
                    fw.allRuningGameProcessIndex.RemoveAt(tempIndex);
                    tempIndex--;
                }
                tempIndex++;
            }
        }
    }
    #endregion

    int curProcessIndex;
    config_wave config;
    public FightWave(GameStage _stage) : base(_stage)
    {
        OnInit();
    }
    /// <summary>
    /// Each call appends the new config's groups to allGameProcess through InitAllData.
    /// </summary>
    public void SetConfig(config_wave cfg)
    {
        config = cfg;
        InitAllData();
    }
    public override void OnInit()
    {
        if (fsm==null)
        {
            FsmState<GameWave>[] states = new FsmState<GameWave>[]
            {
                new FightWaveStatePrepare(),
                new FightWaveStateUpdate(),
                new WaveStateEnd()
            };
            // Guarded by the null check, so each wave object creates its machine only once, keyed
            // by the stage's map id.
            fsm = FsmManager.Instance.CreateFsm(stage.mapData.id + "_GameWave", this, states);
        }
    }
    public void InitAllData()
    {
        if (config==null || config.enemy_group==null)
        {
            return;
        }

        FightWaveProcess p;
        config_enemy_group c;
        for (int i = 0; i < config.enemy_group.Length; i++)
        {
            // Groups missing from Data.Enemy_groups are skipped; enemy_group, spawn_time and
            // enemy_id are all read at the same index i.
            if (Data.Enemy_groups.TryGetValue(config.enemy_group[i], out c))
            {
                if(i+1< config.spawn_time.Length)
                {
                    // A group's lifetime becomes the gap to the next group's spawn time, written
                    // into the shared group config. E.g. spawn_time {0, 30, 50} gives 30 and 20,
                    // and the last group keeps its configured time.
                    c.time = config.spawn_time[i + 1] - config.spawn_time[i];
                }

                p = new FightWaveProcess(stage, c, config.enemy_id[i]);
                allGameProcess.Add(p);
                p.Init();
            }
        }
        // Starts the wave machine only if it has not run yet or has ended; while it is in Update,
        // the new groups are picked up by StartOneGroup.
        if(fsm.CurrentState==null || fsm.CurrentState.name.Equals(WaveState.End))
        {
            Start();
        }
    }
    void StartOneGroup()
    {
        // Advances to the next group and marks it running; past the last group it does nothing, so
        // the current index stays on the last one.
        int index = curProcessIndex + 1;
        if (allGameProcess ==null || index >= this.allGameProcess.Count)
        {
            return;
        }
        curProcessIndex = index;
        allRuningGameProcessIndex.Add(curProcessIndex);
        allGameProcess[curProcessIndex].Start();
    }
    void EndOneGroup(int index)
    {
        allGameProcess[index].End();
    }
    void EndOneGroup(WaveProcess wp)
    {
        wp.End();
    }

    public override void UpdateLogic(float elapseSeconds)
    {
        base.UpdateLogic(elapseSeconds);
    }
}
