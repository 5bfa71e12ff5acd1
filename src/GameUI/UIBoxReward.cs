/*
 * Shows a reward dialog from a BoxReawrdData passed as initData. Start turns the reward ids into
 * items through BagCtrl, fills the list, title and tip, and labels the button by reward type. On
 * click, a COMMON box just closes, while a GOLD_MARKET_REWARD box first calls
 * HeroMarketCtrl.GetTimesReward with the data's id and then closes.
 */
using System.Collections.Generic;
using Control;
using UnityEngine.UI;
using GameBase;
using UnityEngine;
using LitJson;
using GameMgr;
using GameUI.Comp;

namespace GameUI
{
    public class BoxReawrdData
    {
        public string title;
        public string tipContent;
        public List<int> rewardList;
        public BoxRewardDataType type;
        public int id;
    }
    public class UIBoxReward : DlgBase
    {
        public Button btnSure;
        public Text txtTip;
        public Text txtTitle;
        public RewardList rewardListView;

        private BoxReawrdData rewardData;

        protected override void Awake()
        {
            this.btnSure.onClick.AddListener(OnBtnSure);
        }

        protected override void Start()
        {
            base.Start();
            // initData must be a BoxReawrdData, since a non-null object of another type makes this
            // cast throw.
            rewardData = (BoxReawrdData)initData;
            List<itemReward> items = BagCtrl.GetIntance().GetRewardData(rewardData.rewardList);
            rewardListView.InitListView(items);
            txtTip.text = rewardData.tipContent;
            txtTitle.text = rewardData.title;
            Text txtBtn = this.FindComp<Text>(btnSure.gameObject, "Text");
            if (rewardData.type == BoxRewardDataType.COMMON)
            {
                txtBtn.text = "确定";
            }
            else if (rewardData.type == BoxRewardDataType.GOLD_MARKET_REWARD)
            {
                txtBtn.text = "领取";
            }

        }

        private void OnBtnSure()
        {
            if (rewardData.type == BoxRewardDataType.COMMON)
            {
                OnBtnClose();
                return;
            }
            else if (rewardData.type == BoxRewardDataType.GOLD_MARKET_REWARD)
            {
                // Only this type uses id, and it is passed on before the dialog closes.
                HeroMarketCtrl.GetIntance().GetTimesReward(rewardData.id);
                OnBtnClose();
                return;
            }
        }
    }
}
