/// <summary>
/// A state of a Fsm, found by name. OnInit runs once when the machine is created; ChangeState may
/// be called from OnEnter.
/// </summary>
public abstract class FsmState<T> where T : class
{
    public abstract string name { get; }

    protected internal virtual void OnInit(IFsm<T> fsm)
    {
    }

    protected internal virtual void OnEnter(IFsm<T> fsm)
    {
    }

    /// <summary>
    /// isShutdown is true when the machine is destroyed rather than changing state.
    /// </summary>
    protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
    {
    }

    protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds)
    {
    }

    protected void ChangeState(IFsm<T> fsm, string stateName)
    {
        ((Fsm<T>)fsm).ChangeState(stateName);
    }
}
