/*
 * Shows one placed table's details for the table id passed in as initData: name, icon,
 * description, cost, seat income and popularity, each bonus over its configured base shown as a
 * '+n' label, plus a scrolling list of the table's orders. Start reads the id, fills everything
 * through SetBaseInfo and subscribes to two table events. Both handlers refill the whole view, and
 * OnDestroy removes the subscriptions. Order cells and the best-income cell share one fill method
 * and the itemList field, which SetOrderList sets first.
 */
using CircularScrollView;
using Control;
using GameMap;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase.Type;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class UITable : DlgBase
    {
        public UICircularScrollView listItem;
        /// <summary>
        /// Cell outside the scroll list that repeats the order with the highest income; it is
        /// hidden when there are no orders.
        /// </summary>
        public GameObject cellMax;

        /// <summary>
        /// Orders of this table, reversed from TableCtrl's order; a 1-based cell index n reads
        /// itemList[n - 1].
        /// </summary>
        List<DailyMenu> itemList;
        int baseId;
        protected override void Awake()
        {
            listItem.Init(OnRefreshCell);
            Button btnUseItem = FindComp<Button>("btnUseItem");
            Button btnChange = FindComp<Button>("btnChange");
            btnUseItem.onClick.AddListener(OnBtnUseItem);
            btnChange.onClick.AddListener(OnBtnChange);
        }
        protected override void Start()
        {
            // Dragging stays off until StartEnd turns it back on after base.StartEnd.
            listItem.dragEnable(false);
            base.Start();
            // initData must hold a boxed int; any other type makes this cast throw.
            baseId = (int)initData;
            SetBaseInfo();
            EventCenter.On<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
            EventCenter.On(EventType.TABLE_UPDATE, OnTableUpdate);
        }
        protected override void StartEnd()
        {
            base.StartEnd();
            listItem.dragEnable(true);

        }
        protected override void OnDestroy()
        {
            EventCenter.Off<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
            EventCenter.Off(EventType.TABLE_UPDATE, OnTableUpdate);
            base.OnDestroy();
        }
        void OnTableLvUpdate(int id)
        {
            SetBaseInfo();
            EventCenter.Send(EventType.UI_TIP, "设施替换成功");
        }
        void OnTableUpdate()
        {
            SetBaseInfo();
        }
        void SetBaseInfo()
        {
            GameObject nodeShow = FindObj("nodeShow");
            Text txtName = FindComp<Text>(nodeShow, "txtName");
            Image imgIcon = FindComp<Image>(nodeShow, "imgIcon");
            int tableId = TableCtrl.GetIntance().GetTableInfo(baseId).res_id;
            // Name, icon, description and base seat income come from the data_map_res_lv row of
            // the table's res_id, while cost and current seat price come from TableCtrl.
            var jdItem = GetConfigData("data_map_res_lv", tableId);
            txtName.text = (string)jdItem["name"];
            imgIcon.sprite = GameBase.Common.GetTableSpr((string)jdItem["table_name"]);
            imgIcon.SetNativeSize();
            FindObj(nodeShow, "nodeStar").transform.gameObject.SetActive(false);

            FindComp<Text>("nodeDesc", "txtDesc").text = (string)jdItem["desc"];
            FindComp<Text>("nodeCost", "txtValue").text = TableCtrl.GetIntance().GetTableCost(baseId).ToString();
            Text txtSeatIncome = FindComp<Text>("nodeSeatIncome", "txtValue");
            Text txtSeatIncomeAdd = FindComp<Text>("nodeSeatIncome", "txtValueAdd");
            int seatPrice = TableCtrl.GetIntance().GetTableSeatPrice(baseId);
            txtSeatIncome.text = ((int)jdItem["customer_cost"]).ToString();
            // The bonus is the current seat price minus the configured customer_cost, e.g. 120 -
            // 100 shows '+20'; a difference of zero or less clears the label.
            int seatPriceAdd = seatPrice - (int)jdItem["customer_cost"];
            if (seatPriceAdd > 0)
            {
                txtSeatIncomeAdd.text = "+" + seatPriceAdd;
            }
            else
            {
                txtSeatIncomeAdd.text = "";
            }
            SetLike();
            SetOrderList();
            SetPopular();
        }
        void SetLike()
        {
        }
        void SetPopular()
        {
            GameObject nodePopular = FindObj("nodeLike", "nodePopular");
            Text txtValue = FindComp<Text>(nodePopular, "txtValue");
            Text txtValueAdd = FindComp<Text>(nodePopular, "txtValueAdd");
            int popular = TableCtrl.GetIntance().GetTablePopular(baseId);
            int popularBase = TableCtrl.GetIntance().GetTablePopularBase(baseId);
            txtValue.text = popularBase.ToString();
            // Base popularity is shown, and only a positive gain over it fills the add label, e.g.
            // 35 - 30 shows '+5'.
            int popularAdd = popular - popularBase;
            if (popularAdd > 0)
            {
                txtValueAdd.text = "+" + popularAdd;
            }
            else
            {
                txtValueAdd.text = "";
            }
        }
        void SetOrderList()
        {
            itemList = TableCtrl.GetIntance().GetTableOrder(baseId);
            // With no orders, the best-order cell is hidden and the list is emptied, returning
            // before the reverse and the search.
            if (itemList.Count == 0)
            {
                cellMax.gameObject.SetActive(false);
                listItem.ShowList(0);
                return;
            }
            itemList.Reverse();
            listItem.ShowList(itemList.Count);

            int index = 0;
            int val = 0;
            // The strict comparison keeps the first of equal maxima, and if no income is above 0,
            // index stays 0 and the first order is shown. Example: incomes 5, 9, 9 give index 1,
            // passed on as 2 because OnRefreshCell takes 1-based indexes.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].menuIncome > val)
                {
                    index = i;
                    val = itemList[i].menuIncome;
                }
            }
            cellMax.gameObject.SetActive(true);
            OnRefreshCell(cellMax, index + 1);
        }
        void OnRefreshCell(GameObject cell, int index)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtValue = FindComp<Text>(cell, "txtValue");
            Text txtMoney = FindComp<Text>(cell, "txtMoney");
            Image imgHead = FindComp<Image>(cell, "imgHead");
            DailyMenu it = itemList[index - 1];
            // Customer name comes from the data_customer row; count and income come from the order
            // itself.
            var jdItem = GetConfigData("data_customer", it.customerId);
            txtName.text = (string)jdItem["name"];
            txtValue.text = it.cis.ToString();
            txtMoney.text = it.menuIncome.ToString();
        }
        void OnBtnUseItem()
        {
            List<int> param = new List<int>();
            // Passes the table id followed by two fixed values to the UIItemUse popup.
            param.Add(baseId);
            param.Add(3);
            param.Add(4);
            UIMgr.PopupUI("UIItemUse", param);
        }
        void OnBtnChange()
        {
            // Opens the replacement dialog with the same table id, which UITableChange casts from
            // initData as an int.
            UIMgr.PopupUI("UITableChange", baseId);
        }
    }
}
