using UnityEngine;
using UnityEngine.EventSystems;

namespace GameUI.Comp
{
    /// <summary>
    /// Holding the pointer on this object for pressTime shows a NodePressTip with the tip text under
    /// the given parent; releasing hides it. type picks the side of the object the tip appears on:
    /// 0 above, 1 below, 2 to the right.
    /// </summary>
    public class BtnPressNode : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float pressTime = 0.5f;

        private string tipStr;
        private GameObject tipParent;
        private int tipType;
        private NodePressTip nodeTip;

        public void SetTipStr(string tip, GameObject parent, int type = 0)
        {
            tipStr = tip;
            tipParent = parent;
            tipType = type;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (string.IsNullOrEmpty(tipStr) || tipParent == null)
            {
                return;
            }
            CancelInvoke("ShowTip");
            Invoke("ShowTip", pressTime);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            CancelInvoke("ShowTip");
            HideTip();
        }

        void OnDisable()
        {
            CancelInvoke("ShowTip");
            HideTip();
        }

        void OnDestroy()
        {
            if (nodeTip != null)
            {
                Destroy(nodeTip.gameObject);
            }
        }

        /// <summary>
        /// The tip node is made once from Resources "UI/NodePressTip" and reused.
        /// </summary>
        void ShowTip()
        {
            if (nodeTip == null)
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("UI/NodePressTip"));
                nodeTip = go.GetComponent<NodePressTip>();
            }
            nodeTip.transform.SetParent(tipParent.transform);
            nodeTip.transform.localScale = Vector3.one;
            nodeTip.transform.localEulerAngles = Vector3.zero;
            nodeTip.transform.position = transform.position;
            RectTransform rect = GetComponent<RectTransform>();
            Vector2 size = rect != null ? rect.sizeDelta : Vector2.zero;
            Vector3 offset = Vector3.zero;
            if (tipType == 0)
            {
                offset.y = size.y;
            }
            else if (tipType == 1)
            {
                offset.y = -size.y;
            }
            else if (tipType == 2)
            {
                offset.x = size.x;
            }
            nodeTip.transform.localPosition += offset;
            nodeTip.SetDesc(tipStr);
            nodeTip.gameObject.SetActive(true);
        }

        void HideTip()
        {
            if (nodeTip != null)
            {
                nodeTip.gameObject.SetActive(false);
            }
        }
    }
}
