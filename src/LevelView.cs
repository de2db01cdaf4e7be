public class LevelView : BaseView
{
    public LevelView(string name) : base(name)
    {
    }
}
