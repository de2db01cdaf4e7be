/// <summary>
/// Pairs a Presenter with a BaseView in two public fields, both null until set.
/// </summary>
public class InfoItem
{
    public Presenter Pres;
    public BaseView View;
}
