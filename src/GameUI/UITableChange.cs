/*
 * Lets the player swap a placed table, whose id arrives as initData, for a bag table of the same
 * base_type. One panel shows the placed table's name, icon and configured daily cost, seat income
 * and popularity. A second panel shows the same figures for the bag entry at listItem.SelectIndex,
 * or zeros with the selection node hidden when nothing is picked. Start loads the bag list,
 * auto-selects its first entry, then fills the current panel. The use button checks the selection
 * and seating before asking TableCtrl to swap.
 */
using CircularScrollView;
using Control;
using GameBase;
using GameMap;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase.Type;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class UITableChange : DlgBase
    {
        public UICircularScrollView listItem;
        public Button btnUse;
        public Text txtNone;

        /// <summary>
        /// Bag table ids matching the placed table's base_type; a 1-based list index n maps to
        /// tableBagList[n - 1].
        /// </summary>
        List<int> tableBagList;
        int baseId;
        protected override void Awake()
        {
            btnUse.onClick.AddListener(OnBtnUse);
            listItem.Init(OnRefreshCell, OnClickCell);
            listItem.m_Row = 4;
        }
        protected override void Start()
        {
            listItem.dragEnable(false);
            base.Start();
            baseId = (int)initData;

            RefreshTable();
            OnClickCur();

        }
        protected override void StartEnd()
        {
            base.StartEnd();
            listItem.dragEnable(true);
        }
        void OnTableChange()
        {
            RefreshTable();
            OnClickCur();
        }
        void OnClickCur()
        {
            RefreshCur();
            int resId = TableCtrl.GetIntance().GetTableInfo(baseId).res_id;
            SetBaseTableInfoCur(resId);
        }
        void RefreshCur()
        {
            GameObject nodeCur = FindObj("nodeCur");
            Text txtName = FindComp<Text>(nodeCur, "txtName");
            Image imgIcon = FindComp<Image>(nodeCur, "imgIcon");

            int tableId = TableCtrl.GetIntance().GetTableInfo(baseId).res_id;
            var jdItem = GetConfigData("data_map_res_lv", tableId);
            txtName.text = (string)jdItem["name"];

            // The icon appears only for a row with a non-empty table_name and a star above 0;
            // otherwise the image object is hidden instead of keeping its previous sprite.
            if ((string)jdItem["table_name"] != "" && (int)jdItem["star"] > 0)
            {
                imgIcon.sprite = GameBase.Common.GetTableSpr((string)jdItem["table_name"]);
                imgIcon.gameObject.SetActive(true);
                imgIcon.SetNativeSize();
            }
            else
            {
                imgIcon.gameObject.SetActive(false);
            }
        }
        void RefreshTable()
        {
            // base_type from the data_map_res row of the placed table decides which bag tables are
            // offered.
            int clsType = (int)GameMgr.GameDataConfig.getConfigData("data_map_res", baseId)["base_type"];
            tableBagList = TableCtrl.GetIntance().GetTableBagIdList((TableType)clsType);
            // The list and the empty-bag text are shown as exact opposites based on the count.
            listItem.ShowList(tableBagList.Count);
            listItem.gameObject.SetActive(tableBagList.Count > 0);
            txtNone.gameObject.SetActive(tableBagList.Count == 0);

            if (tableBagList.Count > 0)
            {
                // SelectIndex is set before the call because OnClickCell checks SelectIndex, not
                // its index argument; the null cell is never read.
                listItem.SelectIndex = 1;
                OnClickCell(null, 1);
            }
            else
            {
                // With an empty bag, the selection panel shows zeros and its name node is hidden.
                SetBaseTableInfoBag(0);
            }
        }
        void OnRefreshCell(GameObject cell, int index)
        {
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtName = FindComp<Text>(cell, "txtName");
            Image imgIcon = FindComp<Image>(cell, "imgIcon");
            GameObject imgSelect = FindObj(cell, "imgSelect");

            int tableId = tableBagList[index - 1];
            var jdItem = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", tableId);
            // The count is how many of that table the bag holds, read from TableCtrl.
            txtCount.text = TableCtrl.GetIntance().GetTableBagCount(tableId).ToString();
            txtName.text = (string)jdItem["name"];
            imgIcon.sprite = GameBase.Common.GetTableSpr((string)jdItem["table_name"]);
            imgIcon.SetNativeSize();
            // The highlight follows SelectIndex, so each refreshed cell updates its own marker.
            imgSelect.SetActive(index == listItem.SelectIndex);
        }
        void OnClickCell(GameObject cell, int index)
        {
            // SelectIndex 0 means no bag entry is chosen: the current panel is refilled and the
            // bag panel zeroed.
            if (listItem.SelectIndex == 0)
            {
                OnClickCur();
                SetBaseTableInfoBag(0);
                return;
            }
            int id = tableBagList[index - 1];
            RefreshCur();
            SetBaseTableInfoBag(id);
        }
        void SetBaseTableInfoCur(int id)
        {
            Text txtCost = FindComp<Text>("nodeCostCur", "txtValue");
            Text txtPrice = FindComp<Text>("nodeSeatIncomeCur", "txtValue");
            GameObject nodeLike = FindObj("nodeLikeCur", "nodePopular");
            Text txtPopular = FindComp<Text>(nodeLike, "txtValue");

            // Id 0 shows zeros for all three values and returns before any config lookup.
            if (id == 0)
            {
                txtCost.text = "0";
                txtPrice.text = "0";
                txtPopular.text = "0";
                return;
            }

            // Figures come straight from the data_map_res_lv row: daily_cost, customer_cost and
            // base_popularity.
            var jdItem = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", id);
            txtCost.text = jdItem["daily_cost"].ToString();
            txtPrice.text = jdItem["customer_cost"].ToString();
            txtPopular.text = jdItem["base_popularity"].ToString();

        }
        void SetBaseTableInfoBag(int id)
        {
            Text txtCost = FindComp<Text>("nodeCost", "txtValue");
            Text txtPrice = FindComp<Text>("nodeSeatIncome", "txtValue");
            GameObject nodeLike = FindObj("nodeLike", "nodePopular");
            Text txtPopular = FindComp<Text>(nodeLike, "txtValue");

            if (id == 0)
            {
                txtCost.text = "0";
                txtPrice.text = "0";
                txtPopular.text = "0";
            }
            else
            {
                var jdItem = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", id);
                txtCost.text = jdItem["daily_cost"].ToString();
                txtPrice.text = jdItem["customer_cost"].ToString();
                txtPopular.text = jdItem["base_popularity"].ToString();
            }
            // This also runs for id 0, which hides nodeSelect.
            RefreshSelectTable(id);



        }
        void RefreshSelectTable(int resId)
        {
            GameObject nodeSelect = FindObj("nodeSelect");
            if (resId == 0)
            {
                nodeSelect.SetActive(false);
                return;
            }
            nodeSelect.SetActive(true);
            Text txtName = FindComp<Text>(nodeSelect, "txtName");
            Image imgIcon = FindComp<Image>(nodeSelect, "imgIcon");

            var jdItem = GetConfigData("data_map_res_lv", resId);
            txtName.text = (string)jdItem["name"];

            if ((string)jdItem["table_name"] != "" && (int)jdItem["star"] > 0)
            {
                imgIcon.sprite = GameBase.Common.GetTableSpr((string)jdItem["table_name"]);
                imgIcon.gameObject.SetActive(true);
                imgIcon.SetNativeSize();
            }
            else
            {
                imgIcon.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Turns the like_attr array of the given row into AttrInfo entries, reading each element's
        /// first item as id and second as value; e.g. [[3, 10], [5, 2]] yields id 3 value 10 and id
        /// 5 value 2. An empty array gives an empty list.
        /// </summary>
        List<AttrInfo> NewAttrList(int id)
        {
            List<AttrInfo> list = new List<AttrInfo>();
            var likeArr = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", id)["like_attr"];
            for (int i = 0; i < likeArr.Count; i++)
            {
                AttrInfo at = new AttrInfo();
                at.id = (int)likeArr[i][0];
                at.value = (int)likeArr[i][1];
                list.Add(at);
            }
            return list;

        }
        void OnBtnUse()
        {
            // With nothing selected, the button does nothing.
            if (listItem.SelectIndex == 0) { return; }
            int tableId = tableBagList[listItem.SelectIndex - 1];
            RefreshCur();
            int seatPeople= (int)GameMgr.GameDataConfig.getConfigData("data_map_res_lv", tableId)["seat_num"];
            // Only a bag table with seat_num 2 is checked with TablelvUpCheck for the placed
            // table; on failure a tip says customers are still dining and the swap is skipped.
            // Other seat counts go straight to the swap.
            if (seatPeople== 2 && !MapOptManager.GetIntance().TablelvUpCheck(baseId))
            {
                EventCenter.Send(EventType.UI_TIP, "还有顾客在用餐，请稍后替换");
                return;
            }
            // UseTaleItem returns whether the swap succeeded; success closes the dialog, and
            // failure posts a tip that the quantity is too low.
            bool ok = TableCtrl.GetIntance().UseTaleItem(tableId, baseId);
            if (ok)
            {
                OnBtnClose();
            }
            else
            {
                EventCenter.Send(EventType.UI_TIP, "数量不足，无法替换");
            }

        }
    }
}
