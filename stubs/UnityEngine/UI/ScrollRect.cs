// Stands in for UnityEngine.UI.ScrollRect: content moved by drags or by normalized position inside the scroll rect, kept within its bounds, with the change event.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_PointerStartLocalCursor;
        private Vector2 m_ContentStartPosition;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // The scroll rect itself is the view.
        private RectTransform viewRect
        {
            get { return (RectTransform)transform; }
        }

        // The content's rect in the view's space.
        private Rect ContentInView()
        {
            Vector3 min = viewRect.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.min));
            Vector3 max = viewRect.InverseTransformPoint(m_Content.TransformPoint(m_Content.rect.max));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        /// <summary>
        /// 0 when the content's left (bottom) edge is at the view's, 1 when its right (top) edge
        /// is; content no larger than the view gives 0 or 1 by which side it lies on.
        /// </summary>
        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
                return 0f;
            Rect view = viewRect.rect;
            Rect c = ContentInView();
            float hidden = c.size[axis] - view.size[axis];
            if (hidden <= 0.001f)
                return view.min[axis] > c.min[axis] + 0.001f ? 1f : 0f;
            return (view.min[axis] - c.min[axis]) / hidden;
        }

        // Moves the content so the position on axis reads value; false if it was there already
        // or fits in the view (then it stays put).
        private bool MoveContent(float value, int axis)
        {
            if (m_Content == null)
                return false;
            Rect view = viewRect.rect;
            Rect c = ContentInView();
            float hidden = c.size[axis] - view.size[axis];
            if (hidden <= 0.001f)
                return false;
            float offset = view.min[axis] - value * hidden - c.min[axis];
            if (Mathf.Abs(offset) <= 0.01f)
                return false;
            Vector2 pos = m_Content.anchoredPosition;
            pos[axis] += offset;
            m_Content.anchoredPosition = pos;
            return true;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (MoveContent(value, axis))
                m_OnValueChanged.Invoke(normalizedPosition);
        }

        // An axis scrolls if it is on and the content is larger than the view along it.
        private bool Scrolls(int axis)
        {
            if (m_Content == null || !(axis == 0 ? m_Horizontal : m_Vertical))
                return false;
            return ContentInView().size[axis] - viewRect.rect.size[axis] > 0.001f;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private Vector2 LocalCursor(PointerEventData eventData)
        {
            Vector3 p = viewRect.InverseTransformPoint(eventData.position);
            return new Vector2(p.x, p.y);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_Dragging = false;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            m_PointerStartLocalCursor = LocalCursor(eventData);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>
        /// The content follows the pointer on the axes that scroll, held inside the view.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            Vector2 before = m_Content.anchoredPosition;
            Vector2 target = m_ContentStartPosition + (LocalCursor(eventData) - m_PointerStartLocalCursor);
            Vector2 pos = before;
            for (int axis = 0; axis < 2; axis++)
            {
                if (Scrolls(axis))
                    pos[axis] = target[axis];
            }
            m_Content.anchoredPosition = pos;
            for (int axis = 0; axis < 2; axis++)
            {
                if (Scrolls(axis))
                    MoveContent(Mathf.Clamp01(GetNormalizedPosition(axis)), axis);
            }
            if (m_Content.anchoredPosition != before)
                m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_Dragging = false;
        }
    }
}
