/*
 * Lists every recipe from MenuCtrl.GetRecipeIdAll with its research state and up to five fit_high
 * ingredients, and lets the cells start research or show item tips. Each row is an int array: [0]
 * menu id, [1] a state whose values 0 and 2 have their own branches, and [2] a sub-state read when
 * [1] is 0 or when graying ingredients. The list reloads when MENU_RESEARCH_REFRESH fires,
 * dragging stays off until StartEnd, and MENU_ADD plays a brief pop-up for the new menu. Clicks
 * open UIFood, UIFoodResearchInfo or UITipItem with data built here.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameMgr;
using UnityEngine;
using UnityEngine.UI;
using GameUI.Comp;
using GameNetCenter;

using Control;
using LitJson;
using System.Linq;
using CircularScrollView;

namespace GameUI
{
    public class UIFoodResearch : DlgBase
    {
        public UICircularScrollView listMenuView;

        /// <summary>
        /// Rows from GetRecipeIdAll; cell index i reads row i - 1.
        /// </summary>
        private List<int[]> menuIdList;

        Color offColor = new Color32(100, 100, 100, 100);

        protected override void Awake()
        {
            EventCenter.On(EventType.MENU_RESEARCH_REFRESH, ResearchRefresh);
            EventCenter.On<int>(EventType.MENU_ADD, OnMenuAdd);

            listMenuView.Init(OnRefreshMenu, OnClickMenu);
        }

        protected override void Start()
        {
            // Dragging is disabled before base.Start and turned back on only in StartEnd.
            listMenuView.dragEnable(false);
            base.Start();
            InitMenu();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listMenuView.dragEnable(true);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<int>(EventType.MENU_ADD, OnMenuAdd);
            EventCenter.Off(EventType.MENU_RESEARCH_REFRESH, ResearchRefresh);
        }

        private void ResearchRefresh()
        {
            InitMenu();
        }


        private void InitMenu()
        {
            //菜品数据
            menuIdList = MenuCtrl.GetIntance().GetRecipeIdAll();
            listMenuView.ShowList(menuIdList.Count);
        }

        private void OnRefreshMenu(GameObject cell, int index)
        {
            NodeFood nodeFood = FindComp<NodeFood>(cell, "NodeFood");
            Button btnResearch = FindComp<Button>(cell, "rightBg", "btnResearch");
            Text txtTip = FindComp<Text>(cell, "rightBg", "txt");
            Image imgBg = FindComp<Image>(cell, "imgBg");
            GameObject nodeRes = FindObj(cell, "nodeRes");

            int[] _info = menuIdList[index - 1];
            int menuId = _info[0];
            nodeFood.SetConfigFoodInfo(menuId);

            Image imgIcon = FindComp<Image>(nodeFood.gameObject, "imgIcon");
            Dictionary<string, JsonData> foodData = GameDataConfig.getConfigData("data_menu", menuId);
            // With [1] 0 the icon stays in colour. A [2] value of 1 shows the research button, 2
            // shows the in-progress text on a different background, and any other value shows the
            // lacking-materials text.
            if (_info[1] == 0)
            {
                Common.GrayImage(imgIcon, false);
                if (_info[2] == 1)
                {
                    //可研发
                    btnResearch.gameObject.SetActive(true);
                    // Listeners are cleared first because cells are reused for other rows.
                    btnResearch.onClick.RemoveAllListeners();
                    btnResearch.onClick.AddListener(() => {
                        onBtnResearch(menuId);
                    });
                    txtTip.gameObject.SetActive(false);
                    imgBg.sprite = DlgBase.GetUISpr("UIPublic-JieMian_Bian_2");
                }
                else
                {
                    //材料不足或正在研发
                    btnResearch.gameObject.SetActive(false);
                    txtTip.gameObject.SetActive(true);
                    if (_info[2] == 2)
                    {
                        txtTip.text = "正在研发";
                        imgBg.sprite = DlgBase.GetUISpr("UIPublic-KouBei_JieMian_1");
                        txtTip.color = Constant.ColorButton;
                    }
                    else
                    {
                        txtTip.text = "材料不足";
                        imgBg.sprite = DlgBase.GetUISpr("UIPublic-JieMian_Bian_2");
                        txtTip.color = Constant.ColorButton4;
                    }
                }

            }
            else
            {
                // Any [1] value other than 0 hides the button. A value of 2 shows the success text
                // with a coloured icon; other values show the config find_desc text with a gray
                // icon.
                btnResearch.gameObject.SetActive(false);
                txtTip.gameObject.SetActive(true);
                imgBg.sprite = DlgBase.GetUISpr("UIPublic-JieMian_Bian_1");
                if (_info[1] == 2)
                {
                    Common.GrayImage(imgIcon, false);
                    txtTip.GetComponent<Text>().text = "研发成功";
                    txtTip.color = Constant.ColorButton;
                    int featureID = MenuCtrl.GetIntance().GetMenuInfo(menuId).featuresList[0].id;
                    var featureInfo = GetConfigData("data_menu_features", featureID);
                }
                else
                {
                    Dictionary<string, JsonData> foodData1 = GameDataConfig.getConfigData("data_menu", menuId);
                    txtTip.GetComponent<Text>().text = (string)foodData1["find_desc"];
                    Common.GrayImage(imgIcon, true);
                    txtTip.color = Constant.ColorButton4;
                }
            }

            // Slots star1 to star5 show the fit_high entries in order; slots past the list length
            // are hidden, and entries past the fifth are not shown.
            int goodSum = foodData["fit_high"].Count;
            int lastId = 0;
            int lastNum = 0;
            //最多五个"fit_high"
            for (int i = 0; i < 5; i++)
            {
                GameObject node = FindObj(nodeRes, "star" + (i + 1));
                if (i >= goodSum)
                {
                    node.gameObject.SetActive(false);
                    continue;
                }

                node.gameObject.SetActive(true);

                GameObject nodeOff = FindObj(node, "nodeOff");
                GameObject nodeOn = FindObj(node, "nodeOn");
                Image icon1 = FindComp<Image>(nodeOn, "icon");
                Image imgHave = FindComp<Image>(nodeOn, "imgHave");
                Button btnItem1 = FindComp<Button>(node);

                // Cleared before the [1] == 1 check, so slots drawn as off have no click handler.
                btnItem1.onClick.RemoveAllListeners();

                if (_info[1] == 1)
                {
                    nodeOff.SetActive(true);
                    nodeOn.SetActive(false);
                    continue;
                }

                nodeOff.SetActive(false);
                nodeOn.SetActive(true);

                int idRes = (int)foodData["fit_high"][i];
                Dictionary<string, JsonData> data1 = GameDataConfig.getConfigData("data_item", idRes);
                icon1.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)data1["icon"]);
                icon1.SetNativeSize();
                icon1.transform.localScale = Vector3.one * 1.5f;
                // lastNum counts repeats of the same id in consecutive slots, so each repeat needs
                // one more of that item in the bag. Example: fit_high [7, 7, 9] with one item 7
                // marks the first slot as held and grays the second. Repeats that are not next to
                // each other are not counted together.
                if (lastId == idRes)
                {
                    lastNum++;
                }
                else
                {
                    lastNum = 0;
                }

                if (BagCtrl.GetIntance().GetItemCount(idRes) - lastNum > 0)
                {
                    imgHave.gameObject.SetActive(true);
                    Common.GrayImage(icon1, false);
                }
                else
                {
                    imgHave.gameObject.SetActive(false);
                    Common.GrayImage(icon1, true);
                }
                lastId = idRes;

                // A finished recipe ([1] 2) or one in research ([2] 2) shows every ingredient in
                // colour without the held mark.
                if (_info[1] == 2 || _info[2] == 2)
                {
                    Common.GrayImage(icon1, false);
                    imgHave.gameObject.SetActive(false);
                }


                // idRes is declared inside the loop, so each slot's listener keeps its own item
                // id.
                btnItem1.onClick.AddListener(() =>
                {
                    OnBtnItem(idRes);
                });
            }
        }

        /// <summary>
        /// Sends [0, itemId, bag count] to UITipItem.
        /// </summary>
        private void OnBtnItem(int itemId)
        {
            int _itemCount = BagCtrl.GetIntance().GetItemCount(itemId);
            List<int> _basedata = new List<int>();
            _basedata.Add(0);
            _basedata.Add(itemId);
            _basedata.Add(_itemCount);
            UIMgr.PopupUI("UITipItem", _basedata);
        }

        /// <summary>
        /// A menu that has MenuCtrl info opens in MAIN mode; otherwise it opens in SHOP mode.
        /// </summary>
        private void OnClickMenu(GameObject cell, int index)
        {
            int menuId = menuIdList[index - 1][0];
            FoodInfoData data = new FoodInfoData();
            data.foodId = menuId;
            if (ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(menuId) != null)
                data.showType = DlgShowType.MAIN;
            else
                data.showType = DlgShowType.SHOP;
            UIMgr.PopupUI("UIFood", data);
        }

        /// <summary>
        /// Only one recipe may be in research at a time: a non-null ResearchMenuData shows a tip
        /// and stops here.
        /// </summary>
        private void onBtnResearch(int id)
        {
            if (ControlBase<MenuCtrl>.GetIntance().ResearchMenuData() != null)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "当前已有菜品正在研发");
                return;
            }
            UIMgr.PopupUI("UIFoodResearchInfo", id);
        }

        /// <summary>
        /// Clones the NewMenu template under the same parent at the same position, fills its image
        /// and name from data_menu, shows it, and destroys the clone after 2 seconds.
        /// </summary>
        private void OnMenuAdd(int id)
        {
            GameObject newMenu = FindObj("NewMenu");
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(newMenu);
            go.transform.parent = newMenu.transform.parent;
            go.transform.localPosition = newMenu.transform.localPosition;
            go.name = "addMenu";

            Image img = FindComp<Image>(go, "imgFood");

            Text txt = FindComp<Text>(go, "txtName");

            Dictionary<string, JsonData> data = GameDataConfig.getConfigData("data_menu", id);

            img.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)data["icon"]);
            txt.text = (string)data["name"];

            go.SetActive(true);

            UnityEngine.Object.Destroy(go, 2);
        }
    }
}
