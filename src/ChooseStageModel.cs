public class ChooseStageModel : IModel
{
    public Presenter presenter { get; set; }

    public string Name
    {
        get { return AllView.ChooseStageM; }
    }

    public void Init() { }

    public void RegistNetMessage() { }

    public void Clear() { }

    public void PreViewData(string[] param) { }

    /// <summary>
    /// The row index last picked in the stage list.
    /// </summary>
    public int defaultStageInd;
}
