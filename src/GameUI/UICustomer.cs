/*
 * Shows one customer's detail dialog: a header, a description, the menus this customer can unlock,
 * and an order list built from map data. Outside SHOP mode it also shows an affection level bar
 * and a wish panel. Start reads the CustomerInfoData passed in, wires the buttons, fills the info
 * sections, then builds the order list. The two circular scroll views draw each cell through
 * callbacks that read lists built beforehand; those callbacks subtract one, so the views pass
 * indices starting at 1. RefreshDlg redraws the info sections for new data but does not rebuild
 * the order list or tabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CircularScrollView;
using GameBase;
using GameBase.Type;
using GameNetCenter.LocalDataType;
using Control;
using GameMgr;
using LitJson;
using GameMap;

namespace GameUI
{
    /// <summary>
    /// Dialog whose behaviour depends on customerData.showType: SHOP hides the tabs and the
    /// customer progress sections, only UI mode shows the prev/next arrows, and only MAP mode keeps
    /// tab 3.
    /// </summary>
    public class UICustomer : DlgBase
    {
        public Comp.TabBtn btnTabList;
        /// <summary>
        /// Order list; its cells are filled by OnRefreshMenu from menuIdList and menuCountList.
        /// </summary>
        public UICircularScrollView listOrderMenu;
        private List<CustomerMenuData> menuDataList;
        /// <summary>
        /// menuIdList and menuCountList run in parallel, one entry per ordered food; InitMenu only
        /// builds them outside SHOP mode.
        /// </summary>
        private List<int> menuIdList;
        private List<int> menuCountList;
        private CustomerInfoData customerData;

        public UICircularScrollView listOpenMenuView;

        /// <summary>
        /// Rebuilt by SetOpenMenu and read by RefreshMenu and OnClickMenu with the same 1-based
        /// cell index.
        /// </summary>
        private List<OpenMenuInfo> openMenuList;

        /// <summary>
        /// Registers the cell callbacks before Start calls ShowList. The list is created here so
        /// that SetOpenMenu can clear it on every redraw.
        /// </summary>
        protected override void Awake()
        {
            listOrderMenu.Init(OnRefreshMenu);
            listOpenMenuView.Init(RefreshMenu, OnClickMenu);

            openMenuList = new List<OpenMenuInfo>();
        }

        protected override void Start()
        {
            // Dragging is turned off while the content is built. StartEnd turns it back on only
            // for the order list, so the open-menu view stays fixed.
            listOrderMenu.dragEnable(false);
            listOpenMenuView.dragEnable(false);

            base.Start();

            // Cast after base.Start(); if initData is not a CustomerInfoData this throws
            // InvalidCastException.
            customerData = (CustomerInfoData)initData;

            Button btnRight = FindComp<Button>("btnRight");
            Button btnLeft = FindComp<Button>("btnLeft");
            btnRight.onClick.AddListener(OnBtnRight);
            btnLeft.onClick.AddListener(OnBtnLeft);

            btnRight.gameObject.SetActive(customerData.showType == DlgShowType.UI);
            btnLeft.gameObject.SetActive(customerData.showType == DlgShowType.UI);

            // Must be fetched before InitMenu, which scans it for this customer's orders.
            menuDataList = MapOptManager.GetIntance().GetCustomerMenuDatas();

            GameObject nodeWish = FindObj("nodeWish");
            GameObject wishPro = FindObj(nodeWish, "wishPro");
            Button btnWish1 = FindComp<Button>(wishPro, "imgWish1");
            Button btnWish2 = FindComp<Button>(wishPro, "imgWish2");
            Button btnWish3 = FindComp<Button>(wishPro, "imgWish3");
            btnWish1.onClick.AddListener(OnBtnWish1);
            btnWish2.onClick.AddListener(OnBtnWish2);
            btnWish3.onClick.AddListener(OnBtnWish3);
            GameObject wishPray = FindObj(nodeWish, "wishPray");
            Button btnGame = FindComp<Button>(wishPray, "btnGame");
            btnGame.onClick.AddListener(OnBtnGame);
            GameObject wishEnd = FindObj(nodeWish, "wishEnd");
            Button btnWish = FindComp<Button>(wishEnd, "btnWish");
            btnWish.onClick.AddListener(OnBtnWish);

            // Info sections are drawn before the order list, and the tab index is applied last,
            // once every page has content.
            SetShowInfo();
            InitMenu();

            btnTabList.SelectInex = customerData.pageIndex;
        }

        protected override void StartEnd()
        {
            listOrderMenu.dragEnable(true);
        }

        protected override void Update()
        {
            
        }

        /// <summary>
        /// Hides tabs by mode and then collects this customer's orders. In SHOP mode it returns
        /// before creating menuIdList and menuCountList, so the order list is never shown there.
        /// </summary>
        private void InitMenu()
        {
            if (customerData.showType == DlgShowType.SHOP)
            {
                btnTabList.HideIndex(0);
                btnTabList.HideIndex(1);
                btnTabList.HideIndex(3);
                return;
            }

            if (customerData.showType != DlgShowType.MAP)
            {
                btnTabList.HideIndex(3);
            }
            menuIdList = new List<int>();
            menuCountList = new List<int>();
            foreach (CustomerMenuData data in menuDataList)
            {
                // Entries are matched by customerIndex, not customerId. A matching entry with no
                // foods ends the method, and the order list stays empty.
                if (customerData.customerIndex == data.customerIndex)
                {
                    if (data.foodList.Count == 0)
                    {
                        return ;
                    }
                    foreach (GameBase.Type.MenuInfo info in data.foodList)
                    {
                        menuIdList.Add(info.id);
                        menuCountList.Add(info.count);
                    }

                    // The count passed here must match the number of ids added above, because
                    // OnRefreshMenu indexes the lists with it.
                    listOrderMenu.ShowList(data.foodList.Count);
                }
            }
            
        }

        /// <summary>
        /// Draws one order cell. The name and icon come from the data_menu config, the price comes
        /// from MenuCtrl at draw time, and the count is shortened by SwitchBigNum with a unit
        /// suffix.
        /// </summary>
        void OnRefreshMenu(GameObject cell, int index)
        {
            Image icon = FindComp<Image>(cell, "icon");
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtCost = FindComp<Text>(cell, "txtCost");
            Text txtCount = FindComp<Text>(cell, "txtCount");

            int id = menuIdList[index - 1];
            Dictionary<string, JsonData> data = GameDataConfig.getConfigData("data_menu", id);
            icon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)data["icon"]);
            txtName.text = (string)data["name"];

            txtCost.text = MenuCtrl.GetIntance().GetPrice(id).ToString();
            txtCount.text = Common.SwitchBigNum(menuCountList[index - 1]) + "份";
        }

        /// <summary>
        /// SetExpInfo and SetWishInfo dereference the CustomerCtrl record with no null check, so
        /// they run only outside SHOP mode. The header, description and open menus always run.
        /// </summary>
        private void SetShowInfo()
        {
            if (this.customerData.showType != DlgShowType.SHOP)
            {
                SetExpInfo();
                SetWishInfo();
            }

            SetDesc();
            SetOpenMenu();

            GameObject nodeShow = FindObj("nodeShow");
            Text txtName = FindComp<Text>(nodeShow, "txtName");
            Image imgRoleState = FindComp<Image>(nodeShow, "imgRole");
            Image imgCounter = FindComp<Image>(nodeShow, "imgCountry");

            // This local shadows the field of the same name, so the field is reached through
            // this.customerData below.
            Dictionary<string, JsonData> customerData = GameDataConfig.getConfigData("data_customer", this.customerData.customerId);
            txtName.text = (string)customerData["name"];
            imgCounter.sprite = Common.GetRoleStateSpr((int)customerData["state"]);
            imgRoleState.sprite = Common.GetCustomerRoleSpr((string)customerData["res_name"]);
            // The 1.5 scale is set on the transform; SetNativeSize then resizes the rect to the
            // sprite, and the scale still applies on top of it.
            imgRoleState.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
            imgRoleState.SetNativeSize();

            Common.SetImageMatColor(imgRoleState, (int)customerData["color"]);
        }

        /// <summary>
        /// Builds one entry per menu_open pair, read as [required like level, menu id]. A menu is
        /// unlocked only if the customer's menuList contains its id; with no customer record, all
        /// are locked. Example: with menu_open [[3,101],[5,102]] and menuList {101}, menu 101 is
        /// unlocked and 102 is locked, showing "5级解锁".
        /// </summary>
        private void SetOpenMenu()
        {
            CustomerData customer = CustomerCtrl.GetIntance().GetCustomerInfo(this.customerData.customerId);

            // Cleared first because RefreshDlg calls this again; without it, entries would pile
            // up.
            openMenuList.Clear();
            Dictionary<string, JsonData> configJson = GameDataConfig.getConfigData("data_customer", this.customerData.customerId);
            JsonData openJson = configJson["menu_open"];
            bool bLock = false;
            for (int i = 0; i < openJson.Count; i++)
            {
                OpenMenuInfo info = new OpenMenuInfo();
                info.menuId = (int)openJson[i][1];
                info.like = (int)openJson[i][0];
                bLock = false;
                if (customer != null)
                {
                    for (int k = 0; k < customer.menuList.Count; k++)
                    {
                        if (customer.menuList[k] == (int)openJson[i][1])
                        {
                            bLock = true;
                            break;
                        }
                    }
                }
                info.locked = !bLock;

                openMenuList.Add(info);
            }

            listOpenMenuView.ShowList(openMenuList.Count);
        }

        /// <summary>
        /// Locked cells show only the lock node with the required level and return early. Unlocked
        /// cells show the menu icon, star background and a status taken from MenuCtrl.
        /// </summary>
        private void RefreshMenu(GameObject cell, int index)
        {
            Image imgBg = FindComp<Image>(cell, "Bg");
            GameObject nodeUnlock = FindObj(cell, "imgOpen");
            GameObject nodeLock = FindObj(cell, "imgLock");

            Image imgMenu = FindComp<Image>(nodeUnlock, "imgIcon");
            Text txtName = FindComp<Text>(nodeUnlock, "txtName");
            Text txtState = FindComp<Text>(nodeUnlock, "txtState");
            Image imgLv = FindComp<Image>(nodeUnlock, "imgLv");

            Text txtLock = FindComp<Text>(nodeLock, "txtLike");

            // index is 1-based, so cell 1 reads openMenuList[0].
            OpenMenuInfo info = openMenuList[index - 1];
            txtLock.text = info.like + "级解锁";
            Dictionary<string, JsonData> menuData = GameDataConfig.getConfigData("data_menu", info.menuId);
            txtName.text = (string)menuData["name"];
            imgMenu.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)menuData["icon"]);
            imgMenu.SetNativeSize();

            imgLv.sprite = Common.GetFoodLvSprBg((int)menuData["star"]);

            bool showLock = info.locked;
            nodeLock.SetActive(showLock);
            nodeUnlock.SetActive(!showLock);
            if (showLock)
            {
                imgBg.sprite = GetUISpr("UIPublic-Food-CaiPinJieMian_3");
                txtState.text = "未解锁";
                txtState.color = Constant.ColorYellow;
                return;
            }
            imgBg.sprite = GetUISpr("UIPublic-Food-CaiPinJieMian_1");

            // State 2 and 1 have their own labels and colours; every other value, including 0,
            // falls to the last branch.
            int menuState = MenuCtrl.GetIntance().GetMenuState(info.menuId);
            if (menuState == 2)
            {
                txtState.text = "已获得";
                txtState.color = Constant.ColorGreen2;
            }
            else if (menuState == 1)
            {
                txtState.text = "未研发";
                txtState.color = Color.white;
            }
            else
            {
                txtState.text = "未获得";
                txtState.color = Constant.ColorRed;
            }
        }

        /// <summary>
        /// Clicks on locked menus do nothing. Otherwise the food dialog opens in MAIN mode if
        /// MenuCtrl has a record for this menu, and in SHOP mode if not.
        /// </summary>
        private void OnClickMenu(GameObject cell, int index)
        {
            OpenMenuInfo info = openMenuList[index - 1];
            if (info.locked)
            {
                //无法查看未解锁的信息
                return;
            }
            int menuId = info.menuId;

            FoodInfoData data = new FoodInfoData();
            data.foodId = menuId;
            if (MenuCtrl.GetIntance().GetMenuInfo(menuId) != null)
            {
                data.showType = DlgShowType.MAIN;
            }
            else
            {
                data.showType = DlgShowType.SHOP;
            }

            UIMgr.PopupUI("UIFood", data);
        }

        private void SetDesc()
        {
            Text txtDesc = FindComp<Text>("nodeDesc", "txtDesc");
            Dictionary<string, JsonData> customerData = GameDataConfig.getConfigData("data_customer", this.customerData.customerId);
            txtDesc.text = (string)customerData["desc"];
        }

        /// <summary>
        /// The bar is filled against the exp needed at the current like level, looked up by that
        /// level in data_customer_like_lv. Example: aprovExp 30 with a threshold of 120 shows
        /// "30/120" and a bar value of 0.25.
        /// </summary>
        private void SetExpInfo()
        {
            GameObject nodeExp = FindObj("nodeExp");
            Text txtLv = FindComp<Text>(nodeExp, "txtLv");
            Slider proExp = FindComp<Slider>(nodeExp, "proExp");
            Text txtExp = FindComp<Text>(nodeExp, "txtExp");

            CustomerData customer = CustomerCtrl.GetIntance().GetCustomerInfo(this.customerData.customerId);
            int nextLvNeed = (int)GameDataConfig.getConfigData("data_customer_like_lv", customer.like)["exp"];
            txtExp.text = customer.aprovExp + "/" + nextLvNeed;
            proExp.value = (float)customer.aprovExp / (float)nextLvNeed;

            txtLv.text =  customer.like.ToString();
        }

        /// <summary>
        /// Shows exactly one of three wish panels. With no active wish (null or taskId 0) it shows
        /// progress; with a completed wish it shows the reward; otherwise it shows the cost of the
        /// prayer challenge.
        /// </summary>
        private void SetWishInfo()
        {
            GameObject nodeWish = FindObj("nodeWish");
            GameObject wishPro = FindObj(nodeWish, "wishPro");
            GameObject wishPray = FindObj(nodeWish, "wishPray");
            GameObject wishEnd = FindObj(nodeWish, "wishEnd");

            CustomerData data = CustomerCtrl.GetIntance().GetCustomerInfo(this.customerData.customerId);
            if (data.wishTask == null || data.wishTask.taskId == 0)
            {
                wishPro.SetActive(true);
                wishPray.SetActive(false);
                wishEnd.SetActive(false);
                Slider proExp = FindComp<Slider>(wishPro, "proExp");
                int maxLike = CustomerCtrl.GetIntance().GetMaxLike();
                // The overall bar is like divided by the top like level from CustomerCtrl, for
                // example like 4 of max 10 gives 0.4.
                proExp.value = (float)data.like / (float)maxLike;

                // Each good_reward entry is [required level, task id]; entry i is drawn on
                // imgWish(i+1), so the entry order matches the three wish buttons.
                JsonData goodReward = GetConfigData("data_customer", data.id)["good_reward"];
                for (int i = 0; i < goodReward.Count; i++)
                {
                    int needLv = (int)goodReward[i][0];
                    Image imgWish = FindComp<Image>(wishPro, "imgWish" + (i + 1));
                    Text txtState = FindComp<Text>(imgWish.gameObject, "txtName");
                    Image imgLock = FindComp<Image>(imgWish.gameObject, "imgLock");
                    Text txtValue = FindComp<Text>(imgLock.gameObject, "txtValue");
                    txtValue.text = needLv + "级开启";

                    // State 0 means the task is not in taskList, 1 means present but not complete,
                    // and 2 means complete. State 0 keeps the lock overlay and leaves the colour
                    // and label unchanged.
                    int state = 0;
                    for (int k = 0; k < data.taskList.Count; k++)
                    {
                        if (data.taskList[k].taskId == (int)goodReward[i][1])
                        {
                            if (data.taskList[k].sta == GameTaskStatus.COMPLETE)
                            {
                                state = 2;
                                break;
                            }
                            else
                            {
                                state = 1;
                                break;
                            }
                        }
                    }
                    imgLock.gameObject.SetActive(state == 0);
                    if (state == 1)
                    {
                        imgWish.color = Constant.ColorGrey;
                        txtState.text = "未完成";
                    }
                    else if (state == 2)
                    {
                        imgWish.color = Color.white;
                        txtState.text = "已完成";
                    }
                }
            }
            else if (data.wishTask != null && data.wishTask.sta == GameTaskStatus.COMPLETE)
            {
                wishPro.SetActive(false);
                wishPray.SetActive(false);
                wishEnd.SetActive(true);

                // The reward shown is the first item of the customer's wish task reward, resolved
                // by GetCustomerWishItem.
                int collectionId = GetCustomerWishItem();
                Image icon = FindComp<Image>(wishEnd, "wishItem","icon");
                Dictionary<string, JsonData> collectionData = GetConfigData("data_collection", collectionId);
                FindComp<Text>(wishEnd, "wishItem", "txtName").text = (string)collectionData["name"];
                icon.sprite = GetUISpr("ItemIcon-" + (string)collectionData["icon"]);
                icon.SetNativeSize();
            }
            else
            {
                wishPro.SetActive(false);
                wishPray.SetActive(true);
                wishEnd.SetActive(false);

                Text txtCost = FindComp<Text>(wishPray, "txtCost");
                Dictionary<string, JsonData> taskData = GetConfigData("data_wish_task", data.wishTask.taskId);
                // Cost is read from the active wish task, whereas OnBtnGame reads it from the
                // customer's configured wish.
                txtCost.text = ((int)taskData["cost"]).ToString();
            }
        }

        /// <summary>
        /// Returns the highest level key whose like threshold is at or below like, or 0 if none
        /// matches. Example: with thresholds {1:0, 2:100, 3:300} and like 150, the result is 2.
        /// Keys are compared rather than assumed sorted, so config order does not matter.
        /// </summary>
        private int GetLikeLv(int like)
        {
            int result = 0;
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GetConfig("data_customer_like_lv"))
            {
                if (like >= (int)pair.Value["like"] && pair.Key > result)
                {
                    result = pair.Key;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the taskId at this position in taskList, or 0 when the list is shorter. It does
        /// not use the good_reward mapping that SetWishInfo uses.
        /// </summary>
        private int GetWishIdByIndex(int index)
        {
            CustomerData data = CustomerCtrl.GetIntance().GetCustomerInfo(this.customerData.customerId);
            for (int i = 0; i < data.taskList.Count; i++)
            {
                if (i == index)
                {
                    return data.taskList[i].taskId;
                }
            }
            return 0;
        }

        /// <summary>
        /// A wish id of 0 means no task at that position, so a tip is shown instead of the talk.
        /// </summary>
        private void OpenWishTalk(int index)
        {
            int wishId = GetWishIdByIndex(index);
            if (wishId == 0)
            {
                EventCenter.Send(EventType.UI_TIP, "心愿未解锁");
                return;
            }
            Dictionary<string, JsonData> taskData = GetConfigData("data_wish_task", wishId);
            TalkData data = new TalkData();
            data.talkType = TalkType.NORMAL;
            data.talkId = (int)taskData["talk_start"];
            data.fail = false;
            UIMgr.OpenUI("UIWishTalk", data);
        }

        /// <summary>
        /// Wish buttons 1 to 3 map to taskList positions 0 to 2.
        /// </summary>
        private void OnBtnWish1()
        {
            OpenWishTalk(0);
        }

        private void OnBtnWish2()
        {
            OpenWishTalk(1);
        }

        private void OnBtnWish3()
        {
            OpenWishTalk(2);
        }

        /// <summary>
        /// Only shows a confirmation tip for the prayer challenge; it passes the customer id and
        /// shows the cost of the customer's configured wish task.
        /// </summary>
        private void OnBtnGame()
        {
            int taskId = (int)GetConfigData("data_customer", customerData.customerId)["wish"];
            int cost = (int)GetConfigData("data_wish_task", taskId)["cost"];

            TipData data = new TipData();
            data.tipType = TipType.WISH;
            data.title = "提示";
            data.id = customerData.customerId;
            data.content = "是否花费" + Common.ColorText("green", cost.ToString()) + "铜钱开启祈愿挑战?";
            UIMgr.PopupUI("UITip", data);
        }

        /// <summary>
        /// UICollection receives a two-element list: the wish reward item id followed by 0.
        /// </summary>
        private void OnBtnWish()
        {
            int itemId = GetCustomerWishItem();
            List<int> data = new List<int>();
            data.Add(itemId);
            data.Add(0);
            UIMgr.PopupUI("UICollection", data);
        }

        /// <summary>
        /// Follows three configs: the customer's wish task id, then the first reward_list entry's
        /// first value as a reward id, then the first id in that reward's reward_list. It returns 0
        /// when the task has no rewards.
        /// </summary>
        private int GetCustomerWishItem()
        {
            int wishId = (int)GetConfigData("data_customer", customerData.customerId)["wish"];
            Dictionary<string, JsonData> taskData = GetConfigData("data_wish_task", wishId);
            if (taskData["reward_list"].Count == 0)
            {
                return 0;
            }
            int rewardId = (int)taskData["reward_list"][0][0];
            Dictionary<string, JsonData> rewardData = GetConfigData("data_reward", rewardId);
            return (int)rewardData["reward_list"][0];
        }

        /// <summary>
        /// The arrows only broadcast a step of +1 or -1 on UIBTN_NEXT_CUSTOMER.
        /// </summary>
        void OnBtnRight()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CUSTOMER, 1);
        }

        void OnBtnLeft()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CUSTOMER, -1);
        }

        /// <summary>
        /// Re-reads initData after base.RefreshDlg and redraws the info sections. InitMenu is not
        /// called again, so the order list and hidden tabs keep their earlier state.
        /// </summary>
        public override void RefreshDlg(object data)
        {
            base.RefreshDlg(data);
            customerData = (CustomerInfoData)initData;
            SetShowInfo();
        }

        /// <summary>
        /// One row of the open-menu view; like holds the level needed to unlock it and is shown
        /// only while locked is true.
        /// </summary>
        private class OpenMenuInfo
        {
            public int menuId;
            public bool locked;
            public int like;
        }


    }

    public class CustomerShowData
    {
        public int customerId;
        public int state;
        public int bLock;
        public int lv;
        public int like;
    }
}
