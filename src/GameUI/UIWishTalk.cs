using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using Control;
using GameBase;

namespace GameUI
{
    /// <summary>
    /// Plays one data_talk group (wishes, stress guests, letters, contests, wealth fights, the run
    /// history) line by line in step order, then closes and hands the outcome to the control that
    /// opened it. Opened with a TalkData; talks opened while one plays wait their turn here.
    /// </summary>
    public class UIWishTalk : DlgBase
    {
        public Image btnNext;
        public Button btnShow;
        public Tweener txtTweener;
        TalkData talkData;
        /// <summary>
        /// Each entry is { data_talk id, step }, sorted by step; index points at the line on screen.
        /// </summary>
        List<int[]> talkList;
        int index;
        List<TalkData> nextList = new List<TalkData>();
        /// <summary>
        /// Negative x mirrors the portrait horizontally while scaling it by 1.5.
        /// </summary>
        static Vector3 headScale = new Vector3(-1.5f, 1.5f, 1.5f);

        protected override void Awake()
        {
            btnShow.onClick.AddListener(OnBtnShow);
            btnNext.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            StartTalk((TalkData)initData);
        }

        /// <summary>
        /// UIMgr hands a second talk to the open dialog; it plays after the current one. A request
        /// equal to one playing or waiting is dropped.
        /// </summary>
        public override void RefreshDlg(object data)
        {
            TalkData d = (TalkData)data;
            if (SameTalk(d, talkData ?? (TalkData)initData)) return;
            foreach (TalkData t in nextList)
            {
                if (SameTalk(d, t)) return;
            }
            nextList.Add(d);
        }

        static bool SameTalk(TalkData a, TalkData b)
        {
            return a != null && b != null && a.talkId == b.talkId && a.talkType == b.talkType && a.id == b.id && a.fail == b.fail;
        }

        /// <summary>
        /// A tap on the mask counts as a tap on the talk, so the talk cannot be left without its end.
        /// </summary>
        public override void OnBtnSide()
        {
            OnBtnShow();
        }

        void StartTalk(TalkData data)
        {
            talkData = data;
            talkList = UIEndTalk.GetTalkList(data.talkId);
            index = 0;
            NextTalk();
        }

        void NextTalk()
        {
            if (index >= talkList.Count)
            {
                EndTalk();
                return;
            }
            HideOther();
            btnNext.gameObject.SetActive(false);
            btnShow.gameObject.SetActive(true);
            Dictionary<string, JsonData> talkConfig = GetConfigData("data_talk", talkList[index][0]);
            string str = (string)talkConfig["talk"];
            int roleId = (int)talkConfig["role_id"];
            switch ((TaskTalkType)(int)talkConfig["talk_type"])
            {
                case TaskTalkType.PLAYER:
                    PlayerTalk(str);
                    break;
                case TaskTalkType.MASTER:
                    RoleTalk(str, "小黑", GameMgr.TextrueManager.GetResSpr("UIStart-xiaohei"), 0);
                    break;
                case TaskTalkType.CLERK:
                    // role_id is a data_clerk id; 0 shows a plain clerk.
                    if (roleId > 0)
                    {
                        Dictionary<string, JsonData> clerk = GetConfigData("data_clerk", roleId);
                        RoleTalk(str, (string)clerk["name"], Common.GetClerkRoleSpr((string)clerk["res_name"]), (int)clerk["color"]);
                    }
                    else
                    {
                        RoleTalk(str, "员工", GameMgr.TextrueManager.GetResSpr("UIStart-xiaohei"), 0);
                    }
                    break;
                case TaskTalkType.CUSTOMER:
                    // role_id is a data_customer id; 0 shows a plain guest.
                    if (roleId > 0)
                    {
                        Dictionary<string, JsonData> customer = GetConfigData("data_customer", roleId);
                        RoleTalk(str, (string)customer["name"], Common.GetCustomerRoleSpr((string)customer["res_name"]), (int)customer["color"]);
                    }
                    else
                    {
                        RoleTalk(str, "顾客", GameMgr.TextrueManager.GetResSpr("xiaohei"), 0);
                    }
                    break;
                case TaskTalkType.NOTE:
                    ShowNote(str);
                    break;
                case TaskTalkType.FARMER:
                    SystemTalk(str, "市集");
                    break;
                default:
                    SystemTalk(str, "系统");
                    break;
            }
        }

        void OnBtnNext()
        {
            index++;
            NextTalk();
        }

