/*
 * Shows help entries from the data_game_help config one page at a time. Start collects the
 * config's keys in the dictionary's enumeration order as the page list, and each page shows that
 * entry's name and its desc after GameBase.Common.convHtml. OnBtnNext and OnBtnPre step the
 * 1-based page, wrapping at both ends. An empty config leaves strList empty, and the first
 * ShowRuleInfo then indexes past its end.
 */
using UnityEngine;
using GameUI;
using UnityEngine.UI;
using System.Collections.Generic;



using DG.Tweening;
using Control;
using GameMgr;

namespace GameUI
{
    /**
     * 说明
     */
    public class UIGameHelp : DlgBase
    {
        public UnityEngine.UI.Text txtRule;
        public UnityEngine.UI.Text txtName;

        /// <summary>
        /// 1-based: page N shows the entry keyed by strList[N − 1].
        /// </summary>
        private int page = 1;
        private int maxPage = 1;

        private List<int> strList;
        protected override void Awake()
        {
            base.Awake();
        }


        protected override void Start()
        {
            base.Start();

            Dictionary<int, Dictionary<string, LitJson.JsonData>> config = GameDataConfig.getConfig("data_game_help");

            strList = new List<int>();

            foreach(KeyValuePair<int, Dictionary<string, LitJson.JsonData>> th in config)
            {
               
                strList.Add(th.Key);
            }

            maxPage = strList.Count;

            RefreshPage();
        }


        private void ShowRuleInfo()
        {
            Dictionary<string, LitJson.JsonData> data = GameDataConfig.getConfigData("data_game_help", strList[page-1]);
            string tip = GameBase.Common.convHtml((string)data["desc"]);
            txtRule.text = tip;
            txtName.text = (string)data["name"];
        }

        private void OnBtnNext()
        {
            page += 1;

            // Wraps forward from the last page to page 1, and OnBtnPre wraps from page 1 back to
            // maxPage.
            if (page > maxPage)
            {
                page = 1;
            }
            RefreshPage();
        }

        private void OnBtnPre()
        {
            page -= 1;

            if (page < 1)
            {
                page = maxPage;
            }

            RefreshPage();
        }

        private void RefreshPage()
        {
            this.ShowRuleInfo();

        }
    }
}
