// Stands in for UnityEngine.Tilemaps.Tilemap: the tiles set on cells, their bounds, and cell/world conversion with the parent Grid's cells.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : GridLayout
    {
        private readonly Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();
        // What each cell would show: the tile's sprite when it was set or last refreshed.
        private readonly Dictionary<Vector3Int, Sprite> m_Sprites = new Dictionary<Vector3Int, Sprite>();
        // The bounds, serialized with the tilemap as in Unity (origin and size of the cells it spans).
        [SerializeField] private Vector3Int m_Origin;
        [SerializeField] private Vector3Int m_Size;

        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // The first Grid from this object up; without one, unit cells in a rectangle.
        public Grid layoutGrid
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Grid[] grids = t.GetComponents<Grid>();
                    if (grids.Length > 0)
                        return grids[0];
                }
                return null;
            }
        }

        public override Vector3 cellSize
        {
            get { Grid g = layoutGrid; return g != null ? g.cellSize : new Vector3(1f, 1f, 0f); }
        }

        public override Vector3 cellGap
        {
            get { Grid g = layoutGrid; return g != null ? g.cellGap : Vector3.zero; }
        }

        public override CellLayout cellLayout
        {
            get { Grid g = layoutGrid; return g != null ? g.cellLayout : CellLayout.Rectangle; }
        }

        /// <summary>
        /// The serialized bounds, grown to every cell that has had a tile (size 0 when neither
        /// was set). Removing tiles does not shrink it, as in Unity.
        /// </summary>
        public BoundsInt cellBounds
        {
            get { return new BoundsInt(m_Origin, m_Size); }
        }

        public TileBase GetTile(Vector3Int position)
        {
            TileBase tile;
            return m_Tiles.TryGetValue(position, out tile) ? tile : null;
        }

        public T GetTile<T>(Vector3Int position) where T : TileBase
        {
            return GetTile(position) as T;
        }

        public bool HasTile(Vector3Int position)
        {
            return GetTile(position) != null;
        }

        /// <summary>Puts tile on the cell (null removes it) and refreshes the cell.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                m_Tiles.Remove(position);
                m_Sprites.Remove(position);
                return;
            }
            if (m_Tiles.Count == 0 && m_Size == Vector3Int.zero)
            {
                m_Origin = position;
                m_Size = Vector3Int.one;
            }
            else
            {
                Vector3Int max = Vector3Int.Max(m_Origin + m_Size, position + Vector3Int.one);
                m_Origin = Vector3Int.Min(m_Origin, position);
                m_Size = max - m_Origin;
            }
            m_Tiles[position] = tile;
            RefreshTile(position);
        }

        public void RefreshTile(Vector3Int position)
        {
            TileBase tile = GetTile(position);
            if (tile == null)
                return;
            m_Sprites[position] = tile.GetSprite();
        }

        public void RefreshAllTiles()
        {
            foreach (Vector3Int position in new List<Vector3Int>(m_Tiles.Keys))
                RefreshTile(position);
        }

        public Sprite GetSprite(Vector3Int position)
        {
            Sprite sprite;
            return m_Sprites.TryGetValue(position, out sprite) ? sprite : null;
        }
    }
}
