/*
 * Shows the level-up result dialog. On Start it reads the player's game level from PlayerCtrl and
 * fills the level text and icon from that level's data_map_lv row. It also lists the waiter and
 * cook caps and a facility count taken from data_map_res. Confirming closes this dialog and then
 * pops up UIDayOpen.
 */
using GameBase;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIGameLvUpEnd : DlgBase
    {
        public GameObject nodeCur;
        public Button btnSure;

        protected override void Awake()
        {
            bOnly = true;
        }

        protected override void Start()
        {
            base.Start();

            btnSure.onClick.AddListener(OnBtnSure);

            SetCurLvInfo();
        }

        public override void OnBtnSide()
        {
           
        }

        private void SetCurLvInfo()
        {
            int lv = Control.ControlBase<Control.PlayerCtrl>.GetIntance().GetGameLv();

            Dictionary<string, JsonData> data = GetConfigData("data_map_lv", lv);

            Image imgLv = FindComp<Image>("imgLv");

            Text txtLv = FindComp<Text>("txtLv");
            Text txtOpen = FindComp<Text>(nodeCur, "txtOpen");

            txtLv.text = lv + "级";

            imgLv.sprite = GetUISpr("UIMain-" + ((string)data["lv_icon2"]));
            imgLv.SetNativeSize();

            string str = "小二最大人数：" + (int)data["waiter_max"];
            string str2 = "伙夫最大人数：" + (int)data["cooker_max"];
            // The facility count uses the next level, lv + 1, not the level whose row supplied the
            // two caps above.
            string str3 = "设施最大数量：" + maxTableCount(lv + 1);

            txtOpen.text = str + "\n" + str2 + "\n" + str3;
        }

        /// <summary>
        /// Counts the data_map_res rows whose open_lv is at most lv, so an empty table gives 0. For
        /// example, lv 4 with rows opening at 1, 3 and 5 gives 2.
        /// </summary>
        private int maxTableCount(int lv)
        {
            int iRet = 0;
            Dictionary<int, Dictionary<string, JsonData>> data = GetConfig("data_map_res");

            foreach (var v in data)
            {
                if (lv >= (int)v.Value["open_lv"])
                    ++iRet;
            }

            return iRet;
        }

        private void OnBtnSure()
        {
            OnBtnClose();

            UIMgr.PopupUI("UIDayOpen", true);
        }

    }
}
