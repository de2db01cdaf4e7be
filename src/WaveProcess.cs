/*
 * Timed unit of a wave, finished by CheckFinish once exitTime reaches lifeTime. Unlike
 * StageProcess, Start does not reset exitTime, and the base UpdateLogic only returns, leaving the
 * timing to subclasses.
 */
using UnityEngine;

public class WaveProcess
{
    public bool IsEnd => _end;
    public float LifeTime => lifeTime;
    public float ExitTime => exitTime;
    protected GameStage stage;
    protected bool _end;
    protected float exitTime;
    protected float lifeTime;
    public WaveProcess(GameStage _stage)
    {
        stage = _stage;
    }
    public virtual void Init()
    {

    }
    public virtual void Start()
    {
    }
    public virtual void End()
    {
        _end = true;
    }
    public virtual bool CheckFinish()
    {
        if (exitTime < lifeTime)
        {
            return false;
        }
        return true;
    }

    public virtual void UpdateLogic(float elapseSeconds)
    {
        if (_end)
        {
            return;
        }
    }
}
