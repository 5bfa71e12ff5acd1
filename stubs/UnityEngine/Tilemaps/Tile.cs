// Stands in for UnityEngine.Tilemaps.TileBase and Tile, and AnimatedTile of Unity's 2D extras: the assets a tilemap cell holds.
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
        // The sprite a cell with this tile shows.
        internal abstract Sprite GetSprite();
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None = 0,
            Sprite = 1,
            Grid = 2
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Matrix4x4 m_Transform = Matrix4x4.identity;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Matrix4x4 transform
        {
            get { return m_Transform; }
            set { m_Transform = value; }
        }

        internal override Sprite GetSprite()
        {
            return m_Sprite;
        }
    }

    /// <summary>A tile that cycles through its sprites; a cell shows the first one here.</summary>
    public class AnimatedTile : TileBase
    {
        public Sprite[] m_AnimatedSprites;
        public float m_MinSpeed = 1f;
        public float m_MaxSpeed = 1f;
        public float m_AnimationStartTime;
        public Tile.ColliderType m_TileColliderType;

        internal override Sprite GetSprite()
        {
            return m_AnimatedSprites != null && m_AnimatedSprites.Length > 0 ? m_AnimatedSprites[0] : null;
        }
    }
}
