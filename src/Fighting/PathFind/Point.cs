/*
 * A grid coordinate value with neighbour tests for the two DistanceType step rules, a
 * straight-line distance, and equality on both coordinates, so Points work as set or dictionary
 * keys.
 */
using System;

namespace Fighting.PathFind
{
    /// <summary>
    /// A tile of the path grid: x is the column, y the row.
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        public int x;
        public int y;

        public Point(int iX, int iY)
        {
            x = iX;
            y = iY;
        }

        public bool IsNeighbour(Point p, DistanceType distanceType)
        {
            int dx = Math.Abs(p.x - x);
            int dy = Math.Abs(p.y - y);
            if (distanceType == DistanceType.Manhattan)
            {
                return dx + dy == 1;
            }

            // Any of the 8 surrounding tiles counts and the point itself does not: (2,2) to (3,3)
            // gives 1.
            return Math.Max(dx, dy) == 1;
        }

        public float Distance(Point p)
        {
            int dx = p.x - x;
            int dy = p.y - y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public bool Equals(Point p)
        {
            return x == p.x && y == p.y;
        }

        public override bool Equals(object obj)
        {
            return obj is Point p && Equals(p);
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes; scaling x keeps (1,0) at 397 apart from (0,1) at 1.
            return (x * 397) ^ y;
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

    }
}
