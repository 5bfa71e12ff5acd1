/*
 * Runs a timed balancing mini-game for a wish task. Once started, a physics-driven heart (objLove)
 * falls under strong gravity, and each tap of btnSay kicks it upward while a target band (imgDeng,
 * mirrored by imgDeng2) bounces up and down. Each frame, Update moves the band, turns the heart's
 * overlap with it into the sliderLove fill, and counts down a 30-second clock. Filling the slider
 * wins, and emptying it or running out of time loses. CompleteGame fills in and pops up the end
 * panel, whose close button reports the outcome to WishCtrl and, after a rewarded win, shows the
 * earned item.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIGame4 : DlgBase
    {
        //文本按钮
        public Button btnStart;
        public Button btnSay;
        public Button btnOpenTip;

        //图片图集
        public GameObject objLove;
        public GameObject imgDeng;
        public GameObject imgDeng2;
        public Image imgCustomer;
        public Slider sliderLove;
        public Text txTime;
        public GameObject nodeEnd;

        private bool bStart;
        /// <summary>
        /// Remaining play time in milliseconds; LoopTime counts it down and it is shown as
        /// seconds:milliseconds.
        /// </summary>
        private double totalTime = 30000;
        /// <summary>
        /// Height of the target band; the heart scores while it is within half of this above or
        /// below the band's centre.
        /// </summary>
        private float perfectY = 100;
        /// <summary>
        /// Both rates are applied once per frame, not scaled by frame time, so fill speed follows
        /// the frame rate.
        /// </summary>
        private float sliderAddValue = 0.002f;//前进速度
        private float sliderDelValue = 0.002f;//撤销速度

        private double perfectTime;
        private DateTime startTime;
        private Rigidbody2D loveBox;

        private Vector3 blockSpeed = Vector3.zero;
        private float hardLv = 1;//默认参数;
        /// <summary>
        /// The band turns back when its local y reaches plus or minus this value.
        /// </summary>
        private float perfectSize = 95;
        private bool isUp = true;

        private int wishId;

        /// <summary>
        /// Slider value that counts as a win; it is checked with &gt;= after the fill is clamped to
        /// 0..1.
        /// </summary>
        private readonly float completeValue = 0.999f;
        /// <summary>
        /// Current fill, starting at 0.33: at 0.002 per frame it takes about 335 net frames inside
        /// the band to win and 165 outside to lose.
        /// </summary>
        private float value = 0.33f;
        public float force = 200f;

        /// <summary>
        /// Win or loss of the finished round, read by btnClose to choose what to report.
        /// </summary>
        private bool result;

        /// <summary>
        /// Set only when a win has a reward to show; it makes btnClose open the item popup.
        /// </summary>
        private bool isSucess;

        protected override void Start()
        {
            base.Start();
            // The dialog is opened with the wish task id as its data.
            wishId = (int)initData;

            btnStart.onClick.AddListener(OnBtnStart);
            btnSay.onClick.AddListener(OnBtnSay);
            btnOpenTip.onClick.AddListener(OnBtnOpenTip);
            FindComp<Button>(nodeEnd, "btnClose").onClick.AddListener(btnClose);

            nodeEnd.SetActive(false);

            // Shows the starting clock, e.g. 30000 ms becomes 30:000.
            int t = (int)(totalTime / 1000);
            txTime.text = t + ":" + System.String.Format("{0:000}", totalTime - t * 1000);

            perfectY = 100;
            imgDeng.GetComponent<RectTransform>().sizeDelta = new Vector2(80, perfectY);
            imgDeng2.GetComponent<RectTransform>().sizeDelta = new Vector2(80, perfectY);

            loveBox = objLove.GetComponent<Rigidbody2D>();
            // Strong gravity makes the heart drop fast, so the player must keep tapping.
            loveBox.gravityScale = 30;
            sliderLove.value = value;

            SetCustomerInfo();
        }

        public override void OnBtnSide()
        {
        }

        void SetCustomerInfo()
        {
            Dictionary<string, JsonData> dicWish = GameMgr.GameDataConfig.getConfigData("data_wish_task", wishId);

            Dictionary<string, JsonData> dicCustomerInfo = GetConfigData("data_customer", (int)dicWish["customer_id"]);
            imgCustomer.sprite = GameBase.Common.GetCustomerRoleSpr((string)dicCustomerInfo["res_name"]);
            imgCustomer.SetNativeSize();
            imgCustomer.transform.localScale = Vector3.one * 2;

            int tlv = (int)dicWish["hard_lv"];
            // hard_lv is stored as a whole-number percentage: 150 gives a band speed of 1.5 units
            // per frame.
            hardLv = tlv / 100f;

            blockSpeed.y = hardLv;
        }

        protected override void Update()
        {
            if (!bStart)
            {
                return;
            }
            UpdateBlock();
            UpdateSlider();
            LoopTime();
        }

        private void UpdateBlock()
        {
            // Reverses only when the band is past a limit and still heading outward, so an
            // overshoot frame cannot flip it twice. Each reversal picks a new speed of hardLv
            // times 1.0 to 1.9 (integer Range 10..19 over 10); with hardLv 1.5 that is 1.5 to
            // 2.85.
            if (imgDeng.transform.localPosition.y <= -perfectSize && !isUp)
            {
                isUp = true;
                blockSpeed.y = hardLv * (UnityEngine.Random.Range(10, 20) / 10.0f);
                print(perfectSize);
            }
            else if (imgDeng.transform.localPosition.y >= perfectSize && isUp)
            {
                isUp = false;
                blockSpeed.y = -hardLv * (UnityEngine.Random.Range(10, 20) / 10.0f);
                print(perfectSize);
            }
            // Both bands move by the same vector so they stay aligned.
            imgDeng.transform.Translate(blockSpeed);
            imgDeng2.transform.Translate(blockSpeed);

        }

        private void UpdateSlider()
        {
            Vector3 objLovePos = objLove.transform.localPosition;
            Vector3 perfectArea = imgDeng.transform.localPosition;

            // With the band at y 40 and perfectY 100, the heart scores while its y is between -10
            // and 90.
            if (objLovePos.y >= perfectArea.y - perfectY / 2.0f && objLovePos.y <= perfectArea.y + perfectY / 2.0f)
            {
                value += sliderAddValue;
                perfectTime += Time.deltaTime * 1000;
            }
            else
            {
                value -= sliderDelValue;
            }

            value = value >= 1 ? 1 : value;
            value = value <= 0 ? 0 : value;
            sliderLove.value = value;

            // The band's alpha follows the fill level.
            imgDeng.GetComponent<Image>().color = new UnityEngine.Color(255, 255, 255, value);

            // The win check comes first; each branch clears bStart so Update stops driving the
            // round.
            if (value >= completeValue)
            {
                bStart = false;
                CompleteGame(true);
                return;
            }

            if (value <= 0)
            {
                CompleteGame(false);
                bStart = false;
                return;
            }

        }

        private void LoopTime()
        {
            // Time.deltaTime is in seconds, so it is scaled to milliseconds to match totalTime.
            totalTime -= Time.deltaTime * 1000;
            if (totalTime <= 0)
            {
                bStart = false;
                // Clamped so the clock shows 0:000 instead of a negative time.
                totalTime = 0;

                CompleteGame(false);
            }
            int t = (int)(totalTime / 1000);
            txTime.text = t + ":" + System.String.Format("{0:000}", totalTime - t * 1000);
        }

        private void CompleteGame(bool f)
        {
            //完成业务
            result = f;

            // Stops the play area from taking input while the end panel is up.
            FindObj("nodeInfo").transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
            GameObject nodeSucess = FindObj(nodeEnd, "nodeSucess");
            GameObject nodeFail = FindObj(nodeEnd, "nodeFail");
            if (f)
            {
                nodeSucess.SetActive(true);
                nodeFail.SetActive(false);

                Text txTip = FindComp<Text>(nodeSucess, "txtTip");
                GameObject itemGO = FindObj(nodeSucess, "wishItem");
                txTip.text = "恭喜，完成了挑战!";

                Dictionary<string, JsonData> dicWish = GetConfigData("data_wish_task", wishId);

                // A wish with no rewards shows the end panel without an item, and isSucess stays
                // false.
                if (dicWish["reward_list"].Count == 0)
                {
                    itemGO.SetActive(false);
                }
                else
                {
                    // The first reward id leads to a data_reward entry whose first listed value is
                    // the collection item id shown here.
                    int rewardId = (int)dicWish["reward_list"][0][0];
                    int itemId = (int)GetConfigData("data_reward", rewardId)["reward_list"][0];

                    Image itemIcon = FindComp<Image>(itemGO, "icon");

                    Dictionary<string, JsonData> dicCollection = GetConfigData("data_collection", itemId);
                    FindComp<Text>(itemGO, "txtName").text = (string)dicCollection["name"];
                    itemIcon.sprite = GetUISpr("ItemIcon-" + (string)dicCollection["icon"]);
                    itemIcon.SetNativeSize();

                    isSucess = true;
                }
            }
            else
            {
                nodeSucess.SetActive(false);
                nodeFail.SetActive(true);
                FindComp<Text>(nodeFail, "txtTip").text = "很遗憾，下次再试试吧!";
            }

            // The panel pops in from zero scale over 0.2 seconds with an overshoot ease; StartEnd
            // runs only after the tween finishes.
            nodeEnd.transform.localScale = Vector3.zero;
            nodeEnd.transform.DOScale(new Vector3(1, 1, 1), 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                StartEnd();
            });

            nodeEnd.SetActive(true);

        }

        public void btnClose()
        {
            // Closes the dialog first, then reports. Wishes with a closing talk pass it along with
            // a failed flag (!result), whether won or lost; otherwise only a win completes the
            // wish.
            OnBtnClose();
            Dictionary<string, JsonData> dicWish = GetConfigData("data_wish_task", wishId);
            if ((int)dicWish["talk_end"]>0)
            {
                Control.ControlBase<Control.WishCtrl>.GetIntance().EndWishTalk(wishId, (int)dicWish["talk_end"],!result);
            }
            else if (result)
            {
                Control.ControlBase<Control.WishCtrl>.GetIntance().CompleteWish(wishId);
            }
            
            if (isSucess)
            {
                OnBtnItem();
            }
        }

        private void OnBtnStart()
        {
            bStart = true;
            startTime = DateTime.Now;
            // Turns on physics for the heart; OnBtnSay ignores taps until bStart is set here.
            loveBox.simulated = true;

            btnStart.gameObject.SetActive(false);
            btnSay.gameObject.SetActive(true);
        }
        private void OnBtnSay()
        {
            if (!bStart)
            {
                return;
            }
            // Velocity is zeroed first so every tap gives the same upward kick, however fast the
            // heart is falling.
            loveBox.velocity = Vector2.zero;
            loveBox.AddForce(Vector2.up * force, ForceMode2D.Impulse);
        }

        private void OnBtnOpenTip() //提示按钮点击事件
        {
            OnBtnRule(17);
        }

        private void OnBtnItem()  //显示获得的物品
        {
            Dictionary<string, JsonData> dicWish = GetConfigData("data_wish_task", wishId);

            if (dicWish["reward_list"].Count == 0)
            {
                return;
            }

            int rewardId = (int)dicWish["reward_list"][0][0];
            int itemId = (int)GetConfigData("data_reward", rewardId)["reward_list"][0];

            List<int> list = new List<int>();
            list.Add(itemId);
            // The popup receives the item id followed by 0.
            list.Add(0);

            UIMgr.PopupUI("UICollection", list);
        }

    }
}
