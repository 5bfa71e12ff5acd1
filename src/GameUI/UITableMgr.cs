/*
 * Lists every table id from TableCtrl with its configured name and icon, and opens the UITable
 * dialog for a clicked entry. Refresh loads the id list. Level-update events only redraw from that
 * stored list, so Refresh must run before the first event arrives.
 */
using CircularScrollView;
using Control;
using GameNetCenter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class UITableMgr : PanelBase
    {

        public UICircularScrollView listTable;

        /// <summary>
        /// Filled by Refresh; a 1-based cell index n maps to tableList[n - 1].
        /// </summary>
        List<int> tableList;

        public override void Awake()
        {
            listTable.Init(onRefreshCell, onClickCell);
            EventCenter.On<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
        }
        void OnDestroy()
        {
            EventCenter.Off<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
        }
        public override void Refresh()
        {
            tableList = TableCtrl.GetIntance().GetTableIdList();
            listTable.ShowList(tableList.Count);
        }
        void OnTableLvUpdate(int id)
        {
            listTable.ShowList(tableList.Count);
        }
        void onRefreshCell(GameObject cell, int index)
        {
            Text txtName = cell.transform.Find("txtName").gameObject.GetComponent<Text>();
            Text txtNum = cell.transform.Find("txtNum").gameObject.GetComponent<Text>();
            Image imgTable = cell.transform.Find("imgTable").gameObject.GetComponent<Image>();
            int id = tableList[index - 1];

            // Each entry is a placed table id; its res_id selects the data_map_res_lv row for name
            // and icon.
            int resId = TableCtrl.GetIntance().GetTableInfo(id).res_id;
            var jdItem = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", resId);

            txtName.text = (string)jdItem["name"];
            imgTable.sprite = GameBase.Common.GetTableSpr((string)jdItem["table_name"]);
            // The selection marker is always hidden in this list.
            cell.transform.Find("imgSelect").gameObject.SetActive(false);
        }
        void onClickCell(GameObject cell, int index)
        {
            int tableId = tableList[index - 1];
            // The table id is passed as a plain int, which UITable casts from initData.
            UIMgr.PopupUI("UITable", tableId);
        }
        int getSelectTableId()
        {
            int curIndex = listTable.SelectIndex;
            // A SelectIndex below 1 means nothing is selected and maps to 0, which both button
            // handlers treat as a no-op.
            if (curIndex < 1)
            {
                return 0;
            }
            return tableList[curIndex - 1];
        }
        void onBtnInfo()
        {
            int tableId = getSelectTableId();
            if (tableId == 0)
            {
                return;
            }
            // Opens UITable with a list holding the table id and a fixed 1.
            List<int> param = new List<int>();
            param.Add(tableId);
            param.Add(1);
            UIMgr.OpenUI("UITable", param);
        }
        void onBtnChange()
        {
            int tableId = getSelectTableId();
            if (tableId == 0)
            {
                return;
            }
            List<int> param = new List<int>();
            param.Add(tableId);
            param.Add(1);
            UIMgr.OpenUI("UITableList", param);
        }
    }
}
