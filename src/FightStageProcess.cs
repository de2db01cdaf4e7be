/*
 * A fight stage whose lifetime is the configured wave time. After Start, each tick until End adds
 * the elapsed seconds to exitTime, so the base CheckFinish reports it done once that time has
 * passed.
 */
using UnityEngine;

public class FightStageProcess : StageProcess
{
    private config_stage stageCfg;
    private config_wave _waveCfg;
    public config_wave WaveCfg => _waveCfg;
    public FightStageProcess(config_stage stageCfg, config_wave waveCfg, MapData map)
    {
        this.stageCfg = stageCfg;
        this._waveCfg = waveCfg;
        this.mapData = map;
        //以配置波次时间为准
        this.lifeTime = waveCfg.time;
    }

    public override void OnInit()
    {
        base.OnInit();
    }

    public override void UpdateLogic(float elapseSeconds)
    {
        base.UpdateLogic(elapseSeconds);
        if (_end)
        {
            return;
        }
        exitTime += elapseSeconds;
    }
}
