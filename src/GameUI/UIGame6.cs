/*
 * Runs a timed left-or-right tapping minigame. The start button lays out maxCount rows of cells,
 * each with an optional bug on the opposite side, and wires the Left and Right buttons to
 * clerkMove. clerkMove shifts every row down one step through OnDoMove and compares the pressed
 * side with the cell that was in the bottom band: a match hops the clerk and adds a point, while a
 * miss disables both buttons and drops the clerk. Update runs the 30 s countdown while isStart is
 * set and calls SetNodeEnd once time runs out or isGameOver is set. SetNodeEnd shows the score and
 * best score and fills the reward list, and destroying the dialog completes the task passed in
 * initData.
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
     * 斗气
     */
    public class UIGame6 : DlgBase
    {
        /// <summary>
        /// Remaining time in milliseconds. LoopTime subtracts deltaTime × 1000 from it every frame
        /// while the round runs.
        /// </summary>
        private double totalTime = 30 * 1000;

        /// <summary>
        /// Vertical gap between rows. Each step moves every cell and bug down by exactly this much.
        /// </summary>
        private int distanceY = 150;
        /// <summary>
        /// Only the sign of this offset ever changes. The sign decides which side of centre a new
        /// cell goes, and it carries over from row to row, so each row has a 50% chance to flip
        /// relative to the previous one.
        /// </summary>
        private int distanceX = 100;

        /// <summary>
        /// Offsets of the clerk from the view's centre: it stands at x = ±clerkX and y = clerkY,
        /// and hops 30 units above clerkY.
        /// </summary>
        private int clerkX = 100;
        private int clerkY = -25;

        /// <summary>
        /// Task completed in OnDestroy. It is set from initData in Start, and 0 or less skips
        /// completion.
        /// </summary>
        private int taskId = 0;

        private int score = 0;
        /// <summary>
        /// Filled in SetNodeShow from the duelView rect. heightTotal is the full height rounded up,
        /// and contentX and contentY are half the width and half the height rounded up.
        /// </summary>
        private int heightTotal = 0;
        private int contentY = 0;
        private int contentX = 0;
        /// <summary>
        /// isStart gates Update. isGameOver is only set when the fall tween in OnGameOver finishes,
        /// and the next LoopTime then ends the round.
        /// </summary>
        private bool isStart = false;
        private bool isGameOver = false;
        /// <summary>
        /// Number of rows. The same objects are recycled to the top instead of new ones being
        /// created.
        /// </summary>
        private int maxCount = 5;

        /// <summary>
        /// Side the clerk currently stands on. clerkMove uses it to choose between hopping across
        /// and hopping in place.
        /// </summary>
        private bool isLeft = true;

        public UnityEngine.UI.Text txtTime;
        public UnityEngine.UI.Text txtScore;
        public UnityEngine.GameObject content;
        public UnityEngine.GameObject duelCell;
        public UnityEngine.GameObject clerk;
        public CircularScrollView.UICircularScrollView listBagView;

        private List<UnityEngine.GameObject> duelList;
        private List<UnityEngine.GameObject> bugList;

        private UnityEngine.GameObject upperBox;
        /// <summary>
        /// Whether the cell found in the bottom band by the latest OnDoMove lies left of centre.
        /// clerkMove reads it right after OnDoMove sets it.
        /// </summary>
        private bool idUpperBoxLeft = false;

        /// <summary>
        /// Index of the cell to recycle to the top after the current step; it wraps from
        /// maxCount - 1 back to 0.
        /// </summary>
        private int index=0;

        /// <summary>
        /// Rewards shown by listBagView. It stays null until SetBagList runs at the end of a round.
        /// </summary>
        private List<TravelBagData> bagList;

        protected override void Awake()
        {


            // Both callbacks index into bagList, which SetBagList fills before ShowList is called.
            listBagView.Init(OnRefreshBag, OnClickBag);

            this.FindComp<Button>("nodeStart", "btnStart").onClick.AddListener(SetNodeStart);

            txtTime.text = "30:000";

            txtScore.text = score + "";

            Init();
        }


        protected override void Start()
        {


            // Unboxing initData to int throws if it is null or holds any other type.
            taskId = (int)this.initData;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Runs whenever the dialog is destroyed, whether or not a round was played.
            if (taskId > 0)
            {
                TaskCtrl.GetIntance().CompleteTask(taskId, 0);
            }
        }

        public override void OnBtnSide(){

        }

        protected override void Update()
        {
            // Before the start button is pressed, and after a round ends, the timer does not run.
            if (!isStart)
            {
                return;
            }

            LoopTime();
        }

        private void LoopTime()
        {
            // deltaTime is in seconds, hence the × 1000.
            totalTime -= UnityEngine.Time.deltaTime * 1000;
            if (totalTime <= 0 || isGameOver)
            {
                totalTime = 0;

                isStart = false;

                // isStart is cleared first, so SetNodeEnd runs once per round.
                SetNodeEnd();
            }
            // Whole seconds, then the remaining milliseconds. For example, totalTime 12345.6 gives
            // 12 and 345.6, displayed as "12:346" because the 000 format rounds to a whole number.
            double currentMinute = (int)(totalTime / 1000);

            double currentSecond = totalTime - (currentMinute * 1000);

            txtTime.text = currentMinute + ":" + string.Format("{0:000}", currentSecond); 
        }

        private void Init()
        {
            FindObj("nodeStart").SetActive(true);

            FindObj("nodeShow").SetActive(false);
        }

        private void SetNodeStart()
        {
            // isStart is set before the rows are built, so the countdown begins on the next frame.
            isStart = true;

            SetNodeShow();

            OnClick();
        }

        private void SetNodeShow()
        {
            FindObj("nodeStart").SetActive(false);

            FindObj("nodeShow").SetActive(true);
            // The view must be active before its rect is read, which is why nodeShow is switched
            // on first.
            heightTotal = Mathf.CeilToInt(FindObj("nodeShow", "duelView").GetComponent<RectTransform>().rect.height);
            UnityEngine.GameObject contentView = FindObj("nodeShow", "duelView");
            contentX = Mathf.CeilToInt(contentView.GetComponent<RectTransform>().rect.width / 2);
            contentY = Mathf.CeilToInt(contentView.GetComponent<RectTransform>().rect.height / 2);

            duelList = new List<UnityEngine.GameObject>();
            bugList = new List<UnityEngine.GameObject>();

            for (int i = 0; i < maxCount; i++)
            {
                float randomLeft = UnityEngine.Random.Range(0f, 1f);

                UnityEngine.GameObject duel = this.randomCreate();

                UnityEngine.GameObject bug = this.randomCreateBug();

                // A 50% flip of the shared offset sign picks this row's side.
                if (randomLeft > 0.5f)
                {
                    distanceX = distanceX * -1;
                }

                // Row i sits at y = i × distanceY − heightTotal/2 − contentY, so row 0 is lowest
                // and each later row is one gap higher.
                duel.transform.localPosition = new Vector3(distanceX + contentX, i * distanceY - heightTotal / 2 - contentY,0);
               

                int distanceBugX = distanceX * -1;

                // The bug goes to the side opposite the cell half the time. Otherwise it is parked
                // at x = −1000 in the same row.
                if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                {
                    bug.transform.localPosition = new Vector3(distanceBugX + contentX, i * distanceY - heightTotal / 2 - contentY, 0);
                }
                else
                {
                    bug.transform.localPosition = new Vector3(-1000, i * distanceY - heightTotal / 2 - contentY, 0);
                }

                bugList.Add(bug);

                // The clerk starts on the same side as row 1's cell.
                if (i == 1)
                {
                    

                    if (distanceX < 0)
                    {
                        clerk.transform.localPosition = new Vector3(-clerkX, clerkY);
                        isLeft = true;
                    }
                    else
                    {
                        clerk.transform.localPosition = new Vector3(clerkX, clerkY);
                        isLeft = false;
                    }
                }
                
                duelList.Add(duel);
            }
        }

        private void SetNodeEnd()
        {

            // The reward config is looked up with the final score, so this must run after play
            // stops.
            SetBagList();

            FindObj("nodeShow").SetActive(false);

            UnityEngine.GameObject nodeStart = FindObj("nodeStart");

            nodeStart.SetActive(true);

            FindObj(nodeStart, "center", "log").transform.localPosition = new Vector3(0, -150, 0);

            FindObj(nodeStart, "btnStart").SetActive(false);

            UnityEngine.GameObject nodeEnd = FindObj("nodeEnd");

            nodeEnd.SetActive(true);

            UnityEngine.GameObject score = FindObj(nodeEnd, "score");

            Text txtScore = this.FindComp<Text>(score, "txtScore");
            Text txtHeightScore = this.FindComp<Text>(score, "txtHeightScore");

            txtScore.text = this.score + "";


            // The stored best for MatchType.DUEL is only overwritten when this round's score is
            // strictly higher.
            int heightScore = ContestCtrl.GetIntance().GetPickHeightScore(MatchType.DUEL);
            if (this.score>heightScore)
            {
                ContestCtrl.GetIntance().SetPickHeightScore(this.score, MatchType.DUEL);
                heightScore = this.score;
            }
            txtHeightScore.text = heightScore+"";

            // A listener is added every time SetNodeEnd runs, and the button closes the dialog.
            this.FindComp<Button>("nodeEnd", "btnEnd").onClick.AddListener(() => {

                this.OnBtnClose();
            });
        }

        private UnityEngine.GameObject randomCreate()
        {
            UnityEngine.GameObject ele = Object.Instantiate(duelCell);

            // The integer Range excludes its upper bound, so pos is 1 or 2. Sprite _0 is reserved
            // for bugs.
            int pos = UnityEngine.Random.Range(1, 3);

            Image img = this.FindComp<Image>(ele);

            img.sprite = TextrueManager.getInstance().LoadBundleSprite("mainlayer.ui", "UIGame6-DuoQi_" + pos);

            ele.transform.SetParent(content.transform);

            ele.transform.localScale = Vector3.one;

            ele.name = "duelTip";

            return ele;
        }

        private UnityEngine.GameObject randomCreateBug()
        {
            UnityEngine.GameObject ele = Object.Instantiate(duelCell);

           

            Image img = this.FindComp<Image>(ele);

            img.sprite = TextrueManager.getInstance().LoadBundleSprite("mainlayer.ui", "UIGame6-DuoQi_0");

            ele.transform.SetParent(content.transform);

            ele.transform.localScale = Vector3.one;

            ele.name = "bugTip";

            return ele;
        }


        private void clerkMove(int pos)
        {
            // Rows move, and idUpperBoxLeft is refreshed, before the press is judged. A wrong
            // press therefore still shifts the rows.
            OnDoMove();

            Sequence appleSequence = DOTween.Sequence();
            switch (pos)
            {
                // Case 1 comes from btnLeft and succeeds only if the judged cell was on the left.
                // Case 2, from btnRight, is the mirror image.
                case 1:
                    if (idUpperBoxLeft)
                    {
                        if (!isLeft)
                        {
                            // When switching sides, the clerk hops through the centre 30 units up
                            // and then lands at the other side. Each segment takes 0.05 s.
                            appleSequence.Append(clerk.transform.DOLocalMove(new Vector3(0, clerkY + 30), 0.05f));
                            appleSequence.Append(clerk.transform.DOLocalMove(new Vector3(-clerkX, clerkY), 0.05f));
                        }
                        else
                        {
                            // On the same side, the clerk only bounces up 30 and back down.
                            appleSequence.Append(clerk.transform.DOLocalMoveY(clerkY + 30, 0.05f));
                            appleSequence.Append(clerk.transform.DOLocalMoveY(clerkY, 0.05f));
                        }
                        isLeft = idUpperBoxLeft;

                        this.AddScore();
                    } else {
                        // Disabling both buttons stops further presses while OnGameOver's fall
                        // tween plays out.
                        GameObject btn = this.FindObj("nodeShow", "btnMove");
                        this.FindComp<UnityEngine.UI.Button>(btn, "btnLeft").enabled = false;
                        this.FindComp<UnityEngine.UI.Button>(btn, "btnRight").enabled = false;
                        this.OnGameOver();
                    }
                    break;
                case 2:
                    if (!idUpperBoxLeft)
                    {
                        if (isLeft)
                        {
                            appleSequence.Append(clerk.transform.DOLocalMove(new Vector3(0, clerkY + 30), 0.05f));
                            appleSequence.Append(clerk.transform.DOLocalMove(new Vector3(clerkX, clerkY), 0.05f));
                        }
                        else
                        {
                            appleSequence.Append(clerk.transform.DOLocalMoveY(clerkY + 30, 0.05f));
                            appleSequence.Append(clerk.transform.DOLocalMoveY(clerkY, 0.05f));
                        }
                        isLeft = idUpperBoxLeft;

                        this.AddScore();
                    }else {
                        GameObject btn = this.FindObj("nodeShow", "btnMove");
                        this.FindComp<UnityEngine.UI.Button>(btn, "btnLeft").enabled = false;
                        this.FindComp<UnityEngine.UI.Button>(btn, "btnRight").enabled = false;
                        this.OnGameOver();
                    }
                    break;
            }
           
           
        }

        private void OnDoMove()
        {
            for (int i=0;i< maxCount;i++)
            {
                // Completing running tweens first means the positions read below are final row
                // positions, not mid-slide values.
                bugList[i].transform.DOComplete();
                duelList[i].transform.DOComplete();
                // The band from −contentY up to −contentY + 100 holds the cell judged for this
                // press, and its x relative to centre gives the side.
                if (duelList[i].transform.localPosition.y <= -contentY + 100 && duelList[i].transform.localPosition.y >= -contentY)
                {
                    idUpperBoxLeft = (duelList[i].transform.localPosition.x- contentX) < 0;
                }
                // All bugs and cells slide down one row over 0.1 s. Presses that come faster than
                // this finish the previous step first.
                bugList[i].transform.DOLocalMoveY((bugList[i].transform.localPosition.y - distanceY), 0.1f);
                // A copy of the loop variable is captured, so each callback sees its own cell
                // index.
                int tempIndex = i;
                duelList[i].transform.DOLocalMoveY(duelList[i].transform.localPosition.y - distanceY, 0.1f).OnComplete(()=> {

                    


                    // This compares against the field as it is when the tween finishes. By then
                    // the lines after this loop have already advanced index.
                    if (tempIndex == index)
                    {
                        float randomLeft = UnityEngine.Random.Range(0f, 1f);
                        UnityEngine.GameObject ele = duelList[index];
                        if (randomLeft > 0.5f)
                        {
                            distanceX = distanceX * -1;
                        }
                        // The recycled cell goes to y = distanceY × (maxCount − 1) − heightTotal
                        // with a fresh side and sprite. This equals row maxCount−1's starting y
                        // when heightTotal/2 + contentY equals heightTotal.
                        ele.transform.localPosition = new Vector3(distanceX + contentX, distanceY * (maxCount - 1) - heightTotal);
                        int pos = UnityEngine.Random.Range(1, 3);
                        Image img = this.FindComp<Image>(ele);
                        img.sprite = TextrueManager.getInstance().LoadBundleSprite("mainlayer.ui", "UIGame6-DuoQi_" + pos);


                        UnityEngine.GameObject bug = bugList[index];
                        int distanceBugX = distanceX * -1;

                        // The bug gets the same 50% choice as in SetNodeShow: the side opposite
                        // the cell, or parked at x = −1000.
                        if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                        {
                            bug.transform.localPosition = new Vector3(distanceBugX + contentX, distanceY * (maxCount - 1) - heightTotal);
                        }
                        else
                        {
                            bug.transform.localPosition = new Vector3(-1000, distanceY * (maxCount - 1) - heightTotal);
                        }
                    }
                });
 
            }


            index++; 

            // index wraps, for example 4 → 5 → 0 with maxCount 5.
            if (index == maxCount)
            {
                index = 0;
            }
        }

        private void OnClick()
        {
            GameObject btn = this.FindObj("nodeShow", "btnMove");
            Button btnLeft = this.FindComp<UnityEngine.UI.Button>(btn, "btnLeft");
            Button btnRight = this.FindComp<UnityEngine.UI.Button>(btn, "btnRight");

            // Clearing listeners first keeps repeated calls from stacking extra clerkMove
            // handlers.
            btnLeft.onClick.RemoveAllListeners();
            btnRight.onClick.RemoveAllListeners();

            btnLeft.onClick.AddListener(() => {

                this.clerkMove(1);
            });


            btnRight.onClick.AddListener(() => {

                this.clerkMove(2);
            });
        }

        private void AddScore()
        {
            score = score+1;

            txtScore.text = score + "";
        }

        void OnGameOver()
        {
            // The clerk falls to 100 below the view's bottom edge over 0.7 s. isGameOver is only
            // set when that finishes.
            clerk.transform.DOLocalMoveY((-contentY-100), 0.7f).SetEase(Ease.Linear).OnComplete(()=> {

                isGameOver = true;
            });
        }

        private void OnRefreshBag(GameObject cell, int index)
        {
            ContestCtrl.GetIntance().RefreshBag(cell, index, bagList);
        }

        private void OnClickBag(GameObject cell, int index)
        {
            ContestCtrl.GetIntance().OnClickBag(cell, index, bagList);
        }

        private void SetBagList()
        {
            GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.SUCESS);
            int buffId = 0;

            RewardData rData = new RewardData();

            bagList = new List<TravelBagData>();
            // Each reward_list entry is read as [max score, min score, buff id, count], and the
            // first entry whose inclusive range contains the score wins. For example, [10, 5, 201,
            // 2] with score 7 gives buff 201, count 2. If no entry matches, buffId stays 0 and
            // recordCount stays 1.
            LitJson.JsonData config = GameDataConfig.getConfigData("data_travel_game2", 3)["reward_list"];

            int count = 0;

            int recordCount = 1;

            for (int i = 0; i < config.Count; i++)
            {
                LitJson.JsonData input = config[i];

                count++;

                if (score<=(int)input[0] && score>=(int)input[1])
                {
                    buffId = (int)input[2];
                    recordCount = (int)input[3];

                    break;
                }
            }

            // Each returned row is read as [type, id, count] and copied into a TravelBagData.
            List<int[]> list = TravelCtrl.GetIntance().AddBag(buffId, recordCount);

            for (int i=0;i< list.Count;i++)
            {
                TravelBagData data = new TravelBagData();
                data.id = list[i][1];
                data.type = list[i][0];
                data.count = list[i][2];

                bagList.Add(data);
            }

            listBagView.ShowList(bagList.Count);
        }

    }
}
