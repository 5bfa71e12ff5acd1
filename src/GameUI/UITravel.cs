/*
 * Runs a travel dispatch dialog with two panels: a map panel where one of three states is picked
 * by tapping a coloured region, and a team panel where up to three clerks and one of four budget
 * tiers are chosen. Start asks TravelCtrl whether a new trip may begin and caches the answer in
 * canTravel. When it may not, the team panel shows the current trip read back from TravelCtrl, and
 * the editing handlers return early. The choices live in selectState, selectBudget and chooseList,
 * which the Refresh methods read to redraw. OnBtnGo validates the choices, charges the cost, books
 * the trip and starts a talk whose end event closes the dialog.
 */
using System.Collections.Generic;
using Control;
using DG.Tweening;
using GameBase;
using GameBase.Type;
using GameMap;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UITravel : DlgBase
    {
        public GameObject panelState;
        public GameObject panelTeamInfo;
        public Button btnBack;
        public Button btnRuleState;
        public Button btnRuleTeam;
        public List<GameObject> listBudgetObj;
        public List<GameObject> listMemObj;
        public List<GameObject> listStateObj;

        /// <summary>
        /// One-based team slot set by OnBtnMember; ChooseClerk writes to chooseList[selectMem - 1],
        /// so it must be set before the clerk popup reports a choice.
        /// </summary>
        private int selectMem;
        private int selectState;
        /// <summary>
        /// Budget tier id, 1 to 4, used as the key into data_travel_budget; tier 1 is the default.
        /// </summary>
        private int selectBudget = 1;
        /// <summary>
        /// Three clerk ids, one per team slot, where 0 means empty; slot 0 is the leader and
        /// OnBtnGo refuses to dispatch while it is 0.
        /// </summary>
        private List<int> chooseList;
        /// <summary>
        /// Cached CheckTravel result; it is cleared after a successful dispatch, which turns the
        /// team panel read-only.
        /// </summary>
        private bool canTravel;
        /// <summary>
        /// Set only by a successful OnBtnGo, so that talkEnd closes the dialog only after the talk
        /// this dialog started.
        /// </summary>
        private bool b;

        protected override void Awake()
        {
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");
            btnBack.onClick.AddListener(OnBtnBackState);
            FindComp<Button>(panelInfo, "btnGo").onClick.AddListener(OnBtnGo);

            btnRuleState.onClick.AddListener(OnBtnRuleState);
            btnRuleTeam.onClick.AddListener(OnBtnRuleTeam);

            for (int i=0; i < listMemObj.Count; i++)
            {
                // The loop variable is copied so each lambda captures its own slot; capturing i
                // directly would hand every button the final value listMemObj.Count.
                int index = i;
                FindComp<Button>(listMemObj[i]).onClick.AddListener(() =>
                {
                    OnBtnMember(index);
                });
                FindComp<Button>(listMemObj[i], "btnDel").onClick.AddListener(() =>
                {
                    OnBtnDelMem(index);
                });
            }
            FindComp<Button>(panelInfo, "listBudget", "nodeBudget1").onClick.AddListener(OnBtnBudget1);
            FindComp<Button>(panelInfo, "listBudget", "nodeBudget2").onClick.AddListener(OnBtnBudget2);
            FindComp<Button>(panelInfo, "listBudget", "nodeBudget3").onClick.AddListener(OnBtnBudget3);
            FindComp<Button>(panelInfo, "listBudget", "nodeBudget4").onClick.AddListener(OnBtnBudget4);

            FindComp<Button>(panelState, "imgMap").onClick.AddListener(OnBtnState);

            // Filled with three zeros because indexed writes such as chooseList[i] need existing
            // elements; a capacity alone gives none.
            chooseList = new List<int>(3);
            chooseList.Add(0);
            chooseList.Add(0);
            chooseList.Add(0);
        }

        protected override void Start()
        {
            EventCenter.On(EventType.TRAVEL_TALK_END, new EventCallBack(talkEnd));
            EventCenter.On<int>(EventType.CHOOSE_CLERK_ID, new EventCallBack<int>(ChooseClerk));

            // Decides the first panel: the map when a trip can start, otherwise the read-only view
            // of the running trip.
            canTravel = ControlBase<TravelCtrl>.GetIntance().CheckTravel();
            if (!canTravel)
            {
                ShowTeamInfo();
            }
            else
            {
                ShowStateList();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.TRAVEL_TALK_END, new EventCallBack(talkEnd));
            EventCenter.Off<int>(EventType.CHOOSE_CLERK_ID, new EventCallBack<int>(ChooseClerk));
        }

        private void OnBtnRuleState()
        {
            OnBtnRule(1);
        }

        private void OnBtnRuleTeam()
        {
            OnBtnRule(2);
        }

        private void ShowStateList()
        {
            panelState.SetActive(true);
            panelTeamInfo.SetActive(false);
            // A condition is either empty, meaning always open, or a pair [state, needNum] that
            // unlocks once GetTravelTimes(state) reaches needNum. Example: [1, 3] with 2 trips
            // keeps the lock, shows "2/3" and sets the slider to about 0.67.
            void NodeLockCheck(GameObject lockNode, GameObject stateImg, JsonData condition)
            {
                if (condition.Count == 0)
                {
                    lockNode.SetActive(false);
                    Common.GrayObj(stateImg, false);
                    return;
                }
                int state = (int)condition[0];
                int needNum = (int)condition[1];
                int curTimes = ControlBase<TravelCtrl>.GetIntance().GetTravelTimes(state);
                if (curTimes >= needNum)
                {
                    lockNode.SetActive(false);
                    Common.GrayObj(stateImg, false);
                }
                else
                {
                    lockNode.SetActive(true);
                    Common.GrayObj(stateImg, true);
                    var stateData = GetConfigData("data_travel", state);
                    Text txtCondition = FindComp<Text>(lockNode, "txtCondition");
                    Slider pro = FindComp<Slider>(lockNode, "pro");
                    // The requirement text uses the name of the state that must be travelled to,
                    // taken from its own data_travel row.
                    txtCondition.text = "游历" + (string)stateData["name"] + needNum + "次";
                    FindComp<Text>(lockNode, "txtPro").text = curTimes + "/" + needNum;
                    pro.value = (float)curTimes / needNum;
                }
            }
            
            GameObject nodeLockWei = FindObj(panelState, "nodeLockWei");
            GameObject nodeLockShu = FindObj(panelState, "nodeLockShu");
            GameObject nodeLockWu = FindObj(panelState, "nodeLockWu");

            GameObject imgMap = FindObj(panelState, "imgMap");
            GameObject wei = FindObj(imgMap, "imgWei");
            GameObject shu = FindObj(imgMap, "imgShu");
            GameObject wu = FindObj(imgMap, "imgWu");

            // data_travel ids 1, 2 and 3 belong to the wei, shu and wu nodes, the same ids
            // OnBtnState assigns to selectState.
            var _data = GetConfigData("data_travel", 1);
            NodeLockCheck(nodeLockWei, wei, _data["condition"]);

            _data = GetConfigData("data_travel", 2);
            NodeLockCheck(nodeLockShu, shu, _data["condition"]);

            _data = GetConfigData("data_travel", 3);
            NodeLockCheck(nodeLockWu, wu, _data["condition"]);
        }

        public void OnBtnState()
        {
            // Repeats NodeLockCheck's unlock rule so a greyed region cannot be chosen; a failed
            // check shows a tip.
            bool OpenCheck(int state)
            {
                var data1 = GetConfigData("data_travel", state);
                if (data1["condition"].Count == 0)
                    return true;
                int lockState = (int)data1["condition"][0];
                int need = (int)data1["condition"][1];
                int curTimes = ControlBase<TravelCtrl>.GetIntance().GetTravelTimes(lockState);
                if (curTimes < need)
                {
                    EventCenter.Send(EventType.UI_TIP, "地图未开启");
                    return false;
                }
                return true;
            }

            if (!canTravel)
                return;
            GameObject imgMap = FindObj(panelState, "imgMap");

            Vector3 pos;
            // Uses the first touch when there is one, and otherwise the mouse position.
            if (Input.touchCount > 0)
            {
                pos = Input.GetTouch(0).position;
            }
            else
            {
                pos = Input.mousePosition;
            }
            // The local point is relative to the image pivot. Adding half the texture size turns
            // it into pixel coordinates from the bottom-left, which assumes a centred pivot and an
            // image drawn at native size. Example: width 512 and local x -100 gives pixel x 156.
            // GetPixel also needs a texture with read/write enabled.
            Vector3 localPos = imgMap.transform.InverseTransformPoint(pos);
            var tex = imgMap.GetComponent<Image>().sprite.texture;
            int width = tex.width;
            int height = tex.height;
            Color32 color = tex.GetPixel((int)localPos.x + width / 2, (int)localPos.y + height / 2);
            
            // Reference colours for the three regions; the sampled colour is tested against them
            // in this order and the first match wins.
            Color32 weiColor = new Color32(134, 80, 185, 255);
            Color32 shuColor = new Color32(217, 91, 91, 255);
            Color32 wuColor = new Color32(122, 172, 111, 255);
            // Cleared first, so a tap outside every region, or on a locked one, leaves no state
            // chosen.
            selectState = 0;
            if (ColorGap(color, weiColor))
            {
                if(!OpenCheck(1))
                    return;
                selectState = 1;
            }
            else if (ColorGap(color, shuColor))
            {
                if (!OpenCheck(2))
                    return;
                selectState = 2;
            }
            else if (ColorGap(color, wuColor))
            {
                if (!OpenCheck(3))
                    return;
                selectState = 3;
            }
            else
                return;
            RefreshState();
        }

        private bool ColorGap(Color32 _color, Color currentColor)
        {
            // Both colours go to HSV, with hue scaled to degrees and value to 0–255. They match
            // when the hue differs by at most 15 degrees and the value by less than 130. Example:
            // hues of 270 and 262 degrees differ by 8, so the hue test passes.
            Color.RGBToHSV(_color, out var h1, out var s1, out var v1);
            Color.RGBToHSV(currentColor, out var h2, out var s2, out var v2);
            float h = Mathf.Abs(h2 * 360f - h1 * 360f);
            float s = Mathf.Abs(s2 * 255f - s1 * 255f);
            float v = Mathf.Abs(v2 * 255f - v1 * 255f);
            h = Mathf.Floor(h);
            s = Mathf.Floor(s);
            v = Mathf.Floor(v);
            if (h <= 15 && v < 130)
                return true;
            return false;
        }

        private void RefreshState()
        {
            // ShowTeamInfo resets the team and budget while a trip can start, so picking a state
            // again starts an empty team.
            ShowTeamInfo();
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");
            Text txtTitle = FindComp<Text>(panelInfo, "imgTitle", "txtTitle");
            txtTitle.text = Common.GetRoleStateName(selectState);
        }
        private void ShowTeamInfo()
        {
            panelState.SetActive(false);
            panelTeamInfo.SetActive(true);
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");

            if (!canTravel)
            {
                FindObj(panelInfo, "btnGo").gameObject.SetActive(false);
                Text txtSta = FindComp<Text>(panelInfo, "txtSta");
                txtSta.gameObject.SetActive(true);
                // In read-only mode the selections are filled from the TravelData returned by
                // CreateTravel, so the panel shows that trip's clerks, budget and state.
                TravelData tTavelData = ControlBase<TravelCtrl>.GetIntance().CreateTravel();
                selectBudget = tTavelData.budget;
                selectState = tTavelData.state;
                // clerkList must hold at most three entries, the size of chooseList; any slots it
                // does not cover keep their current values.
                for (int i = 0; i < tTavelData.clerkList.Count; i++)
                {
                    chooseList[i] = tTavelData.clerkList[i].clerkId;
                }

                // PRE_GO and GOING share one status text, and DO and RETURN share another; any
                // other status leaves txtSta unchanged.
                if (tTavelData.sta == TravelStatus.PRE_GO)
                {
                    txtSta.text = "派遣中";
                }
                else if (tTavelData.sta == TravelStatus.GOING)
                {
                    txtSta.text = "派遣中";
                }
                else if (tTavelData.sta == TravelStatus.DO)
                {
                    txtSta.text = "游历结束，返回途中";
                }
                else if (tTavelData.sta == TravelStatus.RETURN)
                {
                    txtSta.text = "游历结束，返回途中";
                }
                else if(tTavelData.sta == TravelStatus.END)
                {
                    txtSta.text = "需要休整一下，明天就可以再次集结了";
                }
            }
            else
            {
                // Editable mode starts with all three slots empty and budget tier 1.
                chooseList[0] = 0;
                chooseList[1] = 0;
                chooseList[2] = 0;
                selectBudget = 1;
                FindObj(panelInfo, "btnGo").gameObject.SetActive(true);
                FindObj(panelInfo, "txtSta").gameObject.SetActive(false);
            }
            // The cost summary comes last because it depends on both the clerk count and the
            // budget tier.
            RefreshClerkHead();
            RefreshBudget();
            SetMonsyInfo();
        }

        private void OnBtnGo()
        {
            // Asks TravelCtrl again rather than trusting the cached canTravel flag.
            if(!ControlBase<TravelCtrl>.GetIntance().CheckTravel())
                return;
            // Checks run in the order leader, budget, state, and only the first failure is
            // reported as a tip.
            if(chooseList[0]==0)
            {
                EventCenter.Send(EventType.UI_TIP, "未选择队长");
                return;
            }
            if(selectBudget == 0)
            {
                EventCenter.Send(EventType.UI_TIP, "未选择预算");
                return;
            }
            if(selectState == 0)
            {
                EventCenter.Send(EventType.UI_TIP, "未选择国家");
                return;
            }

            int cost;
            // moneyCheck shows its own tip when funds are short, and otherwise returns the amount
            // to charge in cost.
            if(!moneyCheck(out cost))
                return;
            // Books the trip with the current team, tier and state, then deducts the cost and
            // records it as the day's travel spending.
            ControlBase<TravelCtrl>.GetIntance().CreateTravel();
            ControlBase<TravelCtrl>.GetIntance().BuyTicket(chooseList, selectBudget,selectState);
            ControlBase<PlayerCtrl>.GetIntance().UseTravelMoney(cost);
            ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(DailyOtherType.TRAVEL, cost);
            // Turns the panel read-only: editing handlers now return early and the back button
            // closes the dialog.
            canTravel = false;
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");
            FindObj(panelInfo, "btnGo").gameObject.SetActive(false);
            Text txtSta = FindComp<Text>(panelInfo, "txtSta");
            txtSta.gameObject.SetActive(true);
            txtSta.text = "集结完毕，准备出发中";
            // The TRAVEL_TALK_END event from this talk reaches talkEnd, which closes the dialog
            // because b is set next.
            Common.SetTasktalk(300);
            b = true;
        }
        
        private void talkEnd()
        {
            if (b)
            {
                OnBtnClose();
                b = false;
            }
        }

        private bool moneyCheck(out int totalCost)
        {
            // The total is the tier's flat money plus its per-clerk cost times the number of
            // chosen clerks. Example: money 100, cost 20 and two clerks give 140, so a player
            // holding 139 gets a tip and false.
            Dictionary<string, JsonData> budgetCommit = GameDataConfig.getConfigData("data_travel_budget", selectBudget);
            int stepWeight = ClerkCount();
            int over = (int) budgetCommit["money"];
            int step = (int)budgetCommit["cost"] * stepWeight;
            int budgetMoney = ControlBase<PlayerCtrl>.GetIntance().GetMoney();
            // totalCost is assigned before the comparison, so it also carries the amount when the
            // check fails.
            totalCost = over + step;
            if (budgetMoney >= over + step)
                return true;
            EventCenter.Send(EventType.UI_TIP, "资金不足");
            return false;
        }

        private void RefreshClerkHead()
        {
            // The global POWER bonus, from the map buff plus the clerk game buff; it is added once
            // for each filled slot.
            int weight = MapOptManager.GetIntance().GetGlobalBuff().GetGlobalAttrBuff(AttrDicType.POWER) +
                ControlBase<ClerkCtrl>.GetIntance().GetGameBuff().GetGlobalAttrBuff(AttrDicType.POWER);
            int totalPower = 0;
            for (int i = 0; i < 3; i++)
            {
                GameObject head = listMemObj[i];
                Image imgHead = FindComp<Image>(head, "imgHead");
                Text txtName = FindComp<Text>(head, "txtName");
                Button btnDel = FindComp<Button>(head, "btnDel");
                if (chooseList[i] > 0)
                {
                    var clerkConfig = GameDataConfig.getConfigData("data_clerk", chooseList[i]);
                    txtName.text = (string)clerkConfig["name"];
                    imgHead.sprite = Common.GetClerkRoleSpr((string)clerkConfig["res_name"]);
                    Common.SetImageMatColor(imgHead, (int) clerkConfig["color"]);
                    totalPower += (int)clerkConfig["base_power"];
                    int addPower = ControlBase<ClerkCtrl>.GetIntance().GetClerkPowerAdd(chooseList[i]);
                    // Each chosen clerk adds base_power plus the global bonus plus that clerk's
                    // own bonus. Example: two clerks with base 10, own bonus 3 and global bonus 2
                    // give a total of 30.
                    totalPower = totalPower + weight + addPower;
                    btnDel.gameObject.SetActive(true);
                    imgHead.gameObject.SetActive(true);
                    txtName.color = Constant.ColorName1;
                }
                else
                {
                    txtName.text = "未选择";
                    txtName.color = Constant.ColorName2;
                    imgHead.gameObject.SetActive(false);
                    btnDel.gameObject.SetActive(false);
                }
                imgHead.SetNativeSize();
            }
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");
            Text txtBagCount = FindComp<Text>(panelInfo, "txtBagCount");
            // The displayed bag count is five times the total power, so the example above shows
            // 150.
            txtBagCount.text = (totalPower*5).ToString();
        }

        private void OnBtnDelMem(int index)
        {
            if (!canTravel)
                return;
            // The leader slot can be emptied too; OnBtnGo then refuses until a new leader is
            // chosen.
            chooseList[index] = 0;
            RefreshClerkHead();
            SetMonsyInfo();
        }

        private void OnBtnMember(int index)
        {
            if (!canTravel)
                return;
            // Stored one-based because ChooseClerk subtracts one.
            selectMem = index + 1;
            ShowClerkList();

        }

        private void OnBtnMember1()
        {
            if (!canTravel)
                return;
            // Same effect as OnBtnMember(0); the next two handlers match OnBtnMember(1) and
            // OnBtnMember(2).
            selectMem = 1;
            ShowClerkList();
        }

        private void OnBtnMember2()
        {
            if (!canTravel)
                return;
            selectMem = 2;
            ShowClerkList();
        }
        
        private void OnBtnMember3()
        {
            if (!canTravel)
                return;
            selectMem = 3;
            ShowClerkList();
        }

        private void OnBtnBackState()
        {
            // While a trip is running there is no map to return to, so back closes the dialog
            // instead.
            if (!canTravel)
            {
                OnBtnClose();
                return;
            }
            ShowStateList();
        }
        
        private void OnBtnBudget1()
        {
            // Ignored while a trip is running or when LockCheck reports the tier as locked; the
            // other budget handlers follow the same rule.
            if (!canTravel || LockCheck(1))
                return;
            selectBudget = 1;
            RefreshBudget();
        }
        
        private void OnBtnBudget2()
        {
            if (!canTravel ||LockCheck(2))
                return;
            selectBudget = 2;
            RefreshBudget();
        }

        private void OnBtnBudget3()
        {
            if (!canTravel || LockCheck(3))
                return;
            selectBudget = 3;
            RefreshBudget();
        }
        
        private void OnBtnBudget4()
        {
            if (!canTravel || LockCheck(4))
                return;
            selectBudget = 4;
            RefreshBudget();
        }
        
        private bool LockCheck(int type)
        {
            int lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            Dictionary<string, JsonData> data = GameDataConfig.getConfigData("data_travel_budget", type);
            // Returns true for locked, meaning the player's game level is below the tier's
            // open_lv.
            if (lv < (int) data["open_lv"])
                return true;
            return false;
        }
        private void RefreshBudget()
        {
            int lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            // The rows are fixed to tiers 1 to 4, so listBudgetObj needs at least four entries.
            // Row i highlights when tier i+1 is selected.
            for (int i = 0; i < 4; i++)
            {
                GameObject budget = listBudgetObj[i];
                Text txtName = FindComp<Text>(budget, "txtName");
                Text txtMoney = FindComp<Text>(budget, "txtMoney");
                Text txtStep = FindComp<Text>(budget, "txtStep");
                Text txtCost = FindComp<Text>(budget, "txtCost");
                Image imgSelect = FindComp<Image>(budget, "imgSelect");
                imgSelect.gameObject.SetActive(i+1 == selectBudget);
                Dictionary<string, JsonData> data = GameDataConfig.getConfigData("data_travel_budget", i+1);
                txtName.text = (string)data["name"];
                txtMoney.text = ((int)data["money"]).ToString();
                txtStep.text = ((int) data["step"]).ToString();
                txtCost.text = ((int) data["cost"]).ToString();
                GameObject imgLock = FindObj(budget, "imgLock");
                // A locked tier gets an overlay naming its open_lv, but it is still drawn with its
                // numbers.
                if (lv < (int) data["open_lv"])
                {
                    imgLock.SetActive(true);
                    Text lockCondition = FindComp<Text>(imgLock, "txtLock");
                    lockCondition.text = "客栈等级" + (int) data["open_lv"] + "级解锁";
                }
                else
                {
                    imgLock.SetActive(false);
                }
            }
            SetMonsyInfo();

        }

        private void SetMonsyInfo()
        {
            GameObject panelInfo = FindObj(panelTeamInfo, "panelInfo");
            Text txtCion = FindComp<Text>(panelInfo, "txtCion");
            Text txtStep = FindComp<Text>(panelInfo, "txtStep");
            Text txtCost = FindComp<Text>(panelInfo, "txtCost");
            Text txtBudgetType = FindComp<Text>(panelInfo, "txtBudgetType");
            Dictionary<string, JsonData> budgetCommit = GameDataConfig.getConfigData("data_travel_budget", selectBudget);
            // A missing tier row zeroes the summary instead of indexing a null dictionary.
            if (budgetCommit == null)
            {
                txtCion.text = "0";
                txtStep.text = "0";
                txtCost.text = "0";
                txtBudgetType.text = "";
                return;
            }
            int count = ClerkCount();
            
            txtCion.text = ((int) budgetCommit["money"]).ToString();
            // Step is shown only once a clerk is chosen, and cost scales with the clerk count as
            // in moneyCheck. Example: cost 20 with three clerks shows 60.
            if(count>0)
                txtStep.text = ((int) budgetCommit["step"]).ToString();
            else
                txtStep.text = "0";
            txtCost.text = ((int) budgetCommit["cost"] * count).ToString();
            txtBudgetType.text = (string)budgetCommit["name"];
        }

        private void ShowClerkList()
        {
            ChooseClerkData tData = new ChooseClerkData();
            tData.chooseList = new List<int>();
            // Sends a copy of the slots, so the popup gets a separate list; its choice comes back
            // through CHOOSE_CLERK_ID to ChooseClerk.
            for (int i = 0; i < chooseList.Count; i++)
            {
                tData.chooseList.Add(chooseList[i]);
            }
            tData.type = chooseClerkType.TRAVEL;
            UIMgr.PopupUI("UIClerkChooseList", tData);
        }

        private void ChooseClerk(int clerkId)
        {
            // An id of 0 is ignored, so the popup cannot clear a slot this way.
            if (clerkId == 0)
                return;
            chooseList[selectMem - 1] = clerkId;
            RefreshClerkHead();
            SetMonsyInfo();
        }

        private int ClerkCount()
        {
            int weight = 0;
            // Counts the slots holding a positive id; empty slots hold 0.
            foreach (var i in chooseList)
            {
                if (i > 0)
                    weight ++;
            }
            return weight;
        }
    }
}
