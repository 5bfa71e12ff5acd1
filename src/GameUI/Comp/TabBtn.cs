/*
 * Builds a tab strip from tabList and shows the panel whose index matches the selected tab. In
 * Awake, a layout group sized to the tabs is added and one button per tab is made: tabCell itself
 * for tab 0 and clones for the rest. Each object is named with its index. A click parses that name
 * back into the index; if the index changed, button looks and panel visibility are updated and the
 * callback given to Init is invoked. SelectInex lets code change the selection through the same
 * path.
 */
using System;
using System.Collections.Generic;
using GameBase;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    //切换子界面控件
    //注意：去掉HorizontalLayoutGroup控件，减少布局消耗
    public class TabBtn : MonoBehaviour
    {
        public List<string> tabList;
        public List<GameObject> panelList;
        public GameObject tabCell;
        public Direction direction;
        public int pad;

        /// <summary>
        /// Callback given the newly selected tab index.
        /// </summary>
        protected Action<int> m_btnClick;

        private List<Button> m_btnList = new List<Button>();
        /// <summary>
        /// Starts at -1 so the first selection, tab 0 in InitBtnList, is never treated as
        /// unchanged.
        /// </summary>
        private int m_selectIndex = -1;

        public void Init(Action<int> actClick)
        {
            // A null argument keeps the callback already set.
            if (actClick != null)
            {
                m_btnClick = actClick;
            }
        }

        private void Awake()
        {
            // The strip is sized to fit all tabs along its axis. For example, 100-wide cells, 3
            // tabs and pad 10 give 100*3 + 10*2 = 320 wide.
            Vector2 size = tabCell.GetComponent<RectTransform>().sizeDelta;
            if (direction == Direction.HORIZONTAL)
            {
                HorizontalLayoutGroup layout = gameObject.AddComponent<HorizontalLayoutGroup>();
                layout.spacing = pad;
                // Children keep their own size along the strip so the size computed below holds.
                layout.childControlWidth = false;
                layout.childForceExpandWidth = false;
                base.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * tabList.Count + pad * (tabList.Count - 1), size.y);
            }
            else
            {
                VerticalLayoutGroup layout = gameObject.AddComponent<VerticalLayoutGroup>();
                layout.spacing = pad;
                layout.childControlHeight = false;
                layout.childForceExpandHeight = false;
            
                base.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y * tabList.Count + pad * (tabList.Count - 1));
            }
            InitBtnList();
        }
    
        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        void InitBtnList()
        {
            // With no tabs tabCell gets no listener, its name is not set to "0" and it is not
            // added to the button list.
            if (tabList.Count > 0)
            {
                Button bt = tabCell.GetComponent<Button>();
                // The name is the tab index that onBtnCell parses, so every button object's name
                // has to stay a plain integer.
                tabCell.name = "0";
                bt.onClick.AddListener(() => { onBtnCell(tabCell); });
                bt.transform.GetChild(0).GetComponent<Text>().text = tabList[0];
                m_btnList.Add(bt);
            }

            for (var i = 1; i < tabList.Count; ++i)
            {
                // Each clone copies tabCell, including its Button, and gets its own listener and
                // label below.
                GameObject trans = GameObject.Instantiate(tabCell);
                trans.transform.SetParent(this.transform);
                trans.transform.localScale = Vector3.one;
                trans.name = i.ToString();
                Button bt = trans.GetComponent<Button>();
                bt.onClick.AddListener(() => { onBtnCell(trans); });
                bt.transform.GetChild(0).GetComponent<Text>().text = tabList[i];
                m_btnList.Add(bt);
            }

            // Selects tab 0 during Awake. If Init has not been called yet, no callback fires for
            // this first selection.
            onBtnCell(tabCell);
        }

        void onBtnCell(GameObject cell)
        {
            // The index comes from the object name set in InitBtnList.
            int index = int.Parse(cell.name);

            if (m_selectIndex == index)
            {
                return;
            }

            m_selectIndex = index;
            //切换子界面
            refreshBtnColor();
            m_btnClick?.Invoke(index);
        }

        void refreshBtnColor()
        {
            for (int i = 0; i < m_btnList.Count; ++i)
            {
                var btn = m_btnList[i];
                if (i != m_selectIndex)
                {
                    // Unselected tabs use sprite _2, normal scale and black text. The selected tab
                    // uses _1, is stretched to 1.2 in height and gets the tab color.
                    btn.image.sprite = DlgBase.GetUISpr("UIPublic-YuanGongXiangQing_2");
                    btn.transform.localScale = new Vector3(1, 1, 1);
                    btn.transform.GetChild(0).gameObject.GetComponent<Text>().color = GameBase.Constant.ColorBlack;
                }
                else
                {
                    btn.image.sprite = DlgBase.GetUISpr("UIPublic-YuanGongXiangQing_1");
                    btn.transform.localScale = new Vector3(1, 1.2f, 1);
                    btn.transform.GetChild(0).gameObject.GetComponent<Text>().color = GameBase.Constant.ColorTab;
                }
            }

            if (panelList.Count > 0)
            {
                for (int j = 0; j < panelList.Count; ++j)
                {
                    // Only the panel at the selected index is active; with no panels listed, tab
                    // switching only restyles buttons.
                    panelList[j].SetActive(j == m_selectIndex);
                }
            }
        }

        public int SelectInex
        {
            get { return m_selectIndex; }
            set
            {
                if (m_selectIndex == value) return;
                m_selectIndex = value;
                // Unlike onBtnCell, this invokes the callback before the buttons and panels are
                // refreshed.
                m_btnClick?.Invoke(m_selectIndex);
                refreshBtnColor();
            }
        }

        public void HideIndex(int index)
        {
            // Hides only the button; selection and panels are left as they are.
            m_btnList[index].gameObject.SetActive(false);
        }

        public Button GetBtn(int index) {
            return m_btnList[index];
        }
    }
}
