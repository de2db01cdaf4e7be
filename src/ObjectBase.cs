/// <summary>
/// An object made and destroyed by ObjectMgr, which sets id before OnInit and isDestroyed after
/// OnDestroy.
/// </summary>
public abstract class ObjectBase
{
    public Handle id;
    public bool isDestroyed;

    public virtual void OnInit()
    {
    }

    public virtual void OnDestroy()
    {
    }
}
