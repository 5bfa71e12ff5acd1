/*
 * Keeps the main game screen's overlay in step with game state: clock and season, money,
 * popularity, travel and war status, wishes, rank, level-up and the guide task list. Awake wires
 * the buttons to popups or actions and subscribes handlers to EventCenter. Start then calls the
 * same handlers directly, so the display reflects the controllers' current state before any event
 * arrives. OnDestroy removes the same subscriptions and stops the wish progress timer. Attention
 * markers live as a child named "btnAni" under a button; the AddBtnAni methods create or restart
 * that child, and StopAni removes it when the player opens the feature.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameMap;
using GameNetCenter.LocalDataType;
using GameBase;
using GameMgr;
using Control;
using GameUI.Comp;
using CircularScrollView;
using LitJson;

namespace GameUI
{
    public class MainLayer : UIBase
    {
        private class TipObj
        {
            public GameObject tipObj;
            public int len;
        }

        public static Color GoodColor = new Color(0x43/255.0f, 0xA1/255.0f, 0x3C/255.0f, 1);
        public static Color BadColor = new Color(0xBC/255.0f, 0x4F/255.0f, 0x31/255.0f, 1);

        public Text txtYear;
        public Text txtMoney;
        public Image imgSeason;
        public Image imgHour;
        public Button btnFlower;
        public SeasonSwitchAni seasonAni;
        public List<Image> listFood;

        public GameObject menu2;

        public Button btnMaster;
        public Button btnSystem;
        public Button btnBag;
        public Button btnBook;
        public Button btnOut;
        public Button btnSpeed;
        public Button btnGold;
        public Button btnGuideTask;
        public Button btnBack;
        public Button btnTest;
        public Button btnBuff;

        public GameObject boxDebug;

        public GameObject boxTravelSta;

        public GameObject boxWarSta;
        public GameObject boxWish;
        public GameObject boxBottom;
        public GameObject boxTop;
        public GameObject boxLetter;
        public GameObject boxStress;
        public GameObject boxRank;
        public GameObject boxGameLv;

        public GameObject boxLike;

        public Slider wishPro;
        public Text txtWishPro;
        /// <summary>
        /// PETimer task id of the per-second wish progress ticker. -1 means no ticker is running,
        /// and RemoveWishProTimer only deletes ids above zero.
        /// </summary>
        int wishTimeId = -1;
        /// <summary>
        /// Id of the wish whose progress the slider shows, -1 until the first one is tracked.
        /// AddWishPro compares against it so repeated update events for the same wish don't restart
        /// the ticker.
        /// </summary>
        int proWishId = -1;

        public UICircularScrollView guideTaskListView;
        /// <summary>
        /// Task ids of the current guide step in config order. RefreshTaskView maps the scroll
        /// view's 1-based cell index onto this list, so the list must be filled before ShowList is
        /// called.
        /// </summary>
        List<int> taskList;

        public GameObject tip1;
        

        protected override void Awake()
        {
            // Each box used as a button below must carry a Button component, and boxGameLv and
            // boxBottom must have the named children, or GetComponent/FindComp returns nothing and
            // adding the listener throws during Awake.
            btnSystem.onClick.AddListener(onBtnSystem);
            btnMaster.onClick.AddListener(onBtnMenu);
            btnBack.onClick.AddListener(onBtnBack);
            btnOut.onClick.AddListener(onBtnOut);
            btnBook.onClick.AddListener(onBtnDaily);
            btnFlower.onClick.AddListener(onBtnFlower);

            btnBag.onClick.AddListener(OnBtnBag);
            btnSpeed.onClick.AddListener(OnBtnSpeed);
            btnGold.onClick.AddListener(OnBtnTv);
            btnGuideTask.onClick.AddListener(OnBtnOpenGuideTask);
            btnTest.onClick.AddListener(onBtnTest);
            btnBuff.onClick.AddListener(OnBtnBuff);

            btnBack.gameObject.SetActive(false);
            btnMaster.gameObject.SetActive(true);

            boxTravelSta.GetComponent<Button>().onClick.AddListener(OnBtnTravelTip);
            boxWish.GetComponent<Button>().onClick.AddListener(OnBtnWish);
            boxLetter.GetComponent<Button>().onClick.AddListener(OnBtnLetter);
            boxStress.GetComponent<Button>().onClick.AddListener(OnBtnStress);
            boxRank.GetComponent<Button>().onClick.AddListener(OnBtnRank);
            FindComp<Button>(boxGameLv, "imgBuild").onClick.AddListener(OnBtnGameLv);
            FindComp<Button>(boxBottom, "btnPurchase").onClick.AddListener(OnBtnPurchase);

            // InitGuidTaskView creates taskList before InitEvent subscribes RefreshGuideTask, so a
            // GUIDE_TASK_UPDATE can never reach a null list.
            InitBtn();
            InitResearch();
            InitGuidTaskView();
            InitEvent();
        }

        /// <summary>
        /// Every subscription here has a matching Off in OnDestroy with the same event and the same
        /// generic type arguments. Adding a handler without its Off would leave it registered after
        /// this layer is destroyed. Payload handlers must use the same type arguments as the
        /// sender, or they are registered under a different signature.
        /// </summary>
        void InitEvent() {
            EventCenter.On(EventType.TIME_UPDATE, onTimeUpdate);
            EventCenter.On(EventType.SEASON_UPDATE, onSeasonUpdate);
            EventCenter.On(EventType.CLOSE_DLG_DONE, onDlgCloseDone);
            EventCenter.On<int>(EventType.MONEY_UPDATE, onMoneyUpdate);
            EventCenter.On<int>(EventType.GOLD_UPDATE, onUpdateGold);
            EventCenter.On<int>(EventType.ORDER_MENU_UPDATE, onMenuUpdate);
            EventCenter.On<int>(EventType.ENTER_CUSTOMER_UPDATE, OnCustomerCountUpdate);
            EventCenter.On(EventType.LIKE_UPDATE, onLikeUpdate);
            EventCenter.On(EventType.MAP_TYPE_UPDATE, onMapTypeUpdate);
            EventCenter.On(EventType.BEGAN_TRAVEL, BeganTravel);
            EventCenter.On(EventType.OPEN_TRAVEL, OpenTravelMap);
            EventCenter.On<int>(EventType.OPEN_FUNC, OpenFunc);
            EventCenter.On(EventType.TRAVEL_UPDATE, UpdateTravelState);
            EventCenter.On(EventType.WISH_UPDATE, UpdateWish);
            EventCenter.On(EventType.WISH_NEW, NewWish);
            EventCenter.On(EventType.LETTER_UPDATE, UpdateLetter);
            EventCenter.On(EventType.STRESS_UPDATE, UpdateStress);
            EventCenter.On(EventType.STRESS_NEW, NewStress);
            EventCenter.On<bool>(EventType.OPT_CHANGE, OptMgrSettlementChange);
            EventCenter.On<int>(EventType.POPULAR_VALUE_SHOW, OnPopularUpdate);
            EventCenter.On(EventType.GAME_LVUP, UpdateBuildSta);
            EventCenter.On(EventType.GAME_LVUP_END, UpdateBuildSta);
            EventCenter.On(EventType.WEALTH_NEW, NewRank);
            EventCenter.On(EventType.WEALTH_UPDATE, UpdateRank);
            EventCenter.On<int, int, int,int>(EventType.CLERK_HANDBOOK, ClerkHandbookData);
            EventCenter.On<bool>(EventType.CLERK_PURCHASE_CHANGE, IsPurchaseTime);
            EventCenter.On(EventType.WAR_UPDATE, UpdateWarSta);
            EventCenter.On(EventType.GUIDE_TASK_UPDATE, RefreshGuideTask);
        }

        /// <summary>
        /// Removes exactly the handlers InitEvent added; the order is irrelevant.
        /// RemoveWishProTimer is needed because the PETimer task would otherwise keep calling
        /// UpdateWishPro, which touches this layer's slider and text.
        /// </summary>
        protected override void OnDestroy()
        {
            EventCenter.Off(EventType.TIME_UPDATE, onTimeUpdate);
            EventCenter.Off(EventType.SEASON_UPDATE, onSeasonUpdate);
            EventCenter.Off(EventType.CLOSE_DLG_DONE, onDlgCloseDone);
            EventCenter.Off<int>(EventType.MONEY_UPDATE, onMoneyUpdate);
            EventCenter.Off<int>(EventType.GOLD_UPDATE, onUpdateGold);
            EventCenter.Off<int>(EventType.ORDER_MENU_UPDATE, onMenuUpdate);
            EventCenter.Off<int>(EventType.ENTER_CUSTOMER_UPDATE, OnCustomerCountUpdate);
            EventCenter.Off(EventType.LIKE_UPDATE, onLikeUpdate);
            EventCenter.Off(EventType.MAP_TYPE_UPDATE, onMapTypeUpdate);
            EventCenter.Off(EventType.BEGAN_TRAVEL, BeganTravel);
            EventCenter.Off(EventType.OPEN_TRAVEL, OpenTravelMap);
            EventCenter.Off<int>(EventType.OPEN_FUNC, OpenFunc);
            EventCenter.Off(EventType.TRAVEL_UPDATE, UpdateTravelState);
            EventCenter.Off(EventType.WISH_UPDATE, UpdateWish);
            EventCenter.Off(EventType.LETTER_UPDATE, UpdateLetter);
            EventCenter.Off(EventType.STRESS_UPDATE, UpdateStress);
            EventCenter.Off<bool>(EventType.OPT_CHANGE, OptMgrSettlementChange);
            EventCenter.Off(EventType.WISH_NEW, NewWish);
            EventCenter.Off(EventType.STRESS_NEW, NewStress);
            EventCenter.Off<int>(EventType.POPULAR_VALUE_SHOW, OnPopularUpdate);
            EventCenter.Off(EventType.GAME_LVUP, UpdateBuildSta);
            EventCenter.Off(EventType.GAME_LVUP_END, UpdateBuildSta);
            EventCenter.Off(EventType.WEALTH_NEW, NewRank);
            EventCenter.Off(EventType.WEALTH_UPDATE, UpdateRank);
            EventCenter.Off<int, int, int, int>(EventType.CLERK_HANDBOOK, ClerkHandbookData);
            EventCenter.Off<bool>(EventType.CLERK_PURCHASE_CHANGE, IsPurchaseTime);
            EventCenter.Off(EventType.WAR_UPDATE, UpdateWarSta);
            EventCenter.Off(EventType.GUIDE_TASK_UPDATE, RefreshGuideTask);
            RemoveWishProTimer();

            base.OnDestroy();
        }

        /// <summary>
        /// Current money count-up tween, kept so the next update can finish it before starting a
        /// new one.
        /// </summary>
        private Tweener moneySeq = null;
        /// <summary>
        /// Last money value passed to onMoneyUpdate. It starts at 0, so the first call from Start
        /// counts up from 0 and shows the whole balance as a change.
        /// </summary>
        private float moneyPre = 0;
        /// <summary>
        /// Last season shown. 0 means nothing is shown yet, which makes onSeasonUpdate set the icon
        /// directly without the switch animation.
        /// </summary>
        private int season = 0;

        public int fff;
        public MainLayerRandomTask nodeRandomTask;


        /// <summary>
        /// Start runs after every Awake has subscribed the handlers. Calling the update handlers
        /// directly here fills in state that no event will report again.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            onLikeUpdate();

            UpdateTravelState();
            InitWish();
            UpdateLetter();
            UpdateStress();
            UpdateBuildSta();
            UpdateRank();
            RefreshGuideTask();
            nodeRandomTask.openCheck();

            BaseUserInfo userInfo = PlayerCtrl.GetIntance().GetBaseInfo();
            // moneyPre is still 0 here, so this first call animates from 0 to the saved balance.
            onMoneyUpdate(userInfo.cion);
            onUpdateGold(userInfo.gold);
            HeroMarketCtrl.GetIntance().ResetWatchTimes();

            // Stretches the layer over its parent. The parent must be a RectTransform, or the
            // as-cast yields null and reading rect throws. For a 1920x1080 parent, this gives a
            // top inset of 0 with height 1080 and a left inset of 0 with width 1920.
            RectTransform parentRt = transform.parent as RectTransform;
            RectTransform rt = GetComponent<RectTransform>();
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, parentRt.rect.height);
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, parentRt.rect.width);

            ResetBtnSpeed();
            FindObj("boxDebug").SetActive(false);
        }

        /// <summary>
        /// FuncType.NONE matches no case in NoticeFunc. This call therefore only sets button
        /// visibility from FuncCtrl and adds no attention marker.
        /// </summary>
        void InitBtn() {
            OpenFunc((int)FuncType.NONE);
        }

        /// <summary>
        /// Sizes the layer to the first entry of Screen.resolutions, which is a list of supported
        /// modes, not the current window size.
        /// </summary>
        void OnResolutionUpdate() {
            GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.resolutions[0].width, Screen.resolutions[0].height);
        }

        #region //eventsss
        /// <summary>
        /// The hour hand turns -30 degrees per hour from 45, wrapping every 12 hours. For example,
        /// hour 15 gives 15 % 12 = 3, and 45 - 90 = -45 degrees; hours 0 and 12 both give 45. The
        /// season check also runs on every time tick.
        /// </summary>
        void onTimeUpdate()
        {
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            txtYear.text = time.yearStr() + time.monStr();
            imgHour.transform.localEulerAngles = new Vector3(0, 0, 45 + time.hour % 12 * -30);

            onSeasonUpdate();
        }

        /// <summary>
        /// The first call (season == 0) just shows the static icon. A later change hides the icon,
        /// plays seasonAni, and brings the icon back after a delay.
        /// </summary>
        void onSeasonUpdate()
        {

            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            if (season == 0)
            {
                imgSeason.sprite = Common.GetSeaonSprite(time.season);
                season = time.season;
                seasonAni.gameObject.SetActive(false);
                imgSeason.gameObject.SetActive(true);
                return;

            }

            if (time.season != season)
            {
                season = time.season;
                seasonAni.ShowSeaon(season);
                imgSeason.sprite = Common.GetSeaonSprite(season);
                // Invoke looks up the method by name, so renaming ShowSeason breaks this without a
                // compile error. The 5-second delay keeps the static icon hidden while seasonAni
                // plays.
                Invoke("ShowSeason", 5.0f);
                imgSeason.gameObject.SetActive(false);
            }

        }

        void ShowSeason()
        {
            imgSeason.gameObject.SetActive(true);
        }

        void onRoomUpdate()
        {
        }

        /// <summary>
        /// Payload is written as-is into tip1's foodCount/txt label; no controller is consulted.
        /// </summary>
        void onMenuUpdate(int foodCount) {
            FindComp<Text>(tip1, "foodCount","txt").text = foodCount.ToString();
        }

        void OnCustomerCountUpdate(int count) {
            FindComp<Text>(tip1, "customerCount", "txt").text = count.ToString();
        }

        /// <summary>
        /// The flower progress is today's like value divided by 10; for example, 7.5 shows 0.75.
        /// </summary>
        void onLikeUpdate()
        {
            float like = DailyDataCtrl.GetIntance().GetTodayLike();
            float scale = like / 10.0f;
            LovePro progress = FindComp<LovePro>(btnFlower.gameObject, "lovePro");
            progress.Value = scale;
            int likeScore = 0;

            int r_like_score = Common.GetGlobalValue("like_score_rate");
            int b_like_score = Common.GetGlobalValue("like_score_base");
            // The score is the rate times the rounded-up distance from the base. With base 5 and
            // rate 2: like 6.3 gives ceil(1.3) = 2 and score 4, so sprite 1. Like 5 gives ceil(0)
            // = 0, so sprite 2. Like 4.2 gives ceil(0.8) = 1 and score -2, so sprite 3.
            if (like >= b_like_score)
            {
                int num = Mathf.CeilToInt(like - b_like_score);
                likeScore = r_like_score * num;
            } else
            {
                int num = Mathf.CeilToInt(b_like_score - like);
                likeScore = -r_like_score * num;
            }
            Image img = FindComp<Image>(btnFlower.gameObject, "imgGood");
            if (likeScore > 0) {
                img.sprite = Common.GetLikeSprite(1);
            } else if (likeScore == 0) {
                img.sprite = Common.GetLikeSprite(2);
            } else {
                img.sprite = Common.GetLikeSprite(3);
            }
        }

        void setFlowerColor(Image obj, Color c)
        {
            obj.color = c;
        }

        /// <summary>
        /// Counts the money label up or down to the new value over one second and pops up the
        /// difference.
        /// </summary>
        void onMoneyUpdate(int money)
        {
            // Complete jumps the running tween to its end and fires its OnComplete, so the label
            // shows the previous target. The new tween then starts from moneyPre, which already
            // equals that target.
            if (moneySeq != null)
                moneySeq.Complete();
            moneySeq = DOTween.To((v) =>
            {
                int moneyVal = (int)Math.Floor(v);
                txtMoney.text = Common.FormatMoney(moneyVal);
            }, moneyPre, money, 1.0f).OnComplete(() =>
            {
                txtMoney.text = Common.FormatMoney(money);
            });
            // Example: moneyPre 100 and money 250 passes +150 to NodeNumAni. An unchanged value
            // shows no popup.
            if (moneyPre >= 0 && moneyPre != money)
            {
                NodeNumAni.ShowNumAni(txtMoney.gameObject, money - (int)moneyPre);
            }
            moneyPre = money;
        }

        /// <summary>
        /// Gold updates reach this handler from Start and GOLD_UPDATE, but nothing is displayed.
        /// </summary>
        void onUpdateGold(int gold) {
        }
        void onBtnSystem()
        {
            UIMgr.PopupUI("UISystem");
            StopAni(btnSystem.gameObject);
        }

        /// <summary>
        /// The map is paused before UIMaster opens. onDlgCloseDone resumes it when a dialog
        /// finishes closing.
        /// </summary>
        void onBtnMenu()
        {
            MapMain.GetIntance().PauseMap();
            UIMgr.PopupUI("UIMaster", 0);
            StopAni(btnMaster.gameObject);
        }

        void onBtnBack()
        {
            MapMain.GetIntance().BackMainMap();
            menu2.SetActive(true);
        }

        void onBtnOut()
        {
            UIMgr.PopupUI("UISceneOut");
            StopAni(btnOut.gameObject);
        }

        /// <summary>
        /// Without a TimeMgr instance the book popup does not open and the attention marker stays.
        /// </summary>
        void onBtnDaily()
        {
            if (TimeMgr.GetIntance() == null)
                return;

            UIMgr.PopupUI("UIBook");
            StopAni(btnBook.gameObject);
        }
        void onBtnFlower()
        {
            UIMgr.PopupUI("UITea");
            StopAni(btnFlower.gameObject);
        }

        /// <summary>
        /// Speed types 1 to 3 each select a sprite. Any other value leaves the previous sprite,
        /// which is then still resized. SetNativeSize is needed because the three sprites may
        /// differ in size.
        /// </summary>
        void ResetBtnSpeed() {
            Image imgSpd = FindComp<Image>(btnSpeed.gameObject);
            int speedType = PlayerCtrl.GetIntance().GetGameSpeed();
            if (speedType == 1)
            {
                imgSpd.sprite = TextrueManager.GetUISpr("UIMain-AnNiu-JiaSu_1");
            }
            else if (speedType == 2)
            {
                imgSpd.sprite = TextrueManager.GetUISpr("UIMain-AnNiu-JiaSu_2");
            }
            else if (speedType == 3)
            {
                imgSpd.sprite = TextrueManager.GetUISpr("UIMain-AnNiu-JiaSu_3");
            }
            imgSpd.SetNativeSize();
        }

        /// <summary>
        /// TimeMgr changes the speed first, so ResetBtnSpeed reads the new value back from
        /// PlayerCtrl.
        /// </summary>
        void OnBtnSpeed() {
            TimeMgr.GetIntance().UpdateGameSpeed();
            ResetBtnSpeed();
        }

        void OnBtnTv() {
            UIMgr.PopupUI("UIGoldMarket");
        }

        void onBtnTest()
        {
            UIMgr.PopupUI("UIAddTest");
        }

        void OnBtnBuff()
        {
            UIMgr.PopupUI("UIBuffTest");
        }

        /// <summary>
        /// Runs on every CLOSE_DLG_DONE, not only after UIMaster, so any closing dialog resumes the
        /// map.
        /// </summary>
        void onDlgCloseDone()
        {
            MapMain.GetIntance().ResumeGame();
        }

        /// <summary>
        /// The top and bottom bars and the speed button are shown only on the main map.
        /// OpenTravelMap relies on this handler to bring them back.
        /// </summary>
        void onMapTypeUpdate() {
            MapType type = MapMain.GetIntance().mapType;
            boxBottom.gameObject.SetActive(type == MapType.MAIN_MAP);
            boxTop.gameObject.SetActive(type == MapType.MAIN_MAP);
            btnSpeed.gameObject.SetActive(type == MapType.MAIN_MAP);
        }

        /// <summary>
        /// Visibility comes from FuncCtrl on every call. The id only chooses which entry button
        /// gets an attention marker in NoticeFunc.
        /// </summary>
        void OpenFunc(int id) {
            FuncCtrl ctrl = FuncCtrl.GetIntance();
            btnSpeed.gameObject.SetActive(true);
            btnGold.gameObject.SetActive(ctrl.IsFuncOpen(FuncType.HERO_MARKET));
            boxRank.SetActive(ctrl.IsFuncOpen(FuncType.WEALTH_RANK));
            NoticeFunc(id);
        }

        /// <summary>
        /// Maps a newly opened feature to the button that leads to it. Cases that only break, and
        /// ids not listed, add no marker. RANDOM_TASK instead re-runs the random task node's check.
        /// </summary>
        void NoticeFunc(int funcId) {
            switch ((FuncType)funcId)
            {
                case FuncType.BOOK:
                    AddBtnAni1(btnBook.gameObject);
                    break;
                case FuncType.SYSTEM:
                    AddBtnAni1(btnSystem.gameObject);
                    break;
                case FuncType.TEA:
                    AddBtnAni2(btnFlower.gameObject);
                    break;
                case FuncType.SMITH:
                    AddBtnAni2(boxGameLv.gameObject);
                    break;
                case FuncType.CLERK_MGR:
                case FuncType.CUSTOMER_MGR:
                case FuncType.FOOD_MGR:
                case FuncType.COOK:
                case FuncType.CLERK_BOOK:
                case FuncType.CLERK_POST:
                case FuncType.CLERK_UP:
                    AddBtnAni1(btnMaster.gameObject);
                    break;
                case FuncType.CARP:
                case FuncType.HERO_MARKET:
                case FuncType.FARMER:
                case FuncType.TRAVEL:
                    AddBtnAni1(btnOut.gameObject);
                    break;
                case FuncType.RANDOM_TASK:
                    nodeRandomTask.openCheck();
                    break;
                case FuncType.TABLE_CHANGE:
                    break;
                case FuncType.WISH:
                    break;
                case FuncType.WEALTH_RANK:
                    break;
                case FuncType.CHEF_PLACE:
                    break;
                case FuncType.MYSTERIOUS:
                    break;
            }
        }

        /// <summary>
        /// The "btnAni" child is the single marker per button. If one exists, whatever variant it
        /// is, it is restarted instead of duplicated. SetParent keeps the world transform, so
        /// scale, rotation and position are reset afterwards to sit centred on the parent.
        /// </summary>
        void AddBtnAni1(GameObject obj) {
            Transform ani = obj.transform.Find("btnAni");
            if (ani != null)
            {
                ani.gameObject.GetComponent<BtnAni>().ResetAni();
                return;
            }
            GameObject prefab = TextrueManager.GetUIObj("BtnAni1");
            GameObject tip = GameObject.Instantiate(prefab);
            tip.transform.SetParent(obj.transform);
            tip.transform.localScale = Vector3.one;
            tip.transform.localEulerAngles = new Vector3(0, 0, 0);
            tip.transform.localPosition = Vector3.zero;
            tip.name = "btnAni";
        }

        /// <summary>
        /// Same as AddBtnAni1, but the marker is enlarged past the button. A 120x60 button gets a
        /// 175x115 marker. Both objects need a RectTransform.
        /// </summary>
        void AddBtnAni2(GameObject obj) {
            Transform ani = obj.transform.Find("btnAni");
            if (ani != null)
            {
                ani.gameObject.GetComponent<BtnAni>().ResetAni();
                return;
            }
            GameObject prefab = TextrueManager.GetUIObj("BtnAni2");
            GameObject tip = GameObject.Instantiate(prefab);
            tip.transform.SetParent(obj.transform);
            tip.transform.localScale = Vector3.one;
            tip.transform.localEulerAngles = new Vector3(0, 0, 0);
            tip.transform.localPosition = Vector3.zero;
            Vector2 parentSize = obj.GetComponent<RectTransform>().sizeDelta;
            tip.GetComponent<RectTransform>().sizeDelta = new Vector2(parentSize.x+55, parentSize.y+55);
            tip.name = "btnAni";
        }

        /// <summary>
        /// Places the marker 100 units to the right of the button's pivot. Unlike the other
        /// variants, its rotation is not reset.
        /// </summary>
        void AddBtnAni3(GameObject obj)
        {
            Transform ani = obj.transform.Find("btnAni");
            if (ani != null)
            {
                ani.gameObject.GetComponent<BtnAni>().ResetAni();
                return;
            }
            GameObject prefab = TextrueManager.GetUIObj("BtnAni3");
            GameObject tip = GameObject.Instantiate(prefab);

            tip.transform.SetParent(obj.transform);
            tip.transform.localScale = Vector3.one;
            tip.transform.localPosition = new Vector3(100, 0, 0);
            tip.name = "btnAni";
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame. A later AddBtnAni call in the same frame
        /// would still find the old child and restart it instead of creating a new one.
        /// </summary>
        void StopAni(GameObject obj) {
            Transform ani = obj.transform.Find("btnAni");
            if (ani != null)
            {
                GameObject.Destroy(ani.gameObject);
            }
        }

        #endregion

        #region //advert
        void BeganTravel() {
            UIMgr.PopupUI("UITravelTip");

        }

        /// <summary>
        /// Hides the top and bottom bars for the travel map. onMapTypeUpdate shows them again when
        /// the main map is active.
        /// </summary>
        void OpenTravelMap() {
            MapMain.GetIntance().OpenTravelMap();
            boxBottom.SetActive(false);
            boxTop.SetActive(false);
        }

        /// <summary>
        /// With int arguments, Random.Range excludes the upper bound, so r is 1 to 6. The move
        /// event is sent only when StepCheck passes; otherwise a UI tip is sent instead.
        /// </summary>
        void OnBtnMv() {
            if (TravelCtrl.GetIntance().StepCheck())
            {
                int r = UnityEngine.Random.Range(1, 7);
                EventCenter.Send(EventType.TRAVEL_MV, r);
                return;
            }
            EventCenter.Send(EventType.UI_TIP, "体力不足");
        }

        /// <summary>
        /// Ends the travel, then opens the same scene-out popup as btnOut, which also clears that
        /// button's marker.
        /// </summary>
        void OnBtnEndTravel() {
            TravelCtrl.GetIntance().GameEnd();
            onBtnOut();
            
        }

        #endregion

        #region //travel
        public void OnBtnTravelTip() {
        }

        /// <summary>
        /// CreateTravel is used to read the current travel record. UpdateBuildWarSta runs in both
        /// branches because the level box's war marker depends on the travel status.
        /// </summary>
        public void UpdateTravelState()
        {
            TravelData data = TravelCtrl.GetIntance().CreateTravel();
            if (data.sta == TravelStatus.NONE || data.sta == TravelStatus.END)
            {
                boxTravelSta.SetActive(false);
                UpdateBuildWarSta();
                return;
            } else {
                UpdateBuildWarSta();
                Text txt = FindComp<Text>(boxTravelSta, "txtSta");
                Image img = FindComp<Image>(boxTravelSta, "imgState");
                boxTravelSta.SetActive(true);
                // PRE_GO and GOING share one label, and DO and RETURN share another. Any other
                // status leaves the previous text, while the state sprite is still updated.
                if (data.sta == TravelStatus.PRE_GO)
                {
                    txt.text = "派遣中";
                }
                else if (data.sta == TravelStatus.GOING)
                {
                    txt.text = "派遣中";
                }
                else if (data.sta == TravelStatus.DO)
                {
                    txt.text = "返回中";
                }
                else if (data.sta == TravelStatus.RETURN)
                {
                    txt.text = "返回中";
                }
                img.sprite = Common.GetRoleStateSpr2(data.state);
            }
        }
        #endregion

        #region //wish

        /// <summary>
        /// The wish box is shown when there is stress or any uncompleted wish. The progress bar
        /// starts hidden, and AddWishPro reveals it.
        /// </summary>
        public void InitWish()
        {
            bool dis = StressCtrl.GetIntance().HasStress() || WishCtrl.GetIntance().UnCompleteCount() > 0;
            boxWish.SetActive(dis);
            wishPro.gameObject.SetActive(false);
            WishData wish = WishCtrl.GetIntance().GetProWish();
            if (wish != null) {
                AddWishPro(wish.wishId);
            }
        }

        /// <summary>
        /// Unlike InitWish, this does not hide the progress bar. A completion fade already running
        /// on it is therefore left to finish.
        /// </summary>
        public void UpdateWish() {
            bool dis = StressCtrl.GetIntance().HasStress() || WishCtrl.GetIntance().UnCompleteCount() > 0;
            boxWish.SetActive(dis);
            WishData wish = WishCtrl.GetIntance().GetProWish();
            if (wish != null)
            {
                AddWishPro(wish.wishId);
            }
        }

        /// <summary>
        /// Starts tracking a wish's progress. The early return keeps repeated update events from
        /// restarting the ticker. RemoveWishProTimer runs before the id changes, so only one ticker
        /// exists at a time.
        /// </summary>
        void AddWishPro(int wishId) {
            if (wishId == proWishId)
                return;
            RemoveWishProTimer();
            proWishId = wishId;
            wishTimeId = PETimer.GetIntance().AddTimeTask(UpdateWishPro, 1, PETimeUnit.Second, 0);
            txtWishPro.gameObject.SetActive(true);
            wishPro.gameObject.SetActive(true);
            wishPro.interactable = false;
            // The immediate call shows the current value instead of waiting for the first timer
            // tick.
            UpdateWishPro();
        }

        /// <summary>
        /// A wish missing from WishCtrl is treated as finished, as is one whose state is COMPLETE.
        /// </summary>
        void UpdateWishPro() {
            WishData wish = WishCtrl.GetIntance().GetWishData(proWishId);
            if (wish == null)
            {
                WishCompleteAni(proWishId);
                return;
            }

            Dictionary<string, JsonData> wishData = GameDataConfig.getConfigData("data_wish_task", proWishId);
            double curTime = TimeMgr.GetIntance().NowMilliseconds();
            // The fraction elapsed is 1 minus remaining time over total time. The total is the
            // config "time" scaled by Constant._hourUnit and 1000 to milliseconds. For example, a
            // total of 7,200,000 ms with 1,800,000 ms left gives 1 - 0.25 = 0.75, shown as "75%".
            float val = 1 - (float)(wish.endTime - curTime) / ((long)wishData["time"] * (float)Constant._hourUnit * 1000f);
            wishPro.value = val;
            txtWishPro.text = Mathf.FloorToInt(val*100) + "%";
            if (wish.state == WishState.COMPLETE) {
                WishCompleteAni(proWishId);
            }
        }

        /// <summary>
        /// The timer is removed first, so no further ticks call this again while the fade runs.
        /// </summary>
        void WishCompleteAni(int wishId) {
            RemoveWishProTimer();
            CanvasGroup canvasGroup = wishPro.gameObject.GetComponent<CanvasGroup>();
            txtWishPro.text = "心愿完成";
            wishPro.value = 1;
            // Fades the bar's CanvasGroup toward alpha 0.2 over 0.4 s. Six yoyo loops take 2.4 s
            // and end back at the starting alpha, then the bar is hidden. wishPro needs a
            // CanvasGroup component.
            Tweener tweener = ShortcutExtensions46.DOFade(canvasGroup, 0.2f, 0.4f);
            tweener.SetAutoKill(true);
            tweener.SetLoops(6, LoopType.Yoyo);
            tweener.Play();
            tweener.OnComplete(() => {
                wishPro.gameObject.SetActive(false);
            });
            // The completion tip opens 2.5 s later. It uses the wishId parameter, not proWishId,
            // so it names the wish that finished even if tracking has moved on.
            GameRealTimer.GetIntance().AddTimeTask(() => {
                Dictionary<string, JsonData> wishData = GameDataConfig.getConfigData("data_wish_task", wishId);
                string msg = Common.ColorText("green", (string)wishData["name"]) + "的心愿已经完成了！";
                TipData tip = new TipData();
                tip.tipType = TipType.WISH_COMPLETE;
                tip.btnType = TipBtnType.SURE;
                tip.title = "系统提示";
                tip.content = msg;
                tip.id = wishId;
                UIMgr.PopupUI("UITip", tip);
            }, 2500, PETimeUnit.Millisecond, 1);

        }

        /// <summary>
        /// Resets to -1 in every case, so a second call is harmless.
        /// </summary>
        void RemoveWishProTimer()
        {
            if (wishTimeId > 0)
            {
                PETimer.GetIntance().DeleteTimeTask(wishTimeId);
            }
            wishTimeId = -1;
        }

        /// <summary>
        /// Like UpdateWish, but when the box is visible it also gets the attention marker.
        /// </summary>
        public void NewWish()
        {
            bool dis = StressCtrl.GetIntance().HasStress() || WishCtrl.GetIntance().UnCompleteCount() > 0;
            boxWish.SetActive(dis);
            if (dis)
            {
                AddBtnAni3(boxWish);
                WishData wish = WishCtrl.GetIntance().GetProWish();
                if (wish != null)
                {
                    AddWishPro(wish.wishId);
                }
            }


        }

        public void OnBtnWish()
        {
            UIMgr.PopupUI("UIWish");
            StopAni(boxWish);
        }
        #endregion


        #region //letter
        void OnBtnLetter() {
            boxLetter.SetActive(false);
        }

        public void UpdateLetter() {
            boxLetter.SetActive(false);
        }
        #endregion

        #region //stress
        void OnBtnStress() {
        }

        /// <summary>
        /// boxWish visibility already includes HasStress, so a new stress is announced the same way
        /// as a new wish.
        /// </summary>
        public void NewStress()
        {
            NewWish();
        }

        /// <summary>
        /// The stress box stays hidden; stress is surfaced through the wish box instead.
        /// </summary>
        public void UpdateStress() {
            boxStress.SetActive(false);
            UpdateWish();
        }
        #endregion

        #region //rank
        void OnBtnRank()
        {
            UIMgr.PopupUI("UIWealthRank");
            StopAni(boxRank);
        }


        void UpdateRank()
        {
            boxRank.SetActive(FuncCtrl.GetIntance().IsFuncOpen(FuncType.WEALTH_RANK));
        }

        /// <summary>
        /// Shows the rank box and its marker without asking FuncCtrl. UpdateRank is the handler
        /// that does ask.
        /// </summary>
        void NewRank() {
            boxRank.SetActive(true);
            AddBtnAni3(boxRank);
        }
        #endregion

        #region  //Research
        /// <summary>
        /// Overrides with an empty body and does not call base.Update, so UIBase's Update does not
        /// run for this layer.
        /// </summary>
        protected override void Update()
        {
        }
        #endregion

        #region //btn
        /// <summary>
        /// True switches tip1 to yesterday's profit and hides the food and customer counts and the
        /// like box. False restores them.
        /// </summary>
        void OptMgrSettlementChange(bool b) {
            if (b)
            {
                Text tip1Txt = FindComp<Text>(tip1, "profitCount", "txt");
                DailyIncomeData data = DailyDataCtrl.GetIntance().GetPreDayData();
                // Profit is income minus costs. For example, 500 + 50 - 200 - 30 - 100 = 220.
                tip1Txt.text = (data.inMenu + data.inTips - data.outClerk - data.outTable - data.outPurchase).ToString();
                FindComp<RectTransform>(tip1, "profitCount").gameObject.SetActive(true);
                FindComp<RectTransform>(tip1, "foodCount").gameObject.SetActive(false);
                FindComp<RectTransform>(tip1, "customerCount").gameObject.SetActive(false);
                boxLike.gameObject.SetActive(false);
                // Purchase item data is cleared only when switching into the profit view.
                ClerkCtrl.GetIntance().ClearPurchaseItemData();
                return;
            }
            FindComp<RectTransform>(tip1, "profitCount").gameObject.SetActive(false);
            FindComp<RectTransform>(tip1, "foodCount").gameObject.SetActive(true);
            FindComp<RectTransform>(tip1, "customerCount").gameObject.SetActive(true);
            boxLike.gameObject.SetActive(true);
        }

        void OnPopularUpdate(int popular) {
            FindComp<Text>(boxLike, "txtPopular").text = popular.ToString();
        }

        void UpdateBuildSta()
        {
            int lvUpSta = PlayerCtrl.GetIntance().GetLvUpSta();
            GameObject imgWar = FindObj(boxGameLv, "boxBuild");
            GameObject imgBuild = FindObj(boxGameLv, "imgBuild");
            // A level-up state of 1 shows the "boxBuild" child, and 0 shows the build button. Any
            // other value hides both.
            imgWar.SetActive(lvUpSta == 1);
            imgBuild.SetActive(lvUpSta == 0);


            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            Dictionary<string, JsonData> mapLvData = GameDataConfig.getConfigData("data_map_lv", gameLv);
            FindComp<Text>(boxGameLv, "txtName").text = PlayerCtrl.GetIntance().GetPlayerName();
            Image img = FindComp<Image>(imgBuild);
            // The icon name comes from the current level's "lv_icon2" config entry with a
            // "UIMain-" prefix.
            img.sprite = UIBase.GetUISpr("UIMain-" + (string)mapLvData["lv_icon2"]);
            img.SetNativeSize();
            UpdateBuildWarSta();
        }

        /// <summary>
        /// When IsMaxLv holds for the next level, the button leads to UIWar, or to a blocking tip
        /// while a travel is under way. Otherwise it opens the level-up panel.
        /// </summary>
        void OnBtnGameLv()
        {
            StopAni(boxGameLv);
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            if (PlayerCtrl.GetIntance().IsMaxLv(gameLv + 1)) {
                TravelData travel = TravelCtrl.GetIntance().CreateTravel();
                GameTimeData time = TimeMgr.GetIntance().GetGameTime();
                // FormatTime3's entries 0 and 1 are compared with the year and month. Example: a
                // travel that ended with return month 3 and current month 4 opens UIWar. The same
                // month and year shows the tip instead.
                int[] backTimeData = Common.FormatTime3(travel.backTime);
                // This reads: travel ended and the return month or year differs, or there is
                // no travel. The year test applies only to an ended travel.
                if (travel.sta == TravelStatus.END && (backTimeData[1] != time.mon
                    || backTimeData[0] != time.year)
                    || travel.sta == TravelStatus.NONE)
                {
                    UIMgr.PopupUI("UIWar");
                } else {
                    TipData pop = new TipData();
                    pop.tipType = TipType.NORMAL;
                    pop.btnType = TipBtnType.SURE;
                    pop.title = "提示";
                    pop.content = "当前有员工正在游历中，等员工回来在出去攻占吧！！";
                    UIMgr.PopupUI("UITip", pop);
                }
                return;
            }
            UIMgr.PopupUI("UIGameLvUp");
        }

        void UpdateBuildWarSta()
        {
            // The marker is hidden first, so it appears only when the condition below holds on
            // this call.
            GameObject imgWar = FindObj(boxGameLv, "imgWar");
            imgWar.SetActive(false);
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            if (PlayerCtrl.GetIntance().IsMaxLv(gameLv + 1))
            {
                TravelData travel = TravelCtrl.GetIntance().CreateTravel();
                GameTimeData time = TimeMgr.GetIntance().GetGameTime();
                int[] backTimeData = Common.FormatTime3(travel.backTime);
                // Same condition as in OnBtnGameLv, so the war marker matches whether the button
                // opens UIWar.
                if (travel.sta == TravelStatus.END && (backTimeData[1] != time.mon
                    || backTimeData[0] != time.year)
                    || travel.sta == TravelStatus.NONE)
                {
                    imgWar.SetActive(true);
                }
            }
        }

        void OnBtnBag()
        {
            UIMgr.PopupUI("UIBag");
        }

        /// <summary>
        /// Routes clerk statistics by type, 1 to 5. Types 2 and 4 ignore "other", type 5 ignores
        /// every argument, and unknown types do nothing.
        /// </summary>
        void ClerkHandbookData(int id, int count,int other,int type) {
            switch (type)
            {
                case 1:
                    ClerkCtrl.GetIntance().SetCookCount(id, count, other);
                    break;
                case 2:
                    ClerkCtrl.GetIntance().SetCustomerCount(id, count);
                    break;
                case 3:
                    ClerkCtrl.GetIntance().SetPurchaseCount(id, count, other);
                    break;
                case 4:
                    ClerkCtrl.GetIntance().SetTravelCount(id,count);
                    break;
                case 5:
                    ClerkCtrl.GetIntance().SetTotalSalary();
                    break;
            }
        }

        /// <summary>
        /// The checks run in order. A non-null purchase state means a personal purchase was already
        /// made today. With no items bought by clerks, there is nothing to select.
        /// </summary>
        void OnBtnPurchase()
        {
            if (ClerkCtrl.GetIntance().GetPurchaseSta() != null) {
                EventCenter.Send(EventType.UI_TIP, "今天已经亲自去买过了哦！");
                return;
            }
            if (ClerkCtrl.GetIntance().GetPurchaseItemCount() <= 0)
            {
                EventCenter.Send(EventType.UI_TIP, "今天没有员工出门采买");
                return;
            }
            UIMgr.PopupUI("UIPurchaseSelf");
        }

        /// <summary>
        /// The purchase button shows only when b is true and the purchase count is above zero.
        /// </summary>
        void IsPurchaseTime(bool b) {
            if (ClerkCtrl.GetIntance().GetpurchaseCount() <= 0 || !b)
            {
                FindObj(boxBottom, "btnPurchase").SetActive(false);
                return;
            }
            FindObj(boxBottom, "btnPurchase").SetActive(true);
        }

        public void OnBtnRule(int index) {
            UIMgr.PopupUI("UITipRule", index);
        }

        /// <summary>
        /// Sends MENU_RESEARCH from Awake only when research menu data exists.
        /// </summary>
        void InitResearch() {
            if (MenuCtrl.GetIntance().ResearchMenuData() != null) {

                EventCenter.Send(EventType.MENU_RESEARCH);
            }
        }

        /// <summary>
        /// Null war data returns early and leaves the box as it was.
        /// </summary>
        void UpdateWarSta()
        {
            WarOpen data = ContestCtrl.GetIntance().warOpenData();
            if (data == null) {
                return;
            }
            if (data.sta == TravelStatus.NONE || data.sta == TravelStatus.END)
            {
                FindObj(boxWarSta, "txtType").SetActive(false);
                boxWarSta.SetActive(false);
                return;
            }
            else
            {
                boxWarSta.SetActive(true);
                FindObj(boxWarSta, "txtType").SetActive(true);
                Text txt = FindComp<Text>(boxWarSta, "txtSta");
                Image img = FindComp<Image>(boxWarSta, "imgState");
                if (data.sta == TravelStatus.PRE_GO)
                {
                    txt.text = "派遣中";
                }
                else if (data.sta == TravelStatus.GOING)
                {
                    txt.text = "派遣中";
                }
                else if (data.sta == TravelStatus.DO)
                {
                    txt.text = "攻占中";
                }
                else if (data.sta == TravelStatus.RETURN)
                {
                    txt.text = "返回中";
                }
                // The sprite index counts down from 4. For example, a stateCount of 1 selects
                // sprite 3.
                img.sprite = Common.GetRoleStateSpr2(4-data.stateCount);
            }
        }
        #endregion

        #region //任务
        /// <summary>
        /// Registers the cell-fill and click callbacks. Dragging and click refresh are turned off,
        /// so the list only changes through RefreshGuideTask.
        /// </summary>
        void InitGuidTaskView()
        {
            taskList = new List<int>();
            guideTaskListView.Init(RefreshTaskView, ClickGuideView);
            guideTaskListView.dragEnable(false);
            guideTaskListView.SetClickRefresh(false);
        }

        /// <summary>
        /// The button is hidden once every guide task is complete. Otherwise the list is rebuilt
        /// from the current guide step's config.
        /// </summary>
        void RefreshGuideTask()
        {
            if (TaskCtrl.GetIntance().IsGuideTaskComplete())
            {
                btnGuideTask.gameObject.SetActive(false);
                return;
            }

            btnGuideTask.gameObject.SetActive(true);
            GuideTask guideTask = TaskCtrl.GetIntance().GetCurGuideTask();
            Dictionary<string, JsonData> guideData = GameMgr.GameDataConfig.getConfigData("data_task_guide", guideTask.guideId);
            taskList.Clear();
            // Task ids come from the "task_list" array and are cast to int. The list is cleared
            // first, so entries from the previous step don't remain.
            for (int i = 0; i < guideData["task_list"].Count; i++)
            {
                taskList.Add((int)guideData["task_list"][i]);
            }
            guideTaskListView.ShowList(taskList.Count);
            // The reward icon shows only when the guide task's sta is 1.
            FindObj(btnGuideTask.gameObject, "imgReward").SetActive(guideTask.sta == 1);
            FindComp<Text>(btnGuideTask.gameObject, "txtTitle").text = (string)guideData["name"];
        }

        /// <summary>
        /// The tick image's active state serves as memory of what the cell last showed. A task that
        /// has just become complete flashes before the tick appears.
        /// </summary>
        void RefreshTaskView(GameObject cell, int index)
        {
            Text txtName = FindComp<Text>(cell, "txtTip");
            Image imgOk = FindComp<Image>(cell, "imgOk");
            Image imgSta = FindComp<Image>(cell, "imgSta");
            Image imgBg = FindComp<Image>(cell, "Bg");

            // The scroll view passes 1-based indices, so index 1 reads taskList[0].
            int taskId = taskList[index - 1];
            Dictionary<string, JsonData> taskData = GameDataConfig.getConfigData("data_task", taskId);
            txtName.text = (string)taskData["name"];

            bool complete = TaskCtrl.GetIntance().IsComplete(taskId);
            bool last = imgOk.gameObject.activeInHierarchy;
            if (!last && complete)
            {
                // Six yoyo loops of 0.3 s flash the background for 1.8 s. The tick appears only at
                // the end, so a refresh during the flash starts another flash.
                Tweener tweener = ShortcutExtensions46.DOColor(imgBg, Constant.ColorYellow, 0.3f);
                tweener.SetLoops(6, LoopType.Yoyo);
                tweener.OnComplete(() => {
                    imgBg.color = Color.white;
                    imgOk.gameObject.SetActive(complete);
                });
            }
            else if (last && complete)
            {
                imgBg.color = Color.white;
                imgOk.gameObject.SetActive(complete);
            }
            else
            {
                imgBg.color = Color.white;
                imgOk.gameObject.SetActive(complete);
            }
            // Completion picks the star sprite and the text colour independently of the flash.
            imgSta.sprite = complete ? GetUISpr("UIPublic-RenWu_Xing_1") : GetUISpr("UIPublic-RenWu_Xing_2");
            txtName.color = complete ? Constant.ColorName1 : Constant.ColorTip;
        }

        /// <summary>
        /// Clicking any cell opens the same guide task panel as the button.
        /// </summary>
        void ClickGuideView(GameObject cell, int index)
        {
            OnBtnOpenGuideTask();
        }

        void OnBtnOpenGuideTask()
        {
            UIMgr.PopupUI("UIGuideTask");
        }
        #endregion
    }
}
