public class FightPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
