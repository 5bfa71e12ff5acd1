/*
 * Builds a pathfinding grid from a mask tilemap and answers path and cell queries for the map. On
 * Awake, each cell of baseMask becomes a code in a row-by-row table: 1 or 2 for the two named
 * tiles and 0 otherwise. The table feeds a PathFind.Grid searched by AStar. FindPath turns the
 * found cells into world points at cell centres through baseTile. ResetGrid rebuilds the grid from
 * the same table and then blocks cells drawn on a level-specific child tilemap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using PathFind;

namespace GameMap
{
    /// <summary>
    /// 地面mask..和寻路相关.
    /// </summary>
    public class MapMaskTile : MonoBehaviour
    {
        public static float grideWidth = 0.64f;
        public static float grideHeight = 0.32f;

        public Tilemap baseMask;
        public Tilemap baseTile;

        /// <summary>
        /// Static bounds set by _loadMaskLayer; every instance shares the values of the most
        /// recently loaded mask.
        /// </summary>
        public static int MaxW;
        public static int MaxH;

        protected PathFind.Grid maskGrid;
        private AStar aStarFind;
        private List<List<int>> maskList = new List<List<int>>();

        public void Awake()
        {
            _loadMaskLayer();
        }

        public virtual void Clear()
        {
            maskList.Clear();
            maskGrid.Dispose();

            aStarFind = null;
            maskList = null;
            maskGrid = null;
        }

        public virtual List<Vector3> FindPath(int startx, int starty, int endx, int endy, List<Vector3> pathList, int layer)
        {
            // The grid is reset before each search so the previous search's node state does not
            // affect this one.
            maskGrid.reset();
            List<List<int>> ps = aStarFind.findPath(startx, starty, endx, endy, maskGrid);
            // With no path, or only one cell, the list comes back unchanged; results are appended,
            // so callers pass an empty list for a fresh path.
            if (ps == null || ps.Count <= 1)
            {
                return pathList;
            }

            ps = Util.smoothenPath2(maskGrid, ps);

            foreach (List<int> v in ps)
            {
                Vector3 p = GetGridPos(v[0], v[1]);
                pathList.Add(p);
            }
            return pathList;
        }

        //获取格子中心点位置
        public virtual Vector3 GetGridPos(int x, int y)
        {
            Vector3 targetPos = baseTile.CellToWorld(new Vector3Int(x, y, 0));
            // Moves the point half a cell width right of the position CellToWorld returns, 0.32
            // with the default 0.64 width.
            targetPos.x += grideWidth / 2f;
            return targetPos;
        }

        public virtual Vector3 GetGridPos(Vector3Int pos)
        {
            Vector3 targetPos = baseTile.CellToWorld(pos);
            targetPos.x += grideWidth / 2f;
            return targetPos;
        }

        public virtual Vector3Int GetGridCell(Vector3 p)
        {
            return baseTile.WorldToCell(p);
        }

        public void SetGridWalk(Vector3Int p, bool b)
        {
            if (maskGrid.isInside(p.x, p.y))
            {
                maskGrid.setWalkableAt(p.x, p.y, b);
            }
        }

        public bool IsMaskCell(int x, int y)
        {
            // Reads the table as [y][x]; callers must pass coordinates within 0..MaxW and 0..MaxH.
            return maskList[y][x] == 2;
        }

        public void ResetGrid(int lv)
        {
            maskGrid.Clear();
            // Nodes are rebuilt from the base table, so blocks from an earlier level are dropped
            // before this level's are added.
            maskGrid.ResetNodes(maskList);
            // The level layer is a child named by level number, such as "Mask_Lv3" for lv 3.
            Tilemap lvLayer = transform.Find("Mask_Lv" + lv).GetComponent<Tilemap>();
            foreach (Vector3Int mapPos in lvLayer.cellBounds.allPositionsWithin)
            {
                if (!lvLayer.HasTile(mapPos))
                {
                    continue;
                }
                //有瓦片, 施加障碍..
                Tile tile = (Tile)lvLayer.GetTile(mapPos);
                if (mapPos.x < 0 || mapPos.x > MaxW || mapPos.y < 0 || mapPos.y > MaxH)
                {
                    continue;
                }
                if (tile.name == "zhegai1")
                {
                    maskGrid.setWalkableAt(mapPos.x, mapPos.y, false);
                }
            }
        }

        protected void _loadMaskLayer()
        {
            // BoundsInt maxima are exclusive, but the loops below use <=, so for xMax 10 each row
            // has 11 entries, indices 0 to 10.
            MaxW = baseMask.cellBounds.xMax;
            MaxH = baseMask.cellBounds.yMax;

            for (int y = 0; y <= MaxH; y++)
            {
                List<int> row = new List<int>();
                for (int x = 0; x <= MaxW; x++)
                {
                    row.Add(0);
                }
                maskList.Add(row);
            }

            foreach (Vector3Int mapPos in baseMask.cellBounds.allPositionsWithin)
            {
                if (!baseMask.HasTile(mapPos))
                {
                    continue;
                }
                //有瓦片, 施加障碍..
                Tile tile = (Tile)baseMask.GetTile(mapPos);
                // Cells with negative coordinates have no table entry and are skipped.
                if (mapPos.x < 0 || mapPos.x > MaxW || mapPos.y < 0 || mapPos.y > MaxH)
                {
                    continue;
                }
                if (tile.name == "zhegai1")
                {
                    maskList[mapPos.y][mapPos.x] = 1;  //遮盖.
                }
                else if (tile.name == "zudang1")
                {
                    maskList[mapPos.y][mapPos.x] = 2; //阻挡.
                }
                else
                {
                    maskList[mapPos.y][mapPos.x] = 0; //可走.
                }
            }

            AStarOpt opt = new AStarOpt();
            aStarFind = new AStar(opt);
            maskGrid = new PathFind.Grid(MaxW + 1, MaxH + 1, maskList);
        }
    }
}
