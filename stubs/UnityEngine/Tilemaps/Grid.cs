// Stands in for UnityEngine.GridLayout and UnityEngine.Grid: cell size and layout, and cell/world conversion through the transform.
using System;

namespace UnityEngine
{
    public abstract class GridLayout : Behaviour
    {
        public enum CellLayout
        {
            Rectangle = 0,
            Hexagon = 1,
            Isometric = 2,
            IsometricZAsY = 3
        }

        public abstract Vector3 cellSize { get; }
        public abstract Vector3 cellGap { get; }
        public abstract CellLayout cellLayout { get; }

        /// <summary>
        /// The cell's origin corner in local space: a plain grid for Rectangle; for the isometric
        /// layouts the bottom corner of the diamond, x and y each moving half a cell.
        /// </summary>
        public Vector3 CellToLocal(Vector3Int cellPosition)
        {
            Vector3 size = cellSize;
            Vector3 gap = cellGap;
            switch (cellLayout)
            {
                case CellLayout.Rectangle:
                    return new Vector3(cellPosition.x * (size.x + gap.x), cellPosition.y * (size.y + gap.y), cellPosition.z * (size.z + gap.z));
                case CellLayout.Isometric:
                case CellLayout.IsometricZAsY:
                    return new Vector3((cellPosition.x - cellPosition.y) * size.x * 0.5f, (cellPosition.x + cellPosition.y) * size.y * 0.5f, cellPosition.z * size.z);
                default:
                    // A Hexagon grid throws here, unlike Unity's Grid, which converts hexagonal
                    // cells as well.
                    throw new NotSupportedException("Grid layout " + cellLayout + " is not supported by the stand-in");
            }
        }

        // The cell holding a local point (the inverse of CellToLocal, rounded down).
        public Vector3Int LocalToCell(Vector3 localPosition)
        {
            Vector3 size = cellSize;
            Vector3 gap = cellGap;
            int z = size.z + gap.z == 0f ? 0 : Mathf.FloorToInt(localPosition.z / (size.z + gap.z));
            switch (cellLayout)
            {
                case CellLayout.Rectangle:
                    return new Vector3Int(Mathf.FloorToInt(localPosition.x / (size.x + gap.x)), Mathf.FloorToInt(localPosition.y / (size.y + gap.y)), z);
                case CellLayout.Isometric:
                case CellLayout.IsometricZAsY:
                    float u = localPosition.x / (size.x * 0.5f);
                    float v = localPosition.y / (size.y * 0.5f);
                    return new Vector3Int(Mathf.FloorToInt((u + v) * 0.5f), Mathf.FloorToInt((v - u) * 0.5f), z);
                default:
                    throw new NotSupportedException("Grid layout " + cellLayout + " is not supported by the stand-in");
            }
        }

        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            return transform.TransformPoint(CellToLocal(cellPosition));
        }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            return LocalToCell(transform.InverseTransformPoint(worldPosition));
        }
    }

    public class Grid : GridLayout
    {
        [SerializeField] private Vector3 m_CellSize = new Vector3(1f, 1f, 0f);
        [SerializeField] private Vector3 m_CellGap = Vector3.zero;
        [SerializeField] private CellLayout m_CellLayout = CellLayout.Rectangle;

        /// <summary>
        /// Read-only in this stub; Unity's Grid also has setters for cellSize, cellGap and
        /// cellLayout.
        /// </summary>
        public override Vector3 cellSize
        {
            get { return m_CellSize; }
        }

        public override Vector3 cellGap
        {
            get { return m_CellGap; }
        }

        public override CellLayout cellLayout
        {
            get { return m_CellLayout; }
        }
    }
}
