/// <summary>
/// Gives read-only access to an Owner of the class type T.
/// </summary>
public interface IFsm<T> where T : class
{
    T Owner { get; }
}
