/*
 * Shortest tile paths by A* over a Grid, with the costs and parent links written straight into the
 * grid's Node objects. Each search overwrites the last one's bookkeeping, so two searches on one
 * grid at once would mix their values. FindPath runs the loop, GetDistance gives both step costs
 * and the estimate, and RetracePath turns the parent links into the Point list.
 */
using System.Collections.Generic;

namespace Fighting.PathFind
{
    /// <summary>
    /// A* over a Grid. Side steps cost 10 and diagonal steps 14.
    /// </summary>
    public static class Pathfinding
    {
        /// <summary>
        /// Returns the tiles from startPos to targetPos, both included, or an empty list when there
        /// is no way or a point lies off the grid. The start tile may be blocked (a unit standing on
        /// a tile that was just closed can still leave it) and so may the target (walking towards a
        /// blocker ends next to it).
        /// </summary>
        public static List<Point> FindPath(Grid grid, Point startPos, Point targetPos, DistanceType distance = DistanceType.Euclidean)
        {
            List<Point> ret = new List<Point>();
            if (grid == null || !grid.Contains(startPos.x, startPos.y) || !grid.Contains(targetPos.x, targetPos.y))
            {
                return ret;
            }

            Node startNode = grid.nodes[startPos.x, startPos.y];
            Node targetNode = grid.nodes[targetPos.x, targetPos.y];

            List<Node> openSet = new List<Node>();
            HashSet<Node> openLookup = new HashSet<Node>();
            HashSet<Node> closedSet = new HashSet<Node>();
            // Node fields keep values from earlier searches, so the start is reset here; every
            // other node is reset when it is first opened below.
            startNode.gCost = 0;
            startNode.hCost = GetDistance(startNode, targetNode, distance);
            startNode.parent = null;
            openSet.Add(startNode);
            openLookup.Add(startNode);

            while (openSet.Count > 0)
            {
                // A linear scan picks the lowest fCost, taking the smaller hCost (the node nearer
                // the target) on ties.
                int best = 0;
                for (int i = 1; i < openSet.Count; i++)
                {
                    Node n = openSet[i];
                    Node b = openSet[best];
                    if (n.fCost < b.fCost || (n.fCost == b.fCost && n.hCost < b.hCost))
                    {
                        best = i;
                    }
                }

                Node currentNode = openSet[best];
                openSet.RemoveAt(best);
                openLookup.Remove(currentNode);
                closedSet.Add(currentNode);

                // The target is checked when it is taken out of the open set, not when it is
                // found, so a cheaper route found later can still replace its parent.
                if (currentNode == targetNode)
                {
                    RetracePath(startNode, targetNode, ret);
                    return ret;
                }

                List<Node> neighbours = grid.GetNeighbours(currentNode, distance);
                for (int i = 0; i < neighbours.Count; i++)
                {
                    Node neighbour = neighbours[i];
                    // Blocked neighbours are skipped except the target; the start's own
                    // walkability is never checked.
                    if ((!neighbour.walkable && neighbour != targetNode) || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    int newCost = currentNode.gCost + GetDistance(currentNode, neighbour, distance);
                    bool open = openLookup.Contains(neighbour);
                    // A node not yet open is new to this search and gets fresh costs; an open one
                    // is updated only if this route is cheaper.
                    if (!open || newCost < neighbour.gCost)
                    {
                        neighbour.gCost = newCost;
                        neighbour.hCost = GetDistance(neighbour, targetNode, distance);
                        neighbour.parent = currentNode;
                        if (!open)
                        {
                            openSet.Add(neighbour);
                            openLookup.Add(neighbour);
                        }
                    }
                }
            }

            // The open set ran dry, so the target is unreachable and ret stays empty.
            return ret;
        }

        private static void RetracePath(Node startNode, Node endNode, List<Point> path)
        {
            Node currentNode = endNode;
            // Parents lead back to startNode, whose parent was cleared; when start equals target
            // the loop is skipped and the path is that single tile.
            while (currentNode != startNode)
            {
                path.Add(new Point(currentNode.gridX, currentNode.gridY));
                currentNode = currentNode.parent;
            }

            path.Add(new Point(startNode.gridX, startNode.gridY));
            path.Reverse();
        }

        private static int GetDistance(Node a, Node b, DistanceType distance)
        {
            int dstX = System.Math.Abs(a.gridX - b.gridX);
            int dstY = System.Math.Abs(a.gridY - b.gridY);
            if (distance == DistanceType.Manhattan)
            {
                // Example: from (0,0) to (3,1) gives 10 * 4 = 40.
                return 10 * (dstX + dstY);
            }

            // Diagonals first, then straight steps: (0,0) to (3,1) gives 14 * 1 + 10 * 2 = 34.
            if (dstX > dstY)
            {
                return 14 * dstY + 10 * (dstX - dstY);
            }

            return 14 * dstX + 10 * (dstY - dstX);
        }
    }
}
