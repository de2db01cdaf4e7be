public class UnitPublicStructure
{
    /// <summary>
    /// Public user values by their currency item id.
    /// </summary>
    public enum ePublicDataType
    {
        vigor = (int)DXSubType.Vigor
    }
}
