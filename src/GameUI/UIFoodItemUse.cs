/*
 * Shows the food items in the bag as a selectable list so that one can be picked for a slot of a
 * menu entry. Start unpacks initData, loads FOOD rows from BagCtrl, and then SortItem lowers each
 * row's count by the picks already made. SortItem also drops used-up rows, rates each row's fit
 * against the entry's fit_high and fit_low lists, and orders the list. The scroll view draws cells
 * from idList using 1-based indexes. The same reload runs whenever an item count changes, and the
 * use button reports the choice by event and closes the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using GameBase;
using GameMgr;
using GameNetCenter;
using UnityEngine;
using UnityEngine.UI;
using GameUI.Comp;
using CircularScrollView;
using Control;
using LitJson;

namespace GameUI
{
    public class UIFoodItemUse : DlgBase
    {

        public UICircularScrollView listItem;
        public Button btnUse;
        public GameObject panelAttr;
        public Text txtDesc;

        /// <summary>
        /// Bag rows as int arrays: [0] item id, [1] count, [2] fit level set by SortItem, [3] a
        /// secondary key read only by the sort.
        /// </summary>
        private List<int[]> idList;
        /// <summary>
        /// Item ids already chosen; an id listed twice lowers that item's shown count by two.
        /// </summary>
        private List<int> selectList;

        private GameBase.Type.ItemType itemType;

        /// <summary>
        /// Menu entry id from initData[0], used to look up the data_menu fit lists.
        /// </summary>
        private int baseId;
        /// <summary>
        /// Slot position from initData[1], sent back unchanged with the chosen item.
        /// </summary>
        private int pos;

        protected override void Awake()
        {
            base.Awake();
            listItem.Init(OnRefreshCell, OnSelectCell);

            btnUse.onClick.AddListener(OnBtnClick);

            // Registered here and removed in OnDestroy; without the removal the event would keep
            // calling into a destroyed dialog.
            EventCenter.On<int>(EventType.ITEM_COUNT_UPDATE, OnItemUpdate);

        }

        protected override void OnDestroy()
        {
            EventCenter.Off<int>(EventType.ITEM_COUNT_UPDATE, OnItemUpdate);
            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();
            var _initData = (List<int>)initData;
            baseId = _initData[0];
            pos = _initData[1];
            selectList = new List<int>();
            for (int i = 1; i < _initData.Count; i++)
            {
                selectList.Add(_initData[i]);
            }

            itemType = GameBase.Type.ItemType.FOOD;

            idList = BagCtrl.GetIntance().GetBagIdList(itemType);
            SortItem();
            listItem.ShowList(idList.Count);
        }

        private void OnItemUpdate(int itemId)
        {
            // Rows are reloaded from BagCtrl before sorting, because SortItem lowers counts and
            // removes rows in place and needs fresh data each time.
            idList = BagCtrl.GetIntance().GetBagIdList(itemType);
            SortItem();
            listItem.ShowList(idList.Count);
        }


        /// <summary>
        /// Counts how often id appears in selectList; an id never picked gives 0.
        /// </summary>
        private int selectCount(int id)
        {
            int _res = 0;
            foreach (var item in selectList)
            {
                if (item == id)
                    _res++;
            }
            return _res;
        }


        /// <summary>
        /// Walks idList backwards so that RemoveAt does not shift rows still to be visited.
        /// Example: a row [5, 3, ...] with item 5 picked twice keeps count 1; picked three times it
        /// reaches 0 and is removed.
        /// </summary>
        private void SortItem()
        {
            if (idList.Count <= 0)
            {
                return;
            }
            var _foodData = GetConfigData("data_menu", baseId);
            for (int i = idList.Count - 1; i >= 0; i--)
            {
                int[] _sData = idList[i];
                _sData[1] -= selectCount(_sData[0]);
                if (_sData[1] <= 0)
                {
                    idList.RemoveAt(i);
                    continue;
                }

                // A match in fit_high sets level 2, but the fit_low loop runs afterwards, so an id
                // in both lists ends at 1. Rows in neither list keep whatever [2] value they
                // already had.
                for (int j = 0; j < _foodData["fit_high"].Count; j++)
                {
                    if ((int)_foodData["fit_high"][j] == _sData[0])
                    {
                        _sData[2] = 2;
                    }
                }
                for (int j = 0; j < _foodData["fit_low"].Count; j++)
                {
                    if ((int)_foodData["fit_low"][j] == _sData[0])
                    {
                        _sData[2] = 1;
                    }
                }
            }

            // Orders by fit level from high to low, then by [3] from high to low, then by item id
            // ascending.
            idList.Sort(delegate (int[] a, int[] b)
            {
                if (a[2] != b[2])
                    return b[2] - a[2];
                if (b[3] != a[3])
                    return b[3] - a[3];
                return a[0] - b[0];
            });
        }


        private void OnRefreshCell(GameObject cell, int index)
        {
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtFit = FindComp<Text>(cell, "txtFit");
            Image imgIcon = FindComp<Image>(cell, "imgIcon");
            GameObject imgSelect = FindObj(cell, "imgSelect"); ;

            // Scroll-view indexes start at 1, hence index - 1 into idList.
            int itemId = idList[index - 1][0];
            var _data = GetConfigData("data_item", itemId);

            txtCount.text = "剩余数量:" + idList[index - 1][1];
            txtName.text = (string)_data["name"];
            imgIcon.sprite = GetUISpr("ItemIcon-" + (string)_data["icon"]);
            imgSelect.SetActive(index == listItem.SelectIndex);

            // Levels 2 and 1 get their own labels; any other value uses the last label.
            var _fitType = idList[index - 1][2];
            if (_fitType == 2)
                txtFit.text = "契合度极佳";
            else if (_fitType == 1)
                txtFit.text = "契合度不错";
            else
                txtFit.text = "契合度一般";
        }

        private void OnSelectCell(GameObject cell, int index)
        {
            int itemId = idList[index - 1][0];

            NodeAttr _attr = panelAttr.GetComponent<NodeAttr>();
            var _data = GetConfigData("data_item", itemId);
            // Fills the attribute panel from the item's effect_value config and shows the item's
            // description.
            _attr.RefreshAttr((JsonData)_data["effect_value"]);

            txtDesc.text = (string)_data["item_desc"];
        }

        private void OnBtnClick()
        {
            // Index 0 or an index past the list end means nothing valid is selected, so the click
            // is ignored.
            if (listItem.SelectIndex < 1)
                return;
            if (listItem.SelectIndex > idList.Count)
                return;
            int itemId = idList[listItem.SelectIndex - 1][0];
            // Listeners of FOOD_ITEM_SELECT receive the slot position and the item id, and then
            // the dialog closes itself.
            EventCenter.Send<int, int>(EventType.FOOD_ITEM_SELECT, pos, itemId);

            OnBtnClose();
        }

    }
}
