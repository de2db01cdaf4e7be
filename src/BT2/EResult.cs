/*
 * The result a behaviour tree node returns from Exec on each tick.
 */
namespace BT2
{
    public enum EResult
    {
        Success,
        Fail,
        Running,
        Finish,
    }
}
