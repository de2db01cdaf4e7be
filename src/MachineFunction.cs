/// <summary>
/// Base machine behaviour: Init stores the id and owning machine, UpdateLogic does nothing per
/// tick, and Release clears the machine.
/// </summary>
public class MachineFunction
{
    public int id;
    public BattleMachine machine;

    public virtual void Init(int _id, BattleMachine _machine, string[] param)
    {
        id = _id;
        machine = _machine;
    }

    public virtual void UpdateLogic(float delta)
    {

    }

    public virtual void Release()
    {
        machine = null;
    }
}
