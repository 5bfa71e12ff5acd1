/*
 * Drives a market dialog with two tabs, a food list and a table list, each shown through a
 * circular scroll view whose cells are filled from MarketCtrl ids and game config tables. Start
 * hides the tabs whose functions are not open and selects the first open one. OnClickTab then
 * switches the active pane, reloads that list and clears the tab's notice. The food list is
 * reloaded whenever BUY_FOOD or FOOD_MARKET_UPDATE arrives, and the refresh button compares the
 * player's refresh items with a global cost before asking MarketCtrl to refresh. Cell callbacks
 * receive 1-based indexes into the cached lists.
 */
namespace GameUI
{
	using UnityEngine;
	using UnityEngine.UI;
	using CircularScrollView;
	using DG.Tweening;
	using GameUI.Comp;
	using GameBase;
	using GameMgr;
	using GameMap;
	using Control;
	using System;
	using System.Collections.Generic;
	using GameNetCenter.LocalDataType;
	using LitJson;

	public class UIMarket : DlgBase 
	{
		public List<GameObject> paneList;
		public UnityEngine.UI.Button btnRefesh;
		public GameObject nodeRefreshGold;
		public UnityEngine.UI.Text txtFoodNone;

		public UIBgdlg uiBg;
		public TabBtn tabBtn;
		public UICircularScrollView foodListView;
		public UICircularScrollView tableListView;

		private List<int> foodList;
		private List<int> tableList;

		private int index;

		/// <summary>
		/// Each scroll view gets a fill callback and a click callback; the three event
		/// subscriptions here must match the Off calls in OnDestroy one for one.
		/// </summary>
		protected override void Awake()
		{
			foodListView.Init(OnRefreshFood, OnClickFood);
			tableListView.Init(OnRefreshTable, OnClickTable);

			foodListView.m_Row = 4;
			tableListView.m_Row = 4;

			tabBtn.Init(OnClickTab);
			btnRefesh.onClick.AddListener(OnBtnRefreshFood);

			EventCenter.On (EventType.BUY_FOOD, OnBuyFood);
			EventCenter.On (EventType.FOOD_MARKET_UPDATE, OnUpdateFoodMarket);
			EventCenter.On<int> (EventType.GOLD_UPDATE, UpdateGold);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy ();

			EventCenter.Off (EventType.BUY_FOOD, OnBuyFood);
			EventCenter.Off (EventType.FOOD_MARKET_UPDATE, OnUpdateFoodMarket);
			EventCenter.Off<int> (EventType.GOLD_UPDATE, UpdateGold);
		}

		protected override void Start()
		{
			// def ends as the first open tab: FARMER open gives 0; FARMER closed and CARP open
			// gives 1, with tab 0 hidden; both closed leaves -1, which matches no branch in
			// OnClickTab, so no pane is activated or loaded.
			int def = -1;

			if (!ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.FARMER, false)) 
			{
				tabBtn.HideIndex (0);
			}
			else
			{
				def = 0;
			}

			if (!ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CARP, false)) 
			{
				tabBtn.HideIndex (1);
			}
			else if (def == -1)
			{
				def = 1;
			}

			tabBtn.SelectInex = def;
			OnClickTab (def);

