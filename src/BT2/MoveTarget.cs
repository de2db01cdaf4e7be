/*
 * Three choices for a move's target: NearestEnd, ShortestEnd and BlockOnly.
 */
namespace BT2
{
    public enum MoveTarget
    {
        NearestEnd,
        ShortestEnd,
        BlockOnly,
    }
}
