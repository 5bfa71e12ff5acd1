/*
 * Shows a rule text chosen by an integer rule id passed as initData, taking the title and
 * description from data_rule. Rule id 5 also writes the inn's base popularity into an extra text.
 * After the text is set, a frame task resizes the scroll content to fit it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using Control;

namespace GameUI
{
    public class UITipRule : DlgBase
    {
        public Text txtRule;
        public GameObject txtContent;

        private string str = "";


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {

            // initData must be a boxed int; any other type throws on this cast.
            int ruleId = (int)initData;
            Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_rule", ruleId);
            this.FindComp<UIBgdlg>("UIBg").SetTitle((string)data["title"]);
            str = (string)data["desc"];
                

            if (ruleId == 5)
            {
                SetPopularInfo();
            }

            base.StartEnd();

            txtRule.text = str;

            // Runs resetContentSize through GTimer instead of calling it here, after the
            // description has been assigned.
            GTimer.GetIntance().AddFrameTask( () => { resetContentSize(); }, 5, 1);
        }

        void resetContentSize()
        {
            RectTransform content = txtRule.GetComponent<RectTransform>();
            // Width is fixed at 500 and height is the text's height plus 20, so a text 300 high
            // gives a 500 × 320 container.
            txtContent.GetComponent<RectTransform>().sizeDelta = new Vector2(500, content.sizeDelta.y + 20);
        }
   

#region 特殊需求
        void SetPopularInfo()
        {
            this.FindComp<Text>("txtOther").text = "当前客栈基础人气值：" + PlayerCtrl.GetIntance().GetBasePopular();
        }
#endregion
    }

}
