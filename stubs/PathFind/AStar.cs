// Stands in for the outside grid path-finding library (PathFind) used by GameMap.MapMaskTile.
using System;
using System.Collections.Generic;

namespace PathFind
{
    /// <summary>
    /// Search options. The defaults move on the 4 side neighbours with a plain Manhattan estimate.
    /// </summary>
    public class AStarOpt
    {
        public bool allowDiagonal = false;
        public int weight = 1;
    }

    /// <summary>
    /// A* on a Grid. Search state is kept on the grid's nodes, so call grid.reset() before each search.
    /// </summary>
    public class AStar
    {
        private const int STRAIGHT = 10;
        private const int DIAGONAL = 14;
        private static readonly int[] sideX = { 0, 1, 0, -1 };
        private static readonly int[] sideY = { -1, 0, 1, 0 };
        private static readonly int[] cornerX = { 1, 1, -1, -1 };
        private static readonly int[] cornerY = { -1, 1, 1, -1 };

        private AStarOpt opt;

        public AStar(AStarOpt opt)
        {
            this.opt = opt ?? new AStarOpt();
        }

        /// <summary>
        /// Returns the cells from start to end as [x, y] pairs, both ends included; an empty list when
        /// either end is off the grid or no path exists. The end cell must be walkable, the start need not.
        /// </summary>
        public List<List<int>> findPath(int sx, int sy, int ex, int ey, Grid grid)
        {
            List<List<int>> path = new List<List<int>>();
            if (!grid.isInside(sx, sy) || !grid.isWalkableAt(ex, ey))
            {
                return path;
            }
            Node start = grid.getNodeAt(sx, sy);
            Node end = grid.getNodeAt(ex, ey);
            // Ties on f go to the node nearer the end.
            PriorityQueue<Node, (int, int)> open = new PriorityQueue<Node, (int, int)>();
            start.g = 0;
            start.h = Estimate(sx, sy, ex, ey);
            start.opened = true;
            open.Enqueue(start, (start.g + start.h, start.h));

            Node node;
            (int, int) priority;
            while (open.TryDequeue(out node, out priority))
            {
                // A node queued again with a better cost leaves stale entries behind.
                if (node.closed || priority.Item1 != node.g + node.h)
                {
                    continue;
                }
                node.closed = true;
                if (node == end)
                {
                    return BackTrace(end);
                }
                for (int i = 0; i < 4; i++)
                {
                    Visit(grid, node, node.x + sideX[i], node.y + sideY[i], STRAIGHT, end, open);
                }
                if (!opt.allowDiagonal)
                {
                    continue;
                }
                for (int i = 0; i < 4; i++)
                {
                    // A diagonal step may not cut the corner of a blocked cell.
                    if (grid.isWalkableAt(node.x + cornerX[i], node.y) && grid.isWalkableAt(node.x, node.y + cornerY[i]))
                    {
                        Visit(grid, node, node.x + cornerX[i], node.y + cornerY[i], DIAGONAL, end, open);
                    }
                }
            }
            return path;
        }

        private void Visit(Grid grid, Node node, int x, int y, int cost, Node end, PriorityQueue<Node, (int, int)> open)
        {
            if (!grid.isWalkableAt(x, y))
            {
                return;
            }
            Node next = grid.getNodeAt(x, y);
            if (next.closed)
            {
                return;
            }
            int g = node.g + cost;
            if (next.opened && g >= next.g)
            {
                return;
            }
            next.g = g;
            next.h = Estimate(x, y, end.x, end.y);
            next.parent = node;
            next.opened = true;
            open.Enqueue(next, (next.g + next.h, next.h));
        }

        private int Estimate(int x, int y, int ex, int ey)
        {
            int dx = Math.Abs(x - ex);
            int dy = Math.Abs(y - ey);
            if (opt.allowDiagonal)
            {
                // Octile distance.
                return opt.weight * (STRAIGHT * Math.Abs(dx - dy) + DIAGONAL * Math.Min(dx, dy));
            }
            return opt.weight * STRAIGHT * (dx + dy);
        }

        private static List<List<int>> BackTrace(Node end)
        {
            List<List<int>> path = new List<List<int>>();
            for (Node n = end; n != null; n = n.parent)
            {
                path.Add(new List<int> { n.x, n.y });
            }
            path.Reverse();
            return path;
        }
    }
}
