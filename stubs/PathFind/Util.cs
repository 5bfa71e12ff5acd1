// Stands in for the outside grid path-finding library (PathFind) used by GameMap.MapMaskTile.
using System.Collections.Generic;

namespace PathFind
{
    public static class Util
    {
        /// <summary>
        /// Drops the waypoints that can be skipped: from each kept point the path goes straight to the
        /// farthest later point in clear line of sight. Start and end are always kept.
        /// </summary>
        public static List<List<int>> smoothenPath2(Grid grid, List<List<int>> path)
        {
            if (path == null || path.Count <= 2)
            {
                return path;
            }
            List<List<int>> newPath = new List<List<int>>();
            int from = 0;
            newPath.Add(path[0]);
            while (from < path.Count - 1)
            {
                int to = from + 1;
                for (int i = path.Count - 1; i > from + 1; i--)
                {
                    if (lineOfSight(grid, path[from][0], path[from][1], path[i][0], path[i][1]))
                    {
                        to = i;
                        break;
                    }
                }
                newPath.Add(path[to]);
                from = to;
            }
            return newPath;
        }

        /// <summary>
        /// True when every cell the segment between the two cell centres touches is walkable; where
        /// it passes exactly through a corner, both cells beside the corner must be walkable.
        /// The first cell is not tested (a role may start on a cell that is not walkable).
        /// </summary>
        internal static bool lineOfSight(Grid grid, int x0, int y0, int x1, int y1)
        {
            int dx = System.Math.Abs(x1 - x0);
            int dy = System.Math.Abs(y1 - y0);
            int stepX = x1 > x0 ? 1 : -1;
            int stepY = y1 > y0 ? 1 : -1;
            int x = x0;
            int y = y0;
            // error > 0: the segment leaves the cell through its side in x; < 0: in y; 0: a corner.
            int error = dx - dy;
            dx *= 2;
            dy *= 2;
            while (x != x1 || y != y1)
            {
                if (error > 0)
                {
                    x += stepX;
                    error -= dy;
                }
                else if (error < 0)
                {
                    y += stepY;
                    error += dx;
                }
                else
                {
                    if (!grid.isWalkableAt(x + stepX, y) || !grid.isWalkableAt(x, y + stepY))
                    {
                        return false;
                    }
                    x += stepX;
                    y += stepY;
                    error += dx - dy;
                }
                if (!grid.isWalkableAt(x, y))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
