/*
 * Shows a row of reward items in a circular scroll view and sizes it to its contents. Awake
 * registers the fill and click callbacks and turns dragging off. InitListView (larger 137-unit
 * cells) or InitListView2 (smaller 80-unit cells) then stores the list and sets the cell count. Up
 * to three items, the view shrinks to fit them exactly; past three, it gets a fixed width and
 * dragging is turned on. Each cell's icon, name and count, and any tap on it, are handed to
 * BagCtrl along with the item's id, type, total count and reward id.
 */
using System;
using System.Collections.Generic;
using Control;
using DG.Tweening;
using GameMgr;
using GameUI;
using GameUI.Comp;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp {
    public class RewardList : UIBase {
        public CircularScrollView.UICircularScrollView rewardListView;

        private List<itemReward> dataList = null;

        protected override void Awake() {
            //配置CellView的点击、显示回调
            rewardListView.Init(this.RefreshRewardItem, this.OnClickItem);
            // Dragging starts off; only the InitListView methods turn it on, and only for lists
            // longer than three.
            rewardListView.dragEnable(false);
        }

        /// <summary>
        /// 初始化配置
        /// </summary>
        public void InitListView(List<itemReward> list) {
            dataList = list;
            //设置item数量
            rewardListView.ShowList(dataList.Count);
            //设置列表大小
            if (dataList.Count <= 3) {
                // The width fits the cells plus 5-unit gaps, so 2 items give 137*2 + 5*1 = 279
                // wide by 130 high. The view and its scroll content get the same size, so there is
                // nothing to scroll.
                Vector2 size = new Vector2(137 * dataList.Count + 5 * (dataList.Count - 1), 130);
                ( (RectTransform) rewardListView.GetComponent<RectTransform>() ).sizeDelta = size;
                ( (RectTransform) rewardListView.GetComponent<ScrollRect>().content.GetComponent<RectTransform>() ).sizeDelta = size;
            } else {
                ( (RectTransform) rewardListView.GetComponent<RectTransform>() ).sizeDelta = new Vector2(400, 130);
                rewardListView.dragEnable(true);
            }
        }

        public void InitListView2(List<itemReward> list) {
            dataList = list;
            //设置item数量
            rewardListView.ShowList(dataList.Count);
            //设置列表大小
            if (dataList.Count <= 3) {
                // Same fit-to-content rule with 80-unit cells: 3 items give 80*3 + 5*2 = 250 wide
                // by 80 high.
                Vector2 size = new Vector2(80 * dataList.Count + 5 * (dataList.Count - 1), 80);
                ( (RectTransform) rewardListView.GetComponent<RectTransform>() ).sizeDelta = size;
                ( (RectTransform) rewardListView.GetComponent<ScrollRect>().content.GetComponent<RectTransform>() ).sizeDelta = size;
            } else {
                ( (RectTransform) rewardListView.GetComponent<RectTransform>() ).sizeDelta = new Vector2(330, 80);
                rewardListView.dragEnable(true);
            }
        }

        private void RefreshRewardItem(GameObject cell, int index) {
            var imgIcon = this.FindComp<Image>(cell, "imgIcon");
            var txtName = this.FindComp<Text>(cell, "txtName");
            var txtCount = this.FindComp<Text>(cell, "txtCount");
            txtCount.text = "";
            txtCount.color = Color.white;
            imgIcon.transform.localScale = Vector3.one * 1;
            // The scroll view numbers its cells from 1, so cell index 1 maps to dataList[0].
            var itemId = dataList[index - 1].id;
            var itemType = dataList[index - 1].type;
            // The displayed amount is the item's count times its reward multiplier; for example,
            // count 10 with rewardCount 3 shows 30.
            var itemCount = dataList[index - 1].count * dataList[index - 1].rewardCount;
            var forend = dataList[index - 1].rewardId;
            BagCtrl.GetIntance().RefreshRewardList(txtName, txtCount, imgIcon, itemId, itemType, itemCount, forend);
        }

        /// <summary>
        /// Reads the entry the same way as RefreshRewardItem, so a tap reports the same values the
        /// cell displays.
        /// </summary>
        private void OnClickItem(GameObject cell, int index) {
            var itemId = dataList[index - 1].id;
            var itemType = dataList[index - 1].type;
            var itemCount = dataList[index - 1].count * dataList[index - 1].rewardCount;
            var forend = dataList[index - 1].rewardId;
            BagCtrl.GetIntance().OnClickReward(itemId, itemType, itemCount, forend);
        }
        public Dictionary<string, JsonData> GetConfigData(string name, int key) {
            return GameMgr.GameDataConfig.getConfigData(name, key);
        }
    }
}
