/// <summary>
/// A level-trigger or guide condition, created by type name from config and given its params.
/// </summary>
public interface ICondition
{
    void init(GameStage _stage, string[] param);

    bool check();
}