			NoticeSet ();
		}

		/// <summary>
		/// A pending notice makes the matching tab button animate; OnClickTab stops that animation
		/// and deletes the notice when the tab is opened.
		/// </summary>
		private void NoticeSet()
		{
			if (ControlBase<FuncCtrl>.GetIntance ().HasNotice (FuncType.FARMER)) 
			{
				Common.AddBtnAni2 (tabBtn.GetBtn (0).gameObject);
			}

			if (ControlBase<FuncCtrl>.GetIntance ().HasNotice (FuncType.CARP)) 
			{
				Common.AddBtnAni2 (tabBtn.GetBtn (1).gameObject);
			}
		}

		private void OnBtnFarm()
		{
			selectPanel (0);
			InitFoodMarket ();
		}

		private void OnBtnShop()
		{
			selectPanel (1);
		}

		private void OnBtnTable()
		{
			selectPanel (1);
			InitTableMarket();

			Common.StopAni (tabBtn.GetBtn (1).gameObject);
		}

		/// <summary>
		/// Stores n in the index field and activates only the pane at that position in paneList,
		/// hiding all others.
		/// </summary>
		private void selectPanel(int n)
		{
			index = n;

			for (int i = 0; i < paneList.Count; i++) 
			{
				paneList [i].SetActive (i == index);
			}
		}

		/// <summary>
		/// The parameter shadows the index field; selectPanel is what updates the field.
		/// </summary>
		private void OnClickTab(int index)
		{
			if (index == 0) 
			{
				selectPanel (0);
				InitFoodMarket ();

				Common.StopAni (tabBtn.GetBtn (0).gameObject);

				ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.FARMER);
			} 
			else if (index == 1) 
			{
				selectPanel (1);
				InitTableMarket();

				Common.StopAni (tabBtn.GetBtn (1).gameObject);

				ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.CARP);
			}
		}

		/// <summary>
		/// MarketCtrl is updated with the current season and time before the list is read, so the
		/// cached foodList and the scroll view's cell count match the game time. This also resets
		/// the HeroMarketCtrl watch times and writes the month tip.
		/// </summary>
		private void InitFoodMarket()
		{
			GameTimeData td = TimeMgr.GetIntance ().GetGameTime ();
			ControlBase<MarketCtrl>.GetIntance ().UpdateFood (td.season, td.now);

			foodList = ControlBase<MarketCtrl>.GetIntance ().GetFoodList ();
			foodListView.ShowList (foodList.Count);

			txtFoodNone.gameObject.SetActive (foodList.Count == 0);

			BaseUserInfo baseInfo = ControlBase<PlayerCtrl>.GetIntance ().GetBaseInfo ();
			UpdateGold (baseInfo.gold);

			ControlBase<HeroMarketCtrl>.GetIntance ().ResetWatchTimes ();

			var txtTime = FindComp<Text> (paneList [0], "txtTimeTip");

			int dMon = Common.SeasonMonTimeCheck (td.mon);
			// The label is the SeasonMonTimeCheck result formatted by SwitchBigNum, followed by
			// the month character.
			txtTime.text = Common.SwitchBigNum (dMon) + "月";
		}

		/// <summary>
		/// Re-reads the list after a purchase and resets the scroll view to the new count;
		/// OnUpdateFoodMarket does the same for market updates.
		/// </summary>
		private void OnBuyFood()
		{
			foodList = ControlBase<MarketCtrl>.GetIntance ().GetFoodList ();
			foodListView.ShowList (foodList.Count);

			txtFoodNone.gameObject.SetActive (foodList.Count == 0);
		}
			
		/// <summary>
		/// Example: with refresh_cost 2 and one refresh item in the bag, only the tip event is
		/// sent; with 2 or more, MarketCtrl.UpdateFoodGold runs for the current season and time.
		/// </summary>
		private void OnBtnRefreshFood()
		{
			var needRefreshCount = Common.GetGlobalValue ("refresh_cost");
			var haveRefreshCount = ControlBase<BagCtrl>.GetIntance ().GetItemCount (Constant.REFRESH_ITEM_ID);
			
			if (haveRefreshCount >= needRefreshCount) 
			{
				GameTimeData td = TimeMgr.GetIntance ().GetGameTime ();
				ControlBase<MarketCtrl>.GetIntance ().UpdateFoodGold (td.season, td.now);
			} 
			else
			{
				EventCenter.Send (EventType.UI_TIP, "刷新券不足");
			}
		}

		/// <summary>
		/// Writes the global refresh_cost value into the refresh button label; the gold amount
		/// passed in by GOLD_UPDATE or InitFoodMarket does not change the text.
		/// </summary>
		private void UpdateGold(int gold)
		{
			var txtCount = FindComp<Text> (nodeRefreshGold, "txtValue");
			txtCount.text = Common.GetGlobalValue ("refresh_cost").ToString ();
		}

		private void OnUpdateFoodMarket()
		{
			foodList = ControlBase<MarketCtrl>.GetIntance ().GetFoodList ();
			foodListView.ShowList (foodList.Count);

			txtFoodNone.gameObject.SetActive (foodList.Count == 0);
		}

		/// <summary>
		/// index is 1-based, hence index - 1. The market entry's reward_list names a reward entry,
		/// and that entry's first reward_list element is the item id used for the icon and star
		/// level. The name comes from the reward entry, the price from the market entry and the
		/// count from MarketCtrl.
		/// </summary>
		private void OnRefreshFood(GameObject cell, int index)
		{
			Text txtName = FindComp<Text> (cell, "txtName");
			Image icon = FindComp<Image> (cell, "icon");
			Text txtCount = FindComp<Text> (cell, "txtCount");
			Text txtPrice = FindComp<Text> (cell, "txtPrice");

			var cId = foodList [index - 1];
			var marketConfig = GameDataConfig.getConfigData("data_market", cId);

			var riceConfig = GameDataConfig.getConfigData("data_reward", (int)marketConfig ["reward_list"]);
			var itemId = (int)riceConfig ["reward_list"] [0];
			var itemConfig = GameDataConfig.getConfigData("data_item", itemId);

			icon.sprite = GetUISpr ("ItemIcon-" + (string)itemConfig ["icon"]);
			txtName.text = (string)riceConfig ["name"];
			txtPrice.text = ((int)marketConfig ["cost"]).ToString ();
			txtCount.text = ControlBase<MarketCtrl>.GetIntance ().GetFoodCount (cId).ToString ();
			
			GameObject nodeStar = FindObj (cell, "nodeStar");
			int starLv = (int)itemConfig ["lv"];
			nodeStar.GetComponent<NodeStar> ().SetStar (starLv);

			// Sizes the image to the sprite assigned above.
			icon.SetNativeSize ();
		}

		/// <summary>
		/// Opens the item tip with three values in order: the constant 1, the market id and the
		/// current count from MarketCtrl.
		/// </summary>
		private void OnClickFood(GameObject cell, int index)
		{
			var cId = foodList [index - 1];
			List<int> args = new List<int> ();
			args.Add (1);
			args.Add (cId);
			args.Add (ControlBase<MarketCtrl>.GetIntance ().GetFoodCount(cId));
			UIMgr.PopupUI ("UITipItem", args);
		}

		/// <summary>
		/// Unlike the food list, the table list is read without first updating MarketCtrl.
		/// </summary>
		private void InitTableMarket()
		{
			tableList = ControlBase<MarketCtrl>.GetIntance().GetTableList();

			tableListView.ShowList(tableList.Count);
		}

		/// <summary>
		/// Uses the same lookup chain as OnRefreshFood, but the first reward item id is looked up
		/// in data_map_res_lv to get the table sprite. The icon is set to its native size and then
		/// drawn at 0.6 scale.
		/// </summary>
		private void OnRefreshTable(GameObject cell, int index)
		{
			Text txtName = FindComp<Text> (cell, "txtName");
			Image icon = FindComp<Image> (cell, "icon");
			Text txtPrice = FindComp<Text> (cell, "txtPrice");

			var cId = tableList [index - 1];
			var marketConfig = GameDataConfig.getConfigData("data_market", cId);

			var reward = GameDataConfig.getConfigData("data_reward", (int)marketConfig ["reward_list"]);
			var itemId = (int)reward ["reward_list"] [0];
			var tableConfig = GameDataConfig.getConfigData("data_map_res_lv", itemId);

			icon.sprite = Common.GetTableSpr((string)tableConfig["table_name"]);
			txtName.text = (string)reward ["name"];
			txtPrice.text = ((int)marketConfig ["cost"]).ToString ();
			icon.SetNativeSize ();
			icon.transform.localScale = Vector3.one * 0.6f;
		}

		/// <summary>
		/// Passes the constant 5 as the third value, where the food tip gets the current count.
		/// </summary>
		private void OnClickTable(GameObject cell, int index)
		{
			var cId = tableList [index - 1];
			List<int> args = new List<int> ();
			args.Add (1);
			args.Add (cId);
			args.Add (5);
			UIMgr.PopupUI ("UITipTable", args);
		}
	}

}
