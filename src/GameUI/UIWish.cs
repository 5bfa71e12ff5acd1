/*
 * Lists pending requests from two sources in one recycled scroll view: stress entries from
 * StressCtrl, followed by wishes from WishCtrl, each tagged with a type in WishListData. InitWish
 * at Start and UpdateWish on every WISH_UPDATE event rebuild wishList and pass its count to the
 * scroll view. The scroll view then calls RefreshList with a 1-based index for each cell it shows.
 * RefreshList hands the cell to RefreshWish or RefreshStress by type, and their help buttons lead
 * back to OnBtnHelp by index. UIWishReward shows a title, tip text and reward list from a
 * WishRewardData passed as initData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using Control;
using CircularScrollView;
using GameMgr;
using LitJson;
using GameMap;
using DG.Tweening;
namespace GameUI
{
    public class UIWish : DlgBase
    {
        public UICircularScrollView wishListView;
        public Text txtNone;
        /// <summary>
        /// One row of the merged list: a source type and an id into that source's table.
        /// </summary>
        public class WishListData
        {
            //1:xinyuan 2:stess
            public int type;
            public int id;
            public WishListData(int type,int id){
                this.type=type;
                this.id=id;
            }
        }

        /// <summary>
        /// Created once in Awake and cleared on each rebuild; its order decides which row each
        /// scroll index shows.
        /// </summary>
        List<WishListData> wishList;
        protected override void Awake()
        {
            // Registers the per-cell fill callback before any ShowList call.
            wishListView.Init(RefreshList);
            EventCenter.On(EventType.WISH_UPDATE, UpdateWish);
            wishList = new List<WishListData>();
        }
        protected override void Start()
        {
            // Dragging stays off between Start and StartEnd.
            wishListView.dragEnable(false);
            base.Start();
            InitWish();
        }

        protected override void StartEnd()
        {
            wishListView.dragEnable(true);
            base.StartEnd();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.WISH_UPDATE, UpdateWish);
        }

        void UpdateWish()
        {
            wishList.Clear();
            List<int> wishIdList = WishCtrl.GetIntance().GetWishIdList();
            //紧急
            List<int> stressIdList = StressCtrl.GetIntance().GetStressList();
            // Stress rows go first. With stresses [s1, s2] and wishes [w1], the list is (2,s1),
            // (2,s2), (1,w1), and index 3 shows w1.
            foreach (int id in stressIdList)
            {
                wishList.Add(new WishListData(2, id));
            }
            foreach (int id in wishIdList)
            {
                wishList.Add(new WishListData(1, id));
            }
            // The empty label shows only when both sources return no ids.
            wishListView.ShowList(wishList.Count);
            txtNone.gameObject.SetActive(wishList.Count == 0);
        }


        /// <summary>
        /// Same rebuild as UpdateWish; called once from Start.
        /// </summary>
        void InitWish()
        {
            wishList.Clear();
            List<int> wishIdList = WishCtrl.GetIntance().GetWishIdList();
            //紧急
            List<int> stressIdList = StressCtrl.GetIntance().GetStressList();
            foreach(int id in stressIdList)
            {
                wishList.Add(new WishListData(2, id));
            }
            foreach(int id in wishIdList)
            {
                wishList.Add(new WishListData(1, id));
            }
            wishListView.ShowList(wishList.Count);
            txtNone.gameObject.SetActive(wishList.Count==0);
        }

        void RefreshList(GameObject cell, int index)
        {
            // Scroll indexes start at 1, so index 1 maps to wishList[0].
            WishListData data = wishList[index - 1];
            // Type 1 is drawn as a wish; any other type is drawn as a stress row.
            if (data.type == 1)
            {
                RefreshWish(cell, index, data.id);
            }
            else
            {
                RefreshStress(cell, index, data.id);
            }
        }

        void RefreshWish(GameObject cell, int index, int id)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtDesc = FindComp<Text>(cell, "txtDesc");
            Text txtTime = FindComp<Text>(cell, "txtTime");
            GameObject nodeCost = FindObj(cell, "txtCost");
            Text txtFinish = FindComp<Text>(cell, "txtFinish");
            Button btnHelp = FindComp<Button>(cell, "btnHelp");
            Slider pro = FindComp<Slider>(cell, "pro");
            // Display-only progress bar that the player cannot drag.
            pro.interactable=false;
            // Cells are recycled, so optional widgets are hidden first and only the current state
            // turns them back on.
            txtFinish.gameObject.SetActive(false);
            btnHelp.gameObject.SetActive(false);
            Dictionary<string, JsonData> dataConfig = GameMgr.GameDataConfig.getConfigData("data_wish_task", id);
            txtName.text = (string)dataConfig["name"];
            txtDesc.text = "";
            if (WishCtrl.GetIntance().IsComplete(id))
            {
                //已完成
                pro.gameObject.SetActive(false);
                nodeCost.gameObject.SetActive(false);
                txtTime.gameObject.SetActive(false);
                txtFinish.gameObject.SetActive(true);
                txtFinish.text = "已完成";
                txtFinish.color = Color.green;
                // This early return skips the icon block below, so a completed wish leaves the
                // head image as it was.
                return;
            }
            else
            {
                WishData stateData = WishCtrl.GetIntance().GetWishData(id);
                
                // State 0 is the not-started case; any other state that is not complete is drawn
                // as in progress.
                if ((int)stateData.state == 0)
                {
                    //未开始
                    pro.gameObject.SetActive(false);
                    nodeCost.gameObject.SetActive(true);
                    FindComp<Text>(nodeCost, "txtValue").text = ((int)dataConfig["cost"]).ToString();
                    btnHelp.gameObject.SetActive(true);
                    // Clearing first stops a recycled cell from piling up listeners and calling
                    // OnBtnHelp once per past refresh.
                    btnHelp.onClick.RemoveAllListeners();
                    btnHelp.onClick.AddListener(
                        ()=>{
                            // Captures the scroll index, not the id; OnBtnHelp looks the row up in
                            // wishList when clicked.
                            OnBtnHelp(index);
                        }
                    );
                    txtTime.gameObject.SetActive(false);
                    FindComp<Text>(btnHelp.gameObject, "Text").text="援助";
                }
                else
                {
                    //已经开始
                    txtTime.gameObject.SetActive(true);
                    pro.gameObject.SetActive(true);
                    nodeCost.gameObject.SetActive(false);
                    // endTime and now are both in milliseconds.
                    double now = TimeMgr.GetIntance().NowMilliseconds();
                    FindComp<Text>(txtTime.gameObject, "txtValue").text = Common.FormatTime4(stateData.endTime-now);
                    // Progress is elapsed time over total time, where total is time × _hourUnit ×
                    // 1000 ms. With a total of 600000 and 150000 ms left, the value is 1 − 0.25 =
                    // 0.75. Past the end the remainder goes negative and gives more than 1, which
                    // the Slider clamps to its maximum.
                    pro.value=1-(float)(stateData.endTime-now)/((float)(long)dataConfig["time"]*(float)GameBase.Constant._hourUnit*1000f);
                }
            }
            //icon
            GameObject imgHead = FindObj(cell, "imgHead");
            Image imgIcon = FindComp<Image>(imgHead,"imgHead");
            // The portrait comes from the customer row named by customer_id in the wish's table
            // entry.
            Dictionary<string, JsonData> data = DlgBase.GetConfigData("data_customer",(int)dataConfig["customer_id"]);
            imgIcon.sprite = Common.GetCustomerRoleSpr((string)data["res_name"]);
            imgIcon.SetNativeSize();
        }

        void RefreshStress(GameObject cell, int index, int id)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtDesc = FindComp<Text>(cell, "txtDesc");
            Text txtTime = FindComp<Text>(cell, "txtTime");
            GameObject nodeCost = FindObj(cell, "txtCost");
            Text txtFinish = FindComp<Text>(cell, "txtFinish");
            Button btnHelp = FindComp<Button>(cell, "btnHelp");
            Slider pro = FindComp<Slider>(cell, "pro");
            pro.interactable=false;
            // Unlike RefreshWish, every optional widget starts hidden here, and each state branch
            // shows only its own.
            pro.gameObject.SetActive(false);
            txtTime.gameObject.SetActive(false);
            nodeCost.gameObject.SetActive(false);
            txtFinish.gameObject.SetActive(false);
            btnHelp.gameObject.SetActive(false);
            Dictionary<string, JsonData> dataConfig = GameMgr.GameDataConfig.getConfigData("data_stress", id);
            txtName.text = (string)dataConfig["name"];
            txtDesc.text = "";
            if (StressCtrl.GetIntance().IsComplete(id))
            {
                //已完成
                txtFinish.gameObject.SetActive(true);
                txtFinish.text = "已完成";
                txtFinish.color = Color.green;
                // Returns before the icon block, as for completed wishes.
                return;
            }
            else
            {
                StressData stateData = StressCtrl.GetIntance().GetStressData(id);
                // Status 0 is the not-started case: it shows the cost and a button that goes
                // through OnBtnHelp.
                if ((int)stateData.sta == 0)
                {
                    //未开始
                    nodeCost.gameObject.SetActive(true);
                    FindComp<Text>(nodeCost, "txtValue").text = ((int)dataConfig["cost"]).ToString();
                    btnHelp.gameObject.SetActive(true);
                    btnHelp.onClick.RemoveAllListeners();
                    btnHelp.onClick.AddListener(
                        ()=>{
                            OnBtnHelp(index);
                        }
                    );
                    FindComp<Text>(btnHelp.gameObject, "Text").text="邀请";
                }
                else
                {
                    // Only START and ENTER get a status label; other non-zero states leave the row
                    // with just its name and icon.
                    if (stateData.sta == StressState.START)
                    {
                        txtFinish.gameObject.SetActive(true);
                        txtFinish.text = "已邀请";
                        txtFinish.color = Color.green;
                    }else if (stateData.sta == StressState.ENTER)
                    {
                        txtFinish.gameObject.SetActive(true);
                        txtFinish.text = "已出现";
                        txtFinish.color = Color.green;
                    }
                }
            }
            //icon
            GameObject imgHead = FindObj(cell, "imgHead");
            Image imgIcon = FindComp<Image>(imgHead, "imgHead");
            // Stress rows take the portrait from role_id rather than customer_id.
            Dictionary<string, JsonData> data = DlgBase.GetConfigData("data_customer",(int)dataConfig["role_id"]);
            imgIcon.sprite = Common.GetCustomerRoleSpr((string)data["res_name"]);
            imgIcon.SetNativeSize();
        }

        void OnBtnHelp(int index)
        {
            // Reads the row at click time, so it reflects the list as rebuilt by the latest
            // UpdateWish.
            WishListData data = wishList[index-1];
            int id = data.id;
            if (data.type == 1)
            {
                int wishId = id;
                // Guard for a completed wish; the click then does nothing.
                if (WishCtrl.GetIntance().GetWishData(wishId).state == WishState.COMPLETE)
                {
                    return;
                }
                // Only one wish may be in progress; if WishCtrl reports one, a tip event is sent
                // and nothing starts.
                if (WishCtrl.GetIntance().HasProWish())
                {
                    EventCenter.Send(EventType.UI_TIP, "已经有正在完成的心愿了呢，别着急，一个一个来吧！");
                    return;
                }
                // On success the list is rebuilt and shown again at once.
                if (WishCtrl.GetIntance().StartWish(wishId))
                {
                    UpdateWish();
                }
            }
            else
            {
                StressData stateData = StressCtrl.GetIntance().GetStressData(id);
                // COMPLETE and END stress entries ignore clicks; any other state opens the
                // UITipWish popup with type 2 and this id.
                if ((int)stateData.sta ==(int)StressState.COMPLETE||(int)stateData.sta ==(int)StressState.END)
                {
                    return;
                }
                TipWishData tipData = new TipWishData();
                tipData.id = id;
                tipData.type = 2;
                UIMgr.PopupUI("UITipWish", tipData);
            }
        }
    }
    /// <summary>
    /// Payload for UIWishReward, passed as its initData.
    /// </summary>
    public class WishRewardData{
        public string title;
        public string tipContent;
        public List<Control.itemReward> rewardList;
    }
    /// <summary>
    /// Reward popup filled once in Start from a WishRewardData; the confirm button closes it.
    /// </summary>
    public class UIWishReward : DlgBase
    {
        public Button btnSure;
        public Text txtTip;
        public Text txtTitle;
        public Comp.RewardList rewardListView;
        WishRewardData rewardData;
        protected override void Awake()
        {
            btnSure.onClick.AddListener(OnBtnClose);
        }

        protected override void Start()
        {
            base.Start();
            // initData must be a WishRewardData; a different type throws here, and a null value
            // fails on the next line.
            rewardData = (WishRewardData)initData;
            rewardListView.InitListView(rewardData.rewardList);
            txtTip.text = rewardData.tipContent;
            txtTitle.text = rewardData.title;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
