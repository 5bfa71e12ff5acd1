/*
 * Builds the day's order summary dialog from the customer order list fetched in Start. One
 * scrolling list totals each dish across all customers, one lists the customers, and a third shows
 * the dishes of the customer picked in the second. Start wires the three list views to their
 * refresh and click callbacks before InitMenu and InitCustomer call ShowList. It also finds the
 * attribute chart before InitMenu, which draws the first dish's attributes into it straight away.
 * The list views pass 1-based row indices, so every callback subtracts one before reading the id
 * lists, and setting SelectIndex to 1 picks the first row.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
using Control;

using CircularScrollView;
using UnityEngine.UI;
using GameMap;
using GameBase;
using GameBase.Type;
using GameUI.Comp;

namespace GameUI
{

	/// <summary>
	/// UI日菜单
	/// </summary>
	public class UIDayMenu : DlgBase
	{
		public UICircularScrollView listMenuView;
		public UICircularScrollView listCustomerView;
		public UICircularScrollView listCustomerMenuView;
		
		public TabBtn btnTable;

		/// <summary>
		/// Dish id to total portions summed over all customers; menuIdList holds the same ids in
		/// first-seen order so each list row maps to one id.
		/// </summary>
		Dictionary<int, int> menuInfo;
		/// <summary>
		/// Per-customer counterparts of menuInfo and menuIdList, rebuilt each time a customer row
		/// is opened.
		/// </summary>
		Dictionary<int, int> customerMenuInfo;

		List<int> menuIdList;
		List<int> customerIdList;
		List<int> customerMenuIdList;

		LineImage foodAttrMap;

		/// <summary>
		/// Raw order data, one entry per customer; its order matches customerIdList, and
		/// OnClickCustomer indexes both lists with the same row index.
		/// </summary>
		List<CustomerMenuData> CustomerMenuData;

		protected override void Start() {
			// Must be loaded before anything else, since selectInfo, InitMenu and InitCustomer all
			// read it.
			CustomerMenuData = MapOptManager.GetIntance().GetCustomerMenuDatas();
			FindComp<Button>("btnColse").onClick.AddListener(OnBtnClose);

			listMenuView.Init(OnRefreshMenu, OnClickMenu);
			listCustomerView.Init(OnRefreshCustomer, OnClickCustomer);
			listCustomerMenuView.Init(OnRefreshCustomerMenu);

			GameObject topSelect = FindObj("panelMenu", "selectInfo");
			GameObject objMap = FindObj(topSelect, "attrMap", "objLine");
			foodAttrMap = objMap.GetComponent<LineImage>();
			
			selectInfo();

			InitMenu();
			InitCustomer();
		}
		/// <summary>
		/// Swaps both panels between their detail view and the empty-state text, depending on
		/// whether any customer has ordered.
		/// </summary>
		void selectInfo()
		{
			if(CustomerMenuData.Count == 0)
			{
				FindObj("panelCustomer", "selectInfo").SetActive(false);
				FindObj("panelMenu", "selectInfo").SetActive(false);
				FindObj("panelCustomer", "txtNone").SetActive(true);
				FindObj("panelMenu", "txtNone").SetActive(true);
			}
			else 
			{
				FindObj("panelCustomer", "selectInfo").SetActive(true);
				FindObj("panelMenu", "selectInfo").SetActive(true);
				FindObj("panelCustomer", "txtNone").SetActive(false);
				FindObj("panelMenu", "txtNone").SetActive(false);
			}
		}
		#region //食谱分页
		/// <summary>
		/// Merges every customer's food list and adds up counts for repeated dish ids. Example: one
		/// customer orders dish 5 ×2 and another dish 5 ×3 plus dish 7 ×1, giving menuInfo {5: 5,
		/// 7: 1} and menuIdList [5, 7].
		/// </summary>
		void InitMenu() {
			menuInfo = new Dictionary<int, int>();
			menuIdList = new List<int>();
			foreach (CustomerMenuData menuData in CustomerMenuData) {
				foreach (MenuInfo menuInfo in menuData.foodList) {
					if (this.menuInfo.ContainsKey(menuInfo.id)) {
						this.menuInfo[menuInfo.id] += menuInfo.count;
					} else {
						this.menuInfo.Add(menuInfo.id, menuInfo.count);
						menuIdList.Add(menuInfo.id);
					}
				}
			}

			listMenuView.ShowList(menuIdList.Count);
			// Row 1 is highlighted and, when there is at least one dish, its attributes are drawn.
			listMenuView.SelectIndex = 1;
			if(menuIdList.Count == 0)
				return;
			SetCookAttr(menuIdList[0]);
		}

		void OnRefreshMenu(GameObject cell, int index) {
			Image icon = FindComp<Image>(cell, "icon");
			Text txtName = FindComp<Text>(cell, "txtName");
			Text txtCount = FindComp<Text>(cell, "txtCount");
			Text txtCost = FindComp<Text>(cell, "txtCost");
			Image selectColor = FindComp<Image>(cell, "selectColor");

			int id = menuIdList[index - 1];
			Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_menu", id);

			icon.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)cfg["icon"]);
			txtName.text = (string)cfg["name"];
			txtCount.text = Common.SwitchBigNum(menuInfo[id]) + "份";
			// Cost is unit price times total portions; for example, price 20 with 5 portions shows
			// 100.
			txtCost.text = ((MenuCtrl.GetIntance().GetPrice(id) * menuInfo[id])).ToString();
			// The selected row is tinted red and every other row white.
			if (listMenuView.SelectIndex == index) {
				selectColor.color = Color.red;
			} else {
				selectColor.color = Color.white;
			}
		}

		void OnClickMenu(GameObject cell, int index) {
			SetCookAttr(menuIdList[index - 1]);
		}

		/// <summary>
		/// Fills up to five attribute slots from the dish's attribute list. With three attributes,
		/// slots 1–3 are shown and their id/value pairs sent to the chart, while slots 4 and 5 are
		/// hidden. Slot objects that are not found are skipped by the null checks.
		/// </summary>
		void SetCookAttr(int id) {
			List<GameNetCenter.LocalDataType.AttrInfo> attrInfos = MenuCtrl.GetIntance().NewAttrList(id);

			GameObject topSelect = FindObj("panelMenu", "selectInfo");
			GameObject attrGroup = FindObj(topSelect, "PanelAttr");
			// Slots that are within the attribute count are re-activated here, so a slot
			// hidden for an earlier dish shows again.
			for (int i = 0; i < 5; i++) {
				GameObject attrObj = FindObj(attrGroup, "attr" + (i + 1));
				if (attrInfos.Count <= i) {
					if (attrObj != null)
						attrObj.SetActive(false);
					continue;
				} else {
					if (attrObj != null)
						attrObj.SetActive(true);
					int attrId = attrInfos[i].id;
					int attrValue = attrInfos[i].value;
					foodAttrMap.SetAttrValue(attrId, attrValue);
				}
			}
		}



		#endregion

		#region //客人点菜
		/// <summary>
		/// Customer ids are listed in the same order as CustomerMenuData, then the first customer's
		/// dishes are shown as if row 1 were clicked. OnClickCustomer never reads cell, so null is
		/// passed.
		/// </summary>
		void InitCustomer() {
			customerIdList = new List<int>();
			foreach (CustomerMenuData menuData in CustomerMenuData) {
				customerIdList.Add(menuData.customerId);
			}

			listCustomerView.ShowList(customerIdList.Count);
			listCustomerView.SelectIndex = 1;
			if(menuIdList.Count == 0)
				return;
			OnClickCustomer(null, 1);

		}

		void OnRefreshCustomer(GameObject cell, int index) {
			Image icon = FindComp<Image>(cell, "icon");
			Text txtName = FindComp<Text>(cell, "txtName");
			Image selectColor = FindComp<Image>(cell, "selectColor");

			int id = customerIdList[index - 1];
			Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_customer", id);

			icon.sprite = Common.GetCustomerRoleSpr((string)cfg["res_name"]);
			txtName.text = (string)cfg["name"];
			if (listCustomerView.SelectIndex == index) {
				selectColor.color = Color.red;
			} else {
				selectColor.color = Color.white;
			}
		}

		void OnClickCustomer(GameObject cell, int index) {
			//设置展示的食物
			int customerId = customerIdList[index - 1];

			customerMenuInfo = new Dictionary<int, int>();
			customerMenuIdList = new List<int>();

			// The row index is applied to CustomerMenuData directly, relying on its order matching
			// customerIdList. Dictionary.Add throws if one customer's list repeats a dish id,
			// unlike InitMenu, which sums repeats.
			foreach (MenuInfo menuInfo in CustomerMenuData[index - 1].foodList) {
				customerMenuInfo.Add(menuInfo.id, menuInfo.count);
				customerMenuIdList.Add(menuInfo.id);
			}
			// ShowList redraws the third view through OnRefreshCustomerMenu using the lists just
			// built.
			listCustomerMenuView.ShowList(customerMenuIdList.Count);
		}

		/// <summary>
		/// Same cell layout as OnRefreshMenu, but it uses this customer's portions, so cost is
		/// price times this customer's count only; these rows get no selection tint.
		/// </summary>
		void OnRefreshCustomerMenu(GameObject cell, int index) {
			Image icon = FindComp<Image>(cell, "icon");
			Text txtName = FindComp<Text>(cell, "txtName");
			Text txtCount = FindComp<Text>(cell, "txtCount");
			Text txtCost = FindComp<Text>(cell, "txtCost");

			int id = customerMenuIdList[index - 1];
			Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_menu", id);

			icon.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)cfg["icon"]);
			txtName.text = (string)cfg["name"];
			txtCount.text = Common.SwitchBigNum(customerMenuInfo[id]) + "份";
			txtCost.text = ((MenuCtrl.GetIntance().GetPrice(id) * customerMenuInfo[id])).ToString();
		}

		#endregion
	}
}
