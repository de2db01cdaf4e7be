public interface IModel
{
    Presenter presenter { get; set; }

    /// <summary>
    /// The model name FrameworkFactory.GetModel takes; Presenter.Clear recreates the model by it.
    /// </summary>
    string Name { get; }

    void Init();

    void RegistNetMessage();

    void Clear();

    void PreViewData(string[] param);
}
