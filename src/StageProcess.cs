/*
 * One timed step of a stage: Start resets exitTime and subclasses add elapsed time to it in
 * UpdateLogic. CheckFinish is true once exitTime reaches lifeTime, and End marks the step ended so
 * IsEnd becomes true.
 */
using UnityEngine;

public class StageProcess : ObjectBase
{
    public MapData mapData;
    public bool IsEnd => _end;
    protected bool _end;
    public float LifeTime => lifeTime;
    public float ExitTime => exitTime;
    protected float exitTime;
    protected float lifeTime;
    public StageProcess()
    {
    }
    public override void OnInit()
    {
        base.OnInit();
    }
    public virtual void Start()
    {
        exitTime = 0;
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
