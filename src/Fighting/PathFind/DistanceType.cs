namespace Fighting.PathFind
{
    /// <summary>
    /// Manhattan moves to the 4 side neighbours, Euclidean also to the 4 diagonal ones.
    /// </summary>
    public enum DistanceType
    {
        Euclidean,
        Manhattan,
    }
}
