/*
 * Runs the food management dialog, which has three parts: a grid of the player's foods with three
 * per row, a row of three signature-menu slots, and a sort picker. Awake wires the scroll views
 * and events, builds the sort names with setTitle, sorts and draws the food grid with onBtnSort,
 * and draws the slot row in view mode. Start then redraws the grid with the first food selected.
 * The slot row has two modes: view mode shows what MenuCtrl holds for each slot, and add mode,
 * entered by clicking a food while a slot is free, writes the selected food into the first free
 * slot while drawing. Closing is refused while FOOD_MGR is open and no signature menu is set.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameMgr;
using GameNetCenter;
using UnityEngine.UI;
using GameUI.Comp;
using CircularScrollView;
using LitJson;
using Control;
using UnityEngine;


namespace GameUI
{
    /// <summary>
    /// Per-food sort keys filled by MenuCtrl.GetFoodSortList; onBtnSort compares star, price or lv
    /// and breaks ties by id.
    /// </summary>
    public class FoodSortData
    {
        public int id;
        public int star;
        public int price;
        public int lv;
    }

    public class UIFoodMgr : DlgBase
    {
        public UICircularScrollView listFood;
        public UICircularScrollView listMainView;
        public UICircularScrollView listSortView;

        /// <summary>
        /// Values 0 to 2 follow the order of sortTypeList, and they equal the 1-based sort cell
        /// index minus one.
        /// </summary>
        private enum SortType
        {
            STAR,
            PRICE,
            LV,
        }

        private Button btnResearch;
        private List<FoodSortData> idList;
        private List<SortTypeData> sortTypeList;
        private SortType sortType;
        private int gameLv;

        /// <summary>
        /// clickTime and proId record the last clicked food so that a second click on it can be
        /// timed.
        /// </summary>
        private DateTime clickTime;
        private int proId;
        /// <summary>
        /// Number of usable slots from PlayerCtrl, read once in Awake; slots with a higher index
        /// are drawn as locked.
        /// </summary>
        private int mainMenuNum;
        /// <summary>
        /// When false, the slot row shows the stored signature menus; when true, the next draw
        /// places the selected grid food into a free slot.
        /// </summary>
        private bool isInitMain;
        /// <summary>
        /// Set once a slot has taken the selected food, so later cells in the same draw do not take
        /// it again.
        /// </summary>
        private bool isSetMain;
        private List<int> mainIdList;

        Color normalColor = new Color32(190, 190, 190, 255);
        protected override void Awake()
        {
            listFood.Init(onRefreshCell, onClickCell);
            listMainView.Init(onRefreshMain, onClickMain);
            listSortView.Init(onRefreshSort, onClickSort);

            listFood.m_Row = 3;

            EventCenter.On<int>(EventType.UIBTN_NEXT_MENU, OnBtnNext);
            EventCenter.On(EventType.MENU_LV_UPDATE, OnMenuLvUp);

            mainMenuNum = ControlBase<PlayerCtrl>.GetIntance().GetMainNum();
            idList = ControlBase<MenuCtrl>.GetIntance().GetFoodSortList();
            FindComp<Button>("menuBg", "btnSort").onClick.AddListener(InitSort);
            btnResearch = FindComp<Button>("btnResearch");
            btnResearch.onClick.AddListener(onBtnResearch);

            FindComp<Button>("nodeSort").onClick.AddListener(closeNodeSort);

            // setTitle must run before onBtnSort, because onBtnSort reads sortTypeList at the
            // index of the current sortType.
            setTitle();
            onBtnSort();
            listSortView.SelectIndex = 1;

            InitMain();

            // Routes the background's close action through OnBtnQuit so that it gets the same
            // signature-menu check.
            FindObj("UIBg").GetComponent<UIBgdlg>().closeAct = OnBtnQuit;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<int>(EventType.UIBTN_NEXT_MENU, OnBtnNext);
            EventCenter.Off(EventType.MENU_LV_UPDATE, OnMenuLvUp);
        }

        protected override void Start()
        {
            base.Start();
            Refresh();
        }

        /// <summary>
        /// After each redraw the grid selection is set to index 1. The research button shows its
        /// lock image while COOK is closed and gets an animation while COOK has a notice.
        /// </summary>
        private void Refresh()
        {
            mainIdList = ControlBase<MenuCtrl>.GetIntance().GetMainIdList();
            listFood.ShowList(idList.Count);
            listFood.SelectIndex = 1;

            //menu研发
            SetBtnSta(btnResearch, ControlBase<FuncCtrl>.GetIntance().IsFuncOpen(FuncType.COOK, false));
            if (ControlBase<FuncCtrl>.GetIntance().HasNotice(FuncType.COOK))
            {
                Common.AddBtnAni2(btnResearch.gameObject);
            }
        }

        /// <summary>
        /// Only toggles the child imgLock; the button stays clickable, and onBtnResearch checks
        /// access again when clicked.
        /// </summary>
        private void SetBtnSta(Button btn, bool active)
        {
            FindComp<Image>(btn.gameObject, "imgLock").gameObject.SetActive(!active);
        }

        private void onRefreshCell(GameObject cell, int index)
        {
            NodeFood node = FindComp<NodeFood>(cell, "NodeFood");
            int foodId = idList[index - 1].id;
            node.SetFoodInfo(foodId);
            node.SetSelect(index == listFood.SelectIndex);
            node.SetPopular(ControlBase<MenuCtrl>.GetIntance().GetPopularMenu() == foodId);
        }

        /// <summary>
        /// Two clicks on the same food within 200 ms open its info. Otherwise, info opens when
        /// MenuCtrl's GetMainNum equals mainMenuNum or when the food is already a signature menu.
        /// In any other case the slot row switches to add mode.
        /// </summary>
        private void onClickCell(GameObject cell, int index)
        {
            int id = idList[index - 1].id;

            if (proId == id)
            {
                if ((DateTime.Now - clickTime).TotalMilliseconds < 200)
                {
                    OnBtnInfo(id);
                }
            }

            proId = id;
            clickTime = DateTime.Now;

            bool _isMain = ControlBase<MenuCtrl>.GetIntance().IsMain(id);
            if (ControlBase<MenuCtrl>.GetIntance().GetMainNum() == mainMenuNum || _isMain)
            {
                OnBtnInfo(id);
            }
            else
            {
                //先加入招牌菜
                refreshMain();
            }

        }

        private void InitMain()
        {
            isInitMain = false;
            listMainView.ShowList(3);
        }
        /// <summary>
        /// Clears isSetMain so that the coming draw can fill one free slot.
        /// </summary>
        private void refreshMain()
        {
            isInitMain = true;
            isSetMain = false;
            listMainView.ShowList(3);
        }

        /// <summary>
        /// Draws one of the three slots. Example with mainMenuNum 2: slot 3 shows the unlock text
        /// with the level from GetMenuOpenLv(3) and returns, while slots 1 and 2 go on to the view
        /// or add branch.
        /// </summary>
        private void onRefreshMain(GameObject cell, int index)
        {
            GameObject imgOn = FindObj(cell, "imgOn");
            GameObject imgOff = FindObj(cell, "imgOff");

            GameObject main = FindObj(cell, "mainMenu");


            Image bg = FindComp<Image>(cell, "Bg");

            if (index > mainMenuNum)
            {
                imgOff.SetActive(true);
                imgOn.SetActive(false);
                main.SetActive(false);

                Text txt = FindComp<Text>(imgOff, "Text");
                int _openLv = GetMenuOpenLv(index);
                txt.text = "客栈" + _openLv + "级解锁";
                return;
            }

            imgOff.SetActive(false);

            Image imgIcon = FindComp<Image>(main, "imgIcon");
            Text txtName = FindComp<Text>(main, "txtName");
            Button btnMain = FindComp<Button>(main, "btnMain");
            Image imgMain = FindComp<Image>(main, "imgMain");
            Text txtPrice = FindComp<Text>(main, "txtPrice");
            Text txtLv = FindComp<Text>(main, "txtLv");
            Image imgPopular = FindComp<Image>(main, "imgPopular");
            imgPopular.gameObject.SetActive(false);
            // In view mode, a stored id of 0 shows the empty-slot image, hides the dish and
            // returns.
            if (isInitMain == false)
            {
                //查看时，显示已设置的菜
                int mainId = ControlBase<MenuCtrl>.GetIntance().GetMainMenuId(index);
                if (mainId == 0)
                {
                    imgOn.SetActive(true);
                    main.SetActive(false);
                    return;
                }

                Dictionary<string, JsonData> foodData = GameDataConfig.getConfigData("data_menu", mainId);
                imgIcon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)foodData["icon"]);
                imgIcon.SetNativeSize();
                GameNetCenter.LocalDataType.MenuData menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(mainId);
                txtName.text = (string)foodData["name"] + " ";

                int star = (int)foodData["star"];
                txtLv.text = menuData.lv + "级";

                // Clears earlier listeners on every redraw, so a reused cell holds one handler.
                btnMain.onClick.RemoveAllListeners();
                btnMain.onClick.AddListener(() => {
                    onRemoveMain(mainId, index);
                });
                main.SetActive(true);
                imgOn.SetActive(false);

                Dictionary<string, JsonData> dataStar = GameDataConfig.getConfigData("data_menu_star_type", star);
                txtPrice.text = ControlBase<MenuCtrl>.GetIntance().GetPrice(mainId).ToString();

                imgMain.sprite = Common.GetFoodLvSprBg(star);
                imgPopular.gameObject.SetActive(ControlBase<MenuCtrl>.GetIntance().GetPopularMenu() == mainId);
            }
            else
            {
                //加入招牌菜
                if (ControlBase<MenuCtrl>.GetIntance().isMainMenuPos(index))
                    return;
                // Once a slot has been set in this pass, every later cell returns early and is
                // left as it was last drawn; slots already holding a menu are skipped the same
                // way.
                if (isSetMain)
                    return;
                // Reaching this point means the slot is free and nothing has been set yet in this
                // draw, so the food selected in the grid is used.
                int foodId = idList[listFood.SelectIndex - 1].id;

                Dictionary<string, JsonData> foodData = GameDataConfig.getConfigData("data_menu", foodId);
                imgIcon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)foodData["icon"]);
                imgIcon.SetNativeSize();
                GameNetCenter.LocalDataType.MenuData menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);
                txtName.text = (string)foodData["name"] + " ";

                txtLv.text = menuData.lv + "级";
                btnMain.onClick.RemoveAllListeners();
                btnMain.onClick.AddListener(() =>
                {
                    onRemoveMain(foodId, index);
                });
                main.SetActive(true);
                imgOn.SetActive(false);

                // The assignment happens during drawing, and isSetMain then stops further slots; a
                // task for MENU_MGR_SHOW is also added.
                ControlBase<MenuCtrl>.GetIntance().SetMainMenu(foodId, index);
                isSetMain = true;
                Dictionary<string, JsonData> dataStar = GameDataConfig.getConfigData("data_menu_star_type", (int)foodData["star"]);
                txtPrice.text = ControlBase<MenuCtrl>.GetIntance().GetPrice(foodId).ToString();

                imgMain.sprite = Common.GetFoodLvSprBg((int)foodData["star"]);
                ControlBase<TaskCtrl>.GetIntance().AddTask(Constant.MENU_MGR_SHOW);
            }
        }

        /// <summary>
        /// A locked slot only shows a tip. A filled slot opens UIFood in MAIN mode and clears the
        /// FOOD_INFO_CLICK notice, and an empty slot does nothing.
        /// </summary>
        private void onClickMain(GameObject cell, int index)
        {
            if (index > mainMenuNum)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "未解锁");
                return;
            }

            int id = ControlBase<MenuCtrl>.GetIntance().GetMainMenuId(index);

            if (id > 0)
            {
                FoodInfoData data = new FoodInfoData();
                data.foodId = id;
                data.showType = DlgShowType.MAIN;
                UIMgr.PopupUI("UIFood", data);
                ControlBase<FuncCtrl>.GetIntance().DelNotice(FuncType.FOOD_INFO_CLICK);
            }
        }

        private void OnBtnInfo(int id)
        {
            FoodInfoData data = new FoodInfoData();
            data.foodId = id;
            data.showType = DlgShowType.UI;
            UIMgr.PopupUI("UIFood", data);
            ControlBase<FuncCtrl>.GetIntance().DelNotice(FuncType.FOOD_INFO_CLICK);
        }

        /// <summary>
        /// Moves the grid selection by n and opens that food's info. Example: with selection 4 and
        /// n = -1, food 3 opens; with a single food and n = 1, the request is ignored.
        /// </summary>
        private void OnBtnNext(int n)
        {
            int _index = listFood.SelectIndex + n;

            if (_index <= 0 || _index > idList.Count)
            {
                return;
            }

            listFood.SelectIndex = _index;
            int id = idList[_index - 1].id;

            FoodInfoData data = new FoodInfoData();
            data.foodId = id;
            data.showType = DlgShowType.UI;
            UIMgr.PopupUI("UIFood", data);
        }

        /// <summary>
        /// Removes the signature menu at pos, reloads mainIdList and redraws the slot row in view
        /// mode.
        /// </summary>
        private void onRemoveMain(int id, int pos)
        {

            ControlBase<MenuCtrl>.GetIntance().RemoveMainMenu(id, pos);
            mainIdList = ControlBase<MenuCtrl>.GetIntance().GetMainIdList();
            InitMain();
        }

        private void InitSort()
        {
            FindObj("nodeSort").SetActive(true);
        }

        private void closeNodeSort()
        {
            FindObj("nodeSort").SetActive(false);
        }
        private void onRefreshSort(GameObject cell, int index)
        {
            Image bg = FindComp<Image>(cell, "Bg");
            Text txt = FindComp<Text>(cell, "txt");
            txt.text = this.sortTypeList[index - 1].name;
            bg.color = (listSortView.SelectIndex == index ? Color.white : Color.gray);
        }

        /// <summary>
        /// Clicking cell 1, 2 or 3 selects STAR, PRICE or LV respectively.
        /// </summary>
        private void onClickSort(GameObject cell, int index)
        {
            FindObj("nodeSort").SetActive(false);
            sortType = (SortType)(index - 1);
            onBtnSort();
        }

        private void setTitle()
        {
            sortTypeList = new List<SortTypeData>();
            sortTypeList.Add(new SortTypeData(1, "字号"));
            sortTypeList.Add(new SortTypeData(2, "售价"));
            sortTypeList.Add(new SortTypeData(3, "等级"));
        }

        /// <summary>
        /// Reloads the list from MenuCtrl, then sorts from high to low by the chosen key, breaking
        /// ties by ascending id. Example under PRICE: (id 4, 30), (id 2, 50), (id 1, 30) become the
        /// order 2, 1, 4.
        /// </summary>
        private void onBtnSort()
        {

            idList = ControlBase<MenuCtrl>.GetIntance().GetFoodSortList();
            
            idList.Sort(delegate (FoodSortData a, FoodSortData b)
            {
                if (sortType == SortType.STAR)
                {
                    if (a.star != b.star)
                        return b.star-a.star;
                    return a.id - b.id;
                }
                else if (sortType == SortType.PRICE)
                {
                    if (a.price != b.price)
                        return b.price - a.price;
                    return a.id - b.id;
                }
                else
                {
                    if (a.lv != b.lv)
                        return b.lv - a.lv;
                    return a.id - b.id;
                }
            });

            listSortView.ShowList(sortTypeList.Count);
            listFood.ShowList(idList.Count);
            // The sort button label uses the sortTypeList entry at the same index as sortType.
            int _index = (int)sortType;
            SortTypeData _sData = sortTypeList[_index];
            Button btnSort = FindComp<Button>("menuBg", "btnSort");
            Text labSort = FindComp<Text>(btnSort.gameObject, "Text");
            labSort.text = _sData.name;
        }

        private void onBtnResearch()
        {
            // Returns when COOK is closed; otherwise it opens the research dialog, stops the
            // button animation and clears the COOK notice.
            if (ControlBase<FuncCtrl>.GetIntance().IsFuncOpen(FuncType.COOK, true) == false)
                return;

            UIMgr.PopupUI("UIFoodResearch", null);
            Common.StopAni(btnResearch.gameObject);
            ControlBase<FuncCtrl>.GetIntance().DelNotice(FuncType.COOK);
        }

        /// <summary>
        /// Switches back to view mode and redraws both the grid and the slot row from current data.
        /// </summary>
        private void OnMenuLvUp()
        {
            isInitMain = false;
            listFood.UpdateList();
            listMainView.UpdateList();
        }

        public void OnBtnQuit()
        {
            if (!MainMenuCheck())
                return;
            OnBtnClose();
        }

        public override void OnBtnSide()
        {
            if (!MainMenuCheck())
                return;
            base.OnBtnSide();
        }


        /// <summary>
        /// Returns true when FOOD_MGR is closed. Otherwise it returns false with a tip while no
        /// signature menu is set, which blocks both OnBtnQuit and OnBtnSide.
        /// </summary>
        private bool MainMenuCheck()
        {
            if (ControlBase<FuncCtrl>.GetIntance().IsFuncOpen(FuncType.FOOD_MGR, false) == false)
                return true;
            //招牌菜没设置，弹出提示
            if (ControlBase<MenuCtrl>.GetIntance().GetMainCount() == 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "未设置招牌菜");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the id of a data_map_lv row whose main_menu_max equals n, or 1 when no row
        /// matches. If several rows match, the first one met in dictionary order wins.
        /// </summary>
        public int GetMenuOpenLv(int n)
        {
            Dictionary<int, Dictionary<string, JsonData>> mapLvData = DlgBase.GetConfig("data_map_lv");
            foreach (var item in mapLvData)
            {
                if ((int)item.Value["main_menu_max"] == n)
                {
                    return (int)item.Value["id"];
                }

            }
            return 1;
        }

    }
}
