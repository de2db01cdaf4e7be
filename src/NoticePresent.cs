public class NoticePresent : Presenter
{
    public override bool Open()
    {
        return true;
    }
}
