/*
 * Comparison kinds. Great means greater than, and GreatAndEqual means greater than or equal.
 */
namespace BT2
{
    public enum LogicType
    {
        Equal,
        Less,
        Great,
        GreatAndEqual,
        LessAndEqual,
    }
}
