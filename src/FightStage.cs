/*
 * Runs a level as a sequence of timed stages, each a FightStageProcess built from a stage config
 * and its wave config. The constructor resolves the stage ids, and OnInit builds the state machine
 * and the stage list and then starts it; the Prepare state moves straight on to Update. On
 * entering Update, stage 0 starts. On each tick, Update refreshes the wave progress bar and starts
 * the next stage once the newest one reaches its lifetime. It then ticks every running stage and
 * removes the finished ones. Starting a stage also points the shared FightWave at that stage's
 * wave config and updates the fight UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class FightStage : GameStage
{
    public config_stage first_stage;
    #region 状态实体
    public class FightProcessStatePrepare : GameStage.ProcessStatePrepare
    {
        public override string name => "Prepare";

        protected internal override void OnInit(IFsm<GameStage> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
            ChangeState(fsm, StageState.Update);
        }
    }
    public class FightProcessStateUpdate : GameStage.ProcessStateUpdate
    {
        public override string name => "Update";

        FightStage fp;
        FightStageProcess fsp;
        float curTime;
        float maxTime;
        protected internal override void OnInit(IFsm<GameStage> fsm)
        {
            base.OnInit(fsm);
            fp = fsm.Owner as FightStage;
        }
        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
            fp.curStageIndex = 0;
            fp.StartOneStage(fp.curStageIndex);
            curTime = 0;
            // maxTime sums the lifetimes of all stages except the last, e.g. lifetimes 30, 40 and
            // 50 give 70, so the bar is full by the time the last stage starts.
            var cnt = fp.allStage.Count;
            if (cnt>1)
            {
                //最后一个不计入统计 所以-1
                for (int i = 0; i < cnt-1; i++)
                {
                    maxTime += fp.allStage[i].LifeTime;
                }
            }
        }

        int tempIndex;
        protected internal override void OnUpdate(IFsm<GameStage> fsm, float elapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds);
            curTime += elapseSeconds;
            //更新到现场
            FightPresent present = PresenterMgr.Instance.GetPresenter<FightPresent>("fight");
            //只剩最后一关 进度条为100%
            if (fp.allStage.Count == 1)
            {
                present.RefreshWaveInfo(1, 1);
            }
            else
            {
                present.RefreshWaveInfo(curTime, maxTime);
            }
            //判断关卡开启
            if (fp.curStageIndex >= fp.allStage.Count)
            {
                GameMap.Instance.CheckEnemyCount();
                return;
            }
            fsp = fp.allStage[fp.curStageIndex] as FightStageProcess;
            // The next stage starts once the current one has reached its lifetime, the same test that
            // finishes it. Stages overlap, because the old one stays in the running list until
            // CheckFinish removes it.
            if (fsp.ExitTime >= fsp.LifeTime)
            {
                fp.curStageIndex++;
                if (fp.curStageIndex >= fp.allStage.Count)
                {
                    return;
                }
                fp.StartOneStage(fp.curStageIndex);
            }
            // Removing a finished entry shifts the next one into the same slot, so tempIndex steps
            // back before the increment and that entry is not skipped.
            tempIndex = 0;
            while (tempIndex < fp.allRuningGameProcessIndex.Count)
            {
                fsp = fp.allStage[fp.allRuningGameProcessIndex[tempIndex]] as FightStageProcess;
                fsp.UpdateLogic(elapseSeconds);
                if (fsp.CheckFinish())
                {
                    fp.EndOneStage(fsp);
                    fp.allRuningGameProcessIndex.RemoveAt(tempIndex);
                    tempIndex--;
                }
                tempIndex++;
            }
        }
    }
    public class FightProcessStateDestroy : GameStage.ProcessStateDestroy
    {
        public override string name => "Destroy";

        protected internal override void OnInit(IFsm<GameStage> fsm)
        {
            base.OnInit(fsm);
        }
        protected internal override void OnEnter(IFsm<GameStage> fsm)
        {
            base.OnEnter(fsm);
        }
    }
    #endregion
    private config_level levelCfg;
    private config_stage[] allStageCfg;
    //游戏关卡概览数据

    public int CurStageIndex => curStageIndex;
    private int curStageIndex;
    /// <summary>
    /// Returns null once curStageIndex has moved past the last configured stage.
    /// </summary>
    public config_stage CurStageCfg
    {
        get
        {
            if (curStageIndex < allStageCfg.Length)
            {
                return allStageCfg[curStageIndex];
            }
            return null;
        }
    }
    private float totalStageTime;
    /// <summary>
    /// Stage ids missing from Data.Stages leave null slots here, and OnInit skips those slots.
    /// </summary>
    public FightStage(int _id, List<BattlePlayer> p, MapData map, config_level cfg) : base(_id, p, map)
    {
        _mapData = map;
        allStageCfg = new config_stage[cfg.stages.Length];
        config_stage t_c_s = null;
        for (int i = 0; i < cfg.stages.Length; i++)
        {
            if (Data.Stages.TryGetValue(cfg.stages[i], out t_c_s))
            {
                allStageCfg[i] = t_c_s;
            }
        }

        gameWave = new FightWave(this);
    }

    public override void OnInit()
    {
        if (fsm==null)
        {
            FsmState<GameStage>[] states = new FsmState<GameStage>[]
            {
                new FightProcessStatePrepare(),
                new FightProcessStateUpdate(),
                new ProcessStateSuccess(),
                new ProcessStateFail(),
                new FightProcessStateDestroy()
            };
            // The state machine is created only once, keyed by the map id, and reused if OnInit
            // runs again; the stage lists are rebuilt on every call.
            fsm = FsmManager.Instance.CreateFsm(mapData.id + "_GameStage", this, states);
        }
        allStage = new List<StageProcess>();
        allRuningGameProcessIndex = new List<int>();
        totalStageTime = 0;
        FightStageProcess p = null;
        config_wave waveCfg = null;
        for (int i = 0; i < allStageCfg.Length; i++)
        {
            // A stage is left out when its config slot is null or its wave id is not in
            // Data.Waves, so allStage can hold fewer entries than allStageCfg.
            if (allStageCfg[i] != null && Data.Waves.TryGetValue(allStageCfg[i].wave_id, out waveCfg))
            {
                totalStageTime += waveCfg.time;
                p = new FightStageProcess(allStageCfg[i], waveCfg, _mapData);
                allStage.Add(p);
                p.OnInit();
            }
        }
        Start();
    }
    public int[] GetCurrentStageAndMax()
    {
        // The current index is given 1-based, alongside the count of configured stages; e.g. index
        // 0 of 3 gives {1, 3}.
        return new int[] { (curStageIndex+1), allStageCfg.Length };
    }
    /// <summary>
    /// Starts the process and marks it running, takes its wave level as the enemy level and hands
    /// its wave config to the FightWave, which builds the enemy groups. It then updates the wave
    /// counter and shows the coming tip, plus a new monster tip when ui_new_tip is positive.
    /// </summary>
    void StartOneStage(int index)
    {
        allStage[index].Start();
        allRuningGameProcessIndex.Add(index);
        enemyLevel = allStageCfg[index].wave_level;
        (gameWave as FightWave).SetConfig((allStage[index] as FightStageProcess).WaveCfg);

        var tempPresenter = PresenterMgr.Instance.GetPresenter<FightPresent>("fight");
        tempPresenter.SetWaveInfo(GetCurrentStageAndMax());
        tempPresenter.ShowMonsterComing(allStageCfg[index].tip);
        if(allStageCfg[index].ui_new_tip>0)
        {
            tempPresenter.ShowNewMonster(allStageCfg[index].ui_new_tip);
        }

        if (index == 0)
        {
            first_stage = allStageCfg[index];
        }
    }
    void EndOneStage(int index)
    {
        allStage[index].End();
    }
    void EndOneStage(StageProcess sp)
    {
        sp.End();
    }
    public override void UpdateLogic(float elapseSeconds)
    {
        base.UpdateLogic(elapseSeconds);
    }
}
