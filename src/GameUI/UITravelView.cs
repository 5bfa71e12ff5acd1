/*
 * Runs one travel session on screen. Awake wires the buttons and events, reads the current
 * TravelData from TravelCtrl and places one of three map prefabs, chosen by the data's state,
 * under mapNode. Go, or a lucky dice, picks a roll, shows the dice face and, after 800 ms, passes
 * the roll to TravelMap.RoleMove. TRAVEL_POS_DONE and TRAVEL_BUY events then refresh the step and
 * coin labels, using curStep and curMoney to animate the change. Once power is spent and the
 * position is done, a delayed tip ends the trip and leftover goods are sold; OnDestroy removes the
 * listeners and calls GameEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameUI.Comp;
using GameBase;
using DG.Tweening;
using Control;
using LitJson;

namespace GameUI
{
    /// <summary>
    /// Dialog built on DlgBase whose buttons and labels are bound in the scene. Its own state is
    /// the instantiated map, the canvas group and the last shown step and coin values.
    /// </summary>
    public class UITravelView : DlgBase
    {
        /// <summary>
        /// SetTravelInfo reads indexes 0 to 2, so at least three slot objects are needed.
        /// </summary>
        public List<GameObject> listMemObj = null;
        public Button btnGo;
        public Button btnBack;
        public Button btnBag;
        public Button btnCommerce;
        public InputField inputTest;
        public Image imgNum;
        public GameObject mapNode;
        /// <summary>
        /// Taken from the root of the map prefab that Awake instantiates.
        /// </summary>
        private TravelMap travelMap;
        public Button btnRule;
        public Button btnLuck;

        /// <summary>
        /// Input is blocked while a roll plays; UpdatePosInfo turns it back on.
        /// </summary>
        private CanvasGroup cg;

        /// <summary>
        /// -1 means no value has been shown yet, so the first refresh sets the label without a
        /// change animation.
        /// </summary>
        private int curMoney = -1;
        private int curStep = -1;

        protected override void Awake()
        {
            base.Awake();
            btnGo.onClick.AddListener(OnBtnGo);
            btnBack.onClick.AddListener(OnBtnBack);
            btnBag.onClick.AddListener(OnBtnBag);
            // The confirm button inside the end-of-trip tip closes the dialog.
            FindComp<Button>("tip", "btnSure").onClick.AddListener(OnBtnEnd);
            btnCommerce.onClick.AddListener(OnBtnCommerce);
            btnLuck.onClick.AddListener(OnBtnLuckDice);

            // Each subscription here has a matching Off in OnDestroy with the same handler and
            // type arguments.
            EventCenter.On(EventType.TRAVEL_POS_DONE, UpdatePosInfo);
            EventCenter.On(EventType.TRAVEL_BUY, UpdateMoneyInfo);
            EventCenter.On(EventType.TRAVEL_POS_STEP_END, EndPosStep);
            EventCenter.On<int>(EventType.ITEM_COUNT_UPDATE, RefreshLuck);            
            EventCenter.On<int, string>(EventType.TRAVEL_BAG_TIP, ShowBagItem);

            cg = transform.GetComponent<CanvasGroup>();


            // The test field is hidden, but OnBtnGo still reads its text.
            inputTest.gameObject.SetActive(false);
            TravelCtrl.GetIntance().InitCommerce();
            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();

            GameObject mapsObj = null;
            // Only states 1, 2 and 3 select a map prefab.
            if (curTravelData.state == 1)
            {
                mapsObj = GameMgr.TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap1");
            }
            else if (curTravelData.state == 2)
            {
                mapsObj = GameMgr.TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap2");
            }
            else if (curTravelData.state == 3)
            {
                mapsObj = GameMgr.TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap3");
            }
            // The copy is reparented, then its scale, rotation and position are reset so it sits
            // at the origin of mapNode.
            GameObject mapObj = GameObject.Instantiate(mapsObj);
            mapObj.transform.SetParent(mapNode.transform);
            mapObj.transform.localScale = Vector3.one;
            mapObj.transform.localEulerAngles = Vector3.zero;
            mapObj.transform.localPosition = Vector3.zero;

            // The prefab root must carry a TravelMap, because ShowNum calls RoleMove on it.
            travelMap = mapObj.GetComponent<TravelMap>();
        }

        protected override void Start()
        {
            // Awake has already run, so the map and cg exist. This first UpdatePosInfo only
            // records curStep and curMoney.
            SetTravelInfo();
            UpdatePosInfo();

            RectTransform topRt = transform.parent as RectTransform;

            RectTransform rt = GetComponent<RectTransform>();
            // Zero insets with the parent's height and width stretch the dialog over the whole
            // parent rect.
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, topRt.rect.height);
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, topRt.rect.width);

            TaskCtrl.GetIntance().AddTask(Constant.TRAVEL_VIEW_SHOW);

            Common.AddBtnAni4(btnCommerce.gameObject);

            // The id passed here only matches the event signature; RefreshLuck always counts the
            // gold dice.
            RefreshLuck(Constant.GOLD_DICE_ID);
        }

        protected override void OnDestroy()
        {
            EventCenter.Off<int, string>(EventType.TRAVEL_BAG_TIP, ShowBagItem);
            EventCenter.Off(EventType.TRAVEL_POS_DONE, UpdatePosInfo);
            EventCenter.Off(EventType.TRAVEL_POS_STEP_END, EndPosStep);
            EventCenter.Off<int>(EventType.ITEM_COUNT_UPDATE, RefreshLuck);
            EventCenter.Off(EventType.TRAVEL_BUY, UpdateMoneyInfo);

            base.OnDestroy();

            // Runs after the listeners are removed and the base teardown is done.
            TravelCtrl.GetIntance().GameEnd();
        }

        public void OnBtnRule(int index)
        {
            UIMgr.PopupUI("UITipRule", index);
        }

        //成员信息
        private void SetTravelInfo()
        {
            // CreateTravel is called wherever current travel data is read; each method fetches it
            // again rather than caching it.
            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();

            int sumPower = 0;
            for (int i = 0; i < 3; i++)
            {
                GameObject memObj = listMemObj[i];
                Image imgHead = FindComp<Image>(memObj, "imgHead");
                Text txtName = FindComp<Text>(memObj, "txtName");
                // A clerkId of 0 or less marks an empty slot, and that slot is hidden.
                if (curTravelData.clerkList[i].clerkId > 0)
                {
                    memObj.SetActive(true);
                    Dictionary<string, JsonData> clerkCongfig = GameMgr.GameDataConfig.getConfigData("data_clerk", curTravelData.clerkList[i].clerkId);
                    txtName.text = (string)clerkCongfig["name"];
                    imgHead.sprite = Common.GetClerkRoleSpr((string)clerkCongfig["res_name"]);
                    Common.SetImageMatColor(imgHead, (int)clerkCongfig["color"]);
                    // Half the base power is rounded with Convert.ToInt32, which rounds halves to
                    // even: 5 gives 2.5 and then 2, while 7 gives 3.5 and then 4.
                    sumPower += Convert.ToInt32(((int)clerkCongfig["base_power"]) /2f);
                }
                else
                {
                    memObj.SetActive(false);
                }
                // Runs for hidden slots as well, so each head keeps its sprite's native size.
                imgHead.SetNativeSize();
            }
        }

        //更新信息
        private void UpdatePosInfo()
        {
            GameObject topObj = FindObj("Top");
            Text txtStep = FindComp<Text>(topObj, "txtStep");

            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();
            // Power is the remaining step count shown in the top bar.
            txtStep.text = curTravelData.power.ToString();

            btnGo.gameObject.SetActive(true);
            imgNum.gameObject.SetActive(false);

            // Re-enables input that ShowNumAni blocked for the roll.
            cg.blocksRaycasts = true;

            // Tweens with id "Travel_Go" play only once the position is done and stay paused
            // otherwise.
            foreach (Tween tw in DOTween.TweensById("Travel_Go"))
            {
                if (curTravelData.posDone)
                {
                    tw.Play();
                }
                else
                {
                    tw.Pause();
                }
            }

            // The coin label is refreshed on every position update as well as on TRAVEL_BUY.
            UpdateMoneyInfo();

            //如果步数发生变化，显示数额变化
            if (curStep >= 0 && curStep != curTravelData.power)
            {
                NodeNumAni.ShowNumAni(txtStep.gameObject, curTravelData.power - curStep);
            }

            // Stored after the comparison, so the next refresh animates against this value; for
            // example, 5 then 3 shows -2.
            curStep = curTravelData.power;

            btnBag.gameObject.SetActive(true);
            btnCommerce.gameObject.SetActive(true);
        }


        private void EndPosStep()
        {
            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();
            // The trip ends only when no power is left and the current position has finished.
            if (curTravelData.power <= 0 && curTravelData.posDone)
            {
                // A single 1000 ms task shows the end tip, hides Go and sells the remaining goods.
                GTimer.GetIntance().AddTimeTask(() =>
                {
                    FindObj("tip").SetActive(true);
                    btnGo.gameObject.SetActive(false);
                    EndCommerce();
                }, 1000, PETimeUnit.Millisecond, 1);
            }
        }

        private void UpdateMoneyInfo()
        {
            GameObject topObj = FindObj("Top");
            Text txtCion = FindComp<Text>(topObj, "txtCion");

            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();
            txtCion.text = curTravelData.cion.ToString();

            //如果金币发生变化，显示数额变化
            if (curMoney >= 0 && curMoney != curTravelData.cion)
            {
                // For example, going from 100 to 80 coins shows -20 on the coin label.
                NodeNumAni.ShowNumAni(txtCion.gameObject, curTravelData.cion - curMoney);
            }

            curMoney = curTravelData.cion;
        }

        private void EndCommerce()
        {
            // With an empty commerce bag there is nothing to sell and no popup appears.
            if (TravelCtrl.GetIntance().GetCommerceBagList().Count == 0)
            {
                return;
            }
            int sum = TravelCtrl.GetIntance().SellAllGoods();
            TipData tip = new TipData();
            tip.btnType = TipBtnType.SURE;
            tip.tipType = TipType.NORMAL;
            // A sum of exactly 0 takes the red branch and shows "0" with no plus sign.
            if (sum > 0)
            {
                // For example, a sum of 120 is shown in green as "+120".
                tip.content = "货物已经全部卖出，本次交易获取收益为：" + Common.ColorText("green", "+"+sum.ToString());
            }
            else 
            {
                tip.content = "货物已经全部卖出，本次交易获取收益为：" + Common.ColorText("red", sum.ToString());
            }
            UIMgr.PopupUI("UITip", tip);
        }

        private void OnBtnEnd()
        {
            ToClose(DlgCloseType.BTN);
        }

        private void OnBtnBack()
        {
            TipData tipData = new TipData();
            tipData.content = "还有步数未用完，是否退出当前游历？";
            tipData.title = "提示";
            tipData.cancelStr = "取消";
            tipData.sureStr = "确认";
            // Confirming closes the dialog the same way as the end tip's button.
            tipData.sureAction = () =>
            {
                OnBtnEnd();
            };
            UIMgr.PopupUI("UITip", tipData);
        }

        //幸运骰子数量刷新
        private void RefreshLuck(int id)
        {
            // The id argument is ignored; the count is always that of the gold dice.
            int count = BagCtrl.GetIntance().GetItemCount(Constant.GOLD_DICE_ID);
            // The button is visible only while the player has at least one gold dice.
            btnLuck.gameObject.SetActive(count>0);
            // For example, a count of 3 displays "*3".
            FindComp<Text>(btnLuck.gameObject, "txtCount").text = "*" + count;
        }

        private void OnBtnLuckDice()
        {
            // Clicks are ignored when the player has no gold dice.
            if (BagCtrl.GetIntance().GetItemCount(Constant.GOLD_DICE_ID) <= 0)
            {
                return;
            }

            if (TravelCtrl.GetIntance().StepCheck())
            {
                LuckDiceData data = new LuckDiceData();
                // The dice is used up only when the dice popup returns a chosen roll, which then
                // runs the same animation as a normal Go.
                data.sureAction = (int rock) =>
                {
                    ShowNumAni(rock);
                    BagCtrl.GetIntance().UseBagItem(Constant.GOLD_DICE_ID, 1);
                };
                UIMgr.PopupUI("UILuckDice", data);
            }
            else
            {
                EventCenter.Send(EventType.UI_TIP, "游历次数不足");
            }
        }

        private void OnBtnGo()
        {
            if (TravelCtrl.GetIntance().StepCheck())
            {
                // The upper bound of the integer Range is exclusive, so the roll is 1 to 6.
                int rock = UnityEngine.Random.Range(1, 7);
                if (inputTest.text != "")
                {
                    // Any non-empty test text replaces the roll, and text that is not an integer
                    // makes int.Parse throw.
                    rock = int.Parse(inputTest.text);
                }
                // A roll of zero or below becomes 1; for example, -3 becomes 1. Larger values are
                // not capped.
                rock = rock <= 0 ? 1 : rock;

                ShowNumAni(rock);
            }
            else
            {
                EventCenter.Send(EventType.UI_TIP, "游历次数不足");
            }

            
        }

        private void ShowNumAni(int n)
        {
            // The face sprite is named by the roll; for example, 4 loads "UIEffect-shaizi-num4".
            imgNum.sprite = GetUISpr("UIEffect-shaizi-num" + n);
            // Child 0 is shown while the face is fully transparent, and after 800 ms ShowNum hides
            // the child and makes the face opaque.
            imgNum.transform.GetChild(0).gameObject.SetActive(true);
            imgNum.gameObject.SetActive(true);
            imgNum.color = new Color(1, 1, 1, 0);
            GTimer.GetIntance().AddTimeTask(() =>
            {
                ShowNum(n);
            }, 800, PETimeUnit.Millisecond, 1);

            btnGo.gameObject.SetActive(false);

            // Input stays blocked until UpdatePosInfo runs after the move.
            cg.blocksRaycasts = false;

            // The commerce button's animation is added again, to be stopped when the commerce
            // popup opens.
            Common.AddBtnAni4(btnCommerce.gameObject);
            btnBag.gameObject.SetActive(false);
            btnCommerce.gameObject.SetActive(false);
        }

        private void ShowNum(int n)
        {
            imgNum.transform.GetChild(0).gameObject.SetActive(false);
            imgNum.color = new Color(1, 1, 1);

            // The map moves the role n steps, and its position events drive the refreshes that
            // follow.
            travelMap.RoleMove(n);
        }

        //道具背包
        private void OnBtnBag()
        {
            UIMgr.PopupUI("UITravelBag", TravelType.TRAVEL_BAG);
        }

        //商品背包
        private void OnBtnCommerce()
        {
            UIMgr.PopupUI("UITravelCommerce", null);
            // Stops the attention animation added in Start or ShowNumAni.
            Common.StopAni(btnCommerce.gameObject);
        }

        public void ShowBagItem(int type, string item)
        {
            TravelData curTravelData = TravelCtrl.GetIntance().CreateTravel();
            // Once the trip has ended, item tips are suppressed.
            if (curTravelData.power <= 0 && curTravelData.posDone)
            {
                return;
            }

            TipData tipData = new TipData();
            tipData.tipType = TipType.NORMAL;
            tipData.title = "提示";
            // Types 1 and 2 both show the item text. Any other type pops up a tip with no content
            // set.
            if (type == 1)
            {
                tipData.content = item;            
            }
            else if (type == 2)
            {
               tipData.content = item;
            }
            UIMgr.PopupUI("UITip", tipData);
        }
    }
}