        void OnBtnShow()
        {
            // A tap finishes the line (for a note, the line fading in); once btnNext is shown it
            // moves to the next line.
            if (btnNext.gameObject.activeInHierarchy)
            {
                OnBtnNext();
                return;
            }
            if (txtTweener != null) txtTweener.Complete();
        }

        void TweenComplete()
        {
            txtTweener = null;
            btnNext.gameObject.SetActive(true);
        }

        void TweenText(Text txt, string str)
        {
            txt.text = "";
            // 0.1 s per counted character of the raw string.
            float time = Common.GetStrLen(str) * 0.1f;
            txtTweener = txt.DOText(Common.convHtml(str), time);
            txtTweener.OnComplete(TweenComplete).SetEase(Ease.Linear);
        }

        void SystemTalk(string str, string title)
        {
            GameObject node = FindObj("nodeSystem");
            node.SetActive(true);
            FindComp<Text>(node, "imgTitle", "Text").text = title;
            TweenText(FindComp<Text>(node, "txtChat"), str);
        }

        void PlayerTalk(string str)
        {
            GameObject node = FindObj("nodePlayer");
            node.SetActive(true);
            TweenText(FindComp<Text>(node, "txtChat"), str);
        }

        void RoleTalk(string str, string name, Sprite head, int color)
        {
            GameObject node = FindObj("nodeOther");
            node.SetActive(true);
            FindComp<Text>(node, "txtName").text = name;
            Image img = FindComp<Image>(node, "imgHead");
            img.sprite = head;
            img.SetNativeSize();
            Common.SetImageMatColor(img, color);
            img.transform.localScale = headScale;
            TweenText(FindComp<Text>(node, "txtChat"), str);
        }

        /// <summary>
        /// Line i of the note fades in on child "Image/Text"+i, one line after another.
        /// </summary>
        void ShowNote(string str)
        {
            GameObject node = FindObj("nodeNote");
            node.SetActive(true);
            GameObject txtNode = FindObj(node, "Image");
            string[] strList = str.Split('\n');
            int i = 0;
            Action showLine = null;
            showLine = () =>
            {
                if (i == strList.Length)
                {
                    txtTweener = null;
                    btnNext.gameObject.SetActive(true);
                    return;
                }
                Text txt = FindComp<Text>(txtNode, "Text" + i);
                txt.text = Common.convHtml(strList[i]);
                txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0f);
                i++;
                txtTweener = txt.DOFade(1f, 1.5f);
                txtTweener.OnComplete(() => showLine()).SetEase(Ease.Linear);
            };
            showLine();
        }

        void HideOther()
        {
            FindObj("nodeSystem").SetActive(false);
            FindObj("nodeOther").SetActive(false);
            FindObj("nodePlayer").SetActive(false);
            FindObj("nodeNote").SetActive(false);
        }

        /// <summary>
        /// The last line was passed: the next waiting talk starts, or the dialog closes; then the
        /// finished talk's outcome goes to its control.
        /// </summary>
        void EndTalk()
        {
            TalkData done = talkData;
            bool last = nextList.Count == 0;
            if (last)
            {
                HideOther();
                btnShow.gameObject.SetActive(false);
                OnBtnClose();
            }
            TalkEnd(done);
            if (!last)
            {
                TalkData next = nextList[0];
                nextList.RemoveAt(0);
                StartTalk(next);
            }
        }

        void TalkEnd(TalkData data)
        {
            switch (data.talkType)
            {
                case TalkType.WISH_END:
                    // A won wish with a closing talk completes once the talk is read (UITip, UIGame4).
                    if (!data.fail)
                    {
                        WishCtrl.GetIntance().CompleteWish(data.id);
                    }
                    break;
                case TalkType.STRESS:
                    StressCtrl.GetIntance().CompleteStress(data.id, !data.fail);
                    break;
                case TalkType.WEALTH_FIGHT:
                    // FightReward pays a won fight once.
                    if (!data.fail)
                    {
                        ContestCtrl.GetIntance().FightReward(data.id);
                    }
                    break;
                case TalkType.CONTEST:
                    // The opening talk leads to the choice of contest, the closing one to its result.
                    if (data.talkId == Constant.CONTEST_START)
                    {
                        UIMgr.PopupUI("UIStartContest");
                    }
                    else if (data.talkId == Constant.CONTEST_END)
                    {
                        UIMgr.PopupUI("UIEndContest");
                    }
                    break;
            }
        }
    }
}
