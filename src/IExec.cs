/// <summary>
/// What a level trigger or guide step runs, created by type name from config and given its params.
/// </summary>
public interface IExec
{
    void init(GameStage stage, string[] param);

    void exec();
}
