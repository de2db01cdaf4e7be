/// <summary>
/// Makes and destroys state machines; their owners tick them.
/// </summary>
public class FsmManager : Singleton<FsmManager>
{
    public Fsm<T> CreateFsm<T>(string name, T owner, FsmState<T>[] states) where T : class
    {
        return new Fsm<T>(name, owner, states);
    }

    public void DestroyFsm<T>(Fsm<T> fsm) where T : class
    {
        fsm.Shutdown();
    }
}
