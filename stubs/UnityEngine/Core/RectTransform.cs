// Stand-in for UnityEngine.RectTransform: a Transform with anchors, pivot and size inside its parent's rect.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        // The parent's rect; a root (or a parent without a RectTransform) counts as an empty rect at 0.
        Rect ParentRect
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(
                    pr.xMin + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.yMin + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 sd = sizeDelta;
                float w = (m_AnchorMax.x - m_AnchorMin.x) * pr.width + sd.x;
                float h = (m_AnchorMax.y - m_AnchorMin.y) * pr.height + sd.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // A root screen-space canvas drives its size from the screen, as in Unity.
        bool CanvasDriven(out Vector2 size)
        {
            size = Vector2.zero;
            return m_Parent == null && m_GameObject != null && m_GameObject.FindComponent(typeof(Canvas)) is Canvas c && c.m_Enabled && c.DrivesSize(out size);
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set
            {
                // Moving the pivot keeps the rect where it is, as in Unity.
                Vector2 size = rect.size;
                Vector2 delta = value - m_Pivot;
                m_Pivot = value;
                Vector3 lp = m_LocalPosition;
                m_LocalPosition = new Vector3(lp.x + delta.x * size.x * m_LocalScale.x, lp.y + delta.y * size.y * m_LocalScale.y, lp.z);
            }
        }

        public Vector2 sizeDelta
        {
            get => CanvasDriven(out Vector2 size) ? size : m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference;
                return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 aMin = m_AnchorMin, aMax = m_AnchorMax;
            aMin[axis] = anchorValue;
            aMax[axis] = anchorValue;
            m_AnchorMin = aMin;
            m_AnchorMax = aMax;

            Vector2 sd = m_SizeDelta;
            sd[axis] = size;
            m_SizeDelta = sd;

            Vector2 ap = anchoredPosition;
            ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            anchoredPosition = ap;
        }

        // Corners of the rect in local space: bottom-left, top-left, top-right, bottom-right.
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        // Copies the Transform values of the one it replaces (when a UI component needs a RectTransform).
        internal void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
            m_EulerHint = t.m_EulerHint;
        }
    }
}
