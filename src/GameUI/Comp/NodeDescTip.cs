/*
 * Popup that shows a title, a description and an extra line, and closes on click. ShowDesc takes
 * an instance from GamePoolManger under the key "nodeDesc", fills it, and stretches its root to
 * the parent's size. It then moves only the inner "imgBg" panel to the requested position, so the
 * panel appears at that spot over a full-size clickable area.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeDescTipData
    {
        public string title;
        public string desc;
        public string other;
    }

    public class NodeDescTip : MonoBehaviour
    {
        public Text txtTitle;
        public Text txtDesc;
        public Text txtOther;


        public static void ShowDesc(NodeDescTipData data, GameObject parent, Vector3 pos)
        {
            var o = Resources.Load<GameObject>("UI/NodeDescTip");
            var go = GameMgr.GamePoolManger.GetIntance().getObject("nodeDesc", o);
            var node = go.GetComponent<NodeDescTip>();
            go.transform.SetParent(parent.transform);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
            node.SetDescInfo(data);
            go.transform.localPosition = Vector3.zero;
            go.transform.Find("imgBg").localPosition = pos;
            var r = parent.GetComponent<RectTransform>();
            // The root takes the parent's sizeDelta, so the root's Button covers the whole parent
            // area. A click anywhere on it runs OnBtnClose, which destroys the object.
            go.GetComponent<RectTransform>().sizeDelta = r.sizeDelta;
        }

        // Start is called before the first frame update
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnBtnClose);
        }

        public void SetDescInfo(NodeDescTipData data)
        {
            txtTitle.text = data.title;
            txtDesc.text = data.desc;
            txtOther.text = data.other;
        }

        void OnBtnClose()
        {
            Destroy(gameObject);
        }
    }
}
