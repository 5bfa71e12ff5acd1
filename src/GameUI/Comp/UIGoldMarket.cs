/*
 * Gold market dialog showing remaining and total ad views, the player's gold, a row of milestone
 * reward boxes for total views, and two shelves of market items read from config. Awake wires the
 * ad button and subscribes to ad and gold updates, both of which redraw the counters and boxes
 * through SetBaseInfo; OnDestroy removes the same two subscriptions. Start builds the box row and
 * both shelves once, and after that only SetBaseInfo and RefreshRewardBox change the view.
 * Clicking a box or an item opens a popup through UIMgr with data describing it.
 */
using System.Collections.Generic;
using GameBase;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Control;

namespace GameUI.Comp
{
    public class UIGoldMarket : DlgBase
    {
        public Button btnTv;
        public Text txtTimes;
        public Text txtGold;
        
        public GameObject nodeReward;

        public GameObject nodeMarket1;
        public GameObject nodeMarket2;
        
        /// <summary>
        /// Market item ids in config order; these lists are filled only from Start, and only their
        /// leading entries are displayed.
        /// </summary>
        List<int> market1List; 
        List<int> market2List; 

        protected override void Awake()
        {
            base.Awake();
            btnTv.onClick.AddListener(OnBtnTv);
            
            market1List = new List<int>();
            market2List = new List<int>();
            // Each On here has an Off in OnDestroy with the same type and handler, so a destroyed
            // dialog is not called back.
            EventCenter.On(EventType.ADS_UPDATE, SetBaseInfo);
            EventCenter.On<int>(EventType.GOLD_UPDATE, GoldUpdate);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<int>(EventType.GOLD_UPDATE, GoldUpdate);
            EventCenter.Off(EventType.ADS_UPDATE, SetBaseInfo);
        }

        protected override void Start()
        {
            base.Start();
            SetRewardBox();
            SetBaseInfo();
            SetMarket1();
            SetMarket2();
        }

        /// <summary>
        /// The new gold value is ignored; SetBaseInfo rereads everything from the controllers.
        /// </summary>
        private void GoldUpdate(int gold)
        {
            SetBaseInfo();
        }
        
        void SetBaseInfo()
        {
            txtTimes.text = HeroMarketCtrl.GetIntance().GetLeftWatchTimes().ToString();
            txtGold.text = PlayerCtrl.GetIntance().GetBaseInfo().gold.ToString();
            SetTotalTimesReward();
        }

        //观看广告次数奖励
        void SetTotalTimesReward()
        {
            Text txtTimes = FindComp<Text>(nodeReward, "txtTimes");
            int totalTimes = HeroMarketCtrl.GetIntance().GetTotalWatchTimes();
            txtTimes.text = totalTimes.ToString();
            // The bar is scaled to 20 views: 10 views gives 0.5, and with a 0..1 slider 20 or more
            // fills it, matching the box positions set in SetRewardBox.
            FindComp<Slider>(nodeReward, "Slider").value = totalTimes / 20f; //百分比
            RefreshRewardBox();
        }

        void RefreshRewardBox()
        {
            int totalTimes = HeroMarketCtrl.GetIntance().GetTotalWatchTimes();
            Dictionary<int, Dictionary<string, JsonData>> timesRewardConfig = GetConfig("data_watch_times_reward");
            int index = 1;
            // Boxes are matched to config entries by enumeration order, so the nth entry drives
            // the object named "box"+n, and the prefab needs a box for every entry.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in timesRewardConfig)
            {
                int needTimes = (int)item.Value["times"];
                Image img = FindComp<Image>(nodeReward,"box"+index);
                // Three states: below the needed count the box is grayed with the BoxReward1
                // sprite; reached and claimed it shows BoxReward3 in colour; reached but unclaimed
                // it shows BoxReward1 in colour.
                if (totalTimes < needTimes)
                {
                    Common.GrayObj(img.gameObject,true);
                    img.sprite = GetUISpr("UIPublic-BoxReward1");
                }
                else
                {
                    if (HeroMarketCtrl.GetIntance().IsTimesRewardGet(item.Key))
                    {
                        img.sprite = GetUISpr("UIPublic-BoxReward3");
                        Common.GrayObj(img.gameObject,false);
                    }
                    else
                    {
                        Common.GrayObj(img.gameObject,false);
                        img.sprite = GetUISpr("UIPublic-BoxReward1");
                    }
                }
                index++;
            }
        }

