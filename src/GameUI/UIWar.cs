/*
 * Runs the war dispatch dialog: picking which state to attack, staffing a leader and up to five
 * member slots, buying a random scheme, and launching the battle. Init asks ContestCtrl whether
 * the war can still be edited. It then shows the state map, resumes a saved team, or shows a
 * read-only team with its travel status. idList is the shared roster that nearly every method
 * reads: five member ids, then the leader at position count. Each roster change runs InitMember,
 * which recomputes team buffs, turns them into bonuses and re-sums power. Clerk picks return
 * through the CHOOSE_CLERK_ID event, routed by clickIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameBase;
using Control;

namespace GameUI
{
    public class UIWar : DlgBase
    {
        /// <summary>
        /// Number of member slots. It is also the idList position of the leader, which follows the
        /// member ids, so the full roster is count + 1 entries.
        /// </summary>
        private int count = 5;
        /// <summary>
        /// Which slot the clerk chooser was opened for: 0 is the leader, 1 to count are member
        /// slots, and -1 means none yet. ChooseClerk routes the returned id by this value.
        /// </summary>
        private int clickIndex = -1;
        /// <summary>
        /// Copper price of unlocking one more member slot. When it is paid, it is added to
        /// totalCost and reported to ContestCtrl.
        /// </summary>
        private int memberMoney = 5000;
        /// <summary>
        /// Scheme price multiplier. schemeMoney is kept at 2000 times this value, and it doubles
        /// after every scheme roll, so a starting rate of 1 gives prices of 2000, 4000, 8000.
        /// </summary>
        private int rate = 1;

        public CircularScrollView.UICircularScrollView listMemberView;
        public CircularScrollView.UICircularScrollView listBuffView;
        public GameObject nodeHead;
        public Button btnGo;
        public Text txtSta;
        public Text txtWar;
        public Text txtCost;
        public GameObject desc;
        public GameObject content;
        /// <summary>
        /// Unlocked member slots and highest unlocked state, read from ContestCtrl by Init and
        /// refreshCount.
        /// </summary>
        private int memberCount;
        private int stateCount;
        /// <summary>
        /// Percentage set by a type 5 war buff; when above zero, SetSchemeIndex uses it to raise
        /// the rate of schemes above one star.
        /// </summary>
        private int chance;
        /// <summary>
        /// Percentage discount from a type 4 war buff, applied only to the scheme price shown in
        /// the confirmation tips.
        /// </summary>
        private int subSchemeCost;
        /// <summary>
        /// totalWar is the summed base power times 100 from SetWar. AddTotalWar is the buff bonus
        /// from SetWarBuffAdd. AddTotalScheme comes from schemeWarAdd at launch.
        /// </summary>
        private int totalWar;
        private int AddTotalWar;
        private int AddTotalScheme;
        /// <summary>
        /// Enemy power comes from data_war when the leader is chosen, and is assigned nowhere else.
        /// It is reduced by subTotalWar (a negative type 3 buff) and subTotalScheme (scheme
        /// result).
        /// </summary>
        private int foeTotalWar;
        private int subTotalWar;
        private int subTotalScheme;
        private int schemeId;
        /// <summary>
        /// totalCost is the copper spent on this war. proTotalCost is the figure currently
        /// displayed and serves as the starting point of the next SetCost count-up.
        /// </summary>
        private int totalCost;
        private int proTotalCost;
        private int schemeMoney;
        /// <summary>
        /// Pixel widths of one member cell and of the member row, used to centre the visible cells.
        /// </summary>
        private int cellWith = 120;
        private int contentWith = 600;
        /// <summary>
        /// True while the team can still be edited; SetNodeHead uses it to show either btnGo or the
        /// status text.
        /// </summary>
        private bool isCheckWar;
        private bool isStart;
        private bool isExistScheme;
        private bool isGroupOpen;
        /// <summary>
        /// Roster of clerk ids: indexes 0 to count-1 are member slots 1 to count, and index count
        /// is the leader. 0 marks an empty slot.
        /// </summary>
        private List<int> idList = new List<int>();
        /// <summary>
        /// Rows of [scheme id, rate] from data_war_scheme, handed to Common.RandomId when rolling a
        /// scheme.
        /// </summary>
        private List<int[]> schemeList = new List<int[]>();
        /// <summary>
        /// Rows of [team buff id, active count, active war buff id or 0]. It stays null until
        /// InitMember first runs InitBuffData.
        /// </summary>
        private List<int[]> buffList;
        /// <summary>
        /// Clerk ids marked by a type 3 scheme; OnRefreshMember shows the effect object on their
        /// cells.
        /// </summary>
        private List<int> effectList = new List<int>();
        /// <summary>
        /// Looping fades on the empty leader and empty scheme placeholders. A non-null value means
        /// the pulse is running, and SetNodeHead and SetScheme check it so a second tween is never
        /// stacked.
        /// </summary>
        private Tweener headAni;
        private Tweener schemeAni;

        protected override void Awake()
        {
            // The member list only draws cells; the buff list also reports clicks to OnClickBuff.
            listMemberView.Init(OnRefreshMember);
            listBuffView.Init(OnRefreshBuff,OnClickBuff);
            // Clerk choices made in UIClerkChooseList come back through this event to ChooseClerk.
            EventCenter.On<int>(EventType.CHOOSE_CLERK_ID, ChooseClerk);
            // The leader node opens the chooser with index 0, which SetNodeMember never treats as
            // locked.
            nodeHead.transform.GetComponent<Button>().onClick.AddListener(()=>{ SetNodeMember(0); });
            btnGo.onClick.AddListener(OnBtnGo);
            // Runs last so the list views, event hook and button handlers exist before any panel
            // is filled.
            Init();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the subscription made in Awake so ChooseClerk is not called for this dialog
            // after it is gone.
            EventCenter.Off<int>(EventType.CHOOSE_CLERK_ID, ChooseClerk);
        }

        private void Init()
        {
            // Decides the whole layout. When true, the team can still be edited; when false, only
            // the finished read-only team is shown.
            isCheckWar = ControlBase<ContestCtrl>.GetIntance().CheckWar();

            WarOpen data = ControlBase<ContestCtrl>.GetIntance().warOpenData();
            stateCount = data.stateCount;
            memberCount = data.memberCount;
            rate = data.rate;
            // For example, a saved rate of 2 makes the next scheme cost 4000.
            schemeMoney = 2000 * rate;
            if(isCheckWar)
            {
                WarOpen data2 = ControlBase<ContestCtrl>.GetIntance().warOpenData();
                // isExist 0 means no war has been paid for yet, so the state map is shown first;
                // otherwise the saved team and scheme are restored.
                if(data2.isExist == 0)
                {
                    panelStart();
                }
                else
                {
                    // Restores the clerks marked by an earlier scheme roll so their cells show the
                    // effect again.
                    if(data2.effectList != null)
                    {
                        effectList.AddRange(data2.effectList);
                    }
                    SetPanelScheme();
                    InitPanelTeam();
                }
            }
            else
            {
                // The war is no longer editable, so the saved team is shown with interaction
                // disabled.
                panelTeamFinish();
            }           
        }

        private void refreshCount()
        {
            // Type 0 counts unlocked states and type 1 counts unlocked member slots, matching the
            // two SetWarOpenCount calls.
            stateCount = ControlBase<ContestCtrl>.GetIntance().GetWarOpenCount(0);
            memberCount = ControlBase<ContestCtrl>.GetIntance().GetWarOpenCount(1);
            SetPanelState();
        }

        private void panelStart()
        {
            // The state map and the team panel are mutually exclusive views.
            FindObj("PanelState").SetActive(true);
            FindObj("PanelTeam").SetActive(false);
            SetPanelState();
        }

        private void SetPanelState()
        {
            GameObject nodeMap = FindObj("PanelState", "imgMap");
            // For stateCount 2: state 1 shows neither marker, state 2 shows the open marker, state
            // 3 shows the lock, and the GrayObj flag is true for images 2 and 3.
            for (int i = 1; i <= 3; i++)
            {
                GameObject nodeState = FindObj("PanelState", "nodeState"+i);
                FindObj(nodeState, "imgLock").SetActive(i>stateCount);
                FindObj(nodeState, "imgOpen").SetActive(i==stateCount);

                Common.GrayObj(FindObj(nodeMap, "img"+i), i>=stateCount);
            }

            Button btnMap = FindComp<Button>("PanelState","imgMap");
            // Cleared first because this method runs again on every refreshCount, and listeners
            // would otherwise pile up.
            btnMap.onClick.RemoveAllListeners();
            btnMap.onClick.AddListener(OnBtnState);
            // The scheme widgets live on the team panel, but they are prepared here so they are
            // ready once a war is started.
            SetPanelScheme();           
        }

        private void SetPanelScheme()
        {
            // Each row becomes [id, rate]. The list is only ever appended to, so every call adds
            // another copy of every scheme.
            Dictionary<int, Dictionary<string, LitJson.JsonData>> tempSchemeList = GameMgr.GameDataConfig.getConfig("data_war_scheme");
            foreach (KeyValuePair<int, Dictionary<string, LitJson.JsonData>> item in tempSchemeList)
            {
                schemeList.Add(new int[] { item.Key, (int)item.Value["rate"] });
            }

            GameObject panel = FindObj("PanelTeam", "panelScheme");
            Button btnScheme = FindComp<Button>(panel, "imgScheme");
            Button btnRandom = FindComp<Button>(panel, "btnRandom");
            btnScheme.onClick.RemoveAllListeners();
            btnRandom.onClick.RemoveAllListeners();

            btnScheme.onClick.AddListener(OpenScheme);
            btnRandom.onClick.AddListener(RandomScheme);

            FindComp<Button>(desc, "btnDesc").onClick.AddListener(()=>{ desc.SetActive(false); });
            // Shows either the current scheme's name or the pulsing placeholder.
            SetScheme();
        }

        private void showPanelTeam()
        {
            FindObj("PanelState").SetActive(false);
            FindObj("PanelTeam").SetActive(true);
        }

        /// <summary>
        /// Resolves which state was clicked on the single map image by sampling the pixel under the
        /// pointer and matching it against three reference colours. A pixel that matches none does
        /// nothing. GetPixel only works if the map texture is marked readable.
        /// </summary>
        public void OnBtnState()
        {
            GameObject nodeMap = FindObj("PanelState", "imgMap");

            // Uses the first touch when any finger is down, otherwise the mouse position.
            Vector3 touchPos;
            //判断是否多点触控
            if (Input.touchCount > 0)
            {
                touchPos = Input.touches[0].position;
            }
            else
            {
                touchPos = Input.mousePosition;
            }     
            // The screen position is treated as a world point. Adding half the texture size to the
            // local coordinates makes the local origin sample the texture centre.
            Vector3 localPos = nodeMap.transform.InverseTransformPoint(touchPos);
            Texture2D _texture2d = nodeMap.GetComponent<Image>().sprite.texture;
            int texture2dW = _texture2d.width;
            int texture2dH = _texture2d.height;
            Color32 _color = (Color32)_texture2d.GetPixel((int)localPos.x + texture2dW / 2, (int)localPos.y + texture2dH / 2);

            // Reference colours for states 1, 2 and 3. They are tested in order, so the first
            // match wins.
            Color32 onColor1 = new Color32(134, 80, 185, 255);
            Color32 onColor2 = new Color32(217, 91, 91, 255);
            Color32 onColor3 = new Color32(122, 172, 111, 255);

            if(ColorGap(_color,onColor1))
            {
                OnBtnState(1);
            }
            else if (ColorGap(_color, onColor2))
            {
                OnBtnState(2);
            }
            else if (ColorGap(_color, onColor3))
            {
                OnBtnState(3);
            }
        }

        /// <summary>
        /// Compares two colours in HSV. Hue difference is measured in degrees; value difference is
        /// measured on a 0 to 255 scale. Both are floored before the test. For example, pixel
        /// (200,80,80) against (217,91,91) has hue gap 0 and value gap 17, so it matches.
        /// </summary>
        private bool ColorGap(Color32 _color, Color currentColor)
        {
            float hue, saturation, value;
            Color.RGBToHSV(_color, out hue, out saturation, out value);

            float currentHue, currentSaturation, currentValue;
            Color.RGBToHSV(currentColor, out currentHue, out currentSaturation, out currentValue);

            float colorGapH = Mathf.Abs((currentHue * 360) - (hue * 360));
            float colorGapS = Mathf.Abs((currentSaturation * 255) - (saturation * 255));
            float colorGapV = Mathf.Abs((currentValue * 255) - (value * 255));

            colorGapH = Mathf.Floor(colorGapH);
            colorGapS = Mathf.Floor(colorGapS);
            colorGapV = Mathf.Floor(colorGapV);

            // A match needs a hue within 15 degrees and a brightness gap under 130.
            if (colorGapH <= 15 && colorGapV < 130)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Handles a chosen state. Locked states more than one step ahead are refused. The next
        /// state can be unlocked only after the current one is occupied. An unlocked, unoccupied
        /// state asks to pay for the war. For example, with stateCount 2 and warCount 1: state 3 is
        /// refused, state 2 prompts for the cost, and state 1 reports it is already occupied.
        /// </summary>
        private void OnBtnState(int index)
        {
            if(index > stateCount+1)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "先解锁上一等级");
                return;
            }

            WarOpen data = ControlBase<ContestCtrl>.GetIntance().warOpenData();
            // index equals stateCount + 1 here, the one state that can be unlocked next.
            if (index > stateCount)
            {
                if (data.warCount != stateCount)
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "请先占领上一个国家");
                    return;
                }

                TipData tipData = new TipData();
                tipData.tipType = TipType.NORMAL;
                tipData.content = "是否解锁";
                tipData.btnType = TipBtnType.NORMAL;
                tipData.sureAction = StateSureOpen;
                UIMgr.PopupUI("UITip", tipData);
            }
            else
            {
                // States up to warCount are already occupied.
                if (index <= data.warCount)
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "已经占领这个国家");
                    return;
                }

                // The cost shown comes from the data_war row for stateCount, which is also the row
                // StartWar charges.
                Dictionary<string, LitJson.JsonData> warData = GameMgr.GameDataConfig.getConfigData("data_war", stateCount);
                TipData tipData = new TipData();
                tipData.tipType = TipType.NORMAL;
                tipData.btnType = TipBtnType.NORMAL;
                tipData.content = "攻占该国需要花费" + Common.ColorText("green", ((int)warData["cost"]).ToString()) + "铜钱，确定攻打吗？";
                tipData.sureAction = StartWar;
                UIMgr.PopupUI("UITip", tipData);
            }
        }

        /// <summary>
        /// Pays for the war at the current state and opens team setup. totalCost and the cost text
        /// are set from config before the money check, so they change even when the player cannot
        /// pay.
        /// </summary>
        private void StartWar()
        {
            int havaMoney = ControlBase<PlayerCtrl>.GetIntance().GetMoney();
            Dictionary<string, LitJson.JsonData> warData = GameMgr.GameDataConfig.getConfigData("data_war", stateCount);
            totalCost = (int)warData["cost"];
            // Setting both values equal means the next SetCost count-up starts from this figure.
            proTotalCost = totalCost;
            txtCost.text = totalCost.ToString();
            if (havaMoney < totalCost)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return;
            }

            ControlBase<PlayerCtrl>.GetIntance().UseMoney(totalCost,true);

            // Records the war as paid in ContestCtrl, which makes warOpenData report an existing
            // war.
            ControlBase<ContestCtrl>.GetIntance().SetWarIsExist(totalCost);

            // Reads the saved roster and cost back from ContestCtrl, overwriting totalCost with
            // the saved total.
            InitPanelTeam();
        }

        private void StateSureOpen()
        {
            // Unlocks the next state at no copper cost, then refreshCount re-reads the counts and
            // redraws the map.
            ControlBase<ContestCtrl>.GetIntance().SetWarOpenCount(0,0);
            refreshCount();
        }

        /// <summary>
        /// Builds the non-interactive team view from saved data: roster, scheme, travel status and
        /// total cost. clerkList must hold at least count + 1 entries, with the leader last.
        /// </summary>
        private void panelTeamFinish()
        {
            showPanelTeam();
            // Disabling the CanvasGroup keeps every button on the team panel from reacting.
            FindObj("PanelTeam").transform.GetComponent<CanvasGroup>().interactable = false;

            WarOpen data = ControlBase<ContestCtrl>.GetIntance().warOpenData();
            if (data.effectList != null)
            {
                effectList.AddRange(data.effectList);
            }
            schemeId = data.schemeId;

            // Fills member slots first so SetNodeHead can append the leader at index count.
            for (int i = 0; i < count; i++)
            {
                idList.Add(data.clerkList[i].clerkId);
            }

            // PRE_GO and GOING both show the dispatching text, DO and RETURN both show the
            // returning text, and END shows the rest-until-tomorrow text.
            if(data.sta == TravelStatus.PRE_GO)
            {
                txtSta.text =  "派遣中";
            }
            else if(data.sta == TravelStatus.GOING)
            {
                txtSta.text = "派遣中";
            }
            else if(data.sta == TravelStatus.DO)
            {
                txtSta.text = "战斗结束，返回途中";
            }
            else if (data.sta == TravelStatus.RETURN)
            {
                txtSta.text = "战斗结束，返回途中";
            }
            else if (data.sta == TravelStatus.END)
            {
                txtSta.text = "需要休整一下，明天就可以再次集结了";
            }
            txtCost.text = data.totalCost.ToString();

            // isCheckWar is false on this path, so SetNodeHead shows the status text instead of
            // btnGo.
            SetNodeHead(data.clerkList[count].clerkId);
            SetScheme();
        }

        /// <summary>
        /// Restores an editable team from ContestCtrl. Member ids go in first, then the leader,
        /// then the saved scheme and cost. Without a leader only the pulsing placeholder is shown,
        /// and InitMember does not run.
        /// </summary>
        private void InitPanelTeam()
        {
            showPanelTeam();

            WarOpen data = ControlBase<ContestCtrl>.GetIntance().warOpenData();
            // idList is only appended to here, so it must be empty beforehand for the leader to
            // land at index count.
            for (int i = 0; i < count; i++)
            {
                idList.Add(data.clerkList[i].clerkId);
            }
            // A leader id of 0 means none has been chosen yet.
            if (data.clerkList[count].clerkId > 0)
            {
                SetNodeHead(data.clerkList[count].clerkId);
            }
            else
            {
                SetNodeHead(0);
            }
            // A saved scheme is redisplayed and its buffs re-applied; with none, the scheme label
            // keeps its pulse.
            if(data.schemeId>0)
            {
                schemeId = data.schemeId;
                SetScheme();
                SetWarBuffAdd();
            }
            totalCost = data.totalCost;
            proTotalCost = data.totalCost;
            txtCost.text = data.totalCost.ToString();
        }

        /// <summary>
        /// Shows the leader. Id 0 starts a looping fade on the placeholder. A real id loads the
        /// clerk's sprite, colour and name and stores the id at idList[count]. It then reveals the
        /// buff and scheme panels and rebuilds the member row and power through InitMember.
        /// </summary>
        private void SetNodeHead(int clerkId)
        {
            Image imgHead = FindComp<Image>(nodeHead, "imgHead");
            Text txtName = FindComp<Text>(nodeHead, "txtName");

            if (clerkId == 0)
            {
                // Returning keeps one running fade instead of stacking a second tween on the same
                // image.
                if (headAni != null)
                {
                    return;
                }
                imgHead.color = Color.white;
                headAni = imgHead.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).Play();
            }
            else
            {
                if(headAni != null)
                {
                    // Kill(false) stops the fade where it is without completing it; the colour is
                    // reset to opaque white just below.
                    headAni.Kill(false);
                }
                headAni = null;

                imgHead.color = Color.white;
                Dictionary<string, LitJson.JsonData> clerkData = GameMgr.GameDataConfig.getConfigData("data_clerk", clerkId);
                imgHead.sprite = Common.GetClerkRoleSpr((string)clerkData["res_name"]);
                imgHead.SetNativeSize();
                Common.SetImageMatColor(imgHead, (int)clerkData["color"]);
                txtName.text = (string)clerkData["name"];
                txtName.gameObject.SetActive(true);

                FindObj(nodeHead, "imgHead").SetActive(true);

                // Replaces the leader when one is already stored; otherwise this is the first
                // leader and is appended after the count member ids.
                if (idList.Count > count)
                {
                    idList[count] = clerkId;
                }
                else
                {
                    idList.Add(clerkId);
                }

                // Only an editable war offers the go button; a finished one shows its status text
                // instead.
                btnGo.gameObject.SetActive(isCheckWar);
                txtSta.gameObject.SetActive(!isCheckWar);
                
                FindObj("PanelTeam", "nodeBuff").SetActive(true);
                FindObj("PanelTeam", "panelScheme").SetActive(true);
                // Needs the full roster of count + 1 entries, because SetWar reads the leader
                // slot.
                InitMember();
            }
        }

        /// <summary>
        /// Redraws the member cells, then recomputes team buffs, then their bonuses, then power.
        /// SetWar runs last so its text includes the AddTotalWar just computed.
        /// </summary>
        private void InitMember()
        {
            // Shows unlocked slots plus one locked slot to buy, capped at count. For example,
            // memberCount 2 gives 3 cells; memberCount 4 or 5 gives 5.
            int showNum = memberCount + 1 >= count ? count : memberCount + 1;
            listMemberView.ShowList(showNum);
            InitBuffData();
            SetWarBuffAdd();
            SetWar();
        }

        /// <summary>
        /// Fills one member cell, where index starts at 1 and maps to idList[index - 1]. A cell
        /// past memberCount shows the lock and buying prompt. An empty unlocked slot shows the add
        /// icon. A filled slot shows the clerk and wires its delete button.
        /// </summary>
        private void OnRefreshMember(GameObject cell, int index)
        {  
            Button Bg = FindComp<Button>(cell, "Bg");
            Button btnDel = FindComp<Button>(cell, "btnDel");
            Image imgHead = FindComp<Image>(cell, "imgHead");
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txt = FindComp<Text>(cell, "txt");
            GameObject effect = FindObj(cell, "effect");

            int showNum = memberCount + 1 >= count ? count : memberCount + 1;            
            // Centres the row inside contentWith. For 3 cells: 300 - 60*3 + 120*(index - 1) gives
            // x = 120, 240, 360.
            cell.transform.localPosition = new Vector3((contentWith/2) - (cellWith/2 *showNum) + (cellWith * (index - 1)), 0, 0);
            
            int clerkId = idList[index - 1];
            
            // Effect markers appear only for clerks picked by a type 3 scheme.
            if(effectList.Count >0)
            {
                effect.SetActive(effectList.Contains(clerkId));
            }
            else
            {
                effect.SetActive(false);
            }

            Bg.onClick.RemoveAllListeners();
            Bg.onClick.AddListener(() => {
                SetNodeMember(index);
            });
            txtName.gameObject.SetActive(clerkId > 0);
            btnDel.gameObject.SetActive(clerkId > 0);

            // The lock cell returns before any clerk data is read.
            if(index > memberCount)
            {
                imgHead.sprite = GetUISpr("UIPublic-lock");
                imgHead.SetNativeSize();
                Common.SetImageMatColor(imgHead, 0);
                txt.text="开启队员";
                return;
            }

            // The delete listener is rebuilt on every refresh, so it always clears the slot this
            // cell currently shows.
            if(clerkId>0)
            {
                Dictionary<string, LitJson.JsonData> clerkData = GameMgr.GameDataConfig.getConfigData("data_clerk",clerkId);
                imgHead.sprite = Common.GetClerkRoleSpr((string)clerkData["res_name"]);
                imgHead.SetNativeSize();
                Common.SetImageMatColor(imgHead, (int)clerkData["color"]);
                txtName.text = (string)clerkData["name"];

                btnDel.onClick.RemoveAllListeners();
                btnDel.onClick.AddListener(() => {
                    DelNodeMember(index);
                });

                txt.gameObject.SetActive(false);
            }
            else
            {
                imgHead.sprite = GetUISpr("UIPublic-Food-JiaHao");
                imgHead.SetNativeSize();
                Common.SetImageMatColor(imgHead, 0);
                txt.text="未选择";
            }          
        }

        /// <summary>
        /// Entry point for any slot click, where index 0 is the leader. Slots more than one past
        /// the unlocked count are refused, the next slot asks to be bought, and unlocked slots open
        /// the chooser.
        /// </summary>
        private void SetNodeMember(int index)
        {
            // For example, with memberCount 2, slot 4 is refused, slot 3 asks to be bought, and
            // slots 0 to 2 open the chooser.
            if(index > memberCount + 1)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "先解锁上一等级");
                return;
            }

            if(index> memberCount)
            {
                TipData tipData = new TipData();
                tipData.tipType = TipType.NORMAL;
                tipData.btnType = TipBtnType.NORMAL;
                tipData.content = "开启该队员位置需要花费"+ Common.ColorText("green", memberMoney.ToString()) +"铜钱为其招募士兵，确定开启吗？";
                tipData.sureAction=()=> { OpenMember(index); };
                UIMgr.PopupUI("UITip", tipData);
                return;
            }

            // Remembered so ChooseClerk knows where to put the returned clerk.
            clickIndex = index;           
            ShowClerkList();
        }

        /// <summary>
        /// Buys the next member slot and then opens the chooser for it. refreshCount must run
        /// before InitMember so the new memberCount is used when the cells are redrawn.
        /// </summary>
        private void OpenMember(int index)
        {
            if(memberMoney > ControlBase<PlayerCtrl>.GetIntance().GetMoney())
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return;
            }
            // Added before SetCost so the count-up ends at the new total.
            totalCost += memberMoney;
            ControlBase<PlayerCtrl>.GetIntance().UseMoney(memberMoney,true);
            // Type 1 is the member-slot counter that refreshCount reads back with
            // GetWarOpenCount(1).
            ControlBase<ContestCtrl>.GetIntance().SetWarOpenCount(1,memberMoney);
            refreshCount();
            InitMember();
            SetCost();

            clickIndex = index;
            ShowClerkList();    
        }

        /// <summary>
        /// Empties an unlocked member slot locally and in ContestCtrl, then recomputes buffs and
        /// power for the smaller team.
        /// </summary>
        private void DelNodeMember(int index)
        {
            if(index > memberCount)
            {
                return ;
            }
            idList[index - 1] = 0;
            ControlBase<ContestCtrl>.GetIntance().SetWarClerkId(0, index);
            InitMember();
        }

        private void SetCost()
        {
            txtCost.text = proTotalCost.ToString();
            // Counts from the displayed figure to totalCost over half a second, flooring each
            // step. On completion, proTotalCost catches up so the next count-up starts where this
            // one ended.
            DOTween.To(value => { double v = System.Math.Floor(value); txtCost.text = v.ToString(); }, proTotalCost, totalCost, 0.5f).OnComplete(()=>{ proTotalCost =  totalCost; });
        }

        /// <summary>
        /// Sums base power over all count + 1 roster entries, counting the leader twice, and scales
        /// the sum by 100. For example, members with 3 and 4 and a leader with 5 give 3 + 4 + 10 =
        /// 17, so totalWar is 1700.
        /// </summary>
        private void SetWar()
        {
            int power = 0;
            // Reads idList[count], so the leader slot must already exist.
            for (int i = 0; i < count+1; i++)
            {
                int clerkId = idList[i];
                Dictionary<string, LitJson.JsonData> clerkDataLocal = GameMgr.GameDataConfig.getConfigData("data_clerk", clerkId);
                if(clerkId > 0)
                {
                    if(i == count)
                    {
                        power += (int)clerkDataLocal["base_power"] * 2;
                    }
                    else
                    {
                        power += (int)clerkDataLocal["base_power"];
                    }
                }
            }
            // The displayed value adds buff bonuses but, as the label says, not scheme effects.
            totalWar = power * 100;
            txtWar.text = (totalWar + AddTotalWar).ToString() + "（未含计谋）";
        }

        /// <summary>
        /// Opens the scheme slot. At least one clerk must be selected. An existing scheme only
        /// shows its description. Otherwise the player is asked to pay the discounted price, and on
        /// confirmation a scheme is rolled.
        /// </summary>
        private void OpenScheme()
        {
            // This local count hides the field of the same name and counts only selected clerks,
            // the leader included.
            int count = 0;
            for (int i = 0; i < idList.Count; i++)
            {
                if(idList[i] > 0)
                {
                    count++;
                }
            }
            if(count == 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "先选择派遣的员工");
                return;
            }


            if (schemeId>0)
            {
                Dictionary<string, LitJson.JsonData> schemeData = GameMgr.GameDataConfig.getConfigData("data_war_scheme", schemeId);
                FindComp<Text>(desc, "txtDesc").text = (string)schemeData["desc"];
                FindComp<Text>(desc, "txtName").text = (string)schemeData["name"];
                desc.SetActive(true);
                return;
            }

            // Refreshes subSchemeCost so the price in the tip reflects the current team's buffs.
            SetWarBuffAdd();
            
            TipData tipData = new TipData();
            tipData.btnType = TipBtnType.NORMAL;
            tipData.tipType = TipType.NORMAL;

            // For example, schemeMoney 2000 with a 20 percent discount shows 2000 - 400 = 1600.
            tipData.content = "开启计谋需要花费" + Common.ColorText("green", (schemeMoney - schemeMoney * subSchemeCost / 100).ToString()) + "铜钱，确认开启吗？";
            tipData.sureAction = () => { SetSchemeIndex(); };
            UIMgr.PopupUI("UITip", tipData);
        }

        /// <summary>
        /// Rerolls an existing scheme, at the same displayed discounted price.
        /// </summary>
        private void RandomScheme()
        {
            if(schemeId <= 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "请先开启计谋");
                return;
            }

            TipData tipData = new TipData();
            tipData.btnType = TipBtnType.NORMAL;
            tipData.tipType = TipType.NORMAL;

            tipData.content = "更换计谋需要花费" + Common.ColorText("green", (schemeMoney - schemeMoney * subSchemeCost / 100).ToString()) + "铜钱，确认更换吗？";
            tipData.sureAction = () => { SetSchemeIndex(); };
            UIMgr.PopupUI("UITip", tipData);
        }

        /// <summary>
        /// Charges schemeMoney and rolls a scheme different from the current one. It saves the
        /// scheme through SchemeTypeEffect, then doubles the price for the next roll. The loop
        /// needs schemeList to hold some id other than the current one to finish.
        /// </summary>
        private void SetSchemeIndex()
        {
            if(schemeMoney > ControlBase<PlayerCtrl>.GetIntance().GetMoney())
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return;
            }
            // Raises the rate of every scheme above one star by chance percent of its configured
            // rate. For example, rate 50 with chance 20 adds 10. The additions persist in
            // schemeList across rolls.
            if (chance > 0)
            {
                for (int i = 0; i < schemeList.Count; i++)
                {
                    Dictionary<string, LitJson.JsonData> schemeData = GameMgr.GameDataConfig.getConfigData("data_war_scheme", schemeList[i][0]);
                    if ((int)schemeData["star"] > 1)
                    {
                        schemeList[i][1] += (int)schemeData["rate"] * chance / 100;
                    }
                }
            }

            int selIndex;
            int schemeId;
            // The local schemeId hides the field; the loop compares against this.schemeId so the
            // same scheme is never rolled twice in a row.
            do {
                selIndex = Common.RandomId(schemeList);
                schemeId = schemeList[selIndex][0];
            } while (this.schemeId==schemeId);
            this.schemeId = schemeId;
            SetScheme();
            // SchemeTypeEffect saves the scheme with schemeMoney before it is doubled below.
            SchemeTypeEffect();

            ControlBase<PlayerCtrl>.GetIntance().UseMoney(schemeMoney,true);

            // For example, from rate 1: 2000 is paid, rate becomes 2, schemeMoney becomes 4000,
            // and totalCost grows by 4000.
            rate = rate * 2;
            schemeMoney = 2000 * rate;
            totalCost += schemeMoney;
            SetCost();
        }

        /// <summary>
        /// Same pattern as SetNodeHead. With no scheme, the label pulses in gold, and an existing
        /// pulse is left running. With a scheme, the pulse is killed and the name is shown in its
        /// star colour.
        /// </summary>
        private void SetScheme()
        {
            GameObject panel = FindObj("PanelTeam", "panelScheme");
            Text txt = FindComp<Text>(panel, "imgScheme", "txtScheme");
            if (schemeId <= 0)
            {
                if (schemeAni != null)
                {
                    return;
                }
                txt.color = new Color32(255, 188, 0,255);
                schemeAni = txt.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).Play();
            }
            else
            {
                if(schemeAni != null)
                {
                    schemeAni.Kill(false);
                }
                schemeAni = null;

                Dictionary<string, LitJson.JsonData> schemeData = GameMgr.GameDataConfig.getConfigData("data_war_scheme", schemeId);
                txt.text = (string)schemeData["name"];
                txt.color = Constant.GetFeaturesColor((int)schemeData["star"]);
            }
        }

        /// <summary>
        /// Applies the rolled scheme's clerk marking, redraws the member row to show it, and saves
        /// scheme, price and marked clerks to ContestCtrl. Markers are cleared for every scheme
        /// type, so only a type 3 scheme leaves any.
        /// </summary>
        private void SchemeTypeEffect()
        {
            if(schemeId <= 0)
            {
                return;
            }

            Dictionary<string, LitJson.JsonData> schemeData = GameMgr.GameDataConfig.getConfigData("data_war_scheme", schemeId);
            int buffType = (int)schemeData["buff_type"];

            if(effectList.Count>0)
            {
                effectList.Clear();
            }

            if (buffType == 3)
            {
                // Collects selected ids in roster order, so when a leader is set it comes last.
                List<int> tempIdList = new List<int>();
                for (int i = 0; i < idList.Count; i++)
                {
                    int clerkId = idList[i];
                    if (clerkId > 0)
                    {
                        tempIdList.Add(clerkId);
                    }
                }
                LitJson.JsonData warBuff = schemeData["buff"];
                int len = tempIdList.Count;
                // Marks up to |buff[0]| distinct clerks and stops once one candidate is left.
                for (int i = 0; i < Mathf.Abs((int)warBuff[0]); i++)
                {
                    if (len <= 1)
                        break;
                    // The integer overload excludes its upper bound, so the index runs from 0 to
                    // len - 2 and the last candidate is never picked.
                    int index = UnityEngine.Random.Range(0, len - 1);
                    int value = tempIdList[index];
                    effectList.Add(value);

                    // Swaps the picked id to position len - 2 and shrinks len, so it cannot be
                    // picked again. For example, [a,b,c,L] picking index 0 becomes [c,b,a,L] with
                    // len 3.
                    if (index != len - 2)
                    {
                        tempIdList[index] = tempIdList[len - 2];
                        tempIdList[len - 2] = value;
                    }
                    len--;
                }
            }

            int showNum = memberCount + 1 >= count ? count : memberCount + 1;
            listMemberView.ShowList(showNum);
            
            ControlBase<ContestCtrl>.GetIntance().SetWarScheme(schemeId, schemeMoney,effectList);
        }

        /// <summary>
        /// On first use, builds buffList from every data_team_buff row with show 1. Later calls
        /// only recount each row against the current roster. Either way the list is sorted and
        /// redrawn, and a tip appears when it is empty.
        /// </summary>
        private void InitBuffData()
        {
            if (buffList == null)
            {
                buffList = new List<int[]>();
                Dictionary<int, Dictionary<string, LitJson.JsonData>> tempBuffList = GameMgr.GameDataConfig.getConfig("data_team_buff");
                foreach (KeyValuePair<int, Dictionary<string, LitJson.JsonData>> item in tempBuffList)
                {
                    if (((int)(item.Value["show"]) == 1))
                    {
                        int buffCount = 0;
                        int buffId = 0;
                        // Both counters start at 0 because OpenBuffCount only adds to the count
                        // and sets the id when a tier is reached.
                        OpenBuffCount(item.Key, ref buffCount, ref buffId);
                        buffList.Add(new int[] { item.Key, buffCount, buffId });
                    }
                }
            }
            else
            {
                SetBuffList();
            }
            SortBuff();
            listBuffView.ShowList(buffList.Count);
            GameObject panel = FindObj("PanelTeam");
            FindObj(panel, "nodeBuff", "txtBuffTip").SetActive(buffList.Count == 0);
        }

        /// <summary>
        /// Fills one buff cell, where index starts at 1. It shows icon, name and active count, then
        /// lists every tier threshold joined by "/", with the active tier in green. For example,
        /// tiers [[2,101],[4,102]] with active id 102 show 2 in white and 4 in green.
        /// </summary>
        private void OnRefreshBuff(GameObject cell, int index)
        {
            Image icon = FindComp<Image>(cell, "icon");
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtPro = FindComp<Text>(cell, "txtPro");

            int[] data = buffList[index - 1];
            Dictionary<string, LitJson.JsonData> config = GameMgr.GameDataConfig.getConfigData("data_team_buff", data[0]);
            icon.sprite = GetUISpr("ItemIcon-" + (string)config["icon"]);
            txtName.text = (string)config["name"];
            txtCount.text = data[1].ToString();

            LitJson.JsonData warBuff = config["war_buff"];
            List<string> ls = new List<string>();
            int num = 0;
            for (int i = 0; i < warBuff.Count; i++)
            {
                num = (int)warBuff[i][0];
                if (data[2] == (int)warBuff[i][1])
                {
                    ls.Add(Common.ColorText("green", num.ToString()));
                }
                else
                {
                    ls.Add(Common.ColorText("white", num.ToString()));
                }               
            }
            txtPro.text = string.Join("/", ls);
        }

        private void OnClickBuff(GameObject cell, int index)
        {
            // Passes the team buff id and its active war buff id to the info popup, followed by
            // the fixed value 2.
            int[] data = buffList[index - 1];
            List<int> ls = new List<int>();
            ls.Add(data[0]);
            ls.Add(data[2]);
            ls.Add(2);
            UIMgr.PopupUI("UITeamBuffInfo", ls);
        }

        /// <summary>
        /// 队伍ID对应的已激活个数
        /// </summary>
        private void SetBuffList()
        {
            for (int i = 0; i < buffList.Count; i++)
            {
                int id = buffList[i][0];
                int buffCount = 0;
                int buffId = 0;
                // Counters are reset per row so each recount starts from zero.
                OpenBuffCount(id, ref buffCount, ref buffId);
                buffList[i][1] = buffCount;
                buffList[i][2] = buffId;
            }
        }

        /// <summary>
        /// Counts how many conditions of a team buff the roster meets, then picks the highest tier
        /// whose threshold is met and returns its war buff id. For example, condition ids
        /// [11,12,13] with two present give count 2; tiers [[2,201],[3,202]] then give buffId 201.
        /// Unknown open types leave both at 0.
        /// </summary>
        private void OpenBuffCount(int buffTeamId, ref int buffCount,ref int buffId)
        {
            Dictionary<string, LitJson.JsonData> buffConfig = GameMgr.GameDataConfig.getConfigData("data_team_buff", buffTeamId);
            int openType = (int)buffConfig["open_type"];
            LitJson.JsonData openCondition = buffConfig["open_condition"];
            LitJson.JsonData warBuff = buffConfig["war_buff"];
            int warCount;
            int schemeCount;
            switch (openType)
            {
                case 1://末将靠矮个

                    for (int i = 0; i < openCondition.Count; i++)
                    {
                        if (IsExist((int)openCondition[i]))
                        {
                            buffCount++;
                        }
                    }
                    warCount = 0;
                    for (int i = 0; i < warBuff.Count; i++)
                    {
                        // Keeps the largest threshold not above the count. For equal thresholds
                        // the first row wins, because the test is strictly greater.
                        if (buffCount >= (int)warBuff[i][0] && (int)warBuff[i][0] > warCount)
                        {
                            warCount = (int)warBuff[i][0];
                            buffId = (int)warBuff[i][1];
                        }
                    }
                    break;
                // Counts selected clerks whose data_clerk state equals the single value in
                // open_condition.
                case 2://家族激活对应派遣数量
                    for (int i = 0; i < idList.Count; i++)
                    {
                        if (idList[i] != 0 && (int)GameMgr.GameDataConfig.getConfigData("data_clerk", idList[i])["state"] == (int)openCondition[0])
                        {
                            buffCount++;
                        }
                    }

                    schemeCount = 0;
                    for (int i = 0; i < warBuff.Count; i++)
                    {
                        if (buffCount >= (int)warBuff[i][0] && (int)warBuff[i][0] > schemeCount)
                        {
                            schemeCount = (int)warBuff[i][0];
                            buffId = (int)warBuff[i][1];
                        }
                    }
                    break;
                // Each condition is a group of clerk ids, and a group counts only when every id in
                // it is in the roster.
                case 4://双星
                    bool isGroupExist = false;
                    for (int i = 0; i < openCondition.Count; i++)
                    {
                        for (int j = 0; j < openCondition[i].Count; j++)
                        {
                            isGroupExist = IsComExist((int)openCondition[i][j]);
                            if(isGroupExist == false)
                            {
                                break;
                            }
                        }
                        if(isGroupExist == true)
                        {
                            buffCount++;
                        }

                    }

                    int groupSum = 0;
                    for (int i = 0; i < warBuff.Count; i++)
                    {
                        if (buffCount >= (int)warBuff[i][0] && (int)warBuff[i][0] > groupSum)
                        {
                            groupSum = (int)warBuff[i][0];
                            buffId = (int)warBuff[i][1];
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear membership test over the whole roster, the leader included.
        /// </summary>
        private bool IsComExist(int clerkId)
        {
            for (int i = 0; i < idList.Count; i++)
            {
                if (idList[i] == clerkId)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Puts buffs with an active tier first. Within each group, rows are ordered by higher
        /// active count, then by lower team buff id.
        /// </summary>
        private void SortBuff()
        {
            buffList.Sort((a, b) =>
            {
                if (a[2] > 0 && b[2] > 0)
                {
                    if(a[1] != b[1])
                    {
                        return b[1] - a[1];
                    }
                    return a[0] - b[0];
                }
                else if (a[2] == 0 && b[2] == 0)
                {
                    if(a[1]!=b[1])
                    {
                        return b[1] - a[1];
                    }
                    return a[0] - b[0];
                }
                else
                {
                    // Only one side has an active id here, and subtracting the ids moves that side
                    // first.
                    return b[2] - a[2];
                }
            });
        }

        /// <summary>
        /// Same roster membership test as IsComExist, written with foreach.
        /// </summary>
        private bool IsExist(int id)
        {
            foreach (int item in idList)
            {
                if (item == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置激活的buff
        /// </summary>
        private void SetWarBuffAdd()
        {
            // Only the two power totals reset here; subSchemeCost and chance keep their last
            // values until another buff of that type sets them.
            AddTotalWar = 0;
            subTotalWar = 0;
            for (int i = 0; i < buffList.Count; i++)
            {
                int buffId = buffList[i][2];
                if (buffId == 0)
                {
                    continue;
                }
                Dictionary<string, LitJson.JsonData> warBuffConfig = GameMgr.GameDataConfig.getConfigData("data_war_buff", buffId);
                int buffType = (int)warBuffConfig["type"];
                int buffAttr = (int)warBuffConfig["buff_attr"];
                // Type 1 adds a flat buffAttr for each qualifying clerk, counted the same way
                // OpenBuffCount counts for open types 1 and 2.
                if (buffType == 1)//末将靠矮个
                {
                    Dictionary<string, LitJson.JsonData> buffTeamConfig = GameMgr.GameDataConfig.getConfigData("data_team_buff", buffList[i][0]);
                    LitJson.JsonData openCondition = buffTeamConfig["open_condition"];
                    int openType = (int)buffTeamConfig["open_type"];
                    if (openType == 1)
                    {
                        for (int j = 0; j < openCondition.Count; j++)
                        {
                            int clerkId = (int)openCondition[j];
                            if (IsExist(clerkId))
                            {
                                AddTotalWar += buffAttr;
                            }
                        }
                    }
                    else if (openType == 2)
                    {
                        for (int j = 0; j < idList.Count; j++)
                        {
                            if (idList[j] != 0 && (int)GameMgr.GameDataConfig.getConfigData("data_clerk", idList[j])["state"] == (int)openCondition[0])
                            {
                                AddTotalWar += buffAttr;
                            }
                        }
                    }
                }
                else if (buffType == 2)//师傅帮忙
                {
                    // Type 2 scales a clerk's contribution. Since totalWar uses base power times
                    // 100, adding base_power * (buffAttr - 100) makes that clerk count at buffAttr
                    // percent. For example, base 5 with attr 150 adds 250.
                    Dictionary<string, LitJson.JsonData> buffTeamConfig = GameMgr.GameDataConfig.getConfigData("data_team_buff", buffList[i][0]);
                    LitJson.JsonData openCondition = buffTeamConfig["open_condition"];
                    int openType = (int)buffTeamConfig["open_type"];
                    if (openType == 1)
                    {
                        for (int j = 0; j < openCondition.Count; j++)
                        {
                            int clerkId = (int)openCondition[j];
                            if (IsExist(clerkId))
                            {
                                Dictionary<string, LitJson.JsonData> clerkDataLocal = GameMgr.GameDataConfig.getConfigData("data_clerk", clerkId);
                                AddTotalWar += ((int)clerkDataLocal["base_power"] * (buffAttr - 100));
                            }
                        }
                    }
                    else if (openType == 4)
                    {
                        // For grouped conditions, each complete group adds the bonus for the first
                        // clerk listed in that group.
                        bool isExist = false;
                        for (int j = 0; j < openCondition.Count; j++)
                        {
                            for (int k = 0; k < openCondition[j].Count; k++)
                            {
                                isExist = IsComExist((int)openCondition[j][k]);
                                if (isExist == false)
                                {
                                    break;
                                }
                            }
                            if (isExist == true)
                            {
                                Dictionary<string, LitJson.JsonData> clerkDataLocal = GameMgr.GameDataConfig.getConfigData("data_clerk", (int)openCondition[j][0]);
                                AddTotalWar += ((int)clerkDataLocal["base_power"] * (buffAttr - 100));
                            }
                        }
                    }
                }
                else if (buffType == 3)//战力克制
                {
                    // Type 3 reads totalWar from the last SetWar call. A positive value adds that
                    // percent of own power; a negative one sets, rather than adds, a percent cut
                    // to enemy power.
                    if (buffAttr > 0)//我方增加
                    {
                        AddTotalWar += (totalWar * buffAttr / 100);
                    }
                    else//敌方减少
                    {
                        subTotalWar = (foeTotalWar * Mathf.Abs(buffAttr) / 100);
                    }
                }
                else if (buffType == 4)//计谋降本
                {
                    // Type 4 feeds the discount shown in OpenScheme and RandomScheme.
                    subSchemeCost = buffAttr;
                }
                else if (buffType == 5)//计谋提现
                {
                    // Type 5 feeds the rate boost applied in SetSchemeIndex.
                    chance = buffAttr;
                }
            }
        }

        /// <summary>
        /// Sends a copy of the whole roster, the leader included, to the WAR chooser. The choice
        /// comes back through ChooseClerk.
        /// </summary>
        private void ShowClerkList()
        {
            ChooseClerkData data = new ChooseClerkData();
            data.chooseList = new List<int>();
            for (int i = 0; i < idList.Count; i++)
            {
                data.chooseList.Add(idList[i]);
            }
            data.type = chooseClerkType.WAR;            
            UIMgr.PopupUI("UIClerkChooseList", data);
        }

        private void ChooseClerk(int clerkId)
        {
            // The leader is stored through SetWarHead, and choosing one also loads the enemy power
            // for the current state.
            if (clickIndex == 0)
            {
                ControlBase<ContestCtrl>.GetIntance().SetWarHead(clerkId);
                SetNodeHead(clerkId);
               
                Dictionary<string, LitJson.JsonData> warData = GameMgr.GameDataConfig.getConfigData("data_war", stateCount);
                foeTotalWar = (int)warData["war"];
                return;
            }

            // Member slots are 1-based in clickIndex but 0-based in idList.
            ControlBase<ContestCtrl>.GetIntance().SetWarClerkId(clerkId, clickIndex);
            idList[clickIndex-1] = clerkId;
            InitMember();
        }

        /// <summary>
        /// Launches the battle. Own power must be at least half the enemy's, so own 1800 against
        /// enemy 4000 is refused. Scheme results are then folded into both sides, everything is
        /// passed to InitWarData, and the dialog closes.
        /// </summary>
        private void OnBtnGo()
        {
            if(totalWar+AddTotalWar< foeTotalWar /2)
            {
                TipData tipData = new TipData();
                tipData.tipType = TipType.NORMAL;
                tipData.content = "战场不是儿戏，掌柜切莫把员工生死视如草芥啊！\n"+ Common.ColorText("red", "（当前战力过低，请掌柜重新安排战斗人选）");
                tipData.btnType = TipBtnType.SURE;
                UIMgr.PopupUI("UITip", tipData);
                return;
            }

            // A null result leaves the scheme adjustments from the previous launch, and the scheme
            // money defaults to 0.
            int[] schemeResult = ControlBase<ContestCtrl>.GetIntance().schemeWarAdd(schemeId, idList, totalWar, foeTotalWar);
            int schemeMoneyLocal = 0;
            if (schemeResult != null)
            {
                AddTotalScheme = schemeResult[0];
                subTotalScheme = schemeResult[1];
                schemeMoneyLocal = schemeResult[2];
            }

            // Own total: base power plus buff and scheme bonuses. Enemy total: base power minus
            // buff and scheme cuts.
            int totalWarLocal = totalWar + AddTotalWar + AddTotalScheme;
            int foeTotalWarLocal = foeTotalWar - subTotalWar - subTotalScheme;
            ControlBase<ContestCtrl>.GetIntance().InitWarData(idList, schemeId, schemeMoneyLocal, totalWarLocal, foeTotalWarLocal,totalCost);
            OnBtnClose();
        }
    }
}
