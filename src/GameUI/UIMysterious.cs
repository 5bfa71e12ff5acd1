/*
 * Shows a shop of mysterious goods in a grid three cells wide that the player cannot drag, and
 * limits how many buys the player makes. Awake reads the item id list from entry 1 of
 * data_market_mysterious and hands it to MarketCtrl, then reads MarketCtrl's goods list back to
 * fill the scroll view. Each BUY_MYSTERIOUS_ITEM event reloads the list and counts down from three
 * buys; running out, or pressing close, starts task talk 3001. The window closes on the second
 * TASK_TALK_END event it receives.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using CircularScrollView;
using Control;


namespace GameUI
{
	public class UIMysterious : DlgBase
	{
		public Button btnClose;
		public Text txtTimes;
		public UICircularScrollView listMarketView;
		/// <summary>
		/// Set by the first TASK_TALK_END so that only the second one closes the dialog.
		/// </summary>
		bool isExit=false;
		protected override void Awake()
		{
			EventCenter.On(EventType.BUY_MYSTERIOUS_ITEM, OnBtnBuy);
			EventCenter.On(EventType.TASK_TALK_END, OnBtnEnd);


			btnClose.onClick.AddListener(OnBtnExit);

			// Both callbacks read goodsList at index - 1, so the scroll view's cell indexes are
			// taken as starting at 1.
			listMarketView.Init(this.OnRefreshMarket, this.OnClickMarket);
			listMarketView.m_Row = 3;
			listMarketView.dragEnable(false);
			// InitSetMysterious hands the configured ids to MarketCtrl before InitMarket reads
			// MarketCtrl's list back.
			InitSetMysterious();
			InitMarket();
		}
		protected override void OnDestroy()
		{
			
			EventCenter.Off(EventType.TASK_TALK_END, OnBtnEnd);
			EventCenter.Off(EventType.BUY_MYSTERIOUS_ITEM, OnBtnBuy);
			base.OnDestroy();
		}
		/// <summary>
		/// An empty override, so the side action does nothing in this dialog.
		/// </summary>
		public override void OnBtnSide()
		{

		}
		void InitSetMysterious()
		{
			List<int>idList=new List<int>();
			JsonData itemList=GameMgr.GameDataConfig.getConfigData("data_market_mysterious", 1)["item_list"];
			for(int i=0;i<itemList.Count;i++)
			{
				idList.Add((int)itemList[i]);
			}
			MarketCtrl.GetIntance().SetMysterious(idList);

		}
		void InitMarket()
		{
			goodsList = MarketCtrl.GetIntance().GetMysteriousList();

			listMarketView.ShowList(goodsList.Count);
		}
		void OnRefreshMarket(GameObject cell, int index)
		{

			Image imgIcon = FindComp<Image>(cell, "icon");
			Text txtName = FindComp<Text>(cell, "txtName");
			Text txtPrice = FindComp<Text>(cell, "txtPrice");
			// Each goods entry holds the market id at [0] and a count at [1]. The price shown is
			// cost times count, so a cost of 50 with a count of 2 displays 100.
			int[] itemArr = goodsList[index - 1];
			int count = itemArr[1];
			Dictionary<string, JsonData> marketData = GameMgr.GameDataConfig.getConfigData("data_market", itemArr[0]);
			Dictionary<string, JsonData> itemData = GameMgr.GameDataConfig.getConfigData("data_reward", (int)marketData["reward_list"]);
			imgIcon.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)itemData["icon"]);
			txtName.text = (string)itemData["name"];
			txtPrice.text = ((int)marketData["cost"] * count).ToString();

		}
		void OnClickMarket(GameObject cell, int index)
		{
			int[] itemArr = goodsList[index - 1];
			int leftCount=MarketCtrl.GetIntance().GetMysteriousItemCount(itemArr[0]);
			Dictionary<string, JsonData> marketData = GameMgr.GameDataConfig.getConfigData("data_market", itemArr[0]);
			Dictionary<string, JsonData> itemData = GameMgr.GameDataConfig.getConfigData("data_reward", (int)marketData["reward_list"]); 
			List<int> dataList = new List<int>();
			// UITipItem receives the shop type, the market id and the remaining count, in that
			// order.
			dataList.Add((int)GameBase.Type.BuyShopType.MYSTERIOUS);
			dataList.Add(itemArr[0]);
			dataList.Add(leftCount);
			UIMgr.PopupUI("UITipItem", dataList);
		}
		List<int[]> goodsList = new List<int[]>();
		/// <summary>
		/// The number of buys left. It drops on every buy event and is shown in txtTimes.
		/// </summary>
		int times=3;
		void OnBtnBuy()
		{
			goodsList = MarketCtrl.GetIntance().GetMysteriousList();

			listMarketView.ShowList(goodsList.Count);
			times--;
			txtTimes.text = "剩余可购买件数："+times;
			if(times<=0)
			{
				GameBase.Common.SetTasktalk(3001,-1);
			}
		}
		void OnBtnExit()
		{
			GameBase.Common.SetTasktalk(3001,-1);
		}
		void OnBtnEnd()
		{
			if(isExit==true)
			{
				this.OnBtnClose();
				return;
			}
			isExit=true;
		}
	}
}
