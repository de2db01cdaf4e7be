namespace BT2
{
    /// <summary>
    /// Ratio reads a threshold in thousandths of max hp; Value reads it as hp.
    /// </summary>
    public enum HpType
    {
        Ratio,
        Value,
    }
}
