using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameUI
{
    /// <summary>
    /// Passes pointer click, down and up on its object to plain callbacks.
    /// </summary>
    public class TouchEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action onclick;
        public Action onPointDown;
        public Action onPointUp;

        /// <summary>
        /// Returns the listener already on the object, or adds one, so repeated calls share it.
        /// </summary>
        public static TouchEventListener AddEventListenr(GameObject go)
        {
            TouchEventListener listener = go.GetComponent<TouchEventListener>();
            if (listener == null)
            {
                listener = go.AddComponent<TouchEventListener>();
            }
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onclick?.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onPointUp?.Invoke();
        }
    }
}
