/*
 * Popup describing one wealth-ranking entry, opened with a data_stress_spec id as initData. Start
 * compares that entry's rank with the player's wealth rank from ContestCtrl and fills either the
 * player's own panel or the opponent panel. For the opponent panel, the entry's fight status and
 * relative rank set the status text and the state of the fight button. The fight button opens a
 * UITip confirmation carrying the same id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using GameMgr;
using Control;
using LitJson;
using DG.Tweening;
namespace GameUI
{
    public class UIWealthRankTip : DlgBase
    {
        public Button btnSure;
        public Button btnFight;
        /// <summary>
        /// Table id taken from initData in Start; both panel builders and OnBtnFight use it.
        /// </summary>
        int fightId;
        protected override void Awake()
        {
            base.Awake();
            btnFight.onClick.AddListener(OnBtnFight);
            btnSure.onClick.AddListener(OnBtnClose);
        }

        protected override void Start()
        {
            base.Start();
            // initData must be a boxed int; any other type makes this cast throw.
            fightId = (int)initData;
            int myRank = ContestCtrl.GetIntance().GetWealthRank();
            Dictionary<string, JsonData> dataConfig = GetConfigData("data_stress_spec", fightId);
            int rank = (int)dataConfig["rank"];
            // Equal ranks mean the entry is the player's own slot.
            if (myRank == rank)
            {
                SetMyRank();
            }
            else
            {
                SetOtherRank();
            }
        }

        void SetMyRank()
        {
            GameObject nodeMy = FindObj("nodeMy");
            GameObject nodeOther = FindObj("nodeOther");
            nodeMy.gameObject.SetActive(true);
            nodeOther.gameObject.SetActive(false);
            Text txtIncome = FindComp<Text>(nodeMy, "txtIncome");
            Text txtRank = FindComp<Text>(nodeMy, "txtRank");
            Dictionary<string, JsonData> dataConfig = GetConfigData("data_stress_spec", fightId);
            txtRank.text = (int)dataConfig["rank"]+"";
            // The player's own figure comes from DailyDataCtrl, not from the table.
            txtIncome.text = DailyDataCtrl.GetIntance().GetMaxIncome().ToString();
            btnFight.gameObject.SetActive(false);
            btnSure.gameObject.SetActive(true);
            // The own-rank panel is sized 360 by 420; SetOtherRank sizes the opponent panel 360 by
            // 520.
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(360, 420);
            GameObject nodeRank = FindObj("nodeRank");
            Image imgIcon = FindComp<Image>(nodeRank);
            GameObject imgLock = FindObj(nodeRank, "imgLock");
            Text txtName = FindComp<Text>(nodeRank, "txtName");
            Text txtRankR = FindComp<Text>(nodeRank, "txtRank");
            txtName.text = "我的客栈";
            imgLock.gameObject.SetActive(false);
            txtRankR.text = (int)dataConfig["rank"]+"";
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            Dictionary<string, JsonData> dataGameMap = GameMgr.GameDataConfig.getConfigData("data_map_lv", gameLv);
            // The icon follows the player's current game level through the lv_icon2 field of
            // data_map_lv.
            imgIcon.sprite = GetUISpr("UIMain-"+(string)dataGameMap["lv_icon2"]);
            imgIcon.SetNativeSize();
        }

        void SetOtherRank()
        {
            GameObject nodeMy = FindObj("nodeMy");
            GameObject nodeOther = FindObj("nodeOther");
            nodeMy.gameObject.SetActive(false);
            nodeOther.gameObject.SetActive(true);
            Text txtIncome = FindComp<Text>(nodeOther, "txtIncome");
            Text txtRank = FindComp<Text>(nodeOther, "txtRank");
            Text txtIncomeMy = FindComp<Text>(nodeOther, "txtIncomeMy");
            Text txtSta = FindComp<Text>(nodeOther, "txtSta");
            Dictionary<string, JsonData> dataConfig = GetConfigData("data_stress_spec", fightId);
            txtRank.text = (int)dataConfig["rank"]+"";
            // The opponent's wealth comes from the table row, while the player's figure below
            // comes from DailyDataCtrl.
            txtIncome.text = (int)dataConfig["wealth"]+"";
            txtIncomeMy.text = DailyDataCtrl.GetIntance().GetMaxIncome().ToString();
            // Defaults before the status check: fight button shown, confirm button hidden; the
            // branches below may change this.
            btnFight.gameObject.SetActive(true);
            btnSure.gameObject.SetActive(false);
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(360, 520);
            GameObject nodeRank = FindObj("nodeRank");
            Image imgIcon = FindComp<Image>(nodeRank);
            GameObject imgLock = FindObj(nodeRank, "imgLock");
            Text txtName = FindComp<Text>(nodeRank, "txtName");
            Text txtRankR = FindComp<Text>(nodeRank, "txtRank");
            int rank = (int)dataConfig["rank"];
            txtName.text = (string)dataConfig["name"];
            imgLock.gameObject.SetActive(false);
            txtRankR.text = rank+"";
            // Ranks 1 to 3 get a different icon sprite from the rest.
            if (rank <= 3)
            {
                imgIcon.sprite = GetUISpr("UIWealthRank-FengYunBang_5");
            }
            else
            {
                imgIcon.sprite = GetUISpr("UIWealthRank-FengYunBang_4");
            }
            imgIcon.SetNativeSize();
            int myRank = ContestCtrl.GetIntance().GetWealthRank();
            // With status 0 the fight button ends hidden or disabled, and the rank comparison
            // picks which.
            if (ContestCtrl.GetIntance().FightSta(fightId) == 0)
            {
                // A larger rank number than the player's, e.g. rank 7 against 5, swaps the fight
                // button for the confirm button.
                if (rank > myRank)
                {
                    //手下败将
                    txtSta.text = "手下败将";
                    btnFight.gameObject.SetActive(false);
                    btnSure.gameObject.SetActive(true);
                }
                else 
                {
                    //被锁定
                    txtSta.text = "仰望";
                    // A smaller rank number, e.g. rank 2 against 5, keeps the fight button visible
                    // but grayed and non-interactable, with the lock shown; btnSure stays hidden
                    // from the defaults above.
                    imgLock.gameObject.SetActive(true);
                    Common.GrayObj(btnFight.gameObject, true);
                    btnFight.interactable = false;
                }
            }
            else
            {
                // Any non-zero status enables the fight button and clears its gray, undoing an
                // earlier disabled state.
                txtSta.text = "可挑战";
                Common.GrayObj(btnFight.gameObject, false);
                btnFight.interactable = true;
            }
        }

        void OnBtnFight()
        {
            // The UITip dialog receives the START_FIGHT type and this entry's id; this method
            // starts nothing itself.
            TipData data = new TipData();
            data.tipType = TipType.START_FIGHT;
            data.id = fightId;
            data.title = "踢馆";
            data.content = "是否对当前排名的客栈发起踢馆挑战？";
            UIMgr.PopupUI("UITip", data);
        }
    }
}
