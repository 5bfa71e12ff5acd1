/*
 * Runs a clerk management dialog with five scrolling lists: a sortable grid of free clerks, three
 * rows of post slots (chef, waiter, purchase), a sort menu and a team-buff list. Awake wires the
 * lists, buttons and EventCenter handlers, and Start calls Refresh, which loads the free clerks
 * and the three slot lists from ClerkCtrl and then builds the buff list. Clicking a free clerk or
 * an occupied slot opens the floating button panel nodeBtn, whose buttons ask ClerkCtrl to assign
 * or remove a clerk. The view changes only when ClerkCtrl events call back into Refresh or
 * OnWorkStaUpdate. The fields showFree, nodeShowType, nodeShowPos and posIndex record which panel
 * was opened last, and the info popup and next/previous paging read them. Buff progress counts the
 * clerks sitting in slots, so the slot lists must be loaded before any buff data is computed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using Control;
using GameNetCenter.LocalDataType;
using GameBase.Type;
using LitJson;
using GameMgr;
using CircularScrollView;
using GameUI.Comp;
namespace GameUI
{
    /// <summary>
    /// Every cell callback registered in Awake gets a 1-based index, so each one reads its backing
    /// list at index - 1.
    /// </summary>
    public class UIClerkMgr : DlgBase
    {
        public UICircularScrollView listClerk;
        public UICircularScrollView listChefView;
        public UICircularScrollView listWaiterView;
        public UICircularScrollView listPurchageView;
        public UICircularScrollView listSortView;
        public GameObject nodeBtn;
        public GameObject nodeSort;
        public Button btnToChef;
        public Button btnToWaiter;
        public Button btnToPurchase;
        public Button btnInfo;
        public Button btnFree;
        public Button btnSort;
        public Button btnChef;
        public Button btnWaiter;
        public Button btnPurchase;

        public Text txtEmpty;

        public GameObject nodeBuff;
        public UICircularScrollView listBuffView;


        /// <summary>
        /// Selects the sort key from 1 to 6. It also indexes sortTypeList as sortType - 1, so it
        /// must stay within the list's range. The default 1 sorts by star.
        /// </summary>
        private int sortType = 1;
        /// <summary>
        /// True when the last panel was opened from the free grid, false when it came from a post
        /// slot; OnBtnNext uses it to choose which list to page through.
        /// </summary>
        private bool showFree = true;
        private bool showBuff;

        /// <summary>
        /// Stays null until the first ShowBuffList, which builds it; later calls only recompute the
        /// entries already in it.
        /// </summary>
        private List<ShowBuffData> buffDataList;

        /// <summary>
        /// Free clerks in display order; ResortView reorders it in place, and grid cell i shows
        /// clerkList[i - 1].
        /// </summary>
        private List<ClerkShowDataList> clerkList;
        private List<SortTypeData> sortTypeList;

        /// <summary>
        /// Flattened slot position across chefList, then waiterList, then purchaseList, for the
        /// slot last opened or paged to; OnBtnNext steps from it and NextShow decodes it.
        /// </summary>
        private int posIndex;

        /// <summary>
        /// NONE means the panel belongs to the free grid. Otherwise it is the post type of the
        /// clicked slot, and nodeShowPos is that slot's pos, which OnBtnFree passes to
        /// RemovePosCherk.
        /// </summary>
        private ClerkPostType nodeShowType;
        private int nodeShowPos;

        private long t1;
        private long t2;

        private int proId;

        /// <summary>
        /// Slot rows from ClerkCtrl. In each entry, bLock marks a locked slot, id is the clerk in
        /// it (0 when empty) and pos is the slot key used with ClerkCtrl. Init* methods replace
        /// these lists, and RefreshWaiterView rewrites their ids in place.
        /// </summary>
        private List<LockTypePosInfo> chefList;
        private List<LockTypePosInfo> waiterList;
        private List<LockTypePosInfo> purchaseList;

        Dictionary<GameObject, bool> m_IsBtnAddedListener = new Dictionary<GameObject, bool>();
        private UnityEngine.Color normalColor = new Color32(190, 190, 190, 255);

        protected override void Awake()
        {
            // Each list gets its cell refresh and click callbacks before any ShowList call;
            // Refresh and InitSort rely on this order.
            listClerk.Init(onRefreshCell, onClickCell);
            listClerk.m_Row = 4;
            listChefView.Init(RefreshChefList, OnClickChef);
            listWaiterView.Init(RefreshWaiterList, OnClickWaiter);
            listPurchageView.Init(RefreshPurchase, OnClickPurchase);
            listSortView.Init(RefreshSortView, OnClickSort);
            listBuffView.Init(RefreshBuffView, OnClickBuff);

            // The slot rows and the sort menu start with dragging off. OnBtnSort turns dragging on
            // for the sort menu when it opens.
            listChefView.dragEnable(false);
            listWaiterView.dragEnable(false);
            listPurchageView.dragEnable(false);
            listSortView.dragEnable(false);


            // The overlay roots are themselves buttons, so a tap anywhere outside the inner
            // buttons closes the overlay.
            nodeBtn.GetComponent<Button>().onClick.AddListener(HideBtnList);
            nodeSort.GetComponent<Button>().onClick.AddListener(HideSortList);

            btnToChef.onClick.AddListener(OnBtnToChef);
            btnToWaiter.onClick.AddListener(OnBtnToWaiter);
            btnToPurchase.onClick.AddListener(OnBtnToPurchase);
            btnInfo.onClick.AddListener(ShowClerkInfo);
            btnSort.onClick.AddListener(OnBtnSort);
            btnChef.onClick.AddListener(OnBtnChef);
            btnWaiter.onClick.AddListener(OnBtnWaiter);
            btnPurchase.onClick.AddListener(OnBtnPurchase);
            btnFree.onClick.AddListener(OnBtnFree);


            // A slot change or a fire triggers a full Refresh, because slot locks and the free
            // list may both change. Work-state changes and level-ups take the lighter
            // OnWorkStaUpdate path.
            EventCenter.On<int>(EventType.CLERK_POS_UPDATE, OnClekUpdate);
            EventCenter.On<int>(EventType.CLERK_FIRE, OnClekUpdate);
            EventCenter.On<int>(EventType.CLERK_WORK_UPDATE, OnWorkStaUpdate);

            EventCenter.On<int>(EventType.UIBTN_NEXT_CLERK, OnBtnNext);
            EventCenter.On(EventType.CLERK_LV_UP, OnClerkLvUp);

            // Must run before Start's Refresh, because ResortView reads sortTypeList[sortType -
            // 1].
            InitSort();

            // The background's close action goes through OnBtnQuit, so ClerkCheck can block
            // closing from there too.
            FindObj("UIBg").GetComponent<UIBgdlg>().closeAct = OnBtnQuit;
        }

        /// <summary>
        /// Removes every handler added in Awake, with the same event type and signature. Any new
        /// EventCenter.On added in Awake needs a matching Off here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<int>(EventType.UIBTN_NEXT_CLERK, OnBtnNext);
            EventCenter.Off<int>(EventType.CLERK_POS_UPDATE, OnClekUpdate);
            EventCenter.Off<int>(EventType.CLERK_FIRE, OnClekUpdate);
            EventCenter.Off<int>(EventType.CLERK_WORK_UPDATE, OnWorkStaUpdate);
            EventCenter.Off(EventType.CLERK_LV_UP, OnClerkLvUp);
        }

        protected override void Start()
        {
            base.Start();
            Refresh();
        }

        /// <summary>
        /// Rebuilds the whole dialog: closes both overlays, reloads and re-sorts the free clerks,
        /// resets the grid selection to the first cell, reloads all three slot rows and then the
        /// buffs.
        /// </summary>
        private void Refresh()
        {
            HideBtnList();
            HideSortList();

            // Registers the CLERK_MGR_SHOW task with TaskCtrl, but only once the clerk-management
            // function is open.
            if (FuncCtrl.GetIntance().IsFuncOpen(FuncType.CLERK_MGR, false))
            {
                TaskCtrl.GetIntance().AddTask(Constant.CLERK_MGR_SHOW);
            }

            // The buff panel is visible only while the CLERK_BOOK function is open.
            nodeBuff.gameObject.SetActive(FuncCtrl.GetIntance().IsFuncOpen(FuncType.CLERK_BOOK, false));

            clerkList = ClerkCtrl.GetIntance().GetAllFreeDataList();
            ResortView();
            listClerk.SelectIndex = 1;

            // These three calls must come before ShowBuffList, because TeamBuffOpenCheck scans
            // chefList, waiterList and purchaseList.
            InitChefList();
            InitPurchaseList();
            InitWaiterList();
            ShowBuffList();
        }

        /// <summary>
        /// Sorts clerkList by the key chosen by sortType, redraws the grid, toggles the empty-state
        /// text and puts the current sort name on the sort button.
        /// </summary>
        private void ResortView()
        {
            clerkList.Sort(delegate (ClerkShowDataList a, ClerkShowDataList b)
            {
                // Sort types 1 to 5 order by their key descending. For example, with sortType 2
                // and speeds a=5, b=8 the comparer returns 3, so b comes first. Sort type 6 orders
                // by state ascending. Equal keys, and any sortType outside 1 to 6, fall through to
                // id ascending, which keeps the order stable across refreshes.
                if (sortType == 1 && a.star != b.star)
                {
                    return b.star - a.star;
                }
                if (sortType == 2 && a.speed != b.speed)
                {
                    return b.speed - a.speed;
                }
                if (sortType == 3 && a.cook != b.cook)
                {
                    return b.cook - a.cook;
                }
                if (sortType == 4 && a.glam != b.glam)
                {
                    return b.glam - a.glam;
                }
                if (sortType == 5 && a.elo != b.elo)
                {
                    return b.elo - a.elo;
                }
                if (sortType == 6 && a.state != b.state)
                {
                    return a.state - b.state;
                }
                return a.id - b.id;
            });
            listClerk.ShowList(clerkList.Count);
            // The empty hint shows only when no free clerk remains.
            txtEmpty.gameObject.SetActive(clerkList.Count == 0);

            SortTypeData type = sortTypeList[sortType - 1];
            FindComp<Text>(btnSort.gameObject, "Text").text = type.name;
        }

        /// <summary>
        /// The id argument is ignored; any position or fire event reloads everything.
        /// </summary>
        private void OnClekUpdate(int id)
        {
            Refresh();
        }

        /// <summary>
        /// Reloads and re-sorts the free clerks, re-reads which clerk sits in each existing slot
        /// without refetching lock states, then recomputes buff progress. It relies on Refresh
        /// having already built the slot lists and buffDataList.
        /// </summary>
        private void OnWorkStaUpdate(int id)
        {
            clerkList = ClerkCtrl.GetIntance().GetAllFreeDataList();
            ResortView();

            RefreshWaiterView();
            RefreshBuff();
        }

        /// <summary>
        /// Passes 0 because OnWorkStaUpdate does not use its id.
        /// </summary>
        private void OnClerkLvUp()
        {
            OnWorkStaUpdate(0);
        }

        /// <summary>
        /// Fills one free-grid cell: clerk portrait, a highlight when it is the selected cell, the
        /// attribute used by the current sort, and a red marker.
        /// </summary>
        private void onRefreshCell(GameObject cell, int index)
        {
            ClerkShowDataList showData = clerkList[index - 1];

            NodeClerk node_clerk = FindComp<NodeClerk>(cell, "NodeClerk");

            node_clerk.SetClerkInfo(showData.id);

            ClerkData data = ClerkCtrl.GetIntance().GetClerkInfo(clerkList[index - 1].id);

            node_clerk.SetSelect(index == listClerk.SelectIndex);

            // Star and state sorts show no attribute, so the label is cleared with a zero value
            // and an empty name. Sort types 2 to 5 show the clerk's value for the mapped attribute
            // type, labelled with the sort's display name.
            if (sortType == 1 || sortType == 6)
            {
                node_clerk.SetAttrInfo(0, "", 0);
            }
            else
            {
                int type = GetAttrType(sortType);
                int attr = ClerkCtrl.GetIntance().GetAttrValue(data.attrList, type);
                string name = sortTypeList[sortType - 1].name;
                var attrCfg = GameDataConfig.getConfigData("data_dic", type);
                node_clerk.SetAttrInfo(attr, name, (AttrDicType)type);
            }

            GameObject red = FindObj(cell, "red");
            // The red marker appears whenever the clerk's postLv differs from post_lv in the
            // data_clerk_lv row for the clerk's lv.
            Dictionary<string, JsonData> clerkLvCfg = GameDataConfig.getConfigData("data_clerk_lv", data.lv);
            if (data.postLv != (int)clerkLvCfg["post_lv"])
            {
                red.SetActive(true);
            }
            else
            {
                red.SetActive(false);
            }
        }

        /// <summary>
        /// Out-of-range cells are ignored. OnBtnInfo then reads listClerk.SelectIndex, not this
        /// index, to find the clerk.
        /// </summary>
        private void onClickCell(GameObject cell, int index)
        {
            int id = getSelectClerkId(index);
            if (id == 0)
            {
                return;
            }
            OnBtnInfo(cell);
        }

        private int getSelectClerkId(int index)
        {
            // Any index outside 1..clerkList.Count means no selection and returns id 0. Callers
            // treat id 0 as "do nothing".
            if (index < 1 || index > clerkList.Count)
            {
                return 0;
            }
            return clerkList[index - 1].id;
        }

        /// <summary>
        /// Opens the action panel for the selected free clerk. Clerk id 1 gets no panel, just as id
        /// 0 does. The state reset here points later info and paging calls at the free grid.
        /// </summary>
        private void OnBtnInfo(GameObject cell)
        {
            int id = getSelectClerkId(listClerk.SelectIndex);
            if (id == 0)
            {
                return;
            }
            if (id == 1)
            {
                return;
            }
            showFree = true;
            nodeShowType = ClerkPostType.NONE;
            nodeShowPos = 0;
            ShowBtnList(cell);
        }

        /// <summary>
        /// When no post has an unlocked empty slot, the panel is skipped and the clerk info popup
        /// opens directly. Otherwise the panel moves next to the tapped cell, offset +100 on x and
        /// -50 on y in world units. Only the assign buttons whose post has room are shown, and the
        /// free button stays hidden because a free clerk holds no slot.
        /// </summary>
        private void ShowBtnList(GameObject cell)
        {
            bool chef = HasEmptyChefPos();
            bool waiter = HasEmptyWaiterPos();
            bool purchase = HasEmptyPurchasePos();

            if (!chef && !waiter && !purchase)
            {
                ShowClerkInfo();
                return;
            }

            nodeBtn.SetActive(true);
            btnToChef.transform.parent.position = new Vector3(cell.transform.position.x + 100, cell.transform.position.y - 50);
            btnToChef.gameObject.SetActive(chef);
            btnToWaiter.gameObject.SetActive(waiter);
            btnToPurchase.gameObject.SetActive(purchase);
            btnFree.gameObject.SetActive(false);
        }

        /// <summary>
        /// A slot counts as available only when it is unlocked and holds no clerk (id 0).
        /// OnBtnToChef searches with the same rule, so the button's visibility and its action
        /// agree.
        /// </summary>
        private bool HasEmptyChefPos()
        {
            for (int i = 0; i < chefList.Count; ++i)
            {
                if (!chefList[i].bLock && chefList[i].id == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasEmptyWaiterPos()
        {
            for (int i = 0; i < waiterList.Count; ++i)
            {
                if (!waiterList[i].bLock && waiterList[i].id == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasEmptyPurchasePos()
        {
            for (int i = 0; i < purchaseList.Count; ++i)
            {
                if (!purchaseList[i].bLock && purchaseList[i].id == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void HideBtnList()
        {
            nodeBtn.SetActive(false);
        }
        #region info
        /// <summary>
        /// Resolves the clerk to show from the panel's source: the free grid's selected cell, or
        /// the selected cell of the matching slot row read at SelectIndex - 1. It then opens
        /// UIClerk with the list [0, id] and closes the panel. It is also wired to btnInfo.
        /// </summary>
        private void ShowClerkInfo()
        {
            int id = 0;
            if (nodeShowType == ClerkPostType.NONE)
            {
                //空闲里
                id = getSelectClerkId(listClerk.SelectIndex);
            }
            else if (nodeShowType == ClerkPostType.CHEF)
            {
                id = chefList[listChefView.SelectIndex - 1].id;
            }
            else if (nodeShowType == ClerkPostType.WAITER)
            {
                id = waiterList[listWaiterView.SelectIndex - 1].id;
            }
            else if (nodeShowType == ClerkPostType.PURCHASE)
            {
                id = purchaseList[listPurchageView.SelectIndex - 1].id;
            }

            List<int> list = new List<int>();
            list.Add(0);
            list.Add(id);
            UIMgr.PopupUI("UIClerk", list);

            nodeBtn.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Asks ClerkCtrl to place the selected free clerk in the first unlocked empty chef slot,
        /// in list order, then closes the panel. chefList itself is not changed here; the rows
        /// update only through the ClerkCtrl event handlers. OnBtnToWaiter and OnBtnToPurchase do
        /// the same for their posts.
        /// </summary>
        private void OnBtnToChef()
        {
            int id = getSelectClerkId(listClerk.SelectIndex);
            for (int i = 0; i < chefList.Count; ++i)
            {
                if (!chefList[i].bLock && chefList[i].id == 0)
                {
                    ClerkCtrl.GetIntance().SetPosCherk(ClerkPostType.CHEF, chefList[i].pos, id);
                    break;
                }
            }
            nodeBtn.SetActive(false);
        }

        private void OnBtnToWaiter()
        {
            int id = getSelectClerkId(listClerk.SelectIndex);
            for (int i = 0; i < waiterList.Count; ++i)
            {
                if (!waiterList[i].bLock && waiterList[i].id == 0)
                {
                    ClerkCtrl.GetIntance().SetPosCherk(ClerkPostType.WAITER, waiterList[i].pos, id);
                    break;
                }
            }
            nodeBtn.SetActive(false);
        }

        private void OnBtnToPurchase()
        {
            int id = getSelectClerkId(listClerk.SelectIndex);
            for (int i = 0; i < purchaseList.Count; ++i)
            {
                if (!purchaseList[i].bLock && purchaseList[i].id == 0)
                {
                    ClerkCtrl.GetIntance().SetPosCherk(ClerkPostType.PURCHASE, purchaseList[i].pos, id);
                    break;
                }
            }
            nodeBtn.SetActive(false);
        }

        /// <summary>
        /// Pages the info popup by n steps. From the free grid, it moves the grid selection and
        /// shows that clerk, stopping at the lower edge. It skips clerk id 1 by recursing with the
        /// same n: from index 3 with n = 1, if cell 4 holds id 1 the popup shows cell 5. From a
        /// slot, it scans the flattened slot positions from posIndex + n in the direction of n and
        /// opens the first occupied unlocked slot, storing its position in posIndex.
        /// </summary>
        private void OnBtnNext(int n)
        {
            int id;

            if (showFree)
            {
                if (listClerk.SelectIndex + n <= 0)
                {
                    return;
                }
                listClerk.SelectIndex += n;
                id = getSelectClerkId(listClerk.SelectIndex);
                if (id == 0)
                {
                    return;
                }
                if (id == 1)
                {
                    OnBtnNext(n);
                    return;
                }
                List<int> list = new List<int>();
                list.Add(0);
                list.Add(id);
                UIMgr.PopupUI("UIClerk", list);
                // Scrolls the grid so the newly selected cell is in view.
                listClerk.SetToPageIndex(listClerk.SelectIndex);
            }
            else
            {
                int index = posIndex + n;
                int allNum = chefList.Count + waiterList.Count + purchaseList.Count;
                if (index < 0 && index >= allNum)
                {
                    return;
                }
                if (n > 0)
                {
                    for (int i = index; i < allNum; ++i)
                    {
                        if (NextShow(i))
                        {
                            posIndex = i;
                            return;
                        }
                    }
                }
                else
                {
                    for (int i = index; i >= 0; --i)
                    {
                        if (NextShow(i))
                        {
                            posIndex = i;
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Decodes a flattened slot position: [0, chef) is a chef slot, [chef, chef + waiter) a
        /// waiter slot, and the rest up to allNum a purchase slot. For example, with 4 chef, 3
        /// waiter and 2 purchase slots, i = 7 maps to purchaseList[0]. Positions outside the range,
        /// and locked or empty slots, return false and open nothing.
        /// </summary>
        private bool NextShow(int i)
        {
            int allNum = chefList.Count + waiterList.Count + purchaseList.Count;
            int halfNum = chefList.Count + waiterList.Count;
            if (i >= 0 && i < chefList.Count)
            {
                LockTypePosInfo info = chefList[i];
                if (NextShowClerk(info))
                {
                    return true;
                }
            }
            else if (i >= chefList.Count && i < halfNum)
            {
                LockTypePosInfo info = waiterList[i - chefList.Count];
                if (NextShowClerk(info))
                {
                    return true;
                }
            }
            else if (i >= halfNum && i < allNum)
            {
                LockTypePosInfo info = purchaseList[i - halfNum];
                if (NextShowClerk(info))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the UIClerk popup with [0, id] only for an unlocked slot that holds a clerk, and
        /// reports whether it did.
        /// </summary>
        private bool NextShowClerk(LockTypePosInfo info)
        {
            if (!info.bLock && info.id > 0)
            {
                List<int> list = new List<int>();
                list.Add(0);
                list.Add(info.id);
                UIMgr.PopupUI("UIClerk", list);
                return true;
            }
            return false;
        }

        #region type btn

        /// <summary>
        /// Shows a tooltip 200 units above the dialog with type_name and desc from the
        /// data_clerk_type row keyed by the post type. OnBtnChef and OnBtnWaiter differ only in
        /// that key.
        /// </summary>
        private void OnBtnPurchase()
        {
            var cfg = GameDataConfig.getConfigData("data_clerk_type", (int)ClerkPostType.PURCHASE);
            NodeDescTipData data = new NodeDescTipData();
            data.title = (string)cfg["type_name"];
            data.desc = (string)cfg["desc"];
            NodeDescTip.ShowDesc(data, gameObject, new Vector3(0, 200, 0));
        }

        private void OnBtnChef()
        {
            var cfg = GameDataConfig.getConfigData("data_clerk_type", (int)ClerkPostType.CHEF);
            NodeDescTipData data = new NodeDescTipData();
            data.title = (string)cfg["type_name"];
            data.desc = (string)cfg["desc"];
            NodeDescTip.ShowDesc(data, gameObject, new Vector3(0, 200, 0));
        }

        private void OnBtnWaiter()
        {
            var cfg = GameDataConfig.getConfigData("data_clerk_type", (int)ClerkPostType.WAITER);
            NodeDescTipData data = new NodeDescTipData();
            data.title = (string)cfg["type_name"];
            data.desc = (string)cfg["desc"];
            NodeDescTip.ShowDesc(data, gameObject, new Vector3(0, 200, 0));
        }

        /// <summary>
        /// Empties the slot recorded by the last OnClickChef, OnClickWaiter or OnClickPurchase.
        /// btnFree is shown only by ShowBtnList2, so nodeShowType is a post type here.
        /// </summary>
        private void OnBtnFree()
        {
            ClerkCtrl.GetIntance().RemovePosCherk(nodeShowType, nodeShowPos);
            nodeBtn.SetActive(false);
        }

        #endregion
        /// <summary>
        /// Replaces chefList with a fresh list from ClerkCtrl and sizes the chef row to match it.
        /// </summary>
        private void InitChefList()
        {
            chefList = ClerkCtrl.GetIntance().GetClerkPosList(ClerkPostType.CHEF);
            listChefView.ShowList(chefList.Count);
        }

        /// <summary>
        /// Draws a chef slot in one of three states. A locked slot shows imgOff with unlock text
        /// from data_clerk_post. An empty slot shows imgOn. An occupied slot shows mainMenu, filled
        /// by SetCellInfo. The post numbers passed to GetPostLock are 1 for chef, 2 for waiter and
        /// 3 for purchase.
        /// </summary>
        private void RefreshChefList(GameObject cell, int index)
        {
            GameObject imgOff = FindObj(cell, "imgOff");
            GameObject imgOn = FindObj(cell, "imgOn");
            GameObject mainMenu = FindObj(cell, "mainMenu");

            LockTypePosInfo info = chefList[index - 1];
            if (info.bLock)
            {
                imgOff.SetActive(true);
                imgOn.SetActive(false);
                mainMenu.SetActive(false);
                FindComp<Text>(imgOff, "txtLock").text = GetPostLock(1, info.pos);
            }
            else
            {
                if (info.id == 0)
                {
                    imgOff.SetActive(false);
                    imgOn.SetActive(true);
                    mainMenu.SetActive(false);
                }
                else
                {
                    mainMenu.SetActive(true);
                    imgOff.SetActive(false);
                    imgOn.SetActive(false);
                    SetCellInfo(mainMenu, info.id, info.pos, ClerkPostType.CHEF);
                }
            }


        }

        /// <summary>
        /// Only an unlocked slot holding a clerk opens the panel. The click records the post type,
        /// the slot pos and the flattened posIndex, so that OnBtnFree and OnBtnNext work from this
        /// slot.
        /// </summary>
        private void OnClickChef(GameObject cell, int index)
        {
            LockTypePosInfo info = chefList[index - 1];
            if (!info.bLock && info.id > 0)
            {
                showFree = false;
                nodeShowType = ClerkPostType.CHEF;
                nodeShowPos = info.pos;
                posIndex = index - 1;
                ShowBtnList2(cell);
            }
        }

        /// <summary>
        /// Panel layout for an occupied slot: the assign buttons are hidden, only the free button
        /// shows, and the panel sits +50 on x and -150 on y from the cell.
        /// </summary>
        private void ShowBtnList2(GameObject cell)
        {
            nodeBtn.SetActive(true);
            btnToChef.transform.parent.position = new Vector3(cell.transform.position.x + 50, cell.transform.position.y - 150);
            btnToChef.gameObject.SetActive(false);
            btnToWaiter.gameObject.SetActive(false);
            btnToPurchase.gameObject.SetActive(false);
            btnFree.gameObject.SetActive(true);
        }

        /// <summary>
        /// Scans every data_clerk_post row for one whose post and pos both match, and returns its
        /// find_desc. It returns an empty string when no row matches.
        /// </summary>
        private string GetPostLock(int post, int pos)
        {
            var configIntance = GameDataConfig.getConfig("data_clerk_post");
            foreach (var entry in configIntance)
            {
                if (((int)entry.Value["post"]) == post && ((int)entry.Value["pos"] == pos))
                {
                    return (string)entry.Value["find_desc"];
                }
            }
            return "";
        }

        /// <summary>
        /// Updates all three slot rows. It overwrites each entry's clerk id with GetPosCherk for
        /// that slot's pos and redraws each row with UpdateList. Lock flags and row lengths keep
        /// their values from the last Init* call.
        /// </summary>
        private void RefreshWaiterView()
        {
            ClerkCtrl ctrl = ClerkCtrl.GetIntance();
            for (int i = 0; i < chefList.Count; ++i)
            {
                chefList[i].id = ctrl.GetPosCherk(ClerkPostType.CHEF, chefList[i].pos);
            }
            listChefView.UpdateList();

            for (int i = 0; i < waiterList.Count; ++i)
            {
                waiterList[i].id = ctrl.GetPosCherk(ClerkPostType.WAITER, waiterList[i].pos);
            }
            listWaiterView.UpdateList();

            for (int i = 0; i < purchaseList.Count; ++i)
            {
                purchaseList[i].id = ctrl.GetPosCherk(ClerkPostType.PURCHASE, purchaseList[i].pos);
            }
            listPurchageView.UpdateList();
        }
        #region waiter
        /// <summary>
        /// Replaces waiterList with a fresh list from ClerkCtrl and sizes the waiter row; the slot
        /// states are drawn as in RefreshChefList.
        /// </summary>
        private void InitWaiterList()
        {
            waiterList = ClerkCtrl.GetIntance().GetClerkPosList(ClerkPostType.WAITER);
            listWaiterView.ShowList(waiterList.Count);
        }

        private void RefreshWaiterList(GameObject cell, int index)
        {
            GameObject imgOff = FindObj(cell, "imgOff");
            GameObject imgOn = FindObj(cell, "imgOn");
            GameObject mainMenu = FindObj(cell, "mainMenu");

            LockTypePosInfo info = waiterList[index - 1];
            if (info.bLock)
            {
                imgOff.SetActive(true);
                imgOn.SetActive(false);
                mainMenu.SetActive(false);
                FindComp<Text>(imgOff, "txtLock").text = GetPostLock(2, info.pos);
            }
            else
            {
                if (info.id == 0)
                {
                    imgOff.SetActive(false);
                    imgOn.SetActive(true);
                    mainMenu.SetActive(false);
                }
                else
                {
                    mainMenu.SetActive(true);
                    imgOff.SetActive(false);
                    imgOn.SetActive(false);
                    SetCellInfo(mainMenu, info.id, info.pos, ClerkPostType.WAITER);
                }
            }
        }

        /// <summary>
        /// Works as OnClickChef does. posIndex is set to index + 3 for the waiter row.
        /// </summary>
        private void OnClickWaiter(GameObject cell, int index)
        {
            LockTypePosInfo info = waiterList[index - 1];
            if (!info.bLock && info.id > 0)
            {
                showFree = false;
                nodeShowType = ClerkPostType.WAITER;
                nodeShowPos = info.pos;
                posIndex = index + 4 - 1;
                ShowBtnList2(cell);
            }
        }
        #endregion

        #region purchage
        /// <summary>
        /// Replaces purchaseList with a fresh list from ClerkCtrl and sizes the purchase row.
        /// </summary>
        private void InitPurchaseList()
        {
            purchaseList = ClerkCtrl.GetIntance().GetClerkPosList(ClerkPostType.PURCHASE);
            listPurchageView.ShowList(purchaseList.Count);
        }

        private void RefreshPurchase(GameObject cell, int index)
        {
            GameObject imgOff = FindObj(cell, "imgOff");
            GameObject imgOn = FindObj(cell, "imgOn");
            GameObject mainMenu = FindObj(cell, "mainMenu");

            LockTypePosInfo info = purchaseList[index - 1];
            if (info.bLock)
            {
                imgOff.SetActive(true);
                imgOn.SetActive(false);
                mainMenu.SetActive(false);
                FindComp<Text>(imgOff, "txtLock").text = GetPostLock(3, info.pos);
            }
            else
            {
                if (info.id == 0)
                {
                    imgOff.SetActive(false);
                    imgOn.SetActive(true);
                    mainMenu.SetActive(false);
                }
                else
                {
                    var clerkCfg = GameDataConfig.getConfigData("data_clerk", info.id);
                    mainMenu.SetActive(true);
                    imgOff.SetActive(false);
                    imgOn.SetActive(false);
                    SetCellInfo(mainMenu, info.id, info.pos, ClerkPostType.PURCHASE);
                }
            }
        }

        /// <summary>
        /// Works as OnClickChef does. posIndex is set to index + 7 for the purchase row.
        /// </summary>
        private void OnClickPurchase(GameObject cell, int index)
        {
            LockTypePosInfo info = purchaseList[index - 1];
            if (!info.bLock && info.id > 0)
            {
                showFree = false;
                nodeShowType = ClerkPostType.PURCHASE;
                nodeShowPos = info.pos;
                posIndex = index + 8 - 1;
                ShowBtnList2(cell);
            }
        }


        #endregion


        #region headmgr
        /// <summary>
        /// Fills the occupied part of a slot cell with the same portrait, sort-attribute label and
        /// red-marker rule that onRefreshCell uses for free clerks, so changing sortType affects
        /// both kinds of cell.
        /// </summary>
        private void SetCellInfo(GameObject cell, int clerkId, int pos, ClerkPostType postType)
        {
            NodeClerk node_clerk = FindComp<NodeClerk>(cell, "NodeClerk");
            node_clerk.SetClerkInfo(clerkId);

            ClerkData data = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);

            if (sortType == 1 || sortType == 6)
            {
                node_clerk.SetAttrInfo(0, "", 0);
            }
            else
            {
                int type = GetAttrType(sortType);

                var attrCfg = GameDataConfig.getConfigData("data_dic", type);
                string name = sortTypeList[sortType - 1].name;
                int attr = ClerkCtrl.GetIntance().GetAttrValue(data.attrList, type);
                node_clerk.SetAttrInfo(attr, name, (AttrDicType)type);
            }

            GameObject red = FindObj(cell, "red");
            var clerkLvCfg = GameDataConfig.getConfigData("data_clerk_lv", data.lv);
            if (data.postLv != (int)clerkLvCfg["post_lv"])
            {
                red.SetActive(true);
            }
            else
            {
                red.SetActive(false);
            }
        }

        private void OnBtnCellHead(ClerkPostType postType, int pos)
        {
            ClerkCtrl.GetIntance().RemovePosCherk(postType, pos);
        }

        #endregion


        #region sort
        /// <summary>
        /// Maps sort types 2 to 5 to the attribute type ids used by GetAttrValue, the data_dic
        /// config and AttrDicType. Every other sort type maps to 0. Callers only use it for types 2
        /// to 5.
        /// </summary>
        private int GetAttrType(int sortType)
        {
            switch (sortType)
            {
                case 2:
                    //效率
                    return 8;
                case 3:
                    return 10;
                case 4:
                    return 11;
                case 5:
                    return 9;
            }
            return 0;
        }

        /// <summary>
        /// Builds the six sort entries in order so that each entry's type equals its position + 1;
        /// ResortView, onRefreshCell and SetCellInfo index the list by sortType - 1 on that basis.
        /// </summary>
        private void InitSort()
        {
            sortTypeList = new List<SortTypeData>();
            sortTypeList.Add(new SortTypeData(1, "星级"));
            sortTypeList.Add(new SortTypeData(2, "效率"));
            sortTypeList.Add(new SortTypeData(3, "厨艺"));
            sortTypeList.Add(new SortTypeData(4, "魅力"));
            sortTypeList.Add(new SortTypeData(5, "口才"));
            sortTypeList.Add(new SortTypeData(6, "国家"));
            listSortView.ShowList(sortTypeList.Count);
        }

        /// <summary>
        /// Opens the sort menu and redraws it so the highlight follows the current sortType.
        /// </summary>
        private void OnBtnSort()
        {
            nodeSort.SetActive(true);
            listSortView.UpdateList();
            listSortView.dragEnable(true);
        }

        /// <summary>
        /// The entry for the current sort is tinted white and every other entry gray.
        /// </summary>
        private void RefreshSortView(GameObject cell, int index)
        {
            Image b = FindComp<Image>(cell, "imgBg");
            Text t = FindComp<Text>(cell, "txtType");
            SortTypeData data = sortTypeList[index - 1];
            t.text = data.name;
            b.color = sortType == data.type ? Color.white : Color.gray;
        }

        /// <summary>
        /// Choosing the sort that is already active returns early and leaves the menu open. A new
        /// choice closes the menu, re-sorts the free grid and redraws the slot rows, because their
        /// attribute labels also depend on sortType.
        /// </summary>
        private void OnClickSort(GameObject cell, int index)
        {
            SortTypeData data = sortTypeList[index - 1];
            if (data.type == sortType)
            {
                return;
            }
            sortType = data.type;
            nodeSort.SetActive(false);
            ResortView();

            listChefView.UpdateList();
            listWaiterView.UpdateList();
            listPurchageView.UpdateList();
        }

        private void HideSortList()
        {
            nodeSort.SetActive(false);
        }

        #endregion


        #region buff
        /// <summary>
        /// The first call builds buffDataList from config; later calls only recompute progress for
        /// the existing entries.
        /// </summary>
        private void ShowBuffList()
        {
            showBuff = true;
            FindObj(nodeBuff, "buff").SetActive(true);
            if (buffDataList == null)
            {
                InitBuffData();
            }
            else
            {
                RefreshBuff();
            }
        }

        /// <summary>
        /// One row of the buff list. teamBuffId keys data_team_buff, buffId is the tier buff
        /// currently reached (0 when none) and pro is the progress count from TeamBuffOpenCheck.
        /// </summary>
        private class ShowBuffData
        {
            public int teamBuffId;
            public int buffId;
            public int pro;
        }

        /// <summary>
        /// Adds one entry for each data_team_buff row with show == 1 and computes its progress from
        /// the slot lists, so those lists must already be loaded.
        /// </summary>
        private void InitBuffData()
        {
            buffDataList = new List<ShowBuffData>();
            var configIntance = GameDataConfig.getConfig("data_team_buff");
            foreach (var entry in configIntance)
            {
                if ((int)entry.Value["show"] == 1)
                {
                    //store id and count and buff id
                    int count = 0;
                    int buffId = 0;
                    // The ref arguments start at 0 because TeamBuffOpenCheck only adds to count
                    // and only sets buffId when a tier is reached.
                    TeamBuffOpenCheck(entry.Key, ref count, ref buffId);
                    var data = new ShowBuffData();
                    data.teamBuffId = entry.Key;
                    data.buffId = buffId;
                    data.pro = count;

                    buffDataList.Add(data);
                }
            }
            SortBuff();
            listBuffView.ShowList(buffDataList.Count);
        }

        /// <summary>
        /// Recomputes progress and the active tier for each existing entry with fresh zeroed refs,
        /// then re-sorts and re-shows the list. The set of entries is not re-read from config.
        /// </summary>
        private void RefreshBuff()
        {
            for (int i = 0; i < buffDataList.Count; ++i)
            {
                int count = 0;
                int buffId = 0;
                TeamBuffOpenCheck(buffDataList[i].teamBuffId, ref count, ref buffId);
                buffDataList[i].pro = count;
                buffDataList[i].buffId = buffId;
            }
            SortBuff();
            listBuffView.ShowList(buffDataList.Count);
        }

        /// <summary>
        /// Entries with an active tier come before those without. Within either group, higher
        /// progress comes first and teamBuffId breaks ties. In a mixed pair the result is b.buffId
        /// - a.buffId: for a with buffId 5 and b with 0 it returns -5, so a comes first.
        /// </summary>
        private void SortBuff()
        {
            buffDataList.Sort(delegate (ShowBuffData a, ShowBuffData b)
            {
                if (a.buffId > 0 && b.buffId > 0)
                {
                    if (a.pro != b.pro)
                    {
                        return b.pro - a.pro;
                    }
                    return a.teamBuffId - b.teamBuffId;
                }
                else if (a.buffId == 0 && b.buffId == 0)
                {
                    if (a.pro != b.pro)
                    {
                        return b.pro - a.pro;
                    }
                    return a.teamBuffId - b.teamBuffId;
                }
                return b.buffId - a.buffId;
            });
        }

        /// <summary>
        /// Each buff config row is a [threshold, buffId] pair. The progress text joins all
        /// thresholds with "/" and colors green the one whose buffId is active. For example, tiers
        /// [[2,101],[4,102]] with buffId 101 give a green 2 and a white 4. The icon is grayed while
        /// no tier is reached.
        /// </summary>
        private void RefreshBuffView(GameObject cell, int index)
        {
            var txtName = FindComp<Text>(cell, "txtName");
            var icon = FindComp<Image>(cell, "icon");
            var pro = FindComp<Text>(cell, "txtPro");
            var txtCount = FindComp<Text>(cell, "txtCount");

            ShowBuffData info = buffDataList[index - 1];

            var teambuffCfg = GameDataConfig.getConfigData("data_team_buff", info.teamBuffId);
            txtName.text = (string)teambuffCfg["name"];
            txtCount.text = info.pro.ToString();
            icon.sprite = GetUISpr("ItemIcon-" + (string)teambuffCfg["icon"]);
            if (info.buffId == 0)
            {
                GameBase.Common.GrayObj(icon.gameObject, true);
            }
            else
            {
                GameBase.Common.GrayObj(icon.gameObject, false);
            }
            JsonData buffData = teambuffCfg["buff"];
            List<string> tlist = new List<string>();
            int count = 0;
            for (int i = 0; i < buffData.Count; ++i)
            {
                count = (int)buffData[i][0];
                if (info.buffId == (int)buffData[i][1])
                {
                    tlist.Add(GameBase.Common.ColorText("green", count.ToString()));
                }
                else
                {
                    tlist.Add(GameBase.Common.ColorText("white", count.ToString()));
                }
            }
            pro.text = string.Join("/", tlist);
        }

        /// <summary>
        /// Opens UITeamBuffInfo with [teamBuffId, buffId, 1].
        /// </summary>
        private void OnClickBuff(GameObject cell, int index)
        {
            ShowBuffData data = buffDataList[index - 1];
            var clist = new List<int>();
            clist.Add(data.teamBuffId);
            clist.Add(data.buffId);
            clist.Add(1);
            UIMgr.PopupUI("UITeamBuffInfo", clist);
        }

        /// <summary>
        /// Adds the team buff's progress to count and sets buffId to the tier reached. open_type 1
        /// counts the listed clerk ids found in any slot. Types 2 and 3 count occupied slots whose
        /// clerk's config state or sex equals open_condition[0]. Type 4 counts groups whose clerks
        /// are all seated. Every type then picks the highest threshold not above count: with tiers
        /// [[2,101],[4,102]], a count of 3 gives 101 and a count of 1 leaves buffId at 0. Any other
        /// open_type changes nothing.
        /// </summary>
        public void TeamBuffOpenCheck(int teamBuffId, ref int count, ref int buffId)
        {
            var teambuffCfg = GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            JsonData open_condition = teambuffCfg["open_condition"];
            JsonData buffList = teambuffCfg["buff"];
            int type = (int)teambuffCfg["open_type"];
            bool isOpen = false;
            if (type == 1)
            {
                int clerkId = 0;
                for (int i = 0; i < open_condition.Count; ++i)
                {
                    isOpen = false;
                    clerkId = (int)open_condition[i];
                    // A clerk is counted once even if several lists were checked, because the
                    // else-if chain stops at the first match.
                    if (OnWorkClerkIdCheck(chefList, clerkId))
                    {
                        count++;
                    }
                    else if (OnWorkClerkIdCheck(waiterList, clerkId))
                    {
                        count++;
                    }
                    else if (OnWorkClerkIdCheck(purchaseList, clerkId))
                    {
                        count++;
                    }
                }
                int maxIndex = 0;
                for (int i = 0; i < buffList.Count; ++i)
                {
                    if (count >= (int)buffList[i][0] && (int)buffList[i][0] > maxIndex)
                    {
                        maxIndex = (int)buffList[i][0];
                        buffId = (int)buffList[i][1];
                    }
                }
            }
            else if (type == 2)
            {
                int state = (int)open_condition[0];
                OnWorkClerkStateCheck(chefList, state, ref count);
                OnWorkClerkStateCheck(waiterList, state, ref count);
                OnWorkClerkStateCheck(purchaseList, state, ref count);
                int maxIndex = 0;
                for (int i = 0; i < buffList.Count; ++i)
                {
                    if (count >= (int)buffList[i][0] && (int)buffList[i][0] > maxIndex)
                    {
                        maxIndex = (int)buffList[i][0];
                        buffId = (int)buffList[i][1];
                    }
                }
            }
            else if (type == 3)
            {
                int sex = (int)open_condition[0];
                OnWorkClerkSexCheck(chefList, sex, ref count);
                OnWorkClerkSexCheck(waiterList, sex, ref count);
                OnWorkClerkSexCheck(purchaseList, sex, ref count);
                int maxIndex = 0;
                for (int i = 0; i < buffList.Count; ++i)
                {
                    if (count >= (int)buffList[i][0] && (int)buffList[i][0] > maxIndex)
                    {
                        maxIndex = (int)buffList[i][0];
                        buffId = (int)buffList[i][1];
                    }
                }
            }
            else if (type == 4)
            {
                int clerkId = 0;
                for (int i = 0; i < open_condition.Count; ++i)
                {
                    // Inner loop: stops at the first clerk in the group who is not in any slot, so
                    // the group counts only when all of its clerks are seated.
                    for (int j = 0; j < open_condition[i].Count; ++j)
                    {
                        isOpen = false;
                        clerkId = (int)open_condition[i][j];
                        if (OnWorkClerkIdCheck(chefList, clerkId) ||
                            OnWorkClerkIdCheck(waiterList, clerkId) ||
                            OnWorkClerkIdCheck(purchaseList, clerkId))
                        {
                            isOpen = true;
                        }
                        if (!isOpen)
                        {
                            break;
                        }
                    }
                    if (isOpen)
                    {
                        count++;
                    }
                }
                int maxIndex = 0;
                for (int i = 0; i < buffList.Count; ++i)
                {
                    if (count >= (int)buffList[i][0] && (int)buffList[i][0] > maxIndex)
                    {
                        maxIndex = (int)buffList[i][0];
                        buffId = (int)buffList[i][1];
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any slot in the list holds clerkId.
        /// </summary>
        private bool OnWorkClerkIdCheck(List<LockTypePosInfo> posList, int clerkId)
        {
            for (int i = 0; i < posList.Count; ++i)
            {
                if (posList[i].id == clerkId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one to count for each occupied slot whose clerk's data_clerk state equals state.
        /// Empty slots (id 0) are skipped. OnWorkClerkSexCheck does the same with the sex field.
        /// </summary>
        private void OnWorkClerkStateCheck(List<LockTypePosInfo> posList, int state, ref int count)
        {
            for (int i = 0; i < posList.Count; ++i)
            {
                if (posList[i].id > 0)
                {
                    int cur_state = (int)GameDataConfig.getConfigData("data_clerk", posList[i].id)["state"];
                    if (cur_state == state)
                    {
                        count++;
                    }
                }
            }
        }

        private void OnWorkClerkSexCheck(List<LockTypePosInfo> posList, int sex, ref int count)
        {
            for (int i = 0; i < posList.Count; ++i)
            {
                if (posList[i].id > 0)
                {
                    int cur_sex = (int)GameDataConfig.getConfigData("data_clerk", posList[i].id)["sex"];
                    if (cur_sex == sex)
                    {
                        count++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Closes the dialog only when ClerkCheck allows it; this is also the background's close
        /// action.
        /// </summary>
        public void OnBtnQuit()
        {
            if (!ClerkCheck())
            {
                return;
            }
            OnBtnClose();
        }

        /// <summary>
        /// Blocks the side button under the same ClerkCheck rule as closing.
        /// </summary>
        public override void OnBtnSide()
        {
            if (!ClerkCheck())
            {
                return;
            }
            base.OnBtnSide();
        }

        /// <summary>
        /// Once the clerk-management function is open, leaving needs ClerkCtrl.IsChefAndWaiter to
        /// return true. Before that, leaving is always allowed.
        /// </summary>
        private bool ClerkCheck()
        {
            if (FuncCtrl.GetIntance().IsFuncOpen(FuncType.CLERK_MGR, false))
            {
                return ClerkCtrl.GetIntance().IsChefAndWaiter();
            }
            return true;
        }

    }
}
