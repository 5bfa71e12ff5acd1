/*
 * Shows an end-of-activity reward dialog driven by a RewardData object passed as initData. Start
 * keeps the bag list and the callback, binds both circular scroll lists to their fill and click
 * handlers, then SetIcon picks one of three layouts by RewardType: research purchase offers, a war
 * result, or a score summary with rewards. Both lists pass 1-based indexes, so every handler reads
 * entry index - 1. Closing with the confirm button runs the caller's forwardObj, if one was given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CircularScrollView;
using GameNetCenter.LocalDataType;
using GameBase;
using Control;

namespace GameUI
{
    /// <summary>
    /// Input for UITipReward; fields the caller leaves unset keep these defaults, so heightScore -1
    /// hides the best-score row and txtStat labels the score line.
    /// </summary>
    public class RewardData
    {
        /// <summary>
        /// Items shown in the reward list; null leaves the list unpopulated.
        /// </summary>
        public List<TravelBagData> bagList;
        public int score = 0;
        public string center = "";
        /// <summary>
        /// Callback run after the confirm button closes the dialog.
        /// </summary>
        public System.Action forwardObj;
        public RewardType type;
        public int other = 0; //0 奖励 1 惩罚
        public string txtStat = "本次分数";
        public int heightScore = -1;
        public bool win = false;
    }

    public class UITipReward : DlgBase
    {
        public Button btnSure;
        public Text txtCenter;

        public GameObject nodeSucess;
        public GameObject nodeFail;

        public System.Action forwardObj;

        public UICircularScrollView listRewardView;
        public UICircularScrollView listResearchView;

        List<TravelBagData> bagList;
        RewardData rewardData;

        PurchaseItemData purchase;
        List<int> purchaseList;

        protected override void Start()
        {
            base.Start();
            rewardData = (RewardData)(initData);
            bagList = rewardData.bagList;

            // Combining with null is allowed, so a caller without a callback leaves forwardObj as
            // it was.
            forwardObj += rewardData.forwardObj;

            listRewardView.Init(RefreshBag, OnClickBag);
            listResearchView.Init(OnRefreshResearch, OnClickResearch);

            btnSure.onClick.AddListener(OnBtnEnd);

            SetIcon();
        }

        void SetIcon()
        {
            this.FindComp<Text>("center", "txtCenter").text = rewardData.center;

            // RESEARCH ignores bagList and the score fields, WAR ignores the score fields, and
            // every other type uses the score layout.
            if (rewardData.type == RewardType.RESEARCH)
            {
                InitResearch();
            }
            else if (rewardData.type == RewardType.WAR)
            {
                warReward();
            }
            else
            {
                RefreshBagList();
            }
        }

        void warReward()
        {
            GameObject node = FindObj("reward", "scoreStat");
            node.SetActive(false);
            // other 0 shows the success node; any other value shows the failure node.
            nodeSucess.SetActive(rewardData.other == 0);
            nodeFail.SetActive(rewardData.other != 0);

            // With no bag list the confirm button also keeps its layout label.
            if (bagList == null)
            {
                return;
            }
            
            listRewardView.ShowList(bagList.Count);
            this.FindComp<Text>(btnSure.gameObject, "Text").text = "收下";
        }

        void RefreshBagList()
        {
            GameObject node = FindObj("reward", "scoreStat");
            node.SetActive(true);
            // The reward list node is shown only for a non-empty bag list.
            FindObj("reward", "listReward").SetActive(bagList != null && bagList.Count > 0);
            FindObj("listResearch").SetActive(false);
            Text txtStat = this.FindComp<Text>(node, "txtStat");
            Text txtScore = this.FindComp<Text>(txtStat.gameObject, "score");
            GameObject heightNode = FindObj(node, "heightStat");
            Text heightScore = this.FindComp<Text>(heightNode, "heightScore");

            txtScore.text = rewardData.score.ToString();
            // A negative score turns the number red.
            if (rewardData.score < 0)
            {
                txtScore.color = Color.red;
            }
            // A null or empty txtStat keeps the label from the layout; otherwise a full-width
            // colon is appended to the given text.
            if (rewardData.txtStat != null && rewardData.txtStat != "")
            {
                txtStat.text = rewardData.txtStat + "：";
            }

            // The default of -1 hides the best-score row; 0 or more shows it with that value.
            heightNode.SetActive(rewardData.heightScore >= 0);
            if (rewardData.heightScore >= 0)
            {
                heightScore.text = rewardData.heightScore.ToString();
            }


            if (bagList == null)
            {
                return;
            }
           
            listRewardView.ShowList(bagList.Count);
        }

        void RefreshBag(GameObject cell, int index)
        {
            Image imgIcon = this.FindComp<Image>(cell, "imgIcon");
            Text txtCount = this.FindComp<Text>(cell, "txtCount");
            Text txtName = this.FindComp<Text>(cell, "Text");
            

            // The scroll view passes 1-based indexes, so cell 1 shows bagList[0].
            int id = bagList[index - 1].id;
            int type = bagList[index - 1].type;
            int count = bagList[index - 1].count;

            Control.ControlBase<Control.BagCtrl>.GetIntance().RefreshRewardList(txtName, txtCount, imgIcon, id, type, count);
        }

        void OnClickBag(GameObject cell, int index)
        {
            int id = bagList[index - 1].id;
            int type = bagList[index - 1].type;
            int count = bagList[index - 1].count;

            Control.ControlBase<Control.BagCtrl>.GetIntance().OnClickReward(id, type, count);
        }

        void InitResearch()
        {
            FindObj("reward").SetActive(false);
            FindObj("listResearch").SetActive(true);

            // The research layout lists the current purchase offers from ClerkCtrl instead of
            // bagList.
            purchase = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetPurchaseSta();
            purchaseList = purchase.itemList;
            listResearchView.ShowList(purchaseList.Count);
        }


        void OnRefreshResearch(GameObject cell, int index)
        {
            Image imgIcon = this.FindComp<Image>(cell, "imgIcon");
            Text txtCount = this.FindComp<Text>(cell, "txtCount");
            Text txtPrice = this.FindComp<Text>(cell, "txtPrice");
            Text txtName = this.FindComp<Text>(cell, "txtName");
            int marketId = purchaseList[index - 1];
            var data = GameMgr.GameDataConfig.getConfigData("data_market_random", marketId);
            // Each data_market_random row points to a data_reward row whose reward_list holds the
            // item id at [0] and the amount at [1].
            var reward = GameMgr.GameDataConfig.getConfigData("data_reward", (int)data["reward_list"]);
            int itemId = (int)reward["reward_list"][0];
            var item = GameMgr.GameDataConfig.getConfigData("data_item", itemId);
            imgIcon.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)item["icon"]);
            txtCount.text = ((int)reward["reward_list"][1]).ToString();
            int cost = (int)data["cost"];
            // discoust is applied on a ten-point scale and the price rounds up: with discoust 8
            // and cost 33, 0.8 × 33 = 26.4 shows as 27.
            txtPrice.text = Mathf.CeilToInt(purchase.discoust / 10f * cost).ToString();
            txtName.text = (string)item["name"];
        }

        void OnClickResearch(GameObject cell, int index)
        {
            int marketId = purchaseList[index - 1];
            var data = GameMgr.GameDataConfig.getConfigData("data_market_random", marketId);
            var reward = GameMgr.GameDataConfig.getConfigData("data_reward", (int)data["reward_list"]);
            int type = (int)reward["reward_list"][0];
            List<int> tipData = new List<int>();
            tipData.Add(0);//默认商店物品
            tipData.Add(type);
            tipData.Add((int)reward["reward_list"][1]);
            // UITipItem receives [0, reward_list[0], amount]; the second value is the same entry
            // OnRefreshResearch treats as the item id.
            UIMgr.PopupUI("UITipItem", tipData);
            
        }

        public override void OnBtnSide()
        {

        }

        void OnBtnEnd()
        {
            // Closes first and then runs the callback; with no callback the button only closes.
            OnBtnClose();
            if (forwardObj == null)
                return;
            forwardObj.Invoke();
        }
    }


}
