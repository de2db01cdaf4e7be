/// <summary>
/// The view, presenter and model names; they are declared once, in FrameworkFactory.
/// </summary>
public class AllView : FrameworkFactory
{
}
