/*
 * Runs the dish-research dialog. It either shows a research already in progress, read from
 * MenuCtrl, or lets the player pick a chef for the dish whose id arrives as initData. Start fills
 * the chef panel (Init) and then the dish panel (SetResearch), and SetResearch also reads the
 * luckNum that ChooseClerk later uses. A chef choice arrives through the CHOOSE_CLERK_ID event and
 * sets chefId, rate and str. OnBtnResearch refuses to run until a chef is chosen; it then spends
 * the dish's ingredients and hands chefId, rate, str and a computed duration to MenuCtrl. Once
 * research has started, a TRAVEL_TALK_END event closes the dialog.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameNetCenter.LocalDataType;
using System;

namespace GameUI
{
    public class UIFoodResearchInfo : DlgBase
    {
        #region 成员变量
        public GameObject itemList;
        public Button btnResearch;
        public Text testRate;
        /// <summary>
        /// Dish config id, set in Init from the running research or from initData, and used as the
        /// data_menu key everywhere else.
        /// </summary>
        int baseId;
        int chefId;
        /// <summary>
        /// Success rate computed in ChooseClerk and capped at 1; it is passed to MenuCtrl when
        /// research starts.
        /// </summary>
        float rate;
        string str = "";
        /// <summary>
        /// Set once a chef has been chosen; OnBtnResearch does nothing but show a tip until then.
        /// </summary>
        bool isChangeChef;
        int luckNum;
        /// <summary>
        /// Set when research starts, so talkEnd only closes the dialog after that.
        /// </summary>
        bool isClickResearch;
        #endregion

        #region //回调事件
        protected override void Awake()
        {
            // Kept paired with the Off calls in OnDestroy so a destroyed dialog stops receiving
            // these events.
            EventCenter.On(EventType.TRAVEL_TALK_END, talkEnd);
            EventCenter.On<int>(EventType.CHOOSE_CLERK_ID, ChooseClerk);
            btnResearch.onClick.AddListener(OnBtnResearch);
            FindComp<Button>("panelChef", "btnChef").onClick.AddListener(OnBtnChef);
            FindComp<Button>("btnRule").onClick.AddListener(OnBtnRuleTip);
        }

        protected override void Start()
        {
            base.Start();
            // Init must run before SetResearch because SetResearch loads the menu config for
            // baseId, which Init sets.
            Init();
            SetResearch();
            TaskCtrl.GetIntance().AddTask(GameBase.Constant.FOOD_RESEARCH_SHOW);
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            TaskCtrl.GetIntance().AddTask(GameBase.Constant.FOOD_RESEARCH_SHOW);
        }

        protected override void OnDestroy()
        {
            EventCenter.Off(EventType.TRAVEL_TALK_END, talkEnd);
            EventCenter.Off<int>(EventType.CHOOSE_CLERK_ID, ChooseClerk);
            base.OnDestroy();
        }
        #endregion

        #region 自定义函数
        void Init()
        {
            ResearchData researchData = MenuCtrl.GetIntance().ResearchMenuData();
            GameObject panel = FindObj("panelChef");
            GameObject nodeTalk = FindObj(panel, "imgTalk");
            Text txtNpcTalk = FindComp<Text>(nodeTalk, "txtTalk");
            Text txtNpcName = FindComp<Text>(panel, "txtName");
            // A research already in progress locks the dialog: its chef is shown at 1.5 scale, and
            // both the chef button and the research button are disabled.
            if (researchData != null)
            {
                baseId = researchData.id;
                Image btnChef = FindComp<Image>(panel, "btnChef");
                Dictionary<string, JsonData> dicRec = GameMgr.GameDataConfig.getConfigData(ConfigType.data_clerk, researchData.chefId);
                btnChef.sprite = GameBase.Common.GetClerkRoleSpr((string)dicRec["res_name"]);
                btnChef.gameObject.GetComponent<Button>().interactable = false;
                btnChef.SetNativeSize();
                btnChef.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                btnResearch.interactable = false;
                txtNpcTalk.text = researchData.strSay;
                txtNpcName.text = (string)dicRec["name"];
                FindComp<Text>(btnResearch.gameObject, "txt").text = "研发中";
                // The stored rate is a fraction, so 0.8 is shown as 80%.
                testRate.text = (researchData.rate * 100) + "%";
                EventCenter.Send(EventType.UI_TIP, "当前已有菜品正在研发");
            }
            else
            { baseId = (int)initData;
                // With no research running, the dish id comes from initData and the rate shows 0%
                // until a chef is chosen.
                txtNpcName.text = "";
                txtNpcTalk.text = "选择合适的厨师可提高菜品属性";
                testRate.text = "0%";
            }
        }

        void SetResearch()
        {
            GameObject panelInfo = FindObj("panelInfo");
            FindComp<GameUI.Comp.NodeFood>("panelChef", "NodeFood").SetConfigFoodInfo(baseId);
            Text txtMenutype = FindComp<Text>("panelChef", "txtMenuType");
            Image imgLuckValue = FindComp<Image>(panelInfo, "imgLuck","luckNum");
            Text txtLuckValue = FindComp<Text>(panelInfo, "imgLuck","txtLuck");
            Dictionary<string, JsonData> dicRecMenu = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu, baseId);
            txtMenutype.text = GameBase.Common.GetMenuTypeName((int)dicRecMenu["base_type"]);
            // fit_high lists ingredient item ids. The loop covers slots item0 to item4, so at most
            // five are shown; with three ids, item0 to item2 get icons and item3 and item4 are
            // hidden.
            int num = dicRecMenu["fit_high"].Count;
            for (int i = 0; i < 5; i++)
            {
                GameObject item = FindObj(this.itemList, "item" + i);
                Image iconImg = FindComp<Image>(item, "icon");
                iconImg.gameObject.SetActive(i < num);
                if (i < num)
                {
                    int id = (int)dicRecMenu["fit_high"][i];
                    Dictionary<string, JsonData> dicRec = GameMgr.GameDataConfig.getConfigData(ConfigType.data_item, id);
                    iconImg.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)dicRec["icon"]);
                }
            }

            // Luck runs on a 0 to 100 scale here: fillAmount = luckNum / 100, so 40 fills the bar
            // to 0.4. At 100 or more, ChooseClerk fixes the rate at 1.
            luckNum = MenuCtrl.GetIntance().GetLuckNum;
            imgLuckValue.fillAmount = luckNum / 100f;
            txtLuckValue.text = luckNum.ToString();
        }

		/// <summary>
		/// Handles the chef picked in the clerk-choice popup. It updates portrait, tint and name,
		/// computes the rate from the chef's attribute 10 and the difficulty for the dish's star,
		/// and picks a talk line by rate band.
		/// </summary>
		void ChooseClerk(int mClerkId)
		{
			chefId = mClerkId;
			GameObject panel = FindObj("panelChef");
			Image btnChef = FindComp<Image>(panel, "btnChef");
			GameObject nodeTalk = FindObj(panel, "imgTalk");
			Text txtNpcTalk = FindComp<Text>(nodeTalk, "txtTalk");
			Text txtNpcName = FindComp<Text>(panel, "txtName");
			Dictionary<string, JsonData> dicRec = GameMgr.GameDataConfig.getConfigData(ConfigType.data_clerk, chefId);
			btnChef.sprite = GameBase.Common.GetClerkRoleSpr((string)dicRec["res_name"]);
			btnChef.SetNativeSize();
			// Back to normal scale; Init's locked view uses 1.5.
			btnChef.transform.localScale = new Vector3(1f, 1f, 1f);
			GameBase.Common.SetImageMatColor(btnChef, (int)dicRec["color"]);
			List<AttrInfo> attrList = ClerkCtrl.GetIntance().GetClerkAttr(chefId);
			int studyAttrValue = ClerkCtrl.GetIntance().GetAttrValue(attrList, 10);
			Dictionary<string, JsonData> dicRecMenu = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu, baseId);
			int researchStar = (int)dicRecMenu["star"];
			Dictionary<string, JsonData> dicRecResearch = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu_research, researchStar);
			// Example: attribute 10 of 30 and a difficulty of 100 give 0.5 + 0.3 = 0.8. A full
			// luck bar skips the formula and sets 1.
			if (luckNum < 100)
			{
				rate = 0.5f + (studyAttrValue / ((int)dicRecResearch["difficulty"] * 1.0f));
			}
			else
			{
				rate = 1f;
			}
			// Caps the rate at 1, so 0.5 + 80 / 100 = 1.3 becomes 1.
			rate = rate >= 1 ? 1 : rate;
			// Rate bands pick the talk line: [0.5, 0.6) uses 11, [0.6, 0.8) uses 12, and 0.8 or
			// more uses 13. Below 0.5 no branch runs and str keeps its earlier text.
			if (rate >= 0.5f && rate < 0.6)
			{
				str = GameBase.Common.GetClerkTalk(11);
			}
			else if (rate >= 0.6f && rate < 0.8)
			{
				str = GameBase.Common.GetClerkTalk(12);
			}
			else if (rate >= 0.8f)
			{
				str = GameBase.Common.GetClerkTalk(13);
			}
			// If the chef's good_id equals the dish's base_type, or good_id is 9, a specialty
			// remark is put before the talk line.
			if ((int)dicRecMenu["base_type"] == (int)dicRec["good_id"] || (int)dicRec["good_id"] == 9)
			{
				str = "这正是我擅长的！" + "\n" + str;
			}
			txtNpcTalk.text = str;
			txtNpcName.text = (string)dicRec["name"];
			nodeTalk.SetActive(true);
			isChangeChef = true;
			// Rounded to two places before display, so 0.6667 shows as 67%.
			testRate.text = (Math.Round(rate, 2) * 100) + "%";
		}
        #endregion

        #region //按钮事件
        void OnBtnResearch()
        {
            if (!isChangeChef)
            {
                EventCenter.Send(EventType.UI_TIP, "请先选择负责研发的厨师");
                return;
            }
			// One of each fit_high item is consumed; an id listed twice consumes two.
			JsonData data = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu, baseId)["fit_high"];
            for (int i = 0; i < data.Count; i++)
            {
                int id = (int)data[i];
                BagCtrl.GetIntance().UseBagItem(id, 1);
            }
            // The duration depends on chefId, which is already set because isChangeChef was
            // checked above.
            double time = SetResearchTime();
            MenuCtrl.GetIntance().SetResearchData(baseId, chefId, rate, str, time);
            isClickResearch = true;
            btnResearch.interactable = false;
            FindComp<Text>(btnResearch.gameObject, "txt").text = "研发中";
            // Luck of 100 or more is what set the rate to 1 in ChooseClerk; only in that case is
            // SetLuckNum(-1) called.
            if (luckNum >= 100)
            {
                MenuCtrl.GetIntance().SetLuckNum(-1);
            }
            EventCenter.Send(EventType.MENU_RESEARCH);
            EventCenter.Send(EventType.MENU_RESEARCH_REFRESH);
            GameBase.Common.SetTasktalk(11054);
        }
        void talkEnd()
        {
            // Talk ends before research starts are ignored.
            if (!isClickResearch)
                return;
            OnBtnClose();
        }

        void OnBtnChef()
        {
            ChooseClerkData data = new ChooseClerkData();
            data.chooseList = new List<int>();
            // Passes the current chefId, which is 0 before any choice, as the selected entry.
            data.chooseList.Add(chefId);
            data.type = chooseClerkType.RESEARCH;
            UIMgr.PopupUI(UIType.UIClerkChooseList, data);
        }

        /// <summary>
        ///  根据配置的star读取研发时间
        /// </summary>
        /// <returns></returns>
        double SetResearchTime()
        {
            // Duration shrinks with the chef's attribute 8: research_time / (1 + speed / 100),
            // then scaled by _hourUnit and 1000. Example: research_time 6 and speed 50 give 6 /
            // 1.5 = 4 before scaling; speed 0 keeps the configured time.
            List<AttrInfo> attrList = ClerkCtrl.GetIntance().GetClerkAttr(chefId);
            int speed = ClerkCtrl.GetIntance().GetAttrValue(attrList, 8);
            Dictionary<string, JsonData> dicRecMenu = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu, baseId);
            int researchStar = (int)dicRecMenu["star"];
            Dictionary<string, JsonData> dicRecResearch = GameMgr.GameDataConfig.getConfigData(ConfigType.data_menu_research, researchStar);
            return ((int)dicRecResearch["research_time"] / (1 + speed / 100.0)) * GameBase.Constant._hourUnit * 1000.0;
        }
        void OnBtnRuleTip()
        {
            OnBtnRule(16);
        }
        #endregion
    }
}
