/*
 * Builds a daily review panel with a today tab and a yesterday tab. Start reads both days' income
 * data once and turns each day's flower ratings into a cached list of EvalData, grouped by type
 * and sorted by count. After that the tab buttons only swap which cached list the circular scroll
 * view draws. evalType is the state shared with OnRefreshCell and decides which list a cell reads,
 * so it is set before ShowList asks for cells. Header cards show yesterday's and today's like
 * scores and the buff percentage derived from them.
 */
using UnityEngine;
using GameUI;
using CircularScrollView;
using System.Collections.Generic;
using GameNetCenter.LocalDataType;
using Control;
using LitJson;
using GameMgr;
using UnityEngine.UI;
using DG.Tweening;
using GameBase;

namespace GameUI
{
    public class UITea : DlgBase
    {
        public UICircularScrollView listEvalView;
        public Button btnToday;
        public Button btnYesToday;
        public Image imgBtn;
        public Text txtNone;

        /// <summary>
        /// Tab shown: 0 is today and 1 is yesterday. Starting at -1 lets the first OnBtnToday call
        /// in Start get past its early-return guard.
        /// </summary>
        private int evalType = -1;
        private List<EvalData> evalList;
        private List<EvalData> evalListYestoday;

        public static Color GoodColor = new Color(0x43/ 255f, 0xa1/ 255f, 0x3c/ 255f);
        public static Color BadColor = new Color(0xbc / 255f, 0x4f / 255f, 0x31 / 255f);

        /// <summary>
        /// One row of the review list. It holds a flower type, the number of flowers on that type's
        /// winning side (zero-score or nonzero-score), and the score and talk index of one flower
        /// from that side.
        /// </summary>
        public class EvalData
        {
            public int count;
            public int type;
            public int score;
            public int tipIndex;
        }


        protected override void Awake()
        {
            listEvalView.Init(OnRefreshCell);
            btnToday.onClick.AddListener(OnBtnToday);
            btnYesToday.onClick.AddListener(OnBtnYesToday);
        }

        protected override void Start()
        {
            // Dragging stays off while the dialog opens and is turned back on in StartEnd.
            listEvalView.dragEnable(false);
            base.Start();
            SetPreDayLike();
            SetTodayLike();
            DailyIncomeData todayData = DailyDataCtrl.GetIntance().GetToDayData();           
            evalList = GetEvalList(todayData);
            DailyIncomeData yestodayData = DailyDataCtrl.GetIntance().GetPreDayData();
            evalListYestoday = GetEvalList(yestodayData);
            OnBtnToday();

            // A pending notice makes the yesterday button animate. OnBtnYesToday removes the
            // notice and stops that animation.
            if (FuncCtrl.GetIntance().HasNotice(Control.FuncType.TEA))
            {
                Common.AddBtnAni2(btnYesToday.gameObject);
            }
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listEvalView.dragEnable(true);
        }

        void SetPreDayLike() {
            // Without yesterday's data, the buff is computed from the base constant and the score
            // text shows a fixed message instead of a number.
            float nowLike = GameBase.Constant.CUSTOMER_EVAL_BASE;

            DailyIncomeData yestodayData = DailyDataCtrl.GetIntance().GetPreDayData();
            if(yestodayData!=null)
                nowLike = DailyDataCtrl.GetIntance().GetPredayLike();
            int add = PlayerCtrl.GetIntance().GetLikeBuff(nowLike);
            FindComp<Text>("nodeCard", "txtDesc").text = "+"+add+"%";
            Text txtScore = FindComp<Text>("nodeCard", "txtScore");
            if (yestodayData == null)
            {
                txtScore.text = "暂无评分";
            }
            else
            {
                txtScore.text = string.Format("{0:F1}", nowLike);
            }   
        }

        void SetTodayLike()
        {
            float nowLike = DailyDataCtrl.GetIntance().GetTodayLike();
            // The progress widget gets the score divided by 10, so a like of 7.5 sets Value to
            // 0.75.
            FindComp<LovePro>("btnFlower", "lovePro").Value = nowLike / 10;
            FindComp<Text>("nodeCard", "txtScoreMy").text = string.Format("{0:F1}", nowLike);
            int addLike = PlayerCtrl.GetIntance().GetLikeBuff(nowLike);
            Image imgSmile = FindComp<Image>("btnFlower", "imgGood");
            // The face sprite follows the sign of the like buff: index 1 for positive, 2 for zero
            // and 3 for negative.
            if (addLike > 0)
            {
                imgSmile.sprite = Common.GetLikeSprite(1);
            }
            else if (addLike == 0)
            {
                imgSmile.sprite = Common.GetLikeSprite(2);
            }
            else
            {
                imgSmile.sprite = Common.GetLikeSprite(3);
            }
        }

        void setFlowerColor(Image obj,Color c) {
            obj.color = c;
        }

        void OnBtnToday()
        {
            // Clicking the tab that is already shown returns early, so the list is not redrawn.
            if (evalType == 0)
                return;                
            evalType = 0;
            listEvalView.ShowList(evalList.Count);
            txtNone.gameObject.SetActive(evalList.Count == 0);
            Common.GrayObj(btnToday.gameObject, false);
            Common.GrayObj(btnYesToday.gameObject, false);
            // Both tabs share one button image, mirrored with x scale -1 for today and 1 for
            // yesterday.
            imgBtn.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        }

