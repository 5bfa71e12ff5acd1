// Stands in for the outside grid path-finding library (PathFind) used by GameMap.MapMaskTile.
using System.Collections.Generic;

namespace PathFind
{
    /// <summary>
    /// One cell of the grid, with the search state that A* keeps on it.
    /// </summary>
    internal class Node
    {
        public int x;
        public int y;
        public bool walkable = true;
        public int g;
        public int h;
        public bool opened;
        public bool closed;
        public Node parent;

        public Node(int x, int y, bool walkable)
        {
            this.x = x;
            this.y = y;
            this.walkable = walkable;
        }

        public void ResetSearch()
        {
            g = 0;
            h = 0;
            opened = false;
            closed = false;
            parent = null;
        }
    }

    /// <summary>
    /// Walkability map of width x height cells. The matrix is indexed [y][x]; 0 is walkable, any
    /// other value is not.
    /// </summary>
    public class Grid
    {
        internal int width;
        internal int height;
        private Node[,] nodes;

        public Grid(int w, int h, List<List<int>> matrix)
        {
            width = w;
            height = h;
            ResetNodes(matrix);
        }

        /// <summary>
        /// Rebuilds every node from the matrix (a null matrix or a missing cell is walkable).
        /// </summary>
        public void ResetNodes(List<List<int>> matrix)
        {
            nodes = new Node[width, height];
            for (int y = 0; y < height; y++)
            {
                List<int> row = (matrix != null && y < matrix.Count) ? matrix[y] : null;
                for (int x = 0; x < width; x++)
                {
                    bool walkable = row == null || x >= row.Count || row[x] == 0;
                    nodes[x, y] = new Node(x, y, walkable);
                }
            }
        }

        internal Node getNodeAt(int x, int y)
        {
            return nodes[x, y];
        }

        public bool isInside(int x, int y)
        {
            return nodes != null && x >= 0 && x < width && y >= 0 && y < height;
        }

        internal bool isWalkableAt(int x, int y)
        {
            return isInside(x, y) && nodes[x, y].walkable;
        }

        public void setWalkableAt(int x, int y, bool walkable)
        {
            nodes[x, y].walkable = walkable;
        }

        /// <summary>
        /// Clears the state left on the nodes by the last search; walkability stays.
        /// </summary>
        public void reset()
        {
            if (nodes == null)
            {
                return;
            }
            foreach (Node node in nodes)
            {
                node.ResetSearch();
            }
        }

        /// <summary>
        /// Drops the nodes; ResetNodes builds them again.
        /// </summary>
        public void Clear()
        {
            nodes = null;
        }

        public void Dispose()
        {
            nodes = null;
            width = 0;
            height = 0;
        }
    }
}
