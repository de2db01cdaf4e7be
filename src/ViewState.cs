/// <summary>
/// Lists the lifecycle states of a view; None is the default zero value.
/// </summary>
public enum ViewState
{
    None,
    Openning,
    Open,
    Hide,
    Close,
    Destroy
}
