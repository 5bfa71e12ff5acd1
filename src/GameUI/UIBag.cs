/*
 * Shows the player's bag as a scrolling grid split into tabs: each tab loads one item category
 * from BagCtrl, sorts it, and passes the count to the list view, which calls back to fill and
 * click each cell. The list is rebuilt for the selected tab whenever either subscribed event
 * fires. Clicking a cell opens UITipItem with a mode value, the item id and a second value taken
 * from the entry.
 */
using GameUI.Comp;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    public class UIBag : DlgBase
    {
        public TabBtn TabBtn;
        public CircularScrollView.UICircularScrollView propListView;
        List<int[]> propBagList;
        private int baseId = 0;

        protected override void Awake()
        {
            TabBtn.Init(onBtnClick);
            EventCenter.On<int>(EventType.CHOOSE_CLERK_ID, OnUseItem);
            EventCenter.On<int>(EventType.ITEM_COUNT_UPDATE, OnUseItem);
            propListView.Init(OnRefreshProp, OnClickProp);
            propListView.m_Row = 4;
            // Dragging stays off until StartEnd turns it on.
            propListView.dragEnable(false);
        }
        protected override void Start()
        {
            base.Start();
            onBtnClick(0);
            

        }

        protected override void StartEnd()
        {
            base.StartEnd();
            propListView.dragEnable(true);
        }

        protected override void OnDestroy()
        {
            // Unsubscribes the same handlers that Awake registered, before the base teardown.
            EventCenter.Off<int>(EventType.CHOOSE_CLERK_ID, OnUseItem);
            EventCenter.Off<int>(EventType.ITEM_COUNT_UPDATE, OnUseItem);

            base.OnDestroy();
        }
        void onBtnClick(int index)
        {
            switch (index)
            {
                case 0://食物
                    propBagList = Control.ControlBase<Control.BagCtrl>.GetIntance().GetBagIdList(GameBase.Type.ItemType.FOOD);
                    // Food, decorations and other items sort by element 3 of each entry, highest
                    // first; books sort by element 0, lowest first.
                    propBagList.Sort(delegate (int[] a, int[] b) { return b[3] - a[3]; });
                    break;
                case 1://书
                    propBagList = Control.ControlBase<Control.BagCtrl>.GetIntance().GetBagIdList(GameBase.Type.ItemType.BOOK);
                    propBagList.Sort(delegate (int[] a, int[] b) { return a[0] - b[0]; });
                    break;
                case 2://装饰品
                    propBagList = Control.ControlBase<Control.BagCtrl>.GetIntance().GetBagIdList(GameBase.Type.ItemType.TABLE);
                    propBagList.Sort(delegate (int[] a, int[] b) { return b[3] - a[3]; });
                    break;
                case 3://其他  合成材料
                    propBagList = Control.ControlBase<Control.BagCtrl>.GetIntance().GetBagIdList(GameBase.Type.ItemType.OTHER);
                    List<int[]> boxIds = Control.ControlBase<Control.BagCtrl>.GetIntance().GetBagIdList(GameBase.Type.ItemType.BOX);
                    // Box items are put in front of the other items before the shared sort, so
                    // both kinds appear on this tab.
                    propBagList.InsertRange(0, boxIds);
                    propBagList.Sort(delegate (int[] a, int[] b) { return b[3] - a[3]; });
                    break;

            }

            propListView.ShowList(propBagList.Count);
        }
        void OnRefreshProp(GameObject cell, int index)
        {
            // The list view passes 1-based indices, hence index - 1.
            int[] ids = propBagList[index - 1];
            FindComp<NodeBagItem>(cell, "NodeBagItem").SetItemInfo(ids[0]);
        }

        void OnClickProp(GameObject cell, int index)
        {
            int[] ids = propBagList[index - 1];
            Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_item", ids[0]);
            List<int> lstData = new List<int>();
            // The first value of the popup data picks the tip mode: box items, then OTHER items
            // with sub_type 1, then everything else.
            if ((int)data["base_type"] == (int)GameBase.Type.ItemType.BOX)
            {
                lstData.Add((int)GameBase.Type.ItemType.BOX);
            }
            else if ((int)data["base_type"] == (int)GameBase.Type.ItemType.OTHER && (int)data["sub_type"] == 1)
            {
                lstData.Add((int)GameBase.Type.BuyShopType.USE_BOOK);
            }
            else
            {
                lstData.Add((int)GameBase.Type.BuyShopType.NORMAL);
            }
            lstData.Add(ids[0]);
            lstData.Add(ids[1]);
            UIMgr.PopupUI("UITipItem", lstData);
        }

        /// <summary>
        /// Ignores the id and reloads the selected tab from BagCtrl.
        /// </summary>
        void OnUseItem(int clerkId)
        {
            onBtnClick(TabBtn.SelectInex);
        }
    }
}
