public class CardInfoView : BaseView
{
    public CardInfoView(string name) : base(name)
    {
    }
}
