/*
 * Runs a dialog that shows one clerk's details. Start reads a show type and a clerk id from
 * initData, fills the top bar, the display node and the team buff icons, and then draws the panel
 * for the selected tab: level, post level, salary or info. The buttons ask ClerkCtrl to raise the
 * post level, change the salary or reroll a skill slot. Results come back through the EventCenter
 * events subscribed in Awake, and most handlers redraw only when the event's clerk id equals
 * baseId. The reroll popup writes skillPos and isRefresh, and OnNewSkill later reads them, so a
 * skill gained from a reroll is reported against the rerolled slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using CircularScrollView;
using GameBase;
using GameBase.Type;
using GameMap;
using GameUI.Comp;
using Control;
using GameMgr;

namespace GameUI
{
    public class UIClerk : DlgBase
    {
        /// <summary>
        /// Holds the level last drawn by SetLvInfo. A value of -1 means nothing has been drawn yet,
        /// so the first draw after Awake or RefreshDlg plays no level-change animation.
        /// </summary>
        private int preLv = -1;
        public UICircularScrollView upItemListView;
        /// <summary>
        /// Holds [item id, needed count] pairs for the current post level's upgrade. SetPostLvInfo
        /// rebuilds it before each ShowList, and the scroll cells read it with a 1-based index.
        /// </summary>
        public List<int[]> itemIdList;
        public TabBtn tabBtn;
        public Button btnPostUp;
        public Button btnAddExp;
        public Button btnFire;
        public Text fireTip;

        /// <summary>
        /// Holds the team buff icon slots. Only as many buffs as there are slots get shown.
        /// </summary>
        public List<GameObject> buffBtnList;
        int baseId;
        /// <summary>
        /// Holds the ids from GetAllWorkOrFreeIdList, read once in Awake. SetPanelFire uses its
        /// count to decide whether firing is allowed.
        /// </summary>
        List<int> clerkList;
        int baseSalary;
        DlgShowType showType;
        /// <summary>
        /// Set to true by either reroll button and to false by OnBtnPostUp. It decides whether
        /// OnNewSkill reports a reroll result or a post-level unlock.
        /// </summary>
        bool isRefresh;
        int salary;
        ClerkData baseInfo;
        /// <summary>
        /// Zero-based skill slot chosen in the reroll popup. Slot i belongs to post level i + 2,
        /// matching InitSkillBtn and OnNewSkill.
        /// </summary>
        int skillPos;
        /// <summary>
        /// Wires the listeners and buttons once per dialog instance, before any clerk id is known,
        /// because baseId is only set in Start. Each of the six EventCenter subscriptions here is
        /// removed in OnDestroy with the same handler, so the two lists must be changed together.
        /// </summary>
        protected override void Awake()
        { 
            tabBtn.Init(onBtnClickTab);
            upItemListView.Init(RefreshLvUpItem, OnClickBookItem);
            EventCenter.On<int, int>(EventType.CLERK_SALARY_UPDATE, onSalaryUpdate);
            EventCenter.On<int>(EventType.CLERK_EXP_UPDATE, onExpUpdate);
            EventCenter.On<int>(EventType.CLERK_FIRE, onFireClerk);
            EventCenter.On(EventType.CLERK_LV_UP, OnClerkLvUp);
            EventCenter.On<int, int>(EventType.CLERK_MOOD_UPDATE, onMoodUpdate);
            EventCenter.On<int, int>(EventType.CLERK_NEW_SKILL, OnNewSkill);


            var btnRight = FindComp<Button>("nodeShow", "btnRight");
            var btnLeft = FindComp<Button>("nodeShow", "btnLeft");
            btnRight.onClick.AddListener(OnBtnRight);
            btnLeft.onClick.AddListener(OnBtnLeft);

            clerkList = ClerkCtrl.GetIntance().GetAllWorkOrFreeIdList();

            // The hidden button is the one bound to OnBtnTestExp, which adds 100 exp.
            btnAddExp.gameObject.SetActive(false);

            preLv = -1;
            InitSalaryBtn();
            InitSkillBtn();
            InitNodeRefresh();
            InitRefreshItemBtn();
            InitAttrBtn();
        }

        protected override void OnDestroy()
        {
            
            EventCenter.Off<int, int>(EventType.CLERK_SALARY_UPDATE, onSalaryUpdate);
            EventCenter.Off<int>(EventType.CLERK_EXP_UPDATE, onExpUpdate);
            EventCenter.Off<int>(EventType.CLERK_FIRE, onFireClerk);
            EventCenter.Off<int, int>(EventType.CLERK_MOOD_UPDATE, onMoodUpdate);
            EventCenter.Off(EventType.CLERK_LV_UP, OnClerkLvUp);
            EventCenter.Off<int, int>(EventType.CLERK_NEW_SKILL, OnNewSkill);

            base.OnDestroy();
        }
        /// <summary>
        /// Expects initData to be a List&lt;int&gt; laid out as [show type, clerk id]. Any other
        /// shape throws at the cast or at the index. InitClerk must run after baseId is set,
        /// because every Set* method looks the clerk up by it.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            List<int> args = (List<int>)initData;
            baseId = args[1];
            showType = (DlgShowType)args[0];
            
            InitClerk();

            // Opening on tab 0 draws the level panel. That draw also sets preLv to the current
            // level, so later level changes can animate.
            onBtnClickTab(0);
            
            // OnBtnSkillInfo reloads this field before reading it, so it never works from stale
            // skill data.
            baseInfo = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            
            btnFire.onClick.AddListener(OnBtnFire); 
            btnPostUp.onClick.AddListener(OnBtnPostUp);
            btnAddExp.onClick.AddListener(OnBtnTestExp);

            var btnRight = FindComp<Button>("nodeShow", "btnRight");
            var btnLeft = FindComp<Button>("nodeShow", "btnLeft");
            // The left and right arrows appear only in DlgShowType.UI mode. They send
            // UIBTN_NEXT_CLERK with +1 or -1 as the step.
            btnRight.gameObject.SetActive(showType == DlgShowType.UI);
            btnLeft.gameObject.SetActive(showType == DlgShowType.UI);
            ResetBtnShow();
            SetPanelFire();
        }

        void ResetBtnShow()
        {
        }


        void OnBtnRight()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CLERK, 1);
        }

        void OnBtnLeft()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CLERK, -1);
        }

        /// <summary>
        /// Reuses the open dialog for another clerk. After base.RefreshDlg it reads the args from
        /// initData in the same [type, id] layout as Start. It resets preLv so the switch does not
        /// animate the level difference between two clerks. It then redraws the tab already
        /// selected instead of returning to tab 0.
        /// </summary>
        public override void RefreshDlg(object data)
        {
            base.RefreshDlg(data);
            List<int> args =(List<int>) initData;
            baseId = args[1];
            showType = (DlgShowType)args[0];
            preLv = -1;
            InitClerk();
            onBtnClickTab(tabBtn.SelectInex);
        }

        //是否可以解雇
        bool NormalClerk()
        {
            return baseId != 1;
        }
        //初始化员工
        void InitClerk()
        {            
            SetBaseInfo();
            SetShowInfo();
            SetTeamBuff();
        }

        /// <summary>
        /// Exp changes can change the level, and the level decides whether a post upgrade is open.
        /// That is why both the level panel and the post-up panel are redrawn.
        /// </summary>
        void onExpUpdate(int id)
        {
            if(baseId != id)
            {
                return;
            }
            SetLvInfo();
            SetPostLvInfo();
        }

        /// <summary>
        /// The event carries no clerk id, so the shown clerk is redrawn whenever any level-up is
        /// sent.
        /// </summary>
        void OnClerkLvUp()
        {
            SetLvInfo();
            SetBaseInfo();
            SetPostLvInfo();
        }

        /// <summary>
        /// After a reroll the popup gets type 2 and postLv = skillPos + 2. For example, rerolling
        /// the first slot (skillPos 0) reports post level 2. Otherwise it gets type 1 and the
        /// clerk's current post level, which is the case after OnBtnPostUp raised it.
        /// </summary>
        void OnNewSkill(int clerkId, int skillId)
        {
            ClerkData clerk = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);
            ClerkFeaturesData mdata = new ClerkFeaturesData();
            mdata.clerkId = clerkId;
            mdata.featuresId = skillId;

            if (isRefresh)
            {
                mdata.type = 2;
                mdata.postLv = skillPos + 2;
            }         
            else
            {
                mdata.type = 1;
                mdata.postLv = clerk.postLv;
            }
            UIMgr.PopupUI("UINewClerkFeatures", mdata);   
        }

        /// <summary>
        /// Attaches press tips to the mood and power icons in the top bar.
        /// </summary>
        void InitAttrBtn()
        {
            FindObj("nodeTop", "imgMood").GetComponent<BtnPressNode>().SetTipStr("心情", base.gameObject, 1);
            FindObj("nodeTop", "imgPower").GetComponent<BtnPressNode>().SetTipStr("体力", base.gameObject, 1);
        }
        //设置员工基础信息
        void SetBaseInfo()
        {
            Dictionary<string, JsonData> lvData = ClerkCtrl.GetIntance().GetClerkConfigInfo(baseId);
            if (lvData == null)
            {
                return;
            }
            ClerkData clerkCM = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            GameObject panel = FindObj("nodeTop");
            Text txtSalary = FindComp<Text>(panel, "txtSalary");
            Image imgMood = FindComp<Image>(panel, "imgMood");
            Text txtPostLv = FindComp<Text>(panel, "txtPostLv");
            Image imgPostLv = FindComp<Image>(panel, "imgPostLv");
            txtSalary.text = clerkCM.salary.ToString();
            imgMood.sprite = Common.GetMoodSprite((MoodType)clerkCM.moodType);
            
            Text txtPower = FindComp<Text>(panel, "txtPower");          
            // Shown power is base_power + ClerkCtrl's per-clerk power add + the POWER buff from
            // both the map global buff and the game buff. For example, a base of 10, an add of 3
            // and buffs of 2 and 1 show "*16".
            int buff = MapOptManager.GetIntance().GetGlobalBuff().GetGlobalAttrBuff(AttrDicType.POWER)
                + ClerkCtrl.GetIntance().GetGameBuff().GetGlobalAttrBuff(AttrDicType.POWER);
            txtPower.text = "*" + ((int)lvData["base_power"] + ClerkCtrl.GetIntance().GetClerkPowerAdd(baseId) + buff);
           
            Dictionary<string, JsonData> postData = GetConfigData("data_clerk_post_lv", clerkCM.postLv);
            txtPostLv.text = (string)postData["name"];
            imgPostLv.sprite = GetUISpr("UIPublic-Clerk-Lv" + clerkCM.postLv);

            // Starts the tab animation first. The check below then keeps it or stops it.
            Common.AddBtnAni2(tabBtn.GetBtn(1).gameObject);
            Dictionary<string, JsonData> lvData2 = GameDataConfig.getConfigData("data_clerk_lv", clerkCM.lv);
            // The level row's post_lv is the post level this clerk level allows. When the clerk's
            // postLv differs from it, a post raise is open and the tab keeps animating.
            if (clerkCM.postLv != (int)lvData2["post_lv"])
            {
                Common.AddBtnAni2(tabBtn.GetBtn(1).gameObject);
            }
            else
            {
                Common.StopAni(tabBtn.GetBtn(1).gameObject);
            }          
        }

        //伙计演示界面
        void SetShowInfo()
        {
            GameObject panel = FindObj("nodeShow");
            FindComp<NodeClerk>(panel, "NodeClerk").SetClerkInfo(baseId);
            GameObject posObj = FindObj(panel, "imgPos");
            posObj.SetActive(true);
            Text txtPos = FindComp<Text>(posObj, "txtPos");
            ClerkPostType postType = ClerkCtrl.GetIntance().GetClerkPost(baseId);
            if (postType == ClerkPostType.CHEF)
            {
                txtPos.text = "厨房"; 
            }
            else if (postType == ClerkPostType.WAITER)
            {
                txtPos.text = "大堂";
            }
            else if (postType == ClerkPostType.PURCHASE)
            {
                txtPos.text = "采买";
            }
            else
            {
                txtPos.text = "空闲";
                posObj.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the clerk's scene attributes for the given post level. Both branches pass an empty
        /// second list; the only difference is that press tips are attached only when the clerk is
        /// in the scene.
        /// </summary>
        void SetAttrInfo(GameObject panel, int postLv)
        {
            List<AttrInfo> attrInfo = ClerkCtrl.GetIntance().GetSceneAttr(baseId, postLv);          
            NodeAttr nodeAttr = panel.GetComponent<NodeAttr>();
            if (!MapOptManager.GetIntance().ClerkInScene(baseId))
            {
                nodeAttr.RefreshAttr2(attrInfo, new List<AttrInfo>());
                return;
            }
            nodeAttr.RefreshAttr2(attrInfo, new List<AttrInfo>());
            nodeAttr.SetPressTip(gameObject);
        }

        /// <summary>
        /// Merges the clerk's buff attributes for the given target type into attrInfo in place:
        /// first from the map global buff, then from the game buff, each with a factor of 1.
        /// </summary>
        void ResetClerkAttrBuff(int id, BuffTargetType type, List<AttrInfo> attrInfo)
        {          
            List<AttrInfo> temp = MapOptManager.GetIntance().GetGlobalBuff().GetClerkAttrBuff(id, type);
            ClerkCtrl.GetIntance().combineAttr(attrInfo, temp, 1);

            List<AttrInfo> temp2 = ClerkCtrl.GetIntance().GetGameBuff().GetClerkAttrBuff(id, type);
            ClerkCtrl.GetIntance().combineAttr(attrInfo, temp2, 1);           
        }

        /// <summary>
        /// Index 0 draws the level panel, 1 the post-up panel, 2 the salary panel, and 3 or any
        /// other value the info panel.
        /// </summary>
        void onBtnClickTab(int index)
        {
            switch (index)
            {
                case 0:
                    SetLvInfo();
                    break;
                case 1:
                    SetPostLvInfo();
                    break;
                case 2:
                    SetPanelSalary();
                    break;
                case 3:
                    SetPanelInfo();
                    break;
                default:
                    SetPanelInfo();
                    break;
            }         
        }

        void SetTitle(string name)
        {
        }

        /// <summary>
        /// Binds the skill1 to skill3 buttons to post levels 2 to 4. plv is declared inside the
        /// loop, so each lambda captures its own value rather than the shared i.
        /// </summary>
        void InitSkillBtn()
        {
            GameObject panel = FindObj("PanelLvUp");
            GameObject panel2 = FindObj(panel, "nodeSkill");
            for (int i = 0; i < 3; i++)
            {
                GameObject skillObj = FindObj(panel2, "skill" + (i + 1));
                int plv = i + 2;
                skillObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnBtnSkillInfo(plv);
                });
            }       
        }

        /// <summary>
        /// For each of the three slots, skill_list[i][0] gives the post level that unlocks it. A
        /// slot is hidden when skill_list is shorter than the slot count, or when the clerk's
        /// max_lv is below that post level's min_lv, meaning it can never unlock. An unlocked slot
        /// shows the skill name coloured by the buff's lv. A locked one shows the post level name
        /// followed by the unlock word.
        /// </summary>
        void SetClerkSkillInfo()
        {
            GameObject panel = FindObj("PanelLvUp");
            GameObject panel2 = FindObj(panel, "nodeSkill");
            ClerkData baseInfo = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            Dictionary<string, JsonData> configData = DlgBase.GetConfigData("data_clerk", baseInfo.id);
            JsonData skillCd = configData["skill_list"];
            for (int i = 0; i < 3; i++)
            {
                // Copied per iteration so each refresh button's lambda passes its own slot index,
                // which becomes skillPos.
                int index = i;
                GameObject skillObj = FindObj(panel2, "skill" + (i + 1));
                if (skillCd.Count <= i)
                {
                    skillObj.SetActive(false);
                }
                else
                {
                    int postLv = (int)skillCd[i][0];
                    Dictionary<string, JsonData> postLvData = DlgBase.GetConfigData("data_clerk_post_lv", postLv);
                    if ((int)configData["max_lv"] < (int)postLvData["min_lv"])
                    {
                        skillObj.SetActive(false);
                        continue;
                    }
                    skillObj.SetActive(true);
                    Text txtName = FindComp<Text>(skillObj, "txtName");                
                    Text txtType = FindComp<Text>(skillObj, "txtType");
                    GameObject lockObj = FindObj(skillObj, "imgLock");
                    Text txtLv = FindComp<Text>(lockObj, "txtLv");
                    Button btnRefresh = FindComp<Button>(skillObj, "btnRefresh");

                    int skillId = GetSkillIdByPlv(postLv);
                    // Only a slot that already has a skill can be rerolled.
                    btnRefresh.gameObject.SetActive(skillId > 0);
                    btnRefresh.onClick.AddListener(() =>
                    {
                        OnBtnNodeRefresh(index);
                    });
                    if (skillId > 0)
                    {
                        lockObj.SetActive(false);
                        Dictionary<string, JsonData> skillData = DlgBase.GetConfigData("data_buff", skillId);
                        txtName.text = (string)skillData["name"];
                        txtName.color = Constant.GetFeaturesColor((int)skillData["lv"]);
                    }
                    else
                    {
                        lockObj.SetActive(true);
                        Dictionary<string, JsonData> postLvData2 = DlgBase.GetConfigData("data_clerk_post_lv", (int)skillCd[i][0]);
                        txtLv.text = (string)postLvData2["name"] + "解锁";
                        txtName.text = "";
                    }
                }
            }

            // Searches the clerk's newSkill entries for the given post level and returns the first
            // matching skill id. It returns 0 when the slot has not been unlocked.
            int GetSkillIdByPlv(int postLv)
            {
                for (int i = 0; i < baseInfo.newSkill.Count; i++)
                {
                    if (baseInfo.newSkill[i].lv == postLv)
                    {
                        return baseInfo.newSkill[i].skillId;
                    }
                }
                return 0;
            }
        }
        //点击技能提示信息
        void OnBtnSkillInfo(int pLv)
        {
            baseInfo = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            int skillId = 0;
            for (int i = 0; i < baseInfo.newSkill.Count; i++)
            {
                if (baseInfo.newSkill[i].lv == pLv)
                {
                    skillId = baseInfo.newSkill[i].skillId;
                    break;
                }
            }
            if (skillId == 0)
            {
                return;
            }
            Dictionary<string, JsonData> skillData = DlgBase.GetConfigData("data_buff", skillId);
            string title = (string)skillData["name"];
            string item_desc = (string)skillData["item_desc"];
            string effect = (string)skillData["effect"];
            NodeDescTip.ShowDesc(new NodeDescTipData()
            {
                title = title,
                desc = item_desc,
                other = effect
            }, gameObject, new Vector3(0, 0, 0));
        }

        /// <summary>
        /// Clerk id 0 is skipped. Draws the level, exp text and exp bar, the post lock icon, then
        /// the attribute panel and the skill slots.
        /// </summary>
        void SetLvInfo()
        {
            if (baseId == 0)
            {
                return;
            }
            GameObject panel = FindObj("PanelLvUp");
            GameObject panel2 = FindObj(panel, "nodeExp");
            GameObject panel3 = FindObj(panel, "nodeSkill");
            Text txtLv = FindComp<Text>(panel, "txtLv");
            Text txtExp = FindComp<Text>(panel2, "txtExp");
            Slider slider = FindComp<Slider>(panel2, "pro");
            Image imgLock = FindComp<Image>(panel2, "imgLock");

            ClerkData clerkData = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            int maxLv = ClerkCtrl.GetIntance().GetMaxlv(baseId);
            Dictionary<string, JsonData> lvData = DlgBase.GetConfigData("data_clerk_lv", clerkData.lv);
            // Animates only when an earlier draw exists and the level changed. For example, preLv
            // 5 and a new level of 7 show +2.
            if(preLv >=0 && preLv != clerkData.lv)
            {
                NodeNumAni.ShowNumAni(txtLv.gameObject, clerkData.lv- preLv);
            }
            preLv = clerkData.lv;
            txtLv.text = clerkData.lv.ToString();
            txtExp.text = clerkData.exp + "/" + (int)lvData["exp"];
            // The bar is exp divided by the exp needed for the current level. For example, 30 /
            // 120 gives 0.25.
            slider.value = (float)clerkData.exp / (int)lvData["exp"];
            // At max level the bar is filled and the exp text is replaced, whatever the stored exp
            // is.
            if (clerkData.lv == maxLv)
            {
                slider.value = 1.0f;
                txtExp.text = "满级";
            }
            
            DlgBase.GetConfigData("data_clerk", clerkData.id);
            // The lock shows while a post raise is open, the same condition SetBaseInfo uses for
            // the tab animation.
            if (clerkData.postLv != (int)lvData["post_lv"])
            {
                imgLock.gameObject.SetActive(true);
            }
            else
            {
                imgLock.gameObject.SetActive(false);
            }
            SetAttrInfo(FindObj("nodeShow", "PanelAttr"), clerkData.postLv);
            SetClerkSkillInfo();

        }

        /// <summary>
        /// Draws the post upgrade panel and decides whether btnPostUp is enabled. The button needs
        /// three things: an open post raise, every required item in the bag, and enough money. For
        /// example, with the raise open, all items held, 500 cash and a cost of 800, the cost turns
        /// red and the button is greyed.
        /// </summary>
        void SetPostLvInfo()
        {
            GameObject panel = FindObj("PanelPostUp");
            GameObject panel2 = FindObj(panel, "nodePostLv");
            Image imgPostLv = FindComp<Image>(panel, "imgPostLv");
            Text txtTip = FindComp<Text>(panel2, "txtTip");
            GameObject txtMax = FindObj(panel, "txtMax");
            ClerkData clerkData = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            int maxLv = ClerkCtrl.GetIntance().GetMaxlv(baseId);
            Dictionary<string, JsonData> lv = DlgBase.GetConfigData("data_clerk_lv", clerkData.lv);

            imgPostLv.sprite = GetUISpr("UIPublic-Clerk-Lv" + clerkData.postLv);
            // At max level with no raise open there is nothing left to upgrade, so only the max
            // text is shown.
            if (clerkData.lv == maxLv && clerkData.postLv == (int)lv["post_lv"])
            {
                panel2.SetActive(false);
                txtMax.SetActive(true);
                return;
            }
            panel2.SetActive(true);
            txtMax.SetActive(false);
            Dictionary<string, JsonData> clerk = DlgBase.GetConfigData("data_clerk", clerkData.id);
            bool isActive = true;
            if (clerkData.postLv != (int)lv["post_lv"])
            {
                txtTip.text = "";
                isActive = true;
                Common.AddBtnAni2(tabBtn.GetBtn(1).gameObject);
            }
            else
            {
                // With no raise open, the tip shows the min_lv of the next post row, which is the
                // level the clerk must reach first.
                isActive = false;
                Dictionary<string, JsonData> nextPostData = DlgBase.GetConfigData("data_clerk_post_lv", clerkData.postLv + 1);
                txtTip.text = "需要达到" + (int)nextPostData["min_lv"] + "级";
            }
            // Items and cost come from the current post level's row, and the upgrade requested in
            // OnBtnPostUp is to postLv + 1.
            Dictionary<string, JsonData> postData = DlgBase.GetConfigData("data_clerk_post_lv", clerkData.postLv);
            JsonData itemListData = postData["item_list"];
            if(itemIdList == null)
            {
                itemIdList = new List<int[]>();
            }
            // The list is cleared and refilled before ShowList, so the cells never read rows from
            // an earlier clerk or post level.
            itemIdList.Clear();
            for (int i = 0; i < itemListData.Count; i++)
            {
                itemIdList.Add(
                    new int[]{(int)itemListData[i][0], (int)itemListData[i][1]}
                    );
            }
            upItemListView.ShowList(itemIdList.Count);
            for (int i = 0; i < itemListData.Count; i++)
            {
                if (BagCtrl.GetIntance().GetItemCount((int)itemListData[i][0]) < (int)itemListData[i][1])
                {
                    isActive = false;
                    break;
                }
            }

            int cash = PlayerCtrl.GetIntance().GetMoney();
            Text txtNeedCash = FindComp<Text>(panel2, "nodeCost", "txtValue");
            txtNeedCash.text = ((int)postData["cost"]).ToString();
            if (cash < (int)postData["cost"])
            {
                isActive = false;
                txtNeedCash.color = Color.red;
            }
            else
            {
                txtNeedCash.color = Color.white;
            }
            Common.GrayObj(btnPostUp.gameObject, !isActive);
            btnPostUp.interactable = isActive;
        }

        /// <summary>
        /// The scroll view passes a 1-based index, hence index - 1. Each cell shows the owned count
        /// over the needed count.
        /// </summary>
        void RefreshLvUpItem(GameObject cell, int index)
        {
            {
                Text txtCount = FindComp<Text>(cell, "txtCount");
                Image icon = FindComp<Image>(cell, "icon");
                Text txtName = FindComp<Text>(cell, "txtName");
                int[] itemData = itemIdList[index - 1];
                Dictionary<string, JsonData> itemData2 = DlgBase.GetConfigData("data_item", itemData[0]);
                int hasCount = BagCtrl.GetIntance().GetItemCount(itemData[0]);
                txtCount.text = hasCount + "/" + itemData[1];
                icon.sprite = DlgBase.GetUISpr("ItemIcon-" + (string)itemData2["icon"]);
                txtName.text = (string)itemData2["name"];
            }
        }

        /// <summary>
        /// Opens the item tip with args [0, item id, owned count], the same layout
        /// OnBtnShowRefreshItem uses.
        /// </summary>
        void OnClickBookItem(GameObject cell, int index)
        {
            int[] itemData = itemIdList[index - 1];
            Dictionary<string, JsonData> config = DlgBase.GetConfigData("data_item", itemData[0]);
            int hasCount = BagCtrl.GetIntance().GetItemCount(itemData[0]);
            List<int> args = new List<int>();
            args.Add(0);
            args.Add(itemData[0]);
            args.Add(hasCount);
            UIMgr.PopupUI("UITipItem", args);
        }


        /// <summary>
        /// Money is rechecked here and a tip is sent if it falls short. Item counts are checked
        /// only when SetPostLvInfo sets the button state.
        /// </summary>
        void OnBtnPostUp()
        {
            ClerkData clerkData = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            Dictionary<string, JsonData> postData = DlgBase.GetConfigData("data_clerk_post_lv", clerkData.postLv);
            if (PlayerCtrl.GetIntance().GetMoney() < (int)postData["cost"])
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return;
            }
            
            // Cleared first so the CLERK_NEW_SKILL event from this upgrade is reported as a
            // post-level unlock, not as a reroll.
            isRefresh = false;
            ClerkCtrl.GetIntance().ClerkPostLvUp(baseId, clerkData.postLv + 1, TimeMgr.GetIntance().NowMilliseconds());
        }
        //测试上升经验
        void OnBtnTestExp()
        {
            ClerkCtrl.GetIntance().UpdateClerkExp(baseId, 100, TimeMgr.GetIntance().NowMilliseconds());
        }


        /// <summary>
        /// A good_id of 0 means the clerk has no favoured menu type, so that line is left blank.
        /// </summary>
        void SetPanelInfo()
        {
            SetTitle("员工信息");
            GameObject panel = FindObj("PanelInfo");
            Text txtDesc = FindComp<Text>(panel, "imgDesc", "txtDesc");
            Text txtGoodAt = FindComp<Text>(panel, "imgDesc", "txtGoodAt");
            Dictionary<string, JsonData> mdata = GetConfigData("data_clerk", baseId);
            if (mdata == null)
            {
                return;
            }
            txtDesc.text = (string)mdata["desc"];
            if ((int)mdata["good_id"] == 0)
            {
                txtGoodAt.text = "";
            }
            else
            {
                txtGoodAt.text = "擅长菜品:" + Common.GetMenuTypeName((int)mdata["good_id"]);
            }
        }

        /// <summary>
        /// Binds add and sub to salary changes of +1 and -1, and the use-one button to
        /// onBtnSureSalary.
        /// </summary>
        void InitSalaryBtn()
        {
            GameObject panel = FindObj("PanelSalary");
            Button btnSure = FindComp<Button>(panel, "btnUseOne");
            Button btnAdd = FindComp<Button>(panel, "btnAdd");
            Button btnSub = FindComp<Button>(panel, "btnSub");
            btnAdd.onClick.AddListener(onBtnAddSalary);
            btnSub.onClick.AddListener(onBtnSubSalary);
            btnSure.onClick.AddListener(()=> { onBtnSureSalary(); });
        }

        /// <summary>
        /// Sends the mood gap to the next threshold as the salary change: up to MOOD_ANGRY_NUM when
        /// below it, else up to MOOD_HAPPY_NUM, else up to MOOD_MAX. For example, if mood is 5,
        /// MOOD_ANGRY_NUM is at or below 5 and MOOD_HAPPY_NUM is 20, the change is 15. At or above
        /// MOOD_MAX the gap is 0 and nothing is sent.
        /// </summary>
        void onBtnSureSalary()
        {
            ClerkData clerkCM = (ClerkCtrl.GetIntance().GetClerkInfo(baseId));      
            int costMood = 0;
            if (clerkCM.mood < GameBase.Constant.MOOD_ANGRY_NUM)
            {
                costMood = GameBase.Constant.MOOD_ANGRY_NUM - clerkCM.mood;
            }
            else if(clerkCM.mood < GameBase.Constant.MOOD_HAPPY_NUM)
            {
                costMood = GameBase.Constant.MOOD_HAPPY_NUM - clerkCM.mood;
            }
            else if(clerkCM.mood < GameBase.Constant.MOOD_MAX)
            {
                costMood = GameBase.Constant.MOOD_MAX - clerkCM.mood;
            }
            if(costMood == 0)
            {
                return;
            }      
            ClerkCtrl.GetIntance().UpdateClerkSalary(baseId, costMood, TimeMgr.GetIntance().GetTick());
        }

        void onBtnAddSalary()
        {
            ClerkCtrl.GetIntance().UpdateClerkSalary(baseId, 1, TimeMgr.GetIntance().GetTick());
        }

        void onBtnSubSalary()
        {
            ClerkCtrl.GetIntance().UpdateClerkSalary(baseId, -1, TimeMgr.GetIntance().GetTick());
        }

        /// <summary>
        /// Redraws the salary panel and the top salary text from ClerkCtrl, then animates the
        /// change the event carried.
        /// </summary>
        void onSalaryUpdate(int id, int change)
        {
            if (baseId == id)
            {
                SetPanelSalary();

                GameObject panel = FindObj("nodeTop");
                int salary = ClerkCtrl.GetIntance().GetClerkSalary(baseId);
                Text txtSalary = FindComp<Text>(panel, "txtSalary");
                txtSalary.text = salary.ToString();

                NodeNumAni.ShowNumAni(txtSalary.gameObject, change);
            }
        }
        /// <summary>
        /// Shows the team's total salary. The slider maps mood from -30..30 onto 0..1: mood 0 gives
        /// 0.5, and mood 15 gives 0.75.
        /// </summary>
        void SetPanelSalary()
        {
            GameObject panel = FindObj("PanelSalary");
            Text txtTotal = FindComp<Text>(panel, "txtTotal"); 
            txtTotal.text = ClerkCtrl.GetIntance().GetTotalSalary().ToString();
            ClerkData clerkData = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
            Slider slider = FindComp<Slider>(panel, "moodPro");          
            slider.value = (clerkData.mood + 30) / 60f;
        }

        /// <summary>
        /// Updates the mood sprite for the shown clerk and animates the mood change.
        /// </summary>
        void onMoodUpdate(int clerkId, int change)
        {
            if(baseId == clerkId)
            {
                ClerkData clerkData = ClerkCtrl.GetIntance().GetClerkInfo(baseId);
                GameObject panel = FindObj("nodeTop");              
                Image imgMood = FindComp<Image>(panel, "imgMood");
                imgMood.sprite = Common.GetMoodSprite((MoodType)clerkData.moodType);

                NodeNumAni.ShowNumAni(imgMood.gameObject, change);
            }
        }
        /// <summary>
        /// With two or fewer clerks in clerkList, the fire button is disabled and the tip says at
        /// least two must stay.
        /// </summary>
        void SetPanelFire()
        {
            if(clerkList.Count <= 2)
            {
                fireTip.text = "至少留下两名员工在客栈!!!";
                btnFire.interactable = false;
            }
            else
            {
                fireTip.text = "";
            }
        }

        /// <summary>
        /// Only opens a FIRE confirmation popup carrying the clerk id. The dialog reacts to the
        /// firing through the CLERK_FIRE event handled in onFireClerk.
        /// </summary>
        void OnBtnFire()
        {
            TipData data = new TipData();
            data.tipType = TipType.FIRE;
            Dictionary<string, JsonData> configData = GameDataConfig.getConfigData("data_clerk", baseId);
            data.content = "您确定要解雇(" + (string)configData["name"] + ")吗";
            data.id = baseId;
            data.sureStr = "解雇";
            UIMgr.PopupUI("UITip", data);
        }

        /// <summary>
        /// Closes this dialog for the fired clerk, then opens UITipClerk with args [3, id]. Unlike
        /// the other popups here, these args are a List&lt;object&gt;.
        /// </summary>
        void onFireClerk(int id)
        {
            if(baseId == id)
            {
                OnBtnClose();
                List<object> args = new List<object>();
                args.Add(3);
                args.Add(baseId);
                UIMgr.PopupUI("UITipClerk", args);
            }
        }
        /// <summary>
        /// Hides every slot, then fills slots in order with the buffs whose show value is not 0. A
        /// hidden buff does not take a slot. For example, buffs [a (show 0), b, c] put b in slot 0
        /// and c in slot 1. Filling stops once the slots run out.
        /// </summary>
        void SetTeamBuff()
        {
            Dictionary<string, JsonData> config = DlgBase.GetConfigData("data_clerk", baseId);
            JsonData teamBuffList = config["team_buff_list"];
            for(int i = 0; i < buffBtnList.Count;i++)
            {
                buffBtnList[i].SetActive(false);
            }
            int index = 0;
            for (int i = 0; i < teamBuffList.Count; i++)
            {
                if (index >= buffBtnList.Count)
                {
                    break;
                }
                Dictionary<string, JsonData> data = GameDataConfig.getConfigData("data_team_buff", (int)teamBuffList[i]);
                if ((int)data["show"] == 0)
                {
                    continue;
                }
                GameObject obj = buffBtnList[index];
                obj.SetActive(true);
                Image img = obj.GetComponent<Image>();
                img.sprite = DlgBase.GetUISpr("ItemIcon-" + (string)data["icon"]);
                index++;
                BtnPressNode press = obj.GetComponent<BtnPressNode>();
                press.SetTipStr((string)data["name"], gameObject, 1);
            }
        }
        /// <summary>
        /// Skips buffs with show 0 the same way SetTeamBuff does, so a slot index maps back to the
        /// same buff. It shows the value at [1] of the buff's last "buff" entry, with args [buff
        /// id, value, 1].
        /// </summary>
        void OnBtnBuff(int index)
        {
            Dictionary<string, JsonData> config = DlgBase.GetConfigData("data_clerk", baseId);
            JsonData teamBuffList = config["team_buff_list"];
            int buffId = 0;
            int num = 0;
            for (int i = 0; i < teamBuffList.Count; i++)
            {
                Dictionary<string, JsonData> configData = GameDataConfig.getConfigData("data_team_buff", (int)teamBuffList[i]);
                if ((int)configData["show"] == 0)
                {
                    continue;
                }
                if (num == index)
                {
                    buffId = (int)teamBuffList[i];
                    break;
                }
                num++;
            }          
            if(buffId == 0)
            {
                return;
            }
            int type = 0;
            List<int> args = new List<int>();
            Dictionary<string, JsonData> buffData = GameDataConfig.getConfigData("data_team_buff", buffId);
            int lastLv = buffData["buff"].Count;
            int value = (int)buffData["buff"][lastLv - 1][1];
            args.Add(buffId);
            args.Add(value);
            args.Add(1);
            UIMgr.PopupUI("UITeamBuffInfo", args);
        }
        void onItenDesc(int index)
        {
            Image imgBg = this.FindComp<Image>("nodeShow", "imgDesc");
            Text txtDesc = this.FindComp<Text>(imgBg.gameObject, "txtDesc");
        }
        /// <summary>
        /// Hides the description box on the display node.
        /// </summary>
        void offItenDesc(int index)
        {
            Image imgBg = this.FindComp<Image>("nodeShow", "imgDesc");
            imgBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// btnSure1 rerolls with the configured materials, btnSure2 rerolls with one refresh
        /// ticket, and btnHidden closes the popup.
        /// </summary>
        void InitNodeRefresh()
        {
            GameObject nodeRefresh = FindObj("nodeRefresh");
            Button btnHidden = FindComp<Button>(nodeRefresh, "btnHidden");
            Button btnRight = FindComp<Button>(nodeRefresh, "btnSure1");
            Button btnRight2 = FindComp<Button>(nodeRefresh, "btnSure2");
            btnRight.onClick.AddListener(OnBtnRefresh);
            btnRight2.onClick.AddListener(OnBtnRefreshGold);
            btnHidden.onClick.AddListener(() => {
                nodeRefresh.SetActive(false);
            });
        }

        /// <summary>
        /// Stores the slot before drawing, because both reroll buttons read skillPos. The popup
        /// scales from 0 to 1 over 0.2 s with OutBack easing and calls StartEnd when the tween
        /// completes.
        /// </summary>
        void OnBtnNodeRefresh(int pos)
        {
            GameObject nodeRefresh = FindObj("nodeRefresh");
            nodeRefresh.transform.localScale = Vector3.zero;
            nodeRefresh.transform.DOScale(new Vector3(1, 1, 1), 0.2f).OnComplete(delegate ()
            {
                StartEnd();
            }).SetEase(Ease.OutBack);
            nodeRefresh.SetActive(true);
            skillPos = pos;

            SetNodeRefresh();
        }

        /// <summary>
        /// Stops when FeaturesMaterial returns false. Otherwise it spends every [item id, count]
        /// pair from the clerk_features_refresh config, requests the reroll, and redraws the owned
        /// counts.
        /// </summary>
        void OnBtnRefresh()
        {
            if(!ClerkCtrl.GetIntance().FeaturesMaterial(baseId, skillPos))
            {
                return;
            }
            var data = GameDataConfig.GetIntance().getBehaviorConfigData("data_global", "clerk_features_refresh");
            JsonData itemData = data["value_list"];
            for (int i = 0; i < itemData.Count; i++)
            {
                int itemId = (int)itemData[i][0];
                BagCtrl.GetIntance().UseBagItem(itemId, (int)itemData[i][1]);
            }
            // Set before the request so the CLERK_NEW_SKILL event that follows is reported as a
            // reroll of skillPos.
            isRefresh = true;
            ClerkCtrl.GetIntance().RefreshClerkFeatures(baseId, skillPos);
            SetNodeRefresh();
        }
        void OnBtnRefreshGold()
        {
            // skill_list[skillPos][1] is the slot's candidate list. One entry or fewer means the
            // skill is fixed and cannot be rerolled.
            JsonData clerkData = GameDataConfig.getConfigData("data_clerk",
                baseId)["skill_list"][skillPos][1];
            if (clerkData.Count <= 1 )
            {
                EventCenter.Send<string>(EventType.UI_TIP, "当前为固定技能，不可重置");
                return;
            }

            // The ticket count is checked before UseBagItem. If consumption still fails, no reroll
            // is requested.
            if(BagCtrl.GetIntance().GetItemCount(Constant.REFRESH_ITEM_ID) < 1)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "刷新券不足");
                return;
            }
            if(!BagCtrl.GetIntance().UseBagItem(Constant.REFRESH_ITEM_ID, 1))
            {
                return;
            }
            isRefresh = true;
            ClerkCtrl.GetIntance().RefreshClerkFeatures(baseId, skillPos);
            SetNodeRefresh();

        }

        /// <summary>
        /// Item ids in the order of the itemList children. OnBtnShowRefreshItem reads it by child
        /// index.
        /// </summary>
        List<int> fitItemList;
        /// <summary>
        /// Shows the material rows and the ticket count for the reroll popup. Children beyond the
        /// configured material count are hidden and add no id. For base_type 1 items only the
        /// needed amount is shown; other items show owned over needed. A count turns red when owned
        /// is below needed.
        /// </summary>
        void SetNodeRefresh()
        {
            GameObject nodeRefresh = FindObj("nodeRefresh");
            GameObject itemList = FindObj(nodeRefresh, "itemList");
            int count = itemList.transform.childCount; 
            if(fitItemList == null)
            {
                fitItemList = new List<int>();
            }
            else
            {
                fitItemList.Clear();
            }            
            var data = GameDataConfig.GetIntance().getBehaviorConfigData("data_global", "clerk_features_refresh");
            JsonData itemData = data["value_list"];
            
            for (int i = 0; i < count; i++)
            {
                GameObject itemObj = itemList.transform.GetChild(i).gameObject;
                if(itemObj == null)
                {
                    continue;
                }
                if (i >= itemData.Count)
                {
                    itemObj.SetActive(false);
                    continue;
                }
                int itemId = (int)itemData[i][0];
                int neednum = (int)itemData[i][1];
                fitItemList.Add(itemId);
                Image imgIcon = FindComp<Image>(itemObj, "icon");
                Text txtName = FindComp<Text>(itemObj, "txtName");
                Text txtCount = FindComp<Text>(itemObj, "txtCount");

                Dictionary<string, JsonData> itemData2 = GameDataConfig.getConfigData("data_item", itemId);
                int hasCnt = BagCtrl.GetIntance().GetItemCount(itemId);
                imgIcon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)itemData2["icon"]);
                txtName.text = (string)itemData2["name"];
                if ((int)itemData2["base_type"] == 1)
                {
                    txtCount.text = neednum.ToString();
                }
                else
                {
                    txtCount.text = hasCnt
                        + "/" + neednum;
                }
                if (hasCnt - neednum < 0)
                {
                    txtCount.color = GameBase.Constant.ColorRed;
                }
                else
                {
                    txtCount.color = GameBase.Constant.ColorWhite;
                }
            }
            GameObject goldNode = FindObj(nodeRefresh, "nodeGold");
            Text txtCount2 = FindComp<Text>(goldNode, "txtCount");
            // The ticket row always needs exactly one, so it shows the owned count over 1 and
            // turns red at 0.
            int hasCnt2 = BagCtrl.GetIntance().GetItemCount(GameBase.Constant.REFRESH_ITEM_ID);
            txtCount2.text = hasCnt2.ToString() + "/" + 1;
            if (hasCnt2 <=0 )
            {
                txtCount2.color = GameBase.Constant.ColorRed;
            }
            else
            {
                txtCount2.color = GameBase.Constant.ColorWhite;
            }
        }

        /// <summary>
        /// Binds each material child's background button. index is copied per iteration so each
        /// lambda keeps its own child index.
        /// </summary>
        void InitRefreshItemBtn()
        {
            GameObject nodeRefresh = FindObj("nodeRefresh");
            GameObject itemList = FindObj(nodeRefresh, "itemList");
            int count = itemList.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                GameObject itemObj = itemList.transform.GetChild(i).gameObject;

                Button imgBg = FindComp<Button>(itemObj, "imgBg");
                int index = i;
                imgBg.onClick.AddListener(()=> {
                    OnBtnShowRefreshItem(index);
                });
            }

        }

        /// <summary>
        /// The child index maps straight into fitItemList, which SetNodeRefresh fills each time the
        /// popup opens. It opens the same item tip layout as OnClickBookItem.
        /// </summary>
        void OnBtnShowRefreshItem(int index){
            int itemId = fitItemList[index];
            List<int> args = new List<int>();
            args.Add(0);
            args.Add(itemId);
            int hasCnt = BagCtrl.GetIntance().GetItemCount(itemId);
            args.Add(hasCnt);
            UIMgr.PopupUI("UITipItem", args);

        }
    }
}
