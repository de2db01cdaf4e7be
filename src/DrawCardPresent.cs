public class DrawCardPresent : Presenter
{
    public override bool Open()
    {
        return true;
    }

    /// <summary>
    /// The price of one draw, set by the draw view from gacha_cost; shown on the draw-again button.
    /// </summary>
    public int Cost;
}
