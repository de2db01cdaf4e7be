/// <summary>
/// A model with no state that registers no net messages; it only reports the name AllView.SystemM.
/// </summary>
public class SystemModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.SystemM; }
    }

    public void Init() { }

    public void RegistNetMessage() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }
}