        void OnBtnYesToday() {
            if (evalType == 1)
                return;
            evalType = 1;
            listEvalView.ShowList(evalListYestoday.Count);
            txtNone.gameObject.SetActive(evalListYestoday.Count == 0);
            Common.GrayObj(btnToday.gameObject, false);
            Common.GrayObj(btnYesToday.gameObject, true);
            imgBtn.gameObject.transform.localScale = new Vector3(1, 1, 1);
            FuncCtrl.GetIntance().DelNotice(Control.FuncType.TEA);
            Common.StopAni(btnYesToday.gameObject);
        }

        /// <summary>
        /// Null data gives an empty list, which makes the tab show txtNone. Flowers with a negative
        /// talkIndex, or with a type missing from data_eval, are skipped. The rest are grouped by
        /// type.
        /// </summary>
        List<EvalData> GetEvalList(DailyIncomeData todayData)
        {
            List<EvalData> list = new List<EvalData>();
            if (todayData == null)
            {
                return list;
            }

            Dictionary<int, List<FlowerData>> likeFlowerDict = new Dictionary<int, List<FlowerData>>();
            foreach (LikeData like in todayData.likeList)
            {
                foreach (FlowerData flower in like.flowerList)
                {
                    if (flower.talkIndex < 0)
                        continue;
                    int eval = (int)(flower.type);
                    var data = DlgBase.GetConfigData("data_eval", eval);
                    if (data == null)
                        continue;
                    if (likeFlowerDict.ContainsKey(eval) == false)
                    {
                        List<FlowerData> vlist = new List<FlowerData>();
                        likeFlowerDict.Add(eval, vlist);
                    }
                    likeFlowerDict[eval].Add(flower);
                }
            }
            Dictionary<int, EvalData> dict = new Dictionary<int, EvalData>();
            foreach (var pair in likeFlowerDict)
            {
                List<FlowerData> vlist = pair.Value;
                int count1 = 0;
                int count2 = 0;
                FlowerData v1 = null;
                FlowerData v2 = null;
                // Splits a group into zero-score flowers (count1, v1) and nonzero-score flowers
                // (count2, v2). v1 and v2 end up as the last flower of each kind in list order.
                for (int i = 0; i < vlist.Count; i++)
                {
                    if (vlist[i].score == 0)
                    {
                        count1++;
                        v1 = vlist[i];
                    }
                    else
                    {
                        count2++;
                        v2 = vlist[i];
                    }
                }
                // The larger side wins and ties go to the zero-score side. Example: scores 0, 3, 0
                // give count1 = 2 and count2 = 1, so the row has count 2, score 0 and the talk
                // index of the second zero-score flower. Each group holds at least one flower, so
                // the winner's representative is always set.
                if (count1 >= count2)
                {
                    EvalData eval = new EvalData();
                    eval.type = v1.type;
                    eval.count = count1;
                    eval.score = v1.score;
                    eval.tipIndex = v1.talkIndex;
                    dict.Add(pair.Key, eval);
                }
                else
                {
                    EvalData eval = new EvalData();
                    eval.type = v2.type;
                    eval.count = count2;
                    eval.score = v2.score;
                    eval.tipIndex = v2.talkIndex;
                    dict.Add(pair.Key, eval);
                }
            }

            foreach (var pair in dict)
            {
                list.Add(pair.Value);
            }

            // Sorts by count, highest first. Rows with equal counts have no fixed order, because
            // List.Sort is not stable.
            list.Sort((EvalData a, EvalData b) => { return (b.count - a.count); });

            return list;
        }


        /// <summary>
        /// index is treated as 1-based: index 1 draws element 0 of the list that evalType selects.
        /// </summary>
        void OnRefreshCell(GameObject cell, int index)
        {
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtTip = FindComp<Text>(cell, "txtTip");
            Image imgType = FindComp<Image>(cell, "imgType");
            Image bg = FindComp<Image>(cell, "Bg");

            EvalData eval = null;
            if (evalType == 0)
            {
                eval = evalList[index-1];
            }
            else
            {
                eval = evalListYestoday[index-1];
            }
            txtCount.text = "*"+eval.count.ToString();
            var data = GameDataConfig.getConfigData("data_eval", eval.type);
            // A row is good when its score reaches the type's max_score; it then gets the good
            // sprite, the good background and a green count. A lower score gets the bad set and
            // red.
            if (eval.score >= (int)data["max_score"])
            {
                imgType.sprite = Common.GetLikeSprite(1);
                bg.sprite = DlgBase.GetUISpr("UIPublic-KouBei_JieMian_1");
                txtCount.color = Color.green;
            }
            else
            {
                imgType.sprite = Common.GetLikeSprite(3);
                bg.sprite = DlgBase.GetUISpr("UIPublic-KouBei_JieMian_3");
                txtCount.color = Color.red;
            }
            string tip = "";
            // tipIndex 0 selects tip_2; any other value selects tip_1.
            if (eval.tipIndex == 0)
                tip = (string)data["tip_2"];
            else
                tip = (string)data["tip_1"];
            txtTip.text = tip;
        }
    }
}