        void SetRewardBox()
        {
            Dictionary<int, Dictionary<string, JsonData>> timesRewardConfig = GetConfig("data_watch_times_reward");
            int index = 1;
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in timesRewardConfig)
            {
                int needTimes = (int)item.Value["times"];
                Button btnBox = FindComp<Button>(nodeReward,"box"+index); 
                // Places each box along a 500-unit bar centred on 0 using x =
                // needTimes/20*500-250, so 5 views sits at -125 and 20 at 250.
                btnBox.transform.localPosition = new Vector3(needTimes/20f * 500f - 250f,0,0);
                FindComp<Text>(btnBox.gameObject,"txtValue").text = needTimes.ToString();
                int id = (int) item.Value["id"];
                // id is a fresh local on each pass, so each listener keeps its own id;
                // SetRewardBox is called only from Start, and calling it again would stack a
                // second listener on every box.
                btnBox.onClick.AddListener(() =>
                {
                    OnBtnGetReward(id);
                });
                index++;
            }
        }

        void OnBtnGetReward(int id)
        {
            int totalTimes = HeroMarketCtrl.GetIntance().GetTotalWatchTimes();
            Dictionary<string,JsonData> config = GetConfigData("data_watch_times_reward", id);

            bool isGet = HeroMarketCtrl.GetIntance().IsTimesRewardGet(id);
            
            BoxReawrdData data = new BoxReawrdData();
            data.title = "累计奖励";
            data.tipContent = "";
            data.rewardList = new List<int>();
            data.rewardList.Add((int)config["reward"]);
            data.id = id;
            // Only a reached and unclaimed milestone gets GOLD_MARKET_REWARD; every other case
            // opens the same popup with NONE.
            if (totalTimes < (int)config["times"])
            {
                data.type = BoxRewardDataType.NONE;
            }
            else
            {
                if (isGet)
                {
                    data.type = BoxRewardDataType.NONE;
                }
                else
                {
                    data.type = BoxRewardDataType.GOLD_MARKET_REWARD;
                }
            }
            
            UIMgr.PopupUI("UIBoxReward", data);
        }

        void SetMarket1()
        {
            Dictionary<string, JsonData> config = GetConfigData("data_market_gold", 1);
            // item_list needs at least two ids, because the loop below reads market1List[0] and
            // [1] for item1 and item2.
            for (int i = 0; i < config["item_list"].Count; i++)
            {
                market1List.Add((int)config["item_list"][i]);
            }

            for (int i = 1; i <= 2; i++)
            {
                GameObject cell = FindObj(nodeMarket1, "item" + i);
                RefreshMarketBox(cell, market1List[i-1]);
            }
        }
        
        void SetMarket2()
        {
            Dictionary<string, JsonData> config = GetConfigData("data_market_gold", 2);
            for (int i = 0; i < config["item_list"].Count; i++)
            {
                market2List.Add((int)config["item_list"][i]);
            }

            // Shows the first three ids of item_list in item1 to item3; with fewer than three ids
            // the list indexing throws.
            for (int i = 1; i <= 3;i++)
            {
                GameObject cell = FindObj(nodeMarket2, "item"+i);
                RefreshMarketBox(cell, market2List[i-1]);
            }
        }

        void RefreshMarketBox(GameObject cell,int id)
        {
            Dictionary<string, JsonData> config = GetConfigData("data_market",id);
            NodeBagItem item = FindComp<NodeBagItem>(cell);
            int rewardId = (int) config["reward_list"];
            item.SetMarketInfo(id);
            // The price comes from the cost_gold field of the data_market row, and the cell's
            // click is routed to OnBtnBox.
            item.SetPrice((int)config["cost_gold"]);
            item.SetClickAct(OnBtnBox);
        }
        
        void OnBtnBox(int id)
        {
            ExchangeData data = new ExchangeData();
            data.marketId = id;
            // The clicked market id, type 2 and count 1 are handed to UIItemExchange as they
            // stand.
            data.type = 2;
            data.count = 1;
            UIMgr.PopupUI("UIItemExchange",data);
        }

        void OnBtnTv()
        {
            // The counters here refresh only through the ADS_UPDATE subscription, not as a direct
            // result of this click.
            HeroMarketCtrl.GetIntance().ShowAds();
        }
    }
}
