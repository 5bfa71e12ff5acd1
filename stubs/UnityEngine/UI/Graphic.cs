// Stands in for UnityEngine.UI.Graphic and MaskableGraphic: colour and material kept; the mesh is built but not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        // Shared, as in Unity: each rebuild fills it again.
        private static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        private RectTransform m_RectTransform;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        // Null means the default UI material, as assigning null does in Unity.
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return m_RectTransform != null ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>()); }
        }

        /// <summary>
        /// Nothing waits for a render here, so the mesh is rebuilt at once while the graphic is active.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
            if (IsActive())
                OnPopulateMesh(s_VertexHelper);
        }

        // A quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c });
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
