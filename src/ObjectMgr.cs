/// <summary>
/// Registry for ObjectBase instances. Create builds an instance by type, assigns it a handle, then
/// calls OnInit. Destroy skips null or already-destroyed objects and calls OnDestroy only if
/// releasing the handle returns the object. Find resolves a handle, giving null when it is stale.
/// </summary>
internal class ObjectMgr
{
    public static HandleMgr<ObjectBase> Objects = new HandleMgr<ObjectBase>();

    public static T Create<T>() where T : ObjectBase, new()
    {
        return Create(typeof (T)) as T;
    }

    public static object Create(System.Type type)
    {
        var v = System.Activator.CreateInstance(type) as ObjectBase;
        v.id = Objects.Aquire(v);
        v.OnInit();
        return v;
    }

    public static void Destroy(ObjectBase o)
    {
        if (o==null)
        {
            return;
        }
        if (o.isDestroyed)
        {
            return;
        }
        o = Objects.Release(o.id);
        if (o != null)
        {
            o.OnDestroy();
            o.isDestroyed = true;
        }
    }

    public static T Find<T>(Handle id)
        where T : ObjectBase
    {
        return Objects[id] as T;
    }
}
