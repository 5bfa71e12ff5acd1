/*
 * Wraps the ScrollRect on the same object and turns a tap into a click callback set through Init.
 * A pointer release that ends a drag is ignored, so scrolling never counts as a click. The
 * scroll-value listener and the drag handlers do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 
namespace GameUI.Comp
{
    public class ScrollViewExt : MonoBehaviour, IBeginDragHandler,
        IEndDragHandler,
        IDragHandler,
        IPointerClickHandler,
        IInitializePotentialDragHandler
    {
        protected ScrollRect m_ScrollRect;

        public Action m_clickFunc = null;
        private void Awake()
        {
            m_ScrollRect = GetComponent<ScrollRect>();
            
            // Clears the runtime listeners before adding its own, so only this component's handler
            // stays registered for value changes.
            m_ScrollRect.onValueChanged.RemoveAllListeners();
            m_ScrollRect.onValueChanged.AddListener((value) => {
                ScrollRectListener(value);
            });
            
            this.m_ScrollRect.enabled = true;
        }

        public void Init(Action clickFunc)
        {
            m_clickFunc = clickFunc;
        }

        private void Update()
        {
        }

        private void ScrollRectListener(Vector2 value)
        {
        }

        public void OnMove(AxisEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            
        }



        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.dragging)
                return;
            m_clickFunc?.Invoke();
        }
    }
}
