public class LevelPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
