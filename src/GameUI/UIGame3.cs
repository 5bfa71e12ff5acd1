/*
 * Runs a dice "big or small" betting game paid in travel coins from TravelCtrl. Each round goes
 * start, stake choice, big or small choice, a two-second roll of three dice, then the result; the
 * three stakes come from data_travel_game3 for the player's game level. A correct guess adds the
 * stake and a wrong one removes it. Choice-panel listeners are wired only on the first round,
 * tracked by playTimes. The coin display follows TRAVEL_MONRY_UPDATE, and closing the game
 * completes the task whose id came in as initData when that id is positive.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Control;
using System;
using GameBase;
using GameMgr;
using GameUI.Comp;

namespace GameUI
{
    public class UIGame3 : DlgBase
    {
        public Button btnStart;
        public Button btnExist;
        public Button btnRule;
        public Button btnAgin;
        public GameObject nodeNumMy;
        public GameObject nodeMoneySelect;
        public GameObject nodeNumSelect;
        public Text txtResult;
        public GameObject nodeResult;

        List<int> listNumMy;

        List<int> moneyList;
        int selectMoney;
        int selectNum;
        bool bStart;
        /// <summary>
        /// Rounds played; while it is 0 the choice panels still need their button listeners.
        /// </summary>
        int playTimes;
        int gameLv;
        private int taskId;

        /// <summary>
        /// Last shown coin count; -1 means nothing has been shown yet, so the first update plays no
        /// change animation.
        /// </summary>
        private int preCion = -1;

        protected override void Awake()
        {
            btnStart.gameObject.SetActive(true);
            nodeNumSelect.SetActive(false);
            nodeMoneySelect.SetActive(false);
            nodeResult.SetActive(false);
            // Play-again and start both open the stake choice.
            btnAgin.onClick.AddListener(OnBtnStart);
            btnExist.onClick.AddListener(OnBtnClose);
            btnStart.onClick.AddListener(OnBtnStart);
            txtResult.text = "";
            EventCenter.On(EventType.TRAVEL_MONRY_UPDATE, UpdateCion);
        }

        protected override void Start()
        {
            taskId = (int)initData;
            gameLv = PlayerCtrl.GetIntance().GetGameLv();
            UpdateCion();
        }

        public override void OnBtnSide()
        {
        }

        protected override void OnDestroy()
        {
            EventCenter.Off(EventType.TRAVEL_MONRY_UPDATE, UpdateCion);
            base.OnDestroy();
            // Completes the task only when Start read a positive id from initData.
            if (taskId > 0)
            {
                TaskCtrl.GetIntance().CompleteTask(taskId, 0);
            }
        }

        void UpdateCion()
        {
            int cion = Control.TravelCtrl.GetIntance().GetTravelCion();
            GameObject nodeCion = FindObj("nodeMoney");
            Text txtValue = FindComp<Text>(nodeCion, "txtValue");
            txtValue.text = cion.ToString();
            // Example: going from 100 to 130 animates +30.
            if (preCion >= 0 && preCion != cion)
            {
                NodeNumAni.ShowNumAni(txtValue.gameObject, cion - preCion);
            }
            preCion = cion;
        }

        void OnBtnStart()
        {
            ShowMoneySelect();
            btnStart.gameObject.SetActive(false);
            btnRule.gameObject.SetActive(false);
            nodeResult.SetActive(false);
            txtResult.text = "";
        }

        void ShowMoneySelect()
        {
            nodeMoneySelect.SetActive(true);
            // Listeners are added only while playTimes is 0. AddListener adds duplicates, so
            // wiring them every round would fire the handler several times per click.
            if (playTimes == 0)
            {
                Dictionary<string, JsonData> dicConfig = GetConfigData(ConfigType.data_travel_game3, gameLv);
                for (int i = 1; i <= 3; i++)
                {
                    Button btn = FindComp<Button>(nodeMoneySelect, "Panel", "btn" + i);
                    // Copied into a loop-local variable so each lambda captures its own amount
                    // rather than the shared loop variable i.
                    int money = (int)dicConfig["count_list"][i - 1];
                    FindComp<Text>(btn.gameObject, "Text").text = money.ToString();
                    btn.onClick.AddListener(() =>
                    {
                        OnBtnSelectMoney(money);
                    });
                }
                Button btnExit = FindComp<Button>(nodeMoneySelect, "Panel", "btn4");
                FindComp<Text>(btnExit.gameObject, "Text").text = "没钱，不玩了";
                btnExit.onClick.AddListener(OnBtnClose);
            }
            // Pops the panel in from scale 0 with an overshooting ease.
            nodeMoneySelect.transform.localScale = Vector3.zero;
            nodeMoneySelect.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }

        void OnBtnSelectMoney(int money)
        {
            int cion = Control.TravelCtrl.GetIntance().GetTravelCion();
            // A stake above current coins is refused and the panel stays open.
            if (money > cion)
            {
                EventCenter.Send(EventType.UI_TIP, "盘缠不足，请重新选择");
                return;
            }
            selectMoney = money;
            nodeMoneySelect.SetActive(false);
            ShowNumSelect();
        }

        void ShowNumSelect()
        {
            nodeNumSelect.SetActive(true);
            if (playTimes == 0)
            {
                for (int i = 1; i <= 2; i++)
                {
                    Button btn = FindComp<Button>(nodeNumSelect, "Panel", "btn" + i);
                    if (i == 1)
                    {
                        FindComp<Text>(btn.gameObject, "Text").text = "小";
                    }
                    else
                    {
                        FindComp<Text>(btn.gameObject, "Text").text = "大";
                    }
                    // Same per-iteration copy as the stakes: 1 means small and 2 means big,
                    // matching curNum in CompleteGame.
                    int num = i;
                    btn.onClick.AddListener(() =>
                    {
                        OnBtnSelectNum(num);
                    });
                }
            }
            nodeNumSelect.transform.localScale = Vector3.zero;
            nodeNumSelect.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }

        void OnBtnSelectNum(int num)
        {
            selectNum = num;
            nodeNumSelect.SetActive(false);
            RandomNumMy();
            // Counted after the first round's listeners have been attached, so later rounds skip
            // the wiring.
            playTimes++;
        }

        void RandomNumMy()
        {
            listNumMy = new List<int>();
            RandomNum(4, nodeNumMy, listNumMy);
        }

        void RandomNum(int index, GameObject nodeNum, List<int> numList)
        {
            // Each roll refills the list from empty; the dice show their spinning animation until
            // the timer fires.
            numList.Clear();
            GameObject node1 = FindObj(nodeNum, "imgNum1");
            Image imgNum1 = FindComp<Image>(node1, "imgNum");
            imgNum1.gameObject.SetActive(false);
            GameObject ani1 = FindObj(node1, "aniNum");
            ani1.gameObject.SetActive(true);
            GameObject node2 = FindObj(nodeNum, "imgNum2");
            Image imgNum2 = FindComp<Image>(node2, "imgNum");
            imgNum2.gameObject.SetActive(false);
            GameObject ani2 = FindObj(node2, "aniNum");
            ani2.gameObject.SetActive(true);
            GameObject node3 = FindObj(nodeNum, "imgNum3");
            Image imgNum3 = FindComp<Image>(node3, "imgNum");
            imgNum3.gameObject.SetActive(false);
            GameObject ani3 = FindObj(node3, "aniNum");
            ani3.gameObject.SetActive(true);

            // After 2000 ms, a single timer run reveals all three dice and then settles the round.
            // Each die is 1 to 6 because integer Random.Range excludes 7.
            GTimer.GetIntance().AddTimeTask(() =>
            {
                imgNum1.gameObject.SetActive(true);
                ani1.SetActive(false);
                int num = UnityEngine.Random.Range(1, 7);
                imgNum1.sprite = GetUISpr("UIEffect-shaizi-num" + num);
                numList.Add(num);

                imgNum2.gameObject.SetActive(true);
                ani2.SetActive(false);
                num = UnityEngine.Random.Range(1, 7);
                imgNum2.sprite = GetUISpr("UIEffect-shaizi-num" + num);
                numList.Add(num);

                imgNum3.gameObject.SetActive(true);
                ani3.SetActive(false);
                num = UnityEngine.Random.Range(1, 7);
                imgNum3.sprite = GetUISpr("UIEffect-shaizi-num" + num);
                numList.Add(num);
                CompleteGame();
            }, 2000, PETimeUnit.Millisecond, 1);
        }

        void CompleteGame()
        {
            int bigNum = 0;
            // Two or more dice above 3 count as big: 5, 2, 6 has two and is big, while 4, 1, 2 has
            // one and is small.
            for (int i = 0; i < listNumMy.Count; i++)
            {
                if (listNumMy[i] > 3)
                {
                    bigNum += 1;
                }
            }
            int curNum = 1;
            if (bigNum >= 2)
            {
                curNum = 2;
                txtResult.text = "大";
            }
            else
            {
                curNum = 1;
                txtResult.text = "小";
            }
            txtResult.transform.localScale = Vector3.zero;
            // The round is settled only after this 1-second tween finishes.
            txtResult.transform.DOScale(1f, 1f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                ShowResult(curNum == selectNum);
            });
        }

        void ShowResult(bool b)
        {
            nodeResult.transform.localScale = Vector3.zero;
            nodeResult.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            nodeResult.SetActive(true);
            Text txtAdd = FindComp<Text>(nodeResult, "nodeAdd", "txtValue");
            // This local is the message text inside nodeResult, not the txtResult field that shows
            // big or small.
            Text txtResult = FindComp<Text>(nodeResult, "txtResult");
            if (b)
            {
                // Win or lose, the amount moved equals the stake chosen for this round.
                Control.TravelCtrl.GetIntance().AddCion(selectMoney);
                txtAdd.text = "+" + selectMoney;
                txtAdd.color = Color.green;
                txtResult.text = "哇哦，运气不错哦！";
                AudioMgr.GetIntance().playSound(AudioSoundType.SCORE);
            }
            else
            {
                Control.TravelCtrl.GetIntance().UseCion(selectMoney);
                txtAdd.text = "-" + selectMoney;
                txtAdd.color = Color.red;
                txtResult.text = "运气不太好，再来一把试试吧！";
            }
        }
        /// <summary>
        /// Sums the list; an empty list gives 0.
        /// </summary>
        int TotalNum(List<int> list)
        {
            int value = 0;
            foreach (int item in list)
            {
                value += item;
            }
            return value;
        }
    }
}
