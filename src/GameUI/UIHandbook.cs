/*
 * Runs the four-tab handbook of clerks, dishes, collection items and customers. Each tab fetches a
 * show list from its controller, hands its length to a circular list view and fills cells through
 * a refresh callback that reads the list at a 1-based index. Entries not yet obtained are drawn
 * grayed, and clicking one opens the shared imgDesc panel with a hint instead of a detail dialog.
 * Detail dialogs send UIBTN_NEXT_* events with +1 or -1. The matching handler steps that view's
 * SelectIndex within a count cached in Awake and pops the detail dialog up again for the
 * neighbouring entry.
 */
using CircularScrollView;
using Control;
using GameBase;
using GameUI.Comp;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{


    /// <summary>
    /// One handbook entry as returned by the clerk, menu and collection controllers. isLock 0 is
    /// treated everywhere in this dialog as not yet obtained.
    /// </summary>
    public class ShowData
    {
        public int id;             //id
        public int isLock;         // 是否解锁
        public int sta;              // 奖励领取状态
        public int star;             // 星星数量
    }


    public class UIHandbook : DlgBase
    {
        public TabBtn TabBtn; 

        public UICircularScrollView listClerkView;
        public UICircularScrollView listMenuView;
        public UICircularScrollView listCollectionView;
        public UICircularScrollView listCustomerView;

        /// <summary>
        /// Show lists for each tab. Each is replaced whenever its tab is selected and is read by
        /// both the refresh and click callbacks with index - 1.
        /// </summary>
        List<ShowData>
            clerkList;
        List<ShowData>
            menuList;
        List<ShowData>
            collectionList;
        List<CustomerShowData>
            customerList;

        // 奖励列表配置表数量
        int clerkCount;
        /// <summary>
        /// These counts are read once in Awake and used as the upper bound for SelectIndex when
        /// stepping between entries. They are not refreshed when a tab reloads its list.
        /// </summary>
        int menuCount;
        int collectionCount;
        int customerCount;

        protected override void Awake()
        {
            // These four subscriptions must match the four Off calls in OnDestroy, or the handlers
            // would keep firing after the dialog is gone.
            EventCenter.On<int>(EventType.UIBTN_NEXT_CLERK_HANDBOOK, OnBtnNextClerk);
            EventCenter.On<int>(EventType.UIBTN_NEXT_MENU_HANDBOOK, OnBtnNextMenu);
            EventCenter.On<int>(EventType.UIBTN_NEXT_COLLECTION_HANDBOOK, OnBtnNextCollection);
            EventCenter.On<int>(EventType.UIBTN_NEXT_CUSTOMER_HANDBOOK, OnBtnNextCustomer);


            // 页签列表
            TabBtn.Init(onBtnClick);
            

            listClerkView.Init(OnRefreshClerk, OnClickClerk);
            listMenuView.Init(OnRefreshMenu, OnClickMenu);
            listCollectionView.Init(OnRefreshCollection, OnClickCollection);
            listCustomerView.Init(OnRefreshCustomer, OnClickCustomer);

            listClerkView.m_Row = 4;
            listCustomerView.m_Row = 4;
            listMenuView.m_Row = 3;
            listCollectionView.m_Row = 3;

            // Dragging stays off until StartEnd turns it back on for all four views.
            listClerkView.dragEnable(false);
            listMenuView.dragEnable(false);
            listCollectionView.dragEnable(false);
            listCustomerView.dragEnable(false);


            // 设置描述框
            Button btnDesc = FindComp<Button>("imgDesc", "btnDesc");
            btnDesc.onClick.AddListener(OnBtnDesc);


            // GetClerkLvCount(0) supplies the clerk bound; the other three bounds come from
            // controller count properties.
            clerkCount = ControlBase<ClerkCtrl>.GetIntance().GetClerkLvCount(0);
            menuCount = ControlBase<MenuCtrl>.GetIntance().MenuCount;
            collectionCount = ControlBase<BagCtrl>.GetIntance().CollectCount;
            customerCount = ControlBase<CustomerCtrl>.GetIntance().CustomerCount;
        }

        protected override void Start()
        {
            base.Start();

            // Only the clerk tab is filled on start; the other tabs load when they are selected.
            onBtnClick(0);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventCenter.Off<int>(EventType.UIBTN_NEXT_CLERK_HANDBOOK, OnBtnNextClerk);
            EventCenter.Off<int>(EventType.UIBTN_NEXT_MENU_HANDBOOK, OnBtnNextMenu);
            EventCenter.Off<int>(EventType.UIBTN_NEXT_COLLECTION_HANDBOOK, OnBtnNextCollection);
            EventCenter.Off<int>(EventType.UIBTN_NEXT_CUSTOMER_HANDBOOK, OnBtnNextCustomer);
        }

        protected override void StartEnd()
        {
            base.StartEnd();

            listClerkView.dragEnable(true);
            listMenuView.dragEnable(true);
            listCollectionView.dragEnable(true);
            listCustomerView.dragEnable(true);
        }


        // 按钮类型连接
        void onBtnClick(int index)
        {
            // Indexes 0 to 3 select the clerk, dish, collection and customer tabs; any other index
            // falls back to the clerk tab.
            switch (index)
            {
                case 0:
                    InitClerk();
                    break;
                case 1:
                    InitMenu();
                    break;
                case 2:
                    InitCollection();
                    break;
                case 3:
                    InitCustomer();
                    break;
                default:
                    InitClerk();
                    break;
            }
        }

        #region 小二图鉴

        void InitClerk()
        {
            // The list is fetched again each time the tab is chosen, so unlock changes show up
            // when switching back.
            clerkList = ControlBase<ClerkCtrl>.GetIntance().GetClerkShowList();

            listClerkView.ShowList(clerkList.Count);
        }

        void OnRefreshClerk(GameObject cell, int index)
        {
            NodeClerk showClerk = FindComp<NodeClerk>(cell, "NodeClerk");
            ShowData data = clerkList[index - 1];
            showClerk.SetClerkInfo(data.id);
            // Grayed when isLock is 0, so clerks not yet obtained still appear, but dimmed.
            showClerk.Gray(data.isLock == 0);
        }

        void OnClickClerk(GameObject cell, int index)
        {
            ShowData data = clerkList[index - 1];

            // A clerk not yet obtained opens the imgDesc panel with fixed not-obtained text
            // instead of UIHandbookInfo. OnBtnDesc hides the panel again.
            if (data.isLock == 0)
            {
                FindObj("imgDesc").SetActive(true);
                Text txtDesc = FindComp<Text>("imgDesc", "txtDesc");
                var cData = GetConfigData("data_clerk", data.id);
                txtDesc.text = "未获得";
                return;
            }

            UIMgr.PopupUI("UIHandbookInfo", data.id);
        }

        #endregion


        #region 菜肴图鉴

        void InitMenu()
        {
            menuList = ControlBase<MenuCtrl>.GetIntance().GetMenuShowList();
            listMenuView.ShowList(menuList.Count);
        }

        void OnRefreshMenu(GameObject cell, int index)
        {
            NodeFood node = FindComp<NodeFood>(cell, "NodeFood");
            ShowData data = menuList[index - 1];

            // Dishes not yet obtained are filled through SetConfigFoodInfo and the others through
            // SetFoodInfo. The icon is grayed only for the first group.
            if (data.isLock == 0)
                node.SetConfigFoodInfo(data.id);
            else
                node.SetFoodInfo(data.id);


            Image icon = FindComp<Image>(node.gameObject , "imgIcon");
            if (data.isLock == 0)
                Common.GrayImage2(icon, true);
            else
                Common.GrayImage2(icon, false);
        }

        void OnClickMenu(GameObject cell, int index)
        {
            ShowData data = menuList[index - 1];

            // A dish not yet obtained shows its data_menu find_desc as a hint on how to get it.
            if (data.isLock == 0)
            {
                FindObj("imgDesc").SetActive(true);
                Text txtDesc = FindComp<Text>("imgDesc", "txtDesc");
                var cData = GameMgr.GameDataConfig.getConfigData("data_menu", data.id);
                txtDesc.text = "获取途径：" + (string)cData["find_desc"];
                return;
            }

            FoodInfoData initData = new FoodInfoData();
            initData.foodId = data.id;
            initData.showType = DlgShowType.HANDBOOK;

            UIMgr.PopupUI("UIFood", initData);
        }

        #endregion


        #region 珍藏图鉴

        void InitCollection()
        {
            collectionList = ControlBase<BagCtrl>.GetIntance().GetCollectionShowList();
            listCollectionView.ShowList(collectionList.Count);
        }

        void OnRefreshCollection(GameObject cell, int index)
        {
            Image imgHead = FindComp<Image>(cell, "imgHead");
            Text txtName = FindComp<Text>(cell, "txtName");
            GameObject imgSelect = FindObj(cell, "imgSelect");

            ShowData data = collectionList[index - 1];
            // The sprite name is ItemIcon- plus the configured icon field. SetNativeSize then
            // sizes the image to that sprite.
            var cfgData = GameMgr.GameDataConfig.getConfigData("data_collection", data.id);

            imgHead.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)cfgData["icon"]);
            imgHead.SetNativeSize();

            txtName.text = (string)cfgData["name"];

            if (data.isLock == 0)
                Common.GrayImage2(imgHead, true);
            else
                Common.GrayImage2(imgHead, false);
        }

        void OnClickCollection(GameObject cell, int index)
        {
            ShowData data = collectionList[index - 1];

            if (data.isLock == 0)
            {
                FindObj("imgDesc").SetActive(true);
                Text txtDesc = FindComp<Text>("imgDesc", "txtDesc");
                var cData = GameMgr.GameDataConfig.getConfigData("data_collection", data.id);
                // The hint joins the entry's customer and desc2 fields from data_collection.
                txtDesc.text = "完成祈愿：" + (string)cData["customer"] + " ------ " + (string)cData["desc2"];
                return;
            }

            // UICollection receives a two-item list: the collection id, then the constant 2.
            // OnBtnNextCollection builds the same list.
            List<int> list = new List<int>();
            list.Add(data.id);
            list.Add(2);

            UIMgr.PopupUI("UICollection", list);
        }

        #endregion

        #region 贵客图鉴

        void InitCustomer()
        {
            customerList = 
                ControlBase<CustomerCtrl>.GetIntance().GetShowList();

            // Sorts by bLock descending, then like descending, then customerId ascending. For
            // example, A (bLock 1, like 5, id 3), B (bLock 1, like 5, id 1) and C (bLock 0, like
            // 9) end up in the order B, A, C.
            customerList.Sort(delegate (CustomerShowData a, CustomerShowData b) {
                if (a.bLock != b.bLock)
                {
                    return b.bLock - a.bLock;
                }
                else
                {
                    if (a.like == b.like)
                        return a.customerId - b.customerId;

                    return b.like - a.like;
                }
            });

            // ShowList gets the count of the sorted list, so cell index i shows customerList[i -
            // 1].
            listCustomerView.ShowList(customerList.Count);
        }

        void OnRefreshCustomer(GameObject cell, int index)
        {
            int customerId = customerList[index - 1].customerId;

            GameObject node = FindObj(cell, "nodeShow");
            Text txtName = FindComp<Text>(node, "txtName");
            Image imgRole = FindComp<Image>(node, "imgRole");
            Text txtLv = FindComp<Text>(node, "txtLv");

            Dictionary<string, JsonData> data =
                GameMgr.GameDataConfig.getConfigData("data_customer", customerId);

            txtName.text = (string)data["name"];
            imgRole.sprite = Common.GetCustomerRoleSpr((string)data["res_name"]);
            imgRole.transform.localScale = new Vector3(1f, 1f, 1f);
            imgRole.SetNativeSize();

               
            // bLock 0 grays the portrait and blanks the like text. Otherwise the role gets its
            // configured color and the current like value from CustomerCtrl.
            if (customerList[index - 1].bLock == 0)
            {
                Common.GrayImage2(imgRole, true);

                txtLv.text = "";
            }
            else
            {
                Common.SetImageMatColor(imgRole, (int)data["color"]);

                int like = 
                    ControlBase<CustomerCtrl>.GetIntance().GetCustomerInfo(customerId).like;

                string str = like.ToString();

                txtLv.text = str;
            }

        }

        void OnClickCustomer(GameObject cell, int index)
        {
            CustomerShowData data = customerList[index - 1];

            // A customer not yet obtained opens imgDesc with the fixed not-obtained text;
            // otherwise UIHandCustomer opens with the customer id.
            if (data.bLock == 0)
            {
                FindObj("imgDesc").SetActive(true);
                Text txtDesc = FindComp<Text>("imgDesc", "txtDesc");
                GetConfigData("data_customer", data.customerId);
                txtDesc.text = "未获得";
                return;
            }

            UIMgr.PopupUI("UIHandCustomer", data.customerId);
        }

        #endregion

        #region 其他

        void OnBtnDesc()
        {
            // Hides the hint panel opened by any click on an entry not yet obtained.
            FindObj("imgDesc").SetActive(false);
        }

        void OnBtnNextCustomer(int n)
        {
            // The step is refused when it would leave 1..customerCount, so SelectIndex never moves
            // out of range. For example, at index 1 with n = -1 the result is 0 and the method
            // returns; at index customerCount with n = +1 it returns too.
            if ((listCustomerView.SelectIndex + n <= 0) ||
                (listCustomerView.SelectIndex + n > customerCount))
                return;

            // After the move, the range is checked again before the list is read at SelectIndex -
            // 1.
            listCustomerView.SelectIndex += n;
            if ((listCustomerView.SelectIndex < 1) ||
                (listCustomerView.SelectIndex > customerCount))
                return;

            // The neighbour's id comes from customerList in its sorted order, so stepping follows
            // the order shown in the grid.
            int val = customerList[listCustomerView.SelectIndex - 1].customerId;
            UIMgr.PopupUI("UIHandCustomer", val);
        }

        void OnBtnNextClerk(int n)
        {
            // The same bounded step as OnBtnNextCustomer, limited by clerkCount, after which
            // UIHandbookInfo is reopened with the neighbouring clerk id.
            if ((listClerkView.SelectIndex + n <= 0) ||
                (listClerkView.SelectIndex + n > clerkCount))
                return;

            listClerkView.SelectIndex += n;
            if ((listClerkView.SelectIndex < 1) ||
                (listClerkView.SelectIndex > clerkCount))
                return;

            int val = clerkList[listClerkView.SelectIndex - 1].id;
            UIMgr.PopupUI("UIHandbookInfo", val);
        }

        void OnBtnNextMenu(int n)
        {
            if ((listMenuView.SelectIndex + n <= 0) ||
                (listMenuView.SelectIndex + n > menuCount))
                return;

            listMenuView.SelectIndex += n;
            if ((listMenuView.SelectIndex < 1) ||
                (listMenuView.SelectIndex > menuCount))
                return;

            FoodInfoData initData = new FoodInfoData();
            initData.foodId = menuList[listMenuView.SelectIndex - 1].id;
            initData.showType = DlgShowType.HANDBOOK;

            UIMgr.PopupUI("UIFood", initData);

            // Unlike the clerk and customer handlers, the dish and collection handlers also scroll
            // their view to the new SelectIndex after opening the dialog.
            listMenuView.SetToPageIndex(listMenuView.SelectIndex);
        }

        void OnBtnNextCollection(int n)
        {
            // Limited by collectionCount; opens UICollection with the same two-item list that
            // OnClickCollection builds.
            if ((listCollectionView.SelectIndex + n <= 0) ||
                (listCollectionView.SelectIndex + n > collectionCount))
                return;

            listCollectionView.SelectIndex += n;
            if ((listCollectionView.SelectIndex < 1) ||
                (listCollectionView.SelectIndex > collectionCount))
                return;

            int val = collectionList[listCollectionView.SelectIndex - 1].id;

            List<int> list = new List<int>();
            list.Add(val);
            list.Add(2);

            UIMgr.PopupUI("UICollection", list);

            listCollectionView.SetToPageIndex(listCollectionView.SelectIndex);

        }

        #endregion
    }
}
