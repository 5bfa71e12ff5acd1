/*
 * Runs a timed ten-question quiz whose score decides a travel reward. Awake draws ten distinct
 * question ids from the item_bank table. The start button fades the intro, starts a 50-second
 * overall clock (LoopTime, driven by Update) and builds the first question. Each question lives in
 * a pooled node queued in bankQue, gets a 9-second countdown from InvokeRepeating, and ends on a
 * click (OnBtnAnswer) or a timeout (OnTimeOver). Both go through NextAnimation, which fades the
 * old node back to the pool and builds the next one. When the clock ends or every question is
 * used, the end panel shows the score, and CompleteGame turns it into a ranked reward popup.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIGame5 : DlgBase
    {
        private int taskId;
        public Text txtTime;
        public Text txtScore;

        /// <summary>
        /// Overall time left in milliseconds.
        /// </summary>
        private double totalTime = 50000;
        /// <summary>
        /// Seconds left on the current question; it is reset to 9 for each question and counted
        /// down by Timer.
        /// </summary>
        private int answerTime = 9;
        private int score;
        /// <summary>
        /// Index into questionIdArr of the current question, counting down from 9 to 0. It drops to
        /// -1 after the tenth question, which ends the game.
        /// </summary>
        private int remainder = 9;
        private int questionCount = 10;
        /// <summary>
        /// Number of answer options; it is also the option key that holds the correct answer
        /// (key4).
        /// </summary>
        private int maxLenght = 4;

        private bool isStart;

        //题库顺序，防重复
        private int[] questionIdArr;

        /// <summary>
        /// Question nodes on screen, oldest first; NextAnimation removes and recycles them.
        /// </summary>
        private Queue<GameObject> bankQue = new Queue<GameObject>();

        /// <summary>
        /// Button of the current question that holds the correct answer, set in SetNodeQuestion and
        /// marked on answer or timeout.
        /// </summary>
        private GameObject right;

        protected override void Awake()
        {
            FindComp<Button>("nodeStart", "btnStart").onClick.AddListener(OnBtnStart);
            txtScore.text = score.ToString();
            // Matches the starting totalTime of 50000 ms.
            txtTime.text = "50:000";

            //初始化
            Init();
            //题库的随机题目id
            randomQuestionIdArr();
        }


        protected override void Start()
        {
            taskId = (int)initData;
        }

        protected override void Update()
        {
            if (!isStart)
            {
                return;
            }
            LoopTime();
        }

        protected override void OnDestroy()
        {
            // Returns pooled question nodes. Whenever a task id was given, the task is reported
            // complete with 0, regardless of score.
            GameMgr.GamePoolManger.GetIntance().ClearObject("talentTip");
            base.OnDestroy();
            if (taskId > 0)
            {
                Control.ControlBase<Control.TaskCtrl>.GetIntance().CompleteTask(taskId, 0);
            }
        }

        public override void OnBtnSide()
        {
        }

        private void LoopTime()
        {
            totalTime -= Time.deltaTime * 1000;
            // Clearing isStart stops Update from calling this again, so the end panel is scheduled
            // only once, 500 ms later.
            if (totalTime <= 0 || remainder < 0)
            {
                totalTime = 0;
                isStart = false;
                GTimer.GetIntance().AddTimeTask(() =>
                 {
                     SetNodeEnd();
                 }, 500, PETimeUnit.Millisecond);
            }
            int t = (int)(totalTime / 1000);
            // e.g. 12345 ms shows as 12:345.
            txtTime.text = t + ":" + System.String.Format("{0:000}", totalTime - t * 1000);
        }

        //初始化
        void Init()
        {
            FindObj("nodeStart").SetActive(true);
            FindObj("nodeChange").SetActive(false);
            FindObj("nodeEnd").SetActive(false);
        }

        //开始
        void OnBtnStart()
        {
            //OnBtnStart:开始 -> nodeStart消失 ->初始化处理 -> 第一个题目
            //->OnBtnAnswer选择 -> nodeChange小时 -> nodeQuestion小时 -> nodeAnswer消失 -> nodeChange出现 -> 第二个题目出现 -> nodeAnswer显示

            GameObject nodeStart = FindObj("nodeStart");
            Button btnStart = FindComp<Button>(nodeStart, "btnStart");
            // Disabled at once so a second click during the fade cannot start the game again.
            btnStart.interactable = false;
            // The intro fades over 0.5 s while the first question is already built beneath it; the
            // question area appears when the fade ends.
            nodeStart.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                nodeStart.SetActive(false);
                FindObj("nodeChange").SetActive(true);
                FindObj("lower", "bgScore").SetActive(true);
            });

            //开始游戏
            isStart = true;

            //修改当前状态
            SetNodeQuestion();
        }

        void SetNodeQuestion()
        {
            answerTime = 9;

            // First tick after one second, then every second. NextAnimation cancels it before the
            // next question restarts it, so only one countdown runs.
            InvokeRepeating("Timer", 1, 1);

            GameObject nodeChange = FindObj("nodeChange");
            GameObject orginNode = FindObj("nodeQuestion");

            // Takes a node from the talentTip pool, modelled on nodeQuestion. Scale, position and
            // alpha are reset because recycled nodes were faded to zero.
            GameObject questionGo = GameMgr.GamePoolManger.GetIntance().getObject("talentTip", orginNode);
            questionGo.transform.SetParent(nodeChange.transform);
            questionGo.transform.localScale = Vector3.one;
            questionGo.transform.localPosition = Vector3.zero;
            questionGo.GetComponent<CanvasGroup>().alpha = 1;
            // Renamed so Timer can find it by the path nodeChange/nodeQuestion.
            questionGo.name = "nodeQuestion";
            bankQue.Enqueue(questionGo);


            //题库解析
            GameObject answerGo = FindObj(questionGo, "answer");
            // Clicks are re-enabled here because Timer blocks them when a question times out.
            answerGo.transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

            Text txtQuestion = FindComp<Text>(questionGo, "txtQuestion");
            Text txtRemainder = FindComp<Text>(questionGo, "remainder", "txt");
            Text txtRemainderTime = FindComp<Text>(questionGo, "remainderTime", "txt");

            // Questions are taken from the end of questionIdArr: index 9 first, index 0 last.
            int tempId = questionIdArr[remainder];
            Dictionary<string, JsonData> questionInfo = GameMgr.GameDataConfig.getConfigData("item_bank", tempId);
            txtQuestion.text = (string)questionInfo["desc"]; //提问
            txtRemainder.text = "剩余题目数量：" + remainder;
            txtRemainderTime.text = "剩余时间：" + answerTime + "s";

            //随机选项显示
            //1.随机打乱1-4的数 数组
            int[] insert = randomKey();

            //找到选中答案的gameobject
            for (int i = 0; i < maxLenght; i++)
            {
                if (insert[i] == maxLenght)
                {
                    right = FindObj(answerGo, "btnAnswer" + i);
                }
            }

            int limit = 0;

            //将选项一一对应
            for (int i = 0; i < maxLenght; i++)
            {
                // A fresh local each iteration, so each listener keeps its own key.
                int tempInsert = insert[i];//1-4

                Button btnAnswer = FindComp<Button>(answerGo, "btnAnswer" + i);
                Text txtAnswer = FindComp<Text>(btnAnswer.gameObject, "txt");
                string content = (string)questionInfo["key" + tempInsert];

                if (content.Length > limit)
                {
                    limit = content.Length;
                }

                txtAnswer.text = content;

                // Pooled buttons keep listeners from earlier questions, so they are cleared before
                // the new one is added.
                btnAnswer.onClick.RemoveAllListeners();
                //清除正误图片
                FindObj(btnAnswer.gameObject, "txt", "imgClick").SetActive(false);
                FindObj(btnAnswer.gameObject, "txt", "imgRight").SetActive(false);

                Text txt = FindComp<Text>(btnAnswer.gameObject, "txt", "txt");

                if (i == 0)
                {
                    txt.text = "A、";
                }
                else if (i == 1)
                {
                    txt.text = "B、";
                }
                else if (i == 2)
                {
                    txt.text = "C、";
                }
                else if (i == 3)
                {
                    txt.text = "D、";
                }

                // right is read from the field when the button is clicked, which by then holds
                // this question's correct button.
                btnAnswer.onClick.AddListener(() => { OnBtnAnswer(tempInsert, btnAnswer.gameObject, right); });

            }

            // btn is hidden while a question is open and shown again once it is answered.
            FindObj("btn").SetActive(false);

            // If any option has 5 or more characters, the buttons stack in one column at y -25,
            // -75, -125 and -175; otherwise they form a two-by-two grid.
            if (limit >= 5)
            {
                for (int i = 0; i < maxLenght; i++)
                {
                    GameObject btn = FindObj(answerGo, "btnAnswer" + i);
                    btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -25f + i * (-50));
                }
                return;
            }

            //设置选项位置
            for (int i = 0; i < maxLenght; i++)
            {
                GameObject btn = FindObj(answerGo, "btnAnswer" + i);

                if (i == 0)
                {
                    btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -25);
                }
                else if (i == 1)
                {
                    btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(190, -25);
                }
                else if (i == 2)
                {
                    btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -125);
                }
                else if (i == 3)
                {
                    btn.GetComponent<RectTransform>().anchoredPosition = new Vector2(190, -125);
                }
            }
        }

        void SetNodeEnd()
        {
            FindObj("nodeChange").SetActive(false);
            GameObject nodeEnd = FindObj("nodeEnd");
            nodeEnd.SetActive(true);

            Text txtScore = FindComp<Text>(nodeEnd, "txtScore");
            Button btnEnd = FindComp<Button>(nodeEnd, "btnEnd");
            txtScore.text = score.ToString();

            btnEnd.onClick.AddListener(CompleteGame);
        }

        void NextAnimation()
        {
            // Stops the per-question countdown so it cannot fire a timeout on the question being
            // removed.
            CancelInvoke("Timer");
            // After the last question nothing is recycled; the last node stays until SetNodeEnd
            // hides nodeChange.
            if (remainder < 0)
            {
                return;
            }

            //延迟显示下一题目
            GTimer.GetIntance().AddTimeTask(() =>
            {
                //队列中的问题，依次消失
                if (bankQue.Count > 0)
                {
                    GameObject go = bankQue.Dequeue();
                    CanvasGroup cg = go.GetComponent<CanvasGroup>();
                    cg.alpha = 1;
                    cg.DOFade(0f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
                    {
                        GameMgr.GamePoolManger.GetIntance().RecoverObject("talentTip", go);
                        SetNodeQuestion();
                    });

                }
            }, 500, PETimeUnit.Millisecond);
        }

        //从总体肉取出不重复的数
        private int[] randomKey()
        {
            // Each of the four positions is swapped with a random position (integer Range 0 to 3),
            // so the result is always some order of 1, 2, 3 and 4.
            int[] tempArr = new int[4] { 1, 2, 3, 4 };

            for (int i = 0; i < maxLenght; i++)
            {
                int idx = UnityEngine.Random.Range(0, maxLenght);
                int data = tempArr[i];
                tempArr[i] = tempArr[idx];
                tempArr[idx] = data;
            }
            return tempArr;
        }

        //随机题目
        private void randomQuestionIdArr()
        {
            // Draws without replacement: after a pick, the last live id fills the picked slot and
            // the live range shrinks. With ids [5, 7, 9, 11], picking index 1 takes 7 and leaves
            // [5, 11, 9]. The table must hold at least questionCount entries.
            Dictionary<int, Dictionary<string, JsonData>> total = GameMgr.GameDataConfig.getConfig("item_bank");
            int totalCount = total.Count;
            //最终题库id
            questionIdArr = new int[questionCount];

            //题库内所有ID
            int[] idArr = new int[totalCount];
            int i = 0;
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> kv in total)
            {
                idArr[i] = kv.Key;
                i++;
            }
            //取题
            for (int j = 0; j < questionCount; j++)
            {
                int tempIndex = UnityEngine.Random.Range(0, totalCount);
                questionIdArr[j] = idArr[tempIndex];

                //用末尾元素填补已取位置
                idArr[tempIndex] = idArr[totalCount - 1];
                totalCount--;
            }
        }

        //停止时间继续下一题
        void OnBtnAnswer(int key, GameObject clickAnswer, GameObject right)
        {
            FindObj("btn").SetActive(true);
            // LoopTime and NextAnimation read this count to decide whether another question
            // follows.
            remainder--;
            FindObj(clickAnswer, "txt", "imgClick").SetActive(true);
            FindObj(right, "txt", "imgRight").SetActive(true);

            // Only key 4 is correct, worth 10 points, so ten questions give at most 100.
            if (key == maxLenght)
            {
                score += 10;
                txtScore.text = score.ToString();
            }
            NextAnimation();
        }

        void OnTimeOver()
        {
            // A timeout uses up the question with no points and reveals the correct answer.
            remainder--;
            FindObj(right, "txt", "imgRight").SetActive(true);
            NextAnimation();
        }

        void Timer()
        {
            answerTime--;
            GameObject node = FindObj("nodeChange", "nodeQuestion");
            // At zero, clicks are blocked so a late click cannot score; the label then shows 0s.
            if (answerTime <= 0)
            {
                GameObject answerGo = FindObj(node, "answer");
                answerGo.transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
                OnTimeOver();
            }
            Text txtRemainderTime = FindComp<Text>(node, "remainderTime", "txt");
            txtRemainderTime.text = "剩余时间：" + answerTime + "s";
        }

        void CompleteGame()
        {
            GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.SUCESS);
            int itemid = 0;
            RewardData rd = new RewardData();
            List<Control.TravelBagData> travelBagList = new List<Control.TravelBagData>();
            // Each entry is [highest score, lowest score, item id, bag slots]. rank is the 1-based
            // position of the first entry whose range holds the score: with entries for 100–80 and
            // 79–60, a score of 70 gives rank 2. If none matches, rank ends as the entry count,
            // with item id 0 and 1 slot.
            JsonData rewardList = GameMgr.GameDataConfig.getConfigData("data_travel_game2", 2)["reward_list"];
            int rank = 0;
            //获取排名格子数
            int lattice = 1;
            for (int i = 0; i < rewardList.Count; i++)
            {
                JsonData info = rewardList[i];
                rank++;
                if (score <= (int)info[0] && score >= (int)info[1])
                {
                    itemid = (int)info[2];
                    lattice = (int)info[3];
                    break;
                }
            }

            // AddBag returns entries laid out as [type, id, count].
            List<int[]> rewardInfoList = Control.ControlBase<Control.TravelCtrl>.GetIntance().AddBag(itemid, lattice);

            for (int i = 0; i < rewardInfoList.Count; i++)
            {
                Control.TravelBagData tbd = new Control.TravelBagData();
                tbd.id = rewardInfoList[i][1];
                tbd.type = rewardInfoList[i][0];
                tbd.count = rewardInfoList[i][2];
                travelBagList.Add(tbd);
            }

            string rankText = "";
            // Only the top three ranks count as a win.
            if (rank <= 3 && rank > 0)
            {
                rankText = "恭喜获得了文采大赛第" + rank + "名！\n请收下比赛的奖励";
                rd.win = true;
            }
            else
            {
                rankText = "很遗憾，游历团队没有拿到名次，但获得了一个安慰奖。";
                rd.win = false;
            }
            //获取最大的得分
            int maxScore = Control.ControlBase<Control.ContestCtrl>.GetIntance().GetPickHeightScore(Control.MatchType.TALENT);
            if (score > maxScore)
            {
                Control.ControlBase<Control.ContestCtrl>.GetIntance().SetPickHeightScore(score, Control.MatchType.TALENT);
                maxScore = score;
            }
            rd.center = rankText;
            rd.score = score;
            rd.heightScore = maxScore;
            // The quiz dialog closes through the popup's forward action.
            rd.forwardObj += OnBtnClose;
            rd.bagList = travelBagList;
            UIMgr.PopupUI("UITipFightReward", rd);
        }
    }
}
