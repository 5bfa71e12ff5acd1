/*
 * Upgrade dialog for the inn level. SetBaseInfo, run in Awake, reads data_map_lv for the current
 * level and the next one to show the cost, the current icon and title, and the next level's staff
 * and facility limits. It also lists the current level's achievement conditions, with progress
 * drawn by RefreshCell. OnBtnUp checks every condition again and then the coin balance before
 * asking PlayerCtrl to raise the level. The GAME_LVUP event then closes the dialog and pops a
 * notice. For the FIGHT_LV achievement type the progress value is a rank, so lower is better
 * throughout.
 */
using UnityEngine;
using GameUI;
using UnityEngine.UI;
using System.Collections.Generic;



using DG.Tweening;
using Control;

using GameBase;
using System.Text.RegularExpressions;

using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameMap;
using GameMgr;

namespace GameUI
{
    /**
     * 升级
     */
    public class UIGameLvUp : DlgBase
    {
        public CircularScrollView.UICircularScrollView listConditionView;
        public UnityEngine.UI.Text txtCost;
        public GameObject nodeCur;
        public GameObject nodeNext;
        public Button btnUp;

        private List<int> conditionList;
        protected override void Awake()
        {
            listConditionView.Init(RefreshCell);
            btnUp.onClick.AddListener(OnBtnUp);

            // Registered here and removed in OnDestroy, so OnLvUp only fires while this dialog
            // exists.
            EventCenter.On(EventType.GAME_LVUP, OnLvUp);

            SetBaseInfo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventCenter.Off(EventType.GAME_LVUP, OnLvUp);
        }

        protected override void Start()
        {
            // Dragging is disabled until StartEnd re-enables it.
            listConditionView.dragEnable(false);

            base.Start();
        }

        protected override void StartEnd()
        {
            base.StartEnd();

            listConditionView.dragEnable(true);
        }

        private void SetBaseInfo()
        {
            int lv = PlayerCtrl.GetIntance().GetGameLv();


            Dictionary<string, LitJson.JsonData> config = DlgBase.GetConfigData("data_map_lv", lv);

            txtCost.text = ((int)config["map_cost"])+"";


            Image imgLv = this.FindComp<Image>(nodeCur, "imgLv");

            this.FindComp<Text>(nodeCur, "txtLv").text = (string)config["title"] +"（" + lv + "级）";

            imgLv.sprite = GetUISpr("UIMain-" + (string)config["lv_icon2"]);

            imgLv.SetNativeSize();


            Dictionary<string, LitJson.JsonData> nextConfig = DlgBase.GetConfigData("data_map_lv", (lv+1));

            Text txtOpen = this.FindComp<Text>(nodeNext, "txtOpen");

            this.FindComp<Text>(nodeNext, "txtLv").text = (string)config["title"] + "（" + (lv+1) + "级）";

            string intro1 = "小二最大人数："+(int)nextConfig["waiter_max"];

            string intro2 = "伙夫最大人数：" + (int)nextConfig["cooker_max"];

            // Counts the data_map_res entries already open at the next level.
            string intro3 = "设施最大数量：" + this.maxTableCount(lv + 1);


            txtOpen.text = intro1 +"   "+ intro2 + "\n" + intro3;


            conditionList = new List<int>();
            // Condition ids come from the current level's config, and they gate the move to the
            // next level.
            for (int i=0;i< config["condition"].Count; i++)
            {
                conditionList.Add((int)config["condition"][i]);
            }

            listConditionView.ShowList(conditionList.Count);
        }

        private int maxTableCount(int lv)
        {
            int ret = 0;

            foreach (var th in GetConfig("data_map_res"))
            {
                // An entry counts when its open_lv is at or below lv. For example, open levels 1,
                // 1 and 3 give 2 at lv 2.
                if (lv >= (int)th.Value["open_lv"])
                {
                    ret++;
                }
            }

            return ret;
        }

