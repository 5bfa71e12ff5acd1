/*
 * Shows the goods on sale at one travel stop in a four-row circular list. The stop id arrives as
 * initData in Start. It seeds TravelCtrl's market list and picks the dialog title from
 * data_travel_type. Each cell resolves its good through data_travel_item and data_reward to either
 * a table resource or a normal item, and tapping a cell opens the matching tip popup. After a
 * TRAVEL_BUY event the list is read again from the controller. Destroying the dialog calls
 * UpdatePosDone on TravelCtrl.
 */
using CircularScrollView;
using System;
using System.Collections.Generic;
using GameBase;
using GameMgr;
using GameNetCenter.LocalDataType;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameUI
{
    public class UITravelMarket: DlgBase
    {
        public UICircularScrollView itemListView;

        public Text txtTitle;
        public Text txtNone;
        public Button btnClose;

        private List<MarketDataInfo> itemList;
        private int playId;

        protected override void Awake()
        {
            itemListView.Init(OnRefreshFood, OnClickFood);
            itemListView.m_Row = 4;
            EventCenter.On(EventType.TRAVEL_BUY, OnBuyFood);
            btnClose.onClick.AddListener(OnBtnClose);
        }

        protected override void Start()
        {
            base.Start();
            // initData must hold a boxed int stop id; any other value makes this cast throw.
            playId = (int)initData;
            InitMarket();
            var config= GetConfigData("data_travel_type", playId);
            txtTitle.text= (string)config["name"];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Control.TravelCtrl.GetIntance().UpdatePosDone();
            EventCenter.Off(EventType.TRAVEL_BUY, OnBuyFood);
        }

        void InitMarket()
        {
            var gameTime = GameMap.TimeMgr.GetIntance().GetGameTime();
            // InitMarketList runs before GetMarketList so that the list read next belongs to this
            // playId.
            Control.TravelCtrl.GetIntance().InitMarketList(playId);
            itemList = Control.TravelCtrl.GetIntance().GetMarketList();
            itemListView.ShowList(itemList.Count);
            // txtNone is shown only when the market has no goods.
            txtNone.gameObject.SetActive(itemList.Count==0);
        }

        void OnBuyFood()
        {
            // Unlike InitMarket, this only re-reads the controller's list, so a purchase updates
            // the cells without building the market again.
            itemList = Control.TravelCtrl.GetIntance().GetMarketList();
            itemListView.ShowList(itemList.Count);
            txtNone.gameObject.SetActive(itemList.Count == 0);
        }

        void OnRefreshFood(GameObject cell, int index)
        {
            Text txtTitle = FindComp<Text>(cell, "txtName");
            Image icon = FindComp<Image>(cell, "icon");
            Text txtPrice = FindComp<Text>(cell, "txtPrice");
            GameObject nodeStar = FindObj(cell, "nodeStar");
            Text txtDisc = FindComp<Text>(cell, "imgDisc", "txtDisc");

            var foodId = itemList[index - 1].id;
            // Lookup chain: the travel item's reward_list is a single reward id. That reward's
            // type picks the display branch, and the first entry of the reward's own reward_list
            // is the item or table id.
            var commerceData = GameDataConfig.getConfigData("data_travel_item", itemList[index - 1].id);
            var rewardData = GameDataConfig.getConfigData("data_reward", (int)commerceData["reward_list"]);
            var itemType = (int)rewardData["type"];
            int itemId = (int)rewardData["reward_list"][0];

            // Type 4 rewards are tables: their sprite comes from data_map_res_lv and is drawn at
            // 0.6 scale. Every other type uses the data_item icon at full scale.
            if (itemType==4)
            {
                var tableData = GameDataConfig.getConfigData("data_map_res_lv", itemId);
                icon.sprite = Common.GetTableSpr((string)tableData["table_name"]);
                txtTitle.text = (string)rewardData["name"];
                nodeStar.SetActive(false);
                icon.transform.localScale = Vector3.one * 0.6f;
            }
            else
            {
                var itemData = GameDataConfig.getConfigData("data_item", itemId);
                var iconResName = (string)itemData["icon"];
                icon.sprite = GetUISpr("ItemIcon-" + iconResName);
                txtTitle.text = (string)rewardData["name"];
                int itemLev = (int)itemData["lv"];
                nodeStar.SetActive(false);
                icon.transform.localScale = Vector3.one;
            }
            // SetNativeSize sizes the image to its sprite, and the scale set above then applies on
            // top of that size.
            icon.SetNativeSize();
            // disc is a percentage of the configured cost, rounded up. Cost 250 at disc 85 gives
            // 212.5, shown as 213. The discount label shows disc / 10, so 80 shows as 8.
            txtPrice.text = Mathf.CeilToInt((int)commerceData["cost"] * itemList[index - 1].disc / 100f).ToString();
            txtDisc.text = (itemList[index - 1].disc / 10).ToString();
        }
        void OnClickFood(GameObject cell, int index)
        {
            var foodId = itemList[index - 1].id;
            var commerceData = GameDataConfig.getConfigData("data_travel_item", itemList[index - 1].id);
            var rewardData = GameDataConfig.getConfigData("data_reward", (int)commerceData["reward_list"]);
            var itemType = (int)rewardData["type"];
            var itemId = (int)rewardData["reward_list"][0];

            // Both popups get the same three ints: 2, the good id and the count TravelCtrl reports
            // for it. Only the popup name depends on whether the reward is a table (type 4).
            if (itemType == 4)
            {
                var par = new List<int>();
                par.Add(2);
                par.Add(foodId);
                par.Add(Control.TravelCtrl.GetIntance().GetMarketItemCount(foodId));
                UIMgr.PopupUI("UITipTable", par);
            }
            else
            {
                var par = new List<int>();
                par.Add(2);
                par.Add(foodId);
                par.Add(Control.TravelCtrl.GetIntance().GetMarketItemCount(foodId));
                UIMgr.PopupUI("UITipItem", par);
            }
        }
    }
}
