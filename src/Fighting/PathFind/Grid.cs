using System.Collections.Generic;

namespace Fighting.PathFind
{
    /// <summary>
    /// The walk grid the search runs on: nodes[x, y] for column x and row y.
    /// </summary>
    public class Grid
    {
        internal Node[,] nodes;
        private int gridSizeX;
        private int gridSizeY;

        public Grid(bool[,] walkable_tiles)
        {
            UpdateGrid(walkable_tiles);
        }

        /// <summary>
        /// Takes the walkability of every tile; the nodes are rebuilt only when the size changes.
        /// </summary>
        public void UpdateGrid(bool[,] walkable_tiles)
        {
            int sx = walkable_tiles.GetLength(0);
            int sy = walkable_tiles.GetLength(1);
            if (nodes == null || sx != gridSizeX || sy != gridSizeY)
            {
                gridSizeX = sx;
                gridSizeY = sy;
                nodes = new Node[sx, sy];
                for (int x = 0; x < sx; x++)
                {
                    for (int y = 0; y < sy; y++)
                    {
                        nodes[x, y] = new Node(walkable_tiles[x, y], x, y);
                    }
                }
                return;
            }

            for (int x = 0; x < sx; x++)
            {
                for (int y = 0; y < sy; y++)
                {
                    nodes[x, y].walkable = walkable_tiles[x, y];
                }
            }
        }

        internal bool Contains(int x, int y)
        {
            return x >= 0 && x < gridSizeX && y >= 0 && y < gridSizeY;
        }

        /// <summary>
        /// Side neighbours for Manhattan; for Euclidean also the diagonals, but only where both side
        /// cells next to the diagonal are walkable, so a path never cuts a blocked corner.
        /// </summary>
        internal List<Node> GetNeighbours(Node node, DistanceType distanceType)
        {
            List<Node> neighbours = new List<Node>(8);
            AddNeighbour(node, 0, -1, neighbours);
            AddNeighbour(node, -1, 0, neighbours);
            AddNeighbour(node, 1, 0, neighbours);
            AddNeighbour(node, 0, 1, neighbours);
            if (distanceType == DistanceType.Euclidean)
            {
                for (int dx = -1; dx <= 1; dx += 2)
                {
                    for (int dy = -1; dy <= 1; dy += 2)
                    {
                        if (Contains(node.gridX + dx, node.gridY) && nodes[node.gridX + dx, node.gridY].walkable &&
                            Contains(node.gridX, node.gridY + dy) && nodes[node.gridX, node.gridY + dy].walkable)
                        {
                            AddNeighbour(node, dx, dy, neighbours);
                        }
                    }
                }
            }

            return neighbours;
        }

        private void AddNeighbour(Node node, int dx, int dy, List<Node> neighbours)
        {
            int x = node.gridX + dx;
            int y = node.gridY + dy;
            if (Contains(x, y))
            {
                neighbours.Add(nodes[x, y]);
            }
        }
    }
}