        private void RefreshCell(GameObject cell, int index)
        {
            Text txtCondition = this.FindComp<Text>(cell, "txtCondition");

            Image imgOk = this.FindComp<Image>(cell, "imgOk");

            Slider pro = this.FindComp<Slider>(cell, "pro");

            Text txtPro = this.FindComp<Text>(cell, "txtPro");

            pro.interactable = false;

            int id = conditionList[index-1];
            Dictionary<string, LitJson.JsonData> config = DlgBase.GetConfigData("data_achievement", id);

            Dictionary<string, LitJson.JsonData> typeConfig = DlgBase.GetConfigData("data_achievement_type", (int)config["type"]);


            // Placeholders in the type's text take this achievement's target and value, as handled
            // by convHtml.
            string desc = this.convHtml((string)typeConfig["desc"], (int)config["target"], (int)config["value"]);

            txtCondition.text = desc;

            AchievType type = (AchievType)((int)config["type"]);
            int proValue = TaskCtrl.GetIntance().AchieveProCheck(type, (int)config["value"]);

            int target = (int)config["target"];

            //战力榜的reward对应的是排名
            if (type == AchievType.FIGHT_LV)
            {
                // Rank progress is drawn on a fixed scale of 9: rank 1 gives 1.0, rank 9 gives
                // about 0.11, and rank 10 gives 0.
                int valueCount = 9;
                txtPro.text = "第" + proValue + "名";
                pro.value = (valueCount + 1 - proValue) / (float)valueCount;
                // For ranks, the condition is met when the rank is at or below the target.
                imgOk.gameObject.SetActive(proValue <= target);

                txtCondition.color = proValue <= target ? Constant.ColorName1 : Constant.ColorTip;
                return;
            }

            imgOk.gameObject.SetActive(proValue >= target);
            txtPro.text = proValue + "/" + target;
            // For other types, progress is a plain ratio, for example 3 of 5 gives 0.6.
            pro.value = proValue/(float)target;

            txtCondition.color =  proValue >= target? Constant.ColorName1 : Constant.ColorTip;
        }

        public string convHtml(string str, int target, int value)
        {
            if (str.Length == 0)
            {
                return str;
            }

            // Matches bracketed "[text:key]" tokens that contain no nested brackets.
            MatchCollection matchs = Regex.Matches(str, @"\[([^\[\]]*?):([^\[\]]*?)\]");
            string content = string.Copy(str);
            foreach (Match match in matchs)
            {
                string oneStr = match + "";
                oneStr = oneStr.Substring(1, oneStr.Length - 2);


                string[] strs = oneStr.Split(':');
               
                if (strs.Length == 2)
                {
                    // A key that is not an integer makes int.Parse throw. Keys other than 1 and 2
                    // leave the token unchanged.
                    int key = int.Parse(strs[1]);

                    string str1 = strs[0];

                    if (key == 1)
                    {
                        // Key 1 is replaced with Common.ColorText(text, target) and key 2 with
                        // Common.ColorText(text, value). For example, "[x:1]" with target 5
                        // becomes ColorText("x", "5").
                        content = content.Replace(match + "", Common.ColorText(str1,target + ""));
                    }
                    else if (key == 2)
                    {
                        content = content.Replace(match + "", Common.ColorText(str1, value + ""));
                    }

                }


            }

            return content;
        }


        private void OnBtnUp()
        {
 
            bool isChange = true;

            for (int i=0;i< conditionList.Count; i++)
            {
                int id = conditionList[i];
                Dictionary<string, LitJson.JsonData> config = DlgBase.GetConfigData("data_achievement", id);

                AchievType type = (AchievType)((int)config["type"]);
                int proValue = TaskCtrl.GetIntance().AchieveProCheck(type, (int)config["value"]);

                int target = (int)config["target"];

                // Same pass rule as RefreshCell: ranks must be at or below the target, and every
                // other type at or above it. The first failing condition stops the check.
                if (((type != AchievType.FIGHT_LV) && (proValue < target)) || ((type == AchievType.FIGHT_LV) && (proValue > target)))
                {
                    isChange = false;
                    break;
                }
            }

            if (!isChange)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "升级条件不足");

                return;
            }

            BaseUserInfo info = PlayerCtrl.GetIntance().GetBaseInfo();

            Dictionary<string, LitJson.JsonData> lvConfig = GameDataConfig.getConfigData("data_map_lv", info.gameLv);
            // The cost checked is map_cost of the current level, the same value shown in txtCost.
            if (info.cion >= (int)lvConfig["map_cost"])
            {
                GameTimeData timeData = TimeMgr.GetIntance().GetGameTime();


                // The dialog does not close here. It waits for the GAME_LVUP event, which OnLvUp
                // handles.
                PlayerCtrl.GetIntance().UpdateGameLv(info.gameLv + 1, timeData.nextDayTime(24));

                return;
            }

            EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
        }

        private void OnLvUp()
        {
            // The dialog closes before the notice pops up.
            OnBtnClose();

            TipData tip = new TipData();
            tip.tipType = TipType.NORMAL;
            tip.btnType = TipBtnType.SURE;
            tip.title = "提示";
            tip.content = "工匠大哥已经快马加鞭的前去客栈施工啦！施工大约需要两月的时间，请期待全新的客栈吧！！";
            UIMgr.PopupUI("UITip", tip);
        }
    }
}
