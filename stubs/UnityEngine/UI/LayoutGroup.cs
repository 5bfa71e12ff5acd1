// Stands in for UnityEngine.UI's layout groups and LayoutRebuilder: children placed in a row or column from the top left, when a rebuild is asked.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        // Places the active children of this object.
        internal abstract void SetLayout();

        // Puts a child's corner pos units along axis (0: right from the left edge, 1: down from the top).
        protected static void SetChildAlongAxis(RectTransform child, int axis, float pos)
        {
            child.anchorMin = Vector2.up;
            child.anchorMax = Vector2.up;
            Vector2 size = child.sizeDelta;
            Vector2 anchored = child.anchoredPosition;
            if (axis == 0)
                anchored.x = pos + size.x * child.pivot.x;
            else
                anchored.y = -pos - size.y * (1f - child.pivot.y);
            child.anchoredPosition = anchored;
        }
    }

    /// <summary>
    /// Children keep their own sizes (the child-control and force-expand flags are kept as values)
    /// and follow one another with spacing between them.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0f;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        protected void SetChildren(int axis)
        {
            float pos = 0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                    continue;
                SetChildAlongAxis(child, axis, pos);
                SetChildAlongAxis(child, 1 - axis, 0f);
                pos += (axis == 0 ? child.sizeDelta.x : child.sizeDelta.y) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout()
        {
            SetChildren(0);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout()
        {
            SetChildren(1);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out every enabled layout group in the tree under layoutRoot, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
                return;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                RectTransform child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null)
                    ForceRebuildLayoutImmediate(child);
            }
            foreach (LayoutGroup group in layoutRoot.GetComponents<LayoutGroup>())
            {
                if (group.IsActive())
                    group.SetLayout();
            }
        }
    }
}
