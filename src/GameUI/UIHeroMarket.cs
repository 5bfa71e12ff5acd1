/*
 * Several dialog and overlay components for the game's UI: a hero market that lists recruitable
 * clerks and refreshes them with coins or refresh items, a server-backed clear-record history
 * list, confirm dialogs for buying and for using bag items, a full-screen mask, a loading screen,
 * a login panel and a dice-number prompt. Most classes derive from DlgBase: they register
 * EventCenter handlers in Awake and remove them in OnDestroy, read their parameters from initData
 * in Start, and reach game state through ControlBase<T>.GetIntance() singletons. Controllers
 * change state, and the views redraw when the matching events come back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using GameMgr;
using GameBase;
using GameUI.Comp;
using Control;
using LitJson;
using GameMap;
using GameNetCenter.LocalDataType;
using DG.Tweening;

namespace GameUI
{
    /// <summary>
    /// Keeps listHero (clerk ids from HeroMarketCtrl) and the prefab slots listHeroObj in step by
    /// index. The whole view is rebuilt whenever HERO_MARKET_UPDATE fires. A single slot is redrawn
    /// after a hire, using the index saved in pos.
    /// </summary>
    public class UIHeroMarket : DlgBase
    {
        public Button btnRefreshCion;
        public Button btnFree;

        public Text txtCion;
        public Text txtGold;
        public Text txtRefreshCion;
        public Text txtRefreshGold;
        public GameObject nodeRate;
        public GameObject nodeHero;
        public GameObject nodeHeroCell;

        public List<GameObject> listHeroObj;

        /// <summary>
        /// Clerk ids indexed the same way as listHeroObj and the scene figures "hero0", "hero1" and
        /// so on.
        /// </summary>
        private List<int> listHero;

        /// <summary>
        /// Slot index of the last clerk opened in the info popup. OnRefreshHeroSta redraws only
        /// this slot.
        /// </summary>
        int pos = 0;

        protected override void Awake()
        {
            // Item-count changes only update the refresh-ticket counter. MONEY_UPDATE passes the
            // new coin amount straight into the label.
            EventCenter.On<int>(EventType.ITEM_COUNT_UPDATE, OnUpdateItem);
            EventCenter.On<int>(EventType.MONEY_UPDATE, OnUpdateCion);
            EventCenter.On(EventType.HERO_MARKET_UPDATE, OnRefreshHero);
            EventCenter.On(EventType.HERO_BUY_CLERK, OnRefreshHeroSta);
            btnRefreshCion.onClick.AddListener(OnBtnCionRefresh);
            btnFree.onClick.AddListener(OnBtnFree);
            InitBtn();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            EventCenter.Off<int>(EventType.ITEM_COUNT_UPDATE, OnUpdateItem);
            EventCenter.Off(EventType.HERO_MARKET_UPDATE, OnRefreshHero);
            EventCenter.Off<int>(EventType.MONEY_UPDATE, OnUpdateCion);
            EventCenter.Off(EventType.HERO_BUY_CLERK, OnRefreshHeroSta);
        }

        protected override void Start()
        {
            InitHero();
            var baseInfo = ControlBase<PlayerCtrl>.GetIntance().GetBaseInfo();
            // The id argument is ignored by OnUpdateItem, so 0 only triggers a read of the refresh
            // item count.
            OnUpdateItem(0);
            OnUpdateCion(baseInfo.cion);
            SetMarketRate();
        }

        void InitBtn()
        {
            for (int i = 0; i < listHeroObj.Count; i++)
            {
                var btn = listHeroObj[i].GetComponent<Button>();
                // Copies the loop variable so each click handler keeps its own slot number,
                // instead of sharing the final value of i.
                var index = i;
                btn.onClick.AddListener(delegate ()
                {
                    OnBtnHero(index);
                });
            }
        }
        /// <summary>
        /// Resets the controller's watch counter and then fetches the list for the current time.
        /// listHero must hold at least listHeroObj.Count ids, or the indexing below throws.
        /// </summary>
        void InitHero()
        {
            var now = TimeMgr.GetIntance().NowMilliseconds();
            ControlBase<HeroMarketCtrl>.GetIntance().ResetWatchTimes();
            listHero = ControlBase<HeroMarketCtrl>.GetIntance().GetHeroList(now);
            for (int i = 0; i < listHeroObj.Count; i++)
            {
                SetHeroInfo(listHero[i], listHeroObj[i]);
            }
            SetRefreshCost();
            SetSceneHero();
        }
        void SetHeroInfo(int id, GameObject root)
        {
            var node = this.FindComp<NodeClerk>(root,"NodeClerk");
            var cfg = GameMgr.GameDataConfig.getConfigData("data_clerk", id);
            node.SetClerkInfo(id);
            var txtHave = FindObj(root, "txtHave");
            var clerkInfo = ControlBase<ClerkCtrl>.GetIntance().GetClerkInfo(id);
            // The "owned" marker shows when a clerk record exists and its status is anything but
            // FIRE, the same test OnBtnHero uses to block a second hire.
            txtHave.SetActive(clerkInfo != null && clerkInfo.sta != GameBase.Type.ClerkWorkStatus.FIRE);

            var nodePrice = FindObj(root, "nodePrice");
            var txtValue = this.FindComp<Text>(nodePrice, "txtValue");
            var heroCfg = DlgBase.GetConfigData("data_hero_market", id);
            // Price comes from the data_hero_market row keyed by clerk id, while the portrait uses
            // data_clerk.
            txtValue.text = ((int)heroCfg["cost"]).ToString();
        }
        void OnBtnHero(int index)
        {
            var heroId = listHero[index];
            var clerk = ControlBase<ClerkCtrl>.GetIntance().GetClerkInfo(heroId);
            // A clerk that is hired and not fired gets a tip and no popup. A fired clerk can be
            // hired again.
            if(clerk != null && clerk.sta != GameBase.Type.ClerkWorkStatus.FIRE)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "已招揽，不可再次招募");
                return;
            }
            var data = new ClerkInfoData();
            data.clerkId = heroId;
            data.type = DlgShowType.SHOP;
            UIMgr.PopupUI("UIClerkInfo",data);
            // Set after opening the popup, but before any HERO_BUY_CLERK can arrive, so the hire
            // refresh targets this slot.
            this.pos = index;
        }
        void OnRefreshHero()
        {
            InitHero();
        }
        void OnUpdateItem(int id)
        {
            int gold = ControlBase<BagCtrl>.GetIntance().GetItemCount(Constant.REFRESH_ITEM_ID);
            txtGold.text = gold.ToString();
        }
        void OnUpdateCion(int cion)
        {
            txtCion.text = cion.ToString();
        }

        void SetRefreshCost()
        {
            // The coin cost comes from HeroMarketCtrl and can vary. The ticket cost is the global
            // "refresh_cost" value, shown with a leading "*", for example "*2".
            int cion = ControlBase<HeroMarketCtrl>.GetIntance().GetRefreshCost() ;
            txtRefreshCion.text = cion.ToString();
            int gold = Common.GetGlobalValue("refresh_cost");
            txtRefreshGold.text = "*" + gold;
        }
        void OnBtnCionRefresh()
        {
            int cost = ControlBase<HeroMarketCtrl>.GetIntance().GetRefreshCost();
            // Only checks the player's coins against the current cost. The refresh itself, mode 1,
            // and any charge happen in HeroMarketCtrl. The list redraws only when
            // HERO_MARKET_UPDATE comes back.
            if(ControlBase<PlayerCtrl>.GetIntance().GetBaseInfo().cion >= cost)
            {
                var now = TimeMgr.GetIntance().NowMilliseconds();
                ControlBase<HeroMarketCtrl>.GetIntance().RefreshHeroList(now,1);
            }
            else
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
            }
        }
        /// <summary>
        /// Shows each star level's chance as weight × 100 / total weight, rounded to two decimals.
        /// With weights [[1,600],[2,300],[3,100]] the sum is 1000, and star 2 shows 300×100/1000 =
        /// "30%". Labels are found as "txtRate" plus the config key, so each key in
        /// data_hero_market_rate needs a matching text node.
        /// </summary>
        void SetMarketRate()
        {
            var fcfg = DlgBase.GetConfig("data_hero_market_rate");
            var lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            var weight = ControlBase<HeroMarketCtrl>.GetIntance().GetWeight();
            int sum = 0;
            weight.ForEach(data =>
            {
                sum += data[1];
            });
            foreach (var item in fcfg)
            {
                var cfgWeight = GetWeight(item.Key);
                double res = cfgWeight * 100f;

                var node = this.FindComp<Text>(nodeRate, "txtRate" + item.Key);
                node.text = Math.Round(res / sum, 2) + "%";
            }

            // Looks up the [star, weight] pair by star. A star missing from the table returns
            // 1000, and that value is not part of sum.
            int GetWeight(int star) {
                for (int i = 0; i < weight.Count; i++)
                {
                    if (weight[i][0] == star)
                    {
                        return weight[i][1];
                    }
                }
                return 1000;
            }
        }

        /// <summary>
        /// Reuses child "hero{i}" under nodeHero if it exists, and otherwise clones nodeHeroCell at
        /// scale 1.5 with no rotation. Only indices 0 to 2 get fixed positions, so any further
        /// figure keeps the position it has.
        /// </summary>
        void SetSceneHero()
        {
            for (int i = 0; i < listHero.Count; i++)
            {
                GameObject heroNode = null;
                var tran = nodeHero.transform.Find("hero"+i);
                if(tran == null)
                {
                    heroNode = GameObject.Instantiate(nodeHeroCell);
                    heroNode.transform.SetParent(nodeHero.transform);
                    heroNode.transform.localScale = Vector3.one * 1.5f;
                    heroNode.transform.localEulerAngles = Vector3.zero;
                    heroNode.transform.name = "hero" + i;
                }
                else
                {
                    heroNode = tran.gameObject;
                }
                if(i == 0)
                {
                    heroNode.transform.localPosition = new Vector3(-130, 50, 0);
                }
                else if(i == 1)
                {
                    heroNode.transform.localPosition = new Vector3(0, -50, 0);
                }
                else if(i == 2)
                {
                    heroNode.transform.localPosition = new Vector3(130, 40, 0);
                }
                var ani = FindObj(heroNode, "imgHero").GetComponent<RoleAni>();
                ani.SetClerkInfo(listHero[i]);
            }
        }
        void OnBtnFree()
        {
            int cost = Common.GetGlobalValue("refresh_cost");
            // Compares the bag count of REFRESH_ITEM_ID with the global "refresh_cost". It asks
            // the controller for refresh mode 2, not the coin mode 1.
            if(ControlBase<BagCtrl>.GetIntance().GetItemCount(Constant.REFRESH_ITEM_ID) >= cost)
            {
                var now = TimeMgr.GetIntance().NowMilliseconds();
                ControlBase<HeroMarketCtrl>.GetIntance().RefreshHeroList(now,2);
            }
            else
            {
                EventCenter.Send<string>(EventType.UI_TIP, "刷新券不足");
            }
        }
        void OnRefreshHeroSta()
        {
            SetHeroInfo(listHero[pos], listHeroObj[pos]);
        }

        private class TimeInfo
        {
            public double time = 0;
            public int clerkId = 0;
            public Text txtTime;
        }
    }


    /// <summary>
    /// Asks the server for the clear-record list once the dialog has started and fills a recycled
    /// scroll view from the reply. Clearing asks for confirmation, then empties the list both
    /// locally and on the server.
    /// </summary>
    public class UIHistoryRecord : DlgBase
    {
        public CircularScrollView.UICircularScrollView listRecordView;
        public GameObject imgEmpty;
        public Button btnClear;

        private ClearRecordData clearRecord;
        protected override void Awake()
        {
            btnClear.onClick.AddListener(OnBtnClear);
            listRecordView.Init(RefreshList);
            // Registered in Awake, before StartEnd sends the request, so the reply cannot arrive
            // unheard. Once means only the first reply is handled.
            GameNetCenter.NetEventCenter.Once<string>(GameNetCenter.MSG_PROTO.SERVER_CLEAR_RECORD_LIST,OnGetList);
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            GameNetCenter.NetMgr.GetIntance().sendMsg(GameNetCenter.MSG_PROTO.CLIENT_GET_CLEAR_RECORD_LIST, "");
        }

        void OnGetList(string data)
        {
            // The reply is a JSON string mapped with LitJson. The empty image shows when the list
            // has no entries.
            this.clearRecord = JsonMapper.ToObject<ClearRecordData>(data);
            listRecordView.ShowList(clearRecord.list.Count);
            imgEmpty.gameObject.SetActive(clearRecord.list.Count == 0);
        }

        void RefreshList(UnityEngine.GameObject cell,int index)
        {
            var txtRank = this.FindComp<Text>(cell,"txtRank");
            var txtScore = this.FindComp<Text>(cell, "txtScore");
            var txtName = this.FindComp<Text>(cell, "txtName");
            // The scroll view passes 1-based indices, so entry index−1 is shown.
            var clearInfo = clearRecord.list[index - 1];
            txtRank.text = clearInfo.rank.ToString();
            txtName.text = clearInfo.name;
            txtScore.text = clearInfo.score.ToString();
            var btnStory = this.FindComp<Button>(cell,"btnStory");
            // Cells are recycled, so old listeners are removed before binding this row's index.
            // Without this, one click would open several stories.
            btnStory.onClick.RemoveAllListeners();
            btnStory.onClick.AddListener(()=>{
                OnBtnStory(index);
            });
        }

        void OnBtnStory(int index)
        {
            var data = clearRecord.list[index-1];
            UIMgr.PopupUI("UIRecordStory",data);
        }

        void OnBtnClear()
        {
            TipData data = new TipData();
            data.content = "是否清空所有记录？";
            data.title = "提示";
            data.cancelStr = "取消";
            data.sureStr = "确认";
            data.sureAction = SureDel;
            UIMgr.PopupUI("Tip", data);
        }

        /// <summary>
        /// Sends the delete request and clears the local list at once, without waiting for a server
        /// reply.
        /// </summary>
        void SureDel()
        {
            GameNetCenter.NetMgr.GetIntance().sendMsg(GameNetCenter.MSG_PROTO.CLIENT_DEL_CLEAR_RECORD_LIST, "");
            this.clearRecord = new ClearRecordData();
            listRecordView.ShowList(clearRecord.list.Count);
            imgEmpty.gameObject.SetActive(clearRecord.list.Count == 0);
        }

    }

    /// <summary>
    /// Passed as initData to UIItemExchange. marketId is a data_market row, and type 1 selects the
    /// coin price and purchase, while any other value selects the gold one.
    /// </summary>
    public class ExchangeData
    {
        public int marketId;
        public int count;
        public int type;
    }

    public class UIItemExchange:DlgBase
    {
        public Button btnSure;

        ExchangeData exchangeData;
        protected override void Start()
        {
            base.Start();
            this.btnSure.onClick.AddListener(OnBtnBuy);
            // initData must be an ExchangeData, or the cast throws.
            this.exchangeData = (ExchangeData)this.initData;
            SetBaseInfo();
        }

        void SetBaseInfo()
        {
            var imgIcon = this.FindComp<Image>("imgIcon");
            var txtName = this.FindComp<Text>("txtName");
            var txtCost = this.FindComp<Text>(  "txtCost");
            var marketCfg = DlgBase.GetConfigData("data_market",exchangeData.marketId);
            // The market row's reward_list value is used as a single data_reward id for both the
            // name and the icon.
            var rewardCfg = DlgBase.GetConfigData("data_reward",(int)marketCfg["reward_list"]);
            txtName.text = (string)rewardCfg["name"];
            imgIcon.sprite = Common.GetRewardItemIcon((int)marketCfg["reward_list"]);
            if(exchangeData.type == 1)
            {

                txtCost.text = ((int)marketCfg["cost"]).ToString();
            }
            else
            {
                txtCost.text = ((int)marketCfg["cost_gold"]).ToString();
            }
        }

        void OnBtnBuy()
        {
            if(exchangeData.type == 1)
            {
                ControlBase<MarketCtrl>.GetIntance().BuyMarketItem( exchangeData.marketId);
            }
            else
            {
                 ControlBase<MarketCtrl>.GetIntance().BuyGoldMarketItem( exchangeData.marketId);
            }
            // Closes straight after sending the purchase, whatever the result.
            OnBtnClose();
        }
    }

    /// <summary>
    /// Lists bag items of one type and uses the tapped one on a target, baseId. For MENU use the
    /// list is ranked by the menu's fit_high and fit_low lists. It redraws on item-count and table
    /// updates.
    /// </summary>
    public class UIItemUse:DlgBase
    {

        public CircularScrollView.UICircularScrollView listItem;
        public UnityEngine.UI.Text txtDesc;

        /// <summary>
        /// Each entry is an int array: [0] item id, [1] count shown in the cell, [2] rank that
        /// SortItem writes, [3] secondary sort key.
        /// </summary>
        List<int[]> idList;
        GameBase.Type.ItemUseType useType;
        GameBase.Type.ItemType itemType;
        int baseId = 0;

        protected override void Awake()
        {
            base.Awake();
            this.listItem.Init(this.OnRefreshCell,this.OnSelectCell);
            // Set after Init, so the view lays out four per row.
            this.listItem.m_Row = 4;
            EventCenter.On<int>(EventType.ITEM_COUNT_UPDATE,OnItemUpdate);
            EventCenter.On(EventType.TABLE_UPDATE,OnTableUpdate);
        }
        protected override void OnDestroy()
        {
            EventCenter.Off<int>(EventType.ITEM_COUNT_UPDATE,OnItemUpdate);
            EventCenter.Off(EventType.TABLE_UPDATE,OnTableUpdate);
            base.OnDestroy();
        }

        protected override void Start()
        {
            // Dragging is off while the list is first built and turned back on in StartEnd.
            listItem.dragEnable(false);
            base.Start();
            // initData must be a List<int> of [baseId, ItemUseType, ItemType], in that order.
            var param = (List<int>)this.initData;
            baseId = param[0];
            this.useType = (GameBase.Type.ItemUseType)param[1];
            this.itemType = (GameBase.Type.ItemType)param[2];
            idList = ControlBase<BagCtrl>.GetIntance().GetBagIdList(this.itemType);
            if(useType == GameBase.Type.ItemUseType.MENU)
            {
                SortItem();
            }
            listItem.ShowList(this.idList.Count);

            SetNodeShow();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listItem.dragEnable(true);
        }

        void OnItemUpdate(int itemId)
        {
            idList = ControlBase<BagCtrl>.GetIntance().GetBagIdList(this.itemType);
            if(useType == GameBase.Type.ItemUseType.MENU)
            {
                SortItem();
            }
            this.listItem.ShowList(this.idList.Count);
        }

        /// <summary>
        /// Gives rank 2 to items in fit_high and rank 1 to items in fit_low. Items in neither list
        /// keep their current [2] value.
        /// </summary>
        void SortItem()
        {
            var cfg = DlgBase.GetConfigData("data_menu",baseId);
            foreach (var item in this.idList)
            {
                for (int i = 0; i < cfg["fit_high"].Count; i++)
                {
                    if((int)cfg["fit_high"][i] == item[0])
                    {
                        item[2] = 2;
                        break;
                    }
                }
                // Runs after the fit_high check, so an id in both lists ends with rank 1.
                for (int i = 0; i < cfg["fit_low"].Count; i++)
                {
                    if((int)cfg["fit_low"][i] == item[0])
                    {
                        item[2] = 1;
                        break;
                    }
                }
            }
            // Sorts by rank descending, then [3] descending, then id ascending. For [5,1,2,10] and
            // [3,1,1,20], rank 2 beats 1, so id 5 comes first. If both have rank 2, the larger [3]
            // wins, and then the lower id.
            this.idList.Sort((int[] a,int[] b)=>{
                if(a[2] != b[2] )
                {
                    return b[2] - a[2];
                }
                else if(b[3] != a[3])
                {
                    return b[3] - a[3];
                }
                else
                {
                    return a[0] - b[0];
                }
               
            });
        }

        void OnRefreshCell(GameObject cell, int index)
        {
            UnityEngine.UI.Text txtCount = this.FindComp<UnityEngine.UI.Text>(cell , "txtCount"); 
            UnityEngine.UI.Text txtName = this.FindComp<UnityEngine.UI.Text>(cell , "txtName"); 
            var imgIcon = this.FindComp<Image>(cell, "imgIcon"); 
            var txtIncome= this.FindComp<Text>(cell, "txtIncome"); 

            var id = idList[index - 1][0];
            var itemCfg = DlgBase.GetConfigData("data_item", id);
            txtCount.text = idList[index - 1][1].ToString();
            txtName.text = (string)itemCfg["name"];
            imgIcon.sprite = DlgBase.GetUISpr("ItemIcon-" + (string)itemCfg["icon"]); 
            imgIcon.SetNativeSize();
            // Income is the second value of the first effect_value pair in the item config,
            // prefixed with "+".
            txtIncome.text = "+" + (int)itemCfg["effect_value"][0][1];
        }

        /// <summary>
        /// Uses one item per tap and plays a sound. The dialog stays open, and the list redraws
        /// through ITEM_COUNT_UPDATE.
        /// </summary>
        void OnSelectCell(GameObject cell, int index)
        {
            var itemId = idList[index - 1][0];
            ControlBase<BagCtrl>.GetIntance().UseBagItem(itemId, useType, this.baseId);
            AudioMgr.GetIntance().playSound(AudioSoundType.SCORE);
        }

        void OnBtnClick()
        {
            // SelectIndex is 1-based. Values outside 1 to idList.Count do nothing.
            if(listItem.SelectIndex < 1)
            {
                return;
            }
            if(listItem.SelectIndex > idList.Count)
            {
                return;
            }
            var itemId = idList[listItem.SelectIndex - 1][0];
            ControlBase<BagCtrl>.GetIntance().UseBagItem(itemId, useType, this.baseId);
            OnBtnClose();
        }

        void SetNodeShow()
        {
            var imgKindIcon = this.FindComp<Image>("nodeShow","imgIcon");
            var txtName = this.FindComp<Text>("nodeShow","txtName");
            var txtSeatValue = this.FindComp<Text>("nodeSeatIncome","txtValue");
            var txtValueAdd = this.FindComp<Text>("nodeSeatIncome","txtValueAdd");
            var tableInfo = ControlBase<TableCtrl>.GetIntance().GetTableInfo(baseId);
            var resId = tableInfo.res_id;
            var cfg = DlgBase.GetConfigData("data_map_res_lv", resId);
            var seatPrice = ControlBase<TableCtrl>.GetIntance().GetTableSeatPrice( baseId);
            txtSeatValue.text = ((int)cfg["customer_cost"]).ToString();
            // Shows the gain of the current seat price over the base customer_cost. With 120 and
            // 100 the label reads "+20". Zero or a negative difference leaves it blank.
            int add = (seatPrice - (int)cfg["customer_cost"]);
            if(add > 0)
                txtValueAdd.text = "+"+add;
            else
                txtValueAdd.text = "";
            txtName.text = (string)cfg["name"];
            imgKindIcon.sprite = Common.GetTableSpr((string)cfg["table_name"]);
            imgKindIcon.SetNativeSize();
            imgKindIcon.transform.localScale = Vector3.one * 0.6f;
        }

        void OnTableUpdate()
        {
            SetNodeShow();
        }
    }

    /// <summary>
    /// A global full-screen mask reached through a static instance that the most recently woken
    /// component sets. bgImg and this GameObject are shown and hidden together.
    /// </summary>
    public class UILayerMask : MonoBehaviour
    {
        public Image bgImg;
        public DG.Tweening.Tweener tween;
        public static UILayerMask _intance;
        public static UILayerMask GetIntance()
        {
            return _intance;
        }
        void Awake()
        {
            _intance = this;
        }
        void Update()
        {
            
        }
        /// <summary>
        /// Finishes any running fade first, so it does not keep changing the image after it is
        /// shown again.
        /// </summary>
        public void ShowBg(string bg)
        {
            if(this.tween != null)
            {
                this.tween.Complete();
            }
            bgImg.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        public void HideBg()
        {
            if(this.tween != null)
            {
                this.tween.Complete();
            }
           bgImg.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Resets alpha to 1, then fades to 0.3 over 1.5 seconds with an InExpo ease. CompleteTween
        /// hides the mask when the fade ends.
        /// </summary>
        public void HideBg(float time)
        {
            var r = this.bgImg.color.r;
            var g = this.bgImg.color.g;
            var b = this.bgImg.color.b;
            bgImg.color = new Color(r,g,b,1);
            tween = this.bgImg.DOFade(0.3f,1.5f).SetEase(DG.Tweening.Ease.InExpo);
            tween.OnComplete(this.CompleteTween);
        }
        public void CompleteTween()
        {
            this.tween = null;
            bgImg.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loading screen whose progress bar runs on elapsed time, while a chain of asset bundle loads
    /// runs in the background. end is set when the last bundle finishes. When the bar reaches 1,
    /// endLoad decides the first screen and closes the dialog.
    /// </summary>
    public class UILoad : DlgBase
    {
        public Slider proSlider;
        DateTime startTime;

       private int time = 2000;
       bool isLoad = true;

        /// <summary>
        /// end marks that the final bundle has loaded. sec2 marks the second phase, where the bar
        /// waits at 0.9 for end.
        /// </summary>
        bool end;
        bool sec2;
        protected override void Awake()
        {
            startTime = DateTime.Now;
            proSlider.value = 0;
        }

        /// <summary>
        /// Phase one fills over 2000 ms, so 1000 ms gives 0.5. Past 0.9 (about 1800 ms), if loading
        /// is still running, the bar holds at 0.9, switches to phase two and restarts the clock. If
        /// loading is already done, it just clamps to 1.
        /// </summary>
        protected override void Update()
        {
            if(isLoad)
            {
                double pro = 0;
                if(sec2)
                {
                    if(!end)
                    {
                        return;
                    }
                    else
                    {
                        // In phase two, elapsed time since the switch is added to 0.9. After end,
                        // any wait of 200 ms or more pushes it past 1, where it is clamped.
                        pro = ( float)(DateTime.Now - startTime).TotalMilliseconds/2000 + 0.9f;
                        pro = pro > 1 ? 1 : pro;
                    }
                }
                else
                {
                    pro = (float)(DateTime.Now - startTime).TotalMilliseconds/2000;
                    if(pro > 0.9f )
                    {
                        if(!end)
                        {
                            pro = 0.9f;
                            this.sec2 = true;
                            this.startTime = DateTime.Now;
                        }
                        else
                        {
                            pro = pro > 1 ? 1 : pro;
                        }
                    }
                }
                proSlider.value = (float)pro;
                if(pro >= 1)
                {
                    isLoad = false;
                }
            }
            else
            {
                // Once isLoad is cleared, this branch calls Invoke for endLoad with a 0.1 second
                // delay.
                Invoke("endLoad",0.1f);
            }
            
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void Start()
        {
            // The bundle chain starts only when LOAD_MSG_BACK fires, and only once.
            EventCenter.Once( EventType.LOAD_MSG_BACK,LoadRes);
            InitControlData();
            var parent = this.transform.parent as RectTransform;
            var self = this.GetComponent<RectTransform>();
            // Stretches this RectTransform to the parent's full height from the top and full width
            // from the left. The parent must be a RectTransform, or parent is null here.
            self.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top,0,parent.rect.height);
            self.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left,0,parent.rect.width);
        }
        /// <summary>
        /// Loads mainlayer.ui, then layout.ui, then mapscene.unity3d, each callback starting the
        /// next. The bundle arguments are not used.
        /// </summary>
        void LoadRes()
        {
            GameConfig.state = GameConfig.GameState.MAIN;
            GameMgr.AssertLoader.LoadAssetBundleAsync("mainlayer.ui", LoadMainUI);
        }
        void LoadMainUI(AssetBundle bundle)
        {
            GameMgr.AssertLoader.LoadAssetBundleAsync( "layout.ui", OnLoadMainEnd);
        }
        void OnLoadMainEnd(AssetBundle bundle)
        {
            GameMgr.AssertLoader.LoadAssetBundleAsync( "mapscene.unity3d", OnLoadMapEnd);
        }
        /// <summary>
        /// When task 103 is complete, the main UI and map open here. Either way end is set, which
        /// lets the progress bar finish.
        /// </summary>
        void OnLoadMapEnd(AssetBundle bundle)
        {
            if(ControlBase<TaskCtrl>.GetIntance().IsComplete(103))
            {
                UIMgr.openView("UIMainLayer", "打开 main");
                GameMap.MapMain.GetIntance().OpenMainMap();
            }
            end = true;
        }

        /// <summary>
        /// When task 103 is not complete, the start background opens instead and task 101 is added.
        /// </summary>
        void endLoad()
        {
         
            if(!ControlBase<TaskCtrl>.GetIntance().IsComplete(103))
            {
                UIMgr.OpenUI("UIStartBg",null);
                ControlBase<TaskCtrl>.GetIntance().AddTask(101);
            }
            OnBtnClose();
        }

        void InitControlData()
        {
            //将本地的记录数据存起来
               ControlBase<RecordDataCtrl>.GetIntance().InitFuncRecordData();
        }
    }


    public class UILogin : DlgBase
    {
        public Button btnOk;
        public Button btnClose;
        public Image[] imgList;
        GameNetCenter.LocalUserData sql;
        protected override void Start()
        {
            btnOk.onClick.AddListener(onBtnOk);
            base.Start();
            var v = btnOk.gameObject.GetComponent<Image>().sprite;
        }

        protected override void Update()
        {
        }
        /// <summary>
        /// Destroy in Unity takes effect at the end of the frame, so the LOGIN_START event below is
        /// still sent.
        /// </summary>
        void onBtnOk()
        {
    
            GameObject.Destroy(gameObject);
            EventCenter.Send(EventType.LOGIN_START);
        }
    }


    /// <summary>
    /// Prompts for a number for the gold dice item and passes it to the caller's callback. initData
    /// must be a LuckDiceData.
    /// </summary>
    public class UILuckDice : DlgBase
    {
        public InputField inputText;
        System.Action<int> sureBack;

        protected override void Awake()
        {
            var btn = this.FindComp<Button>("btnSure");
            btn.onClick.AddListener(OnBtnSure);
            var itemCfg = GetConfigData("data_item", Constant.GOLD_DICE_ID);
            var txtName = this.FindComp<Text>("txtName");
            txtName.text = (string)itemCfg["name"];
        }

        protected override void Start()
        {
            base.Start();
            var data = (LuckDiceData)initData;
            this.sureBack =  data.sureAction;
        }

        void OnBtnSure()
        {
            if(inputText.text != "")
            {
                int num;
                // Accepts whole numbers 1 to 6 only. "7", "0" or "abc" shows a range tip and
                // leaves the dialog open. "4" calls the callback with 4 and closes. Empty input
                // does nothing.
                if(!int.TryParse(inputText.text, out num) || num <= 0 || num > 6)
                {
                    EventCenter.Send<string>(EventType.UI_TIP,"超出范围，请重新输入");
                    return;
                }
                sureBack?.Invoke(num);
                OnBtnClose();
            }
        }
    }

    /// <summary>
    /// Carries the callback that UILuckDice invokes with the accepted number.
    /// </summary>
    public class LuckDiceData
    {
        public System.Action<int> sureAction;
    }
}
