// Not Unity API: the host's pointer and keyboard, sending events the way Unity's input module does.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostInput
    {
        // Unity's EventSystem.pixelDragThreshold default.
        private const float DragThreshold = 10f;

        private static PointerEventData NewPointer(GameObject go, Vector2 position)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = PointerEventData.InputButton.Left;
            data.position = position;
            data.pressPosition = position;
            data.delta = Vector2.zero;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = position };
            return data;
        }

        // Pointer down on go: the press goes to the first down handler up the chain, else to the click handler.
        private static void Press(GameObject go, PointerEventData data)
        {
            data.eligibleForClick = true;
            data.dragging = false;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            GameObject clicked = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = pressed != null ? pressed : clicked;
            data.clickCount = 1;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        // Pointer up over go: up to the pressed object, a click if it is still the click handler, then the drag ends.
        private static void Release(GameObject go, PointerEventData data)
        {
            if (data.pointerPress != null)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clicked = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (data.pointerPress != null && data.pointerPress == clicked && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        /// <summary>
        /// Pointer down, up and click on go (at its position, where Input.mousePosition is put, as a
        /// touch there would), as Unity's input module sends them.
        /// False if nothing on go or above it handles the press or the click.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            Input.SetMouse(go.transform.position, -1, false);
            PointerEventData data = NewPointer(go, go.transform.position);
            Press(go, data);
            bool handled = data.pointerPress != null || data.pointerDrag != null;
            Release(go, data);
            return handled;
        }

        /// <summary>
        /// Types text into the InputField on go (or its first one below): the text is set, raising
        /// onValueChanged, then editing ends, raising onEndEdit. A field that is inactive or not
        /// interactable takes no text; with no field, a warning is logged. On a Slider (and no field),
        /// the text is the value the slider is moved to, raising onValueChanged.
        /// </summary>
        public static void Type(GameObject go, string text)
        {
            InputField[] fields = go == null ? new InputField[0] : go.GetComponentsInChildren<InputField>();
            Slider slider = go == null ? null : go.GetComponent<Slider>();
            if (fields.Length == 0 && slider != null && slider.IsActive() && slider.IsInteractable()
                && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v))
            {
                slider.value = v;
                return;
            }
            if (fields.Length == 0)
            {
                Debug.LogWarning("No active InputField at " + (go == null ? "null" : go.name));
                return;
            }
            InputField field = fields[0];
            if (!field.IsActive() || !field.IsInteractable())
                return;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        /// <summary>
        /// Presses on go at from, moves to to and releases. As in Unity, the drag begins once the
        /// pointer has moved past the drag threshold (the first move goes just that far, the second
        /// to the end), with a drag event at each move; a shorter move is a press and a click.
        /// </summary>
        public static void Drag(GameObject go, Vector2 from, Vector2 to)
        {
            if (go == null || !go.activeInHierarchy)
                return;
            PointerEventData data = NewPointer(go, from);
            Press(go, data);

            Vector2 move = to - from;
            if (move.sqrMagnitude >= DragThreshold * DragThreshold)
            {
                MoveTo(go, data, from + move.normalized * DragThreshold);
                MoveTo(go, data, to);
            }
            else
            {
                MoveTo(go, data, to);
            }
            Release(go, data);
        }

        private static void MoveTo(GameObject go, PointerEventData data, Vector2 position)
        {
            data.delta = position - data.position;
            data.position = position;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = position };
            if (data.pointerDrag == null)
                return;
            if (!data.dragging && (position - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold - 0.001f)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging)
                return;
            // A press on another object than the dragged one is let go, and cannot click.
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }
    }
}
