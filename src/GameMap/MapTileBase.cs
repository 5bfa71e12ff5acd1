/*
 * Base behaviour for a tile map: virtual hooks left empty for subclasses, and grid queries that
 * forward to the assigned MapMaskTile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameMap
{
    public class MapTileBase : MonoBehaviour
    {
        public MapMaskTile maskTile;

        public virtual void Start()
        {

        }

        public virtual void Tick()
        {

        }

        public virtual void Clear()
        {

        }

        public virtual void OnClickMap(float x, float y)
        {

        }

        public virtual void ClickObj(int index)
        {

        }

        /// <summary>
        /// All grid calls need maskTile assigned in the scene; with it unset they throw.
        /// </summary>
        public virtual List<Vector3> FindPath(int startx, int starty, int endx, int endy, List<Vector3> pathList, int layer )
        {
            return maskTile.FindPath(startx, starty, endx, endy, pathList, layer );
        }

        public virtual Vector3 GetGridPos(int x, int y)
        {
            return maskTile.GetGridPos(x, y);
        }

        public virtual Vector3 GetGridPos(Vector3Int p)
        {
            return maskTile.GetGridPos(p);
        }

        public virtual Vector3Int GetGridCell(Vector3 p)
        {
            return maskTile.GetGridCell(p);
        }

        public void SetGridWalk(Vector3Int p, bool b) {
            maskTile.SetGridWalk(p, b);
        }

        public bool IsMaskCell(int x,int y)
        {
            return maskTile.IsMaskCell(x, y);
        }

        public void ResetGrid(int lv)
        {
            maskTile.ResetGrid(lv);
        }

        /// <summary>
        /// Reads the static width from MapMaskTile, so it works without maskTile; updateOrder in
        /// MapTables uses it for draw order.
        /// </summary>
        public int GetTileMaxW()
        {
            return MapMaskTile.MaxW;
        }
    }
}
