/*
 * Shows the result of a fight from a RewardData passed as init data: a win or fail banner, a score
 * row, an optional best-score row and a scrollable list of reward items. Start gives the list view
 * RefreshBag and OnClickBag, and then asks it for bagList.Count cells, each of which reads its
 * entry from bagList. Pressing the confirm button closes the dialog and then runs any forward
 * callback.
 */
using System.Collections.Generic;
using GameMgr;
using GameNetCenter.LocalDataType;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameBase;
using System;
using CircularScrollView;

namespace GameUI
{
    public class UITipFightReward : DlgBase
    {
        public GameObject nodeFail;
        public GameObject nodeSucess;
        public Button btnSure;
        public Text txtCenter;
        public Action forwardObj;
        public UICircularScrollView listRewardView;

        private RewardData rewardData;
        private List<TravelBagData> bagList;
        private PurchaseItemData purchase;
        private List<int> purchaseList;

        protected override void Start()
        {
            base.Start();
            rewardData = (RewardData)initData;
           
            bagList = rewardData.bagList;
            // Combined with any callback already held in forwardObj, so both run in OnBtnEnd.
            forwardObj += rewardData.forwardObj;
            listRewardView.Init(RefreshBag, OnClickBag);
            btnSure.onClick.AddListener(OnBtnEnd);
            SetIcon();
            nodeFail.SetActive(!rewardData.win);
            nodeSucess.SetActive(rewardData.win);
        }

        private void SetIcon()
        {
            FindComp<Text>("center", "txtCenter").text = rewardData.center;
            RefreshBagList();
        }

        private void RefreshBagList()
        {
            GameObject scoreStat = FindObj("scoreStat");
            scoreStat.SetActive(true);
            // A null or empty bagList hides the reward block; an empty list still reaches ShowList
            // with 0 cells.
            FindObj("nodeReward","reward").SetActive(bagList != null && bagList.Count>0);

            Text txtStat = FindComp<Text>(scoreStat, "txtStat");
            Text score = FindComp<Text>(txtStat.gameObject, "score");

            GameObject heightStat = FindObj(scoreStat, "heightStat");
            Text heightScore = FindComp<Text>(heightStat, "heightScore");
            score.text = rewardData.score.ToString();
            // A negative score, e.g. -20, turns the score text red; zero and positive scores keep
            // the default color.
            if (rewardData.score< 0)
            {
                score.color = Color.red;
            }
            if (!string.IsNullOrEmpty(rewardData.txtStat))
            {
                txtStat.text = rewardData.txtStat + "：";
            }

            // A negative heightScore, such as -1, hides the best-score row; 0 and above show it.
            heightStat.SetActive(rewardData.heightScore >= 0);
            if (rewardData.heightScore >= 0)
            {
                heightScore.text = rewardData.heightScore.ToString();
            }

            if (bagList == null) return;

            listRewardView.ShowList(bagList.Count);
        }

        private void RefreshBag(GameObject cell, int index)
        {
            var imgIcon = FindComp<Image>(cell, "imgIcon");
            var txtCount = FindComp<Text>(cell, "txtCount");
            var szName = FindComp<Text>(cell, "Text");

            // Cell indices are treated as 1-based: cell 1 reads bagList[0], and cell 3 reads
            // bagList[2].
            var id = bagList[index - 1].id;
            var type = bagList[index - 1].type;
            var count = bagList[index - 1].count;
            ControlBase<BagCtrl>.GetIntance().RefreshRewardList(szName,txtCount, imgIcon, id, type, count, 0);
        }

        private void OnClickBag(GameObject cell, int index)
        {
            var id = bagList[index - 1].id;
            var type = bagList[index - 1].type;
            var count = bagList[index - 1].count;
            ControlBase<BagCtrl>.GetIntance().OnClickReward(id, type, count, 0);
        }

        public override void OnBtnSide()
        {
        }

        private void OnBtnEnd()
        {
            // The dialog closes first, then the forward callback runs; a null callback just ends
            // here.
            OnBtnClose();
            if (forwardObj == null) return;
            forwardObj();
        }
    }
}
