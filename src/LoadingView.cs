/// <summary>
/// Adds nothing to BaseView; its constructor only passes the name on.
/// </summary>
public class LoadingView : BaseView
{
    public LoadingView(string name) : base(name)
    {
    }
}
