/// <summary>
/// An object that can be paused and then resumed through two calls.
/// </summary>
public interface IPauseObj
{
    void Pause();

    void Resume();
}
