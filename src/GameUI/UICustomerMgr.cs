/*
 * Lists every customer as cells in a scrollable grid, shows the current promotion target, and lets
 * the player sort the list or spend wish-box items to change that target. Awake wires the two list
 * views, the buttons and three event subscriptions, which OnDestroy removes again. Start then
 * calls Refresh, which loads idList and passes it to ResortCustomer; sorting, redrawing cells and
 * the target panel all read that shared list. Both list views use 1-based indices, so every lookup
 * subtracts one. Changing the target goes through a confirm popup whose accept action calls
 * OnBtnSetCustomer.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameMgr;
using GameBase;
using GameNetCenter;
using GameMap;
using CircularScrollView;
using Control;
using GameUI;
using GameUI.Comp;

namespace GameUI
{
	public class UICustomerMgr : DlgBase
	{
		enum SortType
		{
			STATE = 0,
			LIKE = 1,
			LV,
		}
		public UICircularScrollView listCustomer;
		/// <summary>
		/// Shared by the cell callbacks and the button handlers; it is replaced on every Refresh,
		/// then sorted in place by ResortCustomer.
		/// </summary>
		private List<CustomerShowData> idList;

		public UICircularScrollView listSortView;
		public GameObject nodeBtn;
		public Button btnInfo;
		public Button btnSetTarget;

		/// <summary>
		/// Its order must match SortType, because ResortCustomer indexes it with the enum value to
		/// label the sort button.
		/// </summary>
		private List<SortTypeData> sortTypeList;

		private DateTime clickTime;
		private int proId = 0;
		UnityEngine.Color normalColor = new Color32 (190, 190, 190, 255);
		SortType sortType;



		/// <summary>
		/// Each EventCenter.On here is paired with an Off in OnDestroy, so events are not delivered
		/// to a destroyed dialog.
		/// </summary>
		protected override void Awake ()
		{
			listCustomer.Init (onRefreshCell, onClickCell);
			listCustomer.m_Row = 4;

			listSortView.Init (OnRefreshSort, OnClickSort);

			EventCenter.On<int> (EventType.CUSTOMER_ADD, this.OnAddCustomer);

			EventCenter.On<int> (EventType.UIBTN_NEXT_CUSTOMER, this.OnBtnNext);

			EventCenter.On (EventType.CUSTOMER_TARGET_CHANGE, this.refreshShowInfo);

			FindComp<Button> ("nodeSort").onClick.AddListener (closeNodeSort);
			FindComp<Button> ("imgShow","btnSort").onClick.AddListener (onBtnSort);

			InitSort ();

			nodeBtn.GetComponent<Button> ().onClick.AddListener (HideBtnList);

			btnInfo.onClick.AddListener (OnBtnInfo);

			btnSetTarget.onClick.AddListener (OnBtnSetTarget);
		}

		protected override void	OnDestroy(){
			base.OnDestroy ();

			EventCenter.Off<int> (EventType.UIBTN_NEXT_CUSTOMER, this.OnBtnNext);
			EventCenter.Off<int> (EventType.CUSTOMER_ADD, this.OnAddCustomer);
			EventCenter.Off (EventType.CUSTOMER_TARGET_CHANGE, this.refreshShowInfo);
		}

		protected override  void Start(){
			base.Start ();

			Refresh ();
		}

		/// <summary>
		/// Called on Start and whenever a customer is added; it fetches a new list from
		/// CustomerCtrl, then sorts and redraws it.
		/// </summary>
		void Refresh(){
			TaskCtrl.GetIntance ().AddTask (Constant.CUSTOMER_MGR_SHOW);

			idList = CustomerCtrl.GetIntance ().GetShowList ();

			ResortCustomer ();
		}

		/// <summary>
		/// Entries with a nonzero bLock come first (b.bLock - a.bLock: a=1, b=0 gives -1, so a goes
		/// ahead). The chosen key orders STATE ascending, and LIKE and LV descending. Equal keys
		/// fall back to ascending customerId, so the order is stable between refreshes.
		/// </summary>
		void ResortCustomer(){
			idList.Sort ((CustomerShowData a, CustomerShowData b) => {
				if (a.bLock != b.bLock)
					return b.bLock - a.bLock;
				if (sortType == SortType.STATE && (a.state != b.state)) {
					return a.state - b.state;
				} else if (sortType == SortType.LIKE && (a.like != b.like)) {
					return b.like - a.like;
				} else if (sortType == SortType.LV && (a.lv != b.lv)) {
					return b.lv - a.lv;
				}

				return a.customerId - b.customerId;
			});

			// Redraws the cells and resets the selection to the first entry, which after sorting
			// is an unlocked customer if any exists.
			listCustomer.ShowList (idList.Count);
			listCustomer.SelectIndex = 1;


			refreshShowInfo ();


			// The enum value doubles as the index into sortTypeList, so the button caption follows
			// the active sort.
			var id = (int)sortType;
			SortTypeData type = sortTypeList[id];
			var sortBtn = FindComp<Button>("imgShow","btnSort");
			FindComp<Text>(sortBtn.gameObject,"Text").text = type.name;
		}

		private void OnAddCustomer(int id)
		{
			Refresh ();
		}

		/// <summary>
		/// The list view passes a 1-based index, so index 1 reads idList[0]; the cell is
		/// highlighted only when index equals the view's SelectIndex.
		/// </summary>
		void onRefreshCell (GameObject cell, int index) 
		{
			var txtName = FindComp<Text>(cell,"txtName");
			var imgRole = FindComp<Image>(cell,"imgHead");
			var imgCountry = FindComp<Image>(cell,"imgCountry");
			var bLock = FindObj(cell,"imgLock");
			var txtLock = FindComp<Text> (bLock,"txtDesc");
			var txtLike = FindComp<Text>(cell,"txtLike");
			var id = idList [index - 1].customerId;

			Dictionary<string, JsonData> data = GameDataConfig.getConfigData ("data_customer", id);

			imgRole.sprite = TextrueManager.GetMapSpr ("customer-" + (string)data ["res_name"] + "-walk2");
			imgRole.sprite = Common.GetCustomerRoleSpr((string)data["res_name"]);
			imgRole.SetNativeSize ();
			imgRole.transform.localScale = new Vector3 (1, 1, 1);
			Common.SetImageMatColor (imgRole,(int)data ["color"]);
			int state = (int)data ["state"];

			imgCountry.sprite = Common.GetRoleStateSpr(state);
			txtName.text = (string)data ["name"];
			FindComp<Image> (cell, "imgSelect").gameObject.SetActive (index == listCustomer.SelectIndex);

			// bLock == 0 marks a locked customer: it shows the lock overlay, greys the head and
			// blanks the like text. Unlocked customers show their like value from CustomerCtrl.
			if (idList [index - 1].bLock == 0) {
				bLock.SetActive (true);
				Common.GrayImage2 (imgRole, true);
				txtLock.text = "未解锁";
				txtLike.text = "";
			}else {
				bLock.SetActive (false);
				Common.GrayImage2 (imgRole, false);
				var customerData =  CustomerCtrl.GetIntance ().GetCustomerInfo (id);
				txtLike.text = customerData.like.ToString () + "级";
			}
		}

		void onClickCell(GameObject cell, int index)
		{
			ShowInfo (cell, index);
		}

		/// <summary>
		/// Entries with customerId 0 open no button popup.
		/// </summary>
		void ShowInfo(GameObject cell, int index)
		{
			if (idList [index - 1].customerId == 0) {
				return;
			}

			ShowBtnList (cell);
		}

		/// <summary>
		/// Acts on the current selection, not on a clicked cell, and does nothing for an empty id
		/// or a locked customer.
		/// </summary>
		void OnBtnInfo(){
			nodeBtn.SetActive (false);
			CustomerShowData data = idList [listCustomer.SelectIndex - 1];
			if (data.customerId == 0 || data.bLock == 0) {
				return;
			}

			CustomerInfoData data1 = new CustomerInfoData ();
			data1.customerId = data.customerId;
			data1.showType = DlgShowType.UI;
			data1.money = 0;
			UIMgr.PopupUI ("UICustomer", data1);
			FuncCtrl.GetIntance ().DelNotice (FuncType.CUSTOMER_INFO_CLICK);
		}

		/// <summary>
		/// A target id of 0 means there is no target; the panel hides the name, role and timer and
		/// shows only the tip text.
		/// </summary>
		void refreshShowInfo(){
			
			var imgShow = FindObj ("imgShow");
			var txtName = FindComp<Text>(imgShow, "txtName");
			var nodeTime = FindObj (imgShow, "nodeTime");
			var txtTime = FindComp<Text>(nodeTime, "txtTime");
			var txtTip = FindComp<Text> (imgShow, "nodeTip", "txtTip");
			var imgCountry = FindComp<Image>(imgShow, "imgCountry");
			var nodeRole = FindObj(imgShow, "nodeRole");


			var customerId = CustomerCtrl.GetIntance ().GetTargetCustomerId ();
			if(customerId == 0){
				txtName.gameObject.SetActive (false);
				txtName.gameObject.SetActive (false);
				txtTip.text = "暂时无宣传顾客";
				nodeRole.SetActive (false);
				txtTime.text = "";
				nodeTime.SetActive (false);
				return;
			}

			txtTip.text = "当前宣传顾客";
			nodeRole.SetActive (true);
			txtName.gameObject.SetActive (true);

			Dictionary<string, JsonData> data = GameDataConfig.getConfigData ("data_customer", customerId);
			txtName.text = (string)data ["name"];
			imgCountry.sprite = Common.GetRoleStateSpr2 ((int)data ["state"]);
			FindComp<Image> (nodeRole, "imgHead").gameObject.GetComponent<RoleAni> ().SetCustomerInfo (customerId);

			var targetCutomerEndTime = CustomerCtrl.GetIntance ().GetTargetCustomerEndTime ();
			var nowTime = TimeMgr.GetIntance ().NowMilliseconds ();
			nodeTime.SetActive (true);
			// The remaining time is the target's end time minus the current time, both in
			// milliseconds; with an end 90000 ms ahead, FormatTime4 receives 90000.
			txtTime.text = "剩余时间:" + Common.FormatTime4 (targetCutomerEndTime - nowTime);
		}

		/// <summary>
		/// n is an offset from the current selection, so -1 and +1 step backwards and forwards.
		/// Targets outside 1..idList.Count, or locked customers, leave the selection unchanged.
		/// </summary>
		void OnBtnNext(int n)
		{
			var selectIndex = listCustomer.SelectIndex + n;
			if (selectIndex > idList.Count || selectIndex <= 0)
				return;
			var data = idList [selectIndex-1];
			if (data.bLock == 0)
				return;
			listCustomer.SelectIndex = selectIndex;

			CustomerInfoData data1 = new CustomerInfoData ();
			data1.customerId = data.customerId;
			data1.showType = DlgShowType.UI;
			data1.money = 0;
			UIMgr.PopupUI ("UICustomer", data1);
			OnBtnInfo ();
		}

		/// <summary>
		/// Returns the highest key in data_customer_like_lv whose like threshold is at most like,
		/// or 0 if none qualifies. With thresholds {1:0, 2:100, 3:300} and like=150, keys 1 and 2
		/// qualify, so the result is 2.
		/// </summary>
		int GetLikeLv(int like){
			int lv = 0;
			var data = GameDataConfig.getConfig ("data_customer_like_lv");
			foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in data) {
				if (like >= (int)item.Value ["like"] && item.Key > lv) {
					lv = item.Key;
				}
			}
			return lv;
		}



		/// <summary>
		/// Builds the three captions in SortType order, and starts the sort view on its first
		/// entry.
		/// </summary>
		private void InitSort(){
			sortTypeList = new List<SortTypeData> ();
			sortTypeList.Add (new SortTypeData (1, "国家"));
			sortTypeList.Add (new SortTypeData (2, "好感度"));
			sortTypeList.Add (new SortTypeData (3, "等级"));


			listSortView.ShowList (sortTypeList.Count);
			listSortView.SelectIndex = 1;
		}

		void OnRefreshSort(GameObject cell, int index){
			var bg = FindComp<Image> (cell, "Bg");
			var txt = FindComp<Text> (cell, "txt");

			bg.color = listSortView.SelectIndex == index ? Color.white : Color.gray;

			txt.text = sortTypeList [index-1].name;
		}

		/// <summary>
		/// Sort-view index 1 maps to STATE, 2 to LIKE and 3 to LV. The sort view is redrawn
		/// afterwards so the cell colours follow its selection.
		/// </summary>
		void OnClickSort(GameObject cell, int index){
			FindObj ("nodeSort").SetActive (false);

			sortType = (SortType)(index - 1);
			ResortCustomer ();
			listSortView.ShowList (sortTypeList.Count);
		}

		void onBtnSort(){
			FindObj ("nodeSort").SetActive (true);
		}

		void closeNodeSort(){
			FindObj ("nodeSort").SetActive (false);
		}

		void HideBtnList(){
			nodeBtn.SetActive (false);
		}
		/// <summary>
		/// The popup is placed at the cell's world position, offset by +50 in x and -50 in y. It
		/// stays hidden when the selected customer is locked.
		/// </summary>
		void ShowBtnList(GameObject cell){
			if (idList [listCustomer.SelectIndex - 1].bLock == 0) {
				return;
			}

			nodeBtn.SetActive (true);
			btnInfo.transform.parent.position = new Vector3 (cell.transform.position.x + 50, cell.transform.position.y - 50,0);
		}

		/// <summary>
		/// Only builds the confirmation text, with the cost (lv_difficulty), the item's name and
		/// the number owned. Items are spent only when the popup's sure action runs
		/// OnBtnSetCustomer. The second line warns about replacing an existing target, or else
		/// about an item count that is too low.
		/// </summary>
		void OnBtnSetTarget(){
			nodeBtn.SetActive (false);
			var show = idList [listCustomer.SelectIndex - 1];
			var data = GameDataConfig.getConfigData ("data_customer", show.customerId);
			var lv = (int)data ["lv_difficulty"];
			var numTxt = Common.ColorText ("green", lv.ToString ());

			var itemNmae = (string)GameDataConfig.getConfigData ("data_item", Constant.CUSTOMER_WISHBOX_ID) ["name"];

			var count = BagCtrl.GetIntance ().GetItemCount (Constant.CUSTOMER_WISHBOX_ID);
			var colorCount = Common.ColorText ("green", count.ToString ());

			var name = (string)data ["name"];

			TipData tip = new TipData ();
			tip.content = string.Format("是否消耗{0}个{1}（剩余{2}个）对{3}进行宣传？",numTxt,itemNmae,colorCount,name);
			tip.title = "提示";
			tip.id = show.customerId;
			tip.sureAction = () => {OnBtnSetCustomer();};
			if (CustomerCtrl.GetIntance ().GetTargetCustomerId () > 0) {
				tip.content = tip.content + "\n" + Common.ColorText("red2", "注意：当前仍有正在宣传的顾客，确定要更改吗？");
			} else {
				if (!countCheck ()) {
					tip.content = tip.content + "\n" + Common.ColorText("red2", "<心愿盒>可通过完成顾客心愿获取哦");
				}
			}
		
			UIMgr.PopupUI ("UITip", tip);
		}

		/// <summary>
		/// Checks the count again when the player confirms, because it may have changed since the
		/// popup opened. If items are short it sends a UI tip and changes nothing; otherwise it
		/// sets the target and then uses lv items.
		/// </summary>
		public void OnBtnSetCustomer(){
			var show = idList [listCustomer.SelectIndex - 1];
			var data = GameDataConfig.getConfigData ("data_customer", show.customerId);
			var lv = (int)data ["lv_difficulty"];

			var itemName = (string)GameDataConfig.getConfigData ("data_item", Constant.CUSTOMER_WISHBOX_ID) ["name"];
			if (BagCtrl.GetIntance ().GetItemCount (Constant.CUSTOMER_WISHBOX_ID) < lv) {
				EventCenter.Send (EventType.UI_TIP, "<心愿盒>数量不足");
				return;
			}

			CustomerCtrl.GetIntance ().ResetTargetCustomer (show.customerId);
			BagCtrl.GetIntance ().UseBagItem (Constant.CUSTOMER_WISHBOX_ID, lv);
		}

		/// <summary>
		/// True when the owned wish-box count covers the selected customer's lv_difficulty; a count
		/// equal to the cost passes.
		/// </summary>
		private bool countCheck(){
			var show = idList [listCustomer.SelectIndex - 1];
			var data = GameDataConfig.getConfigData ("data_customer", show.customerId);
			var lv = (int)data ["lv_difficulty"];

			var itemName = (string)GameDataConfig.getConfigData ("data_item", Constant.CUSTOMER_WISHBOX_ID) ["name"];
			return BagCtrl.GetIntance ().GetItemCount (Constant.CUSTOMER_WISHBOX_ID) >= lv;
		}
	}
}
