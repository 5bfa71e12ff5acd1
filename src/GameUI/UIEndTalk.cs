/*
 * Plays an ending dialog over a background that fades in from transparent black: a player line,
 * then a yes/no question, then an ending chosen from the player's money. The index field records
 * the stage (1 opening line, 2 question, 3 ending text) so that OnBtnNext knows what comes next.
 * btnShow covers the screen: a click either finishes the text being typed or, once btnNext is
 * showing, advances. HideOther runs before each stage so only one stage node is visible. EndTalk
 * stores result through PlayerCtrl before the dialog closes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Control;
using LitJson;

namespace GameUI
{
    public class UIEndTalk : DlgBase
    {
        public Image imgBg;
        public Button btnShow;
        public Button btnNext;
        public Button btnYes;
        public Button btnNo;
        /// <summary>
        /// Tween currently typing text; btnShow completes it to skip the typing.
        /// </summary>
        public Tweener txtTweener;
        int index;//当前位置
        int result;//最后结果

        protected override void Awake()
        {
            // Both buttons stay hidden until the background has faded in.
            btnShow.gameObject.SetActive(false);
            btnNext.gameObject.SetActive(false);
            btnShow.onClick.AddListener(OnBtnShow);
            btnNext.onClick.AddListener(OnBtnNext);
            btnYes.onClick.AddListener(OnBtnSelectYes);
            btnNo.onClick.AddListener(OnBtnSelectNo);
            // Starts fully transparent so Start can fade it to opaque.
            imgBg.color = new Color(0, 0, 0, 0);
        }

        protected override void Start()
        {
            imgBg.DOFade(1, 0.5f).OnComplete(() =>
            {
                btnShow.gameObject.SetActive(true);
                ShowTalk1();

            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        /// <summary>
        /// 展示开场对话
        /// </summary>
        void ShowTalk1()
        {
            HideOther();

            // Stage 1: the next click goes on to the question.
            index = 1;
            btnNext.gameObject.SetActive(false);
            var node = FindObj("nodePlayer");
            node.SetActive(true);
            var txt = FindComp<Text>(node, "txtChat");
            TweenText(txt, "掌柜，十年之期已经到了，您还记得最初的承诺吗？", () =>
            {
                // Next appears only once the line is fully typed, either naturally or when btnShow
                // completes the tween.
                btnNext.gameObject.SetActive(true);
            });
        }


        /// <summary>
        /// 显示最后选择
        /// </summary>
        void ShowSelect()
        {
            HideOther();

            // Stage 2: OnBtnNext does nothing here, so the game moves on only through the yes/no
            // buttons.
            index = 2;
            btnNext.gameObject.SetActive(false);
            var node = FindObj("nodeSelect");
            node.SetActive(true);
            var select = FindObj(node, "ChoosePanel");
            // The choice panel stays hidden until the question has finished typing.
            select.SetActive(false);

            var txt = FindComp<Text>(node, "txtChat");

            TweenText(txt, "是否对汉室倾囊相助？", ShowSelect2);
        }

        void ShowSelect2()
        {
            // Hides the click-anywhere button so clicks reach the choice buttons.
            btnShow.gameObject.SetActive(false);
            var node = FindObj("nodeSelect");
            var select = FindObj(node, "ChoosePanel");
            select.SetActive(true);
        }

        /// <summary>
        /// 选是
        /// </summary>
        void OnBtnSelectYes()
        {
            // 0 means yes; EndTalk stores it later.
            result = 0;
            btnShow.gameObject.SetActive(true);
            //检测当前结局
            int money = PlayerCtrl.GetIntance().GetMoney();
            // Each condition is either [exact money] or [min, max], where max -1 means no upper
            // bound. The first entry that matches wins, and type is its 1-based position. Example:
            // [[0],[1,999],[1000,-1]] with money 500 gives type 2.
            var list = GetConfigData("data_record_story_desc", 20)["condition"];
            // Type 1 is used when no entry matches.
            int type = 1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Count == 1 && money == ((int)list[i][0]))
                {
                    type = i + 1;
                    break;
                }
                else if (list[i].Count == 2)
                {
                    // Checked before the range test, which could never pass with an upper bound of
                    // -1 when money is not negative.
                    if (((int)list[i][1]) == -1 && money >= ((int)list[i][0]))
                    {
                        type = i + 1;
                        break;
                    }
                    if (money >= ((int)list[i][0]) && money <= ((int)list[i][1]))
                    {
                        type = i + 1;
                        break;
                    }
                }
            }
            // Type 1 shows its ending at once; types 2 and 3 first play the time tip.
            if (type == 1)
            {
                index = 3;
                ShowResult(GetTalkString(109));
                return;
            }
            else if (type == 2)
            {
                HideOther();
                ShowTimeTip(() =>
                {
                    index = 3;
                    ShowResult(GetTalkString(110));
                });
                return;
            }
            else if (type == 3)
            {
                HideOther();
                ShowTimeTip(() =>
                {
                    // ShowNote does not set index itself, so it is set here so that the next click
                    // ends the talk.
                    index = 3;
                    ShowNote(GetTalkString(111));
                });
            }

        }

        /// <summary>
        /// 前置对话
        /// </summary>
        /// <param name="talkId"></param>
        /// <returns></returns>
        string GetTalkString(int talkId)
        {
            // Takes the lowest-step entry of the talk group. An empty group makes the list indexer
            // throw.
            var talkList = GetTalkList(talkId);
            int id = talkList[0][0];
            return (string)GameMgr.GameDataConfig.getConfigData("data_talk", id)["talk"];
        }

        /// <summary>
        /// 显示10年
        /// </summary>
        void ShowTimeTip(Action complete)
        {
            var node = FindObj("nodeTime");
            var tipcanvas = node.GetComponent<CanvasGroup>();
            // Alpha is set to zero before the node is activated so it cannot flash at full
            // opacity.
            tipcanvas.alpha = 0;
            node.SetActive(true);
            var seq = DOTween.Sequence();
            seq.SetAutoKill();
            // Fades in for 1 second and out for 1 second, so the callback runs after 2 seconds.
            // The node stays active at alpha 0 until the next stage calls HideOther.
            seq.Append(tipcanvas.DOFade(1, 1));
            seq.Append(tipcanvas.DOFade(0, 1));
            seq.OnComplete(() =>
            {
                if (complete != null)
                {
                    complete();
                }
            });
        }

        /// <summary>
        /// 选第二个 坦言
        /// </summary>
        void OnBtnSelectNo()
        {
            // 1 means no; the talk ends at once with no further text.
            result = 1;
            btnShow.gameObject.SetActive(true);
            EndTalk();
            OnBtnClose();
        }

        void ShowResult(string str)
        {
            HideOther();

            index = 3;
            btnNext.gameObject.SetActive(false);
            var node = FindObj("nodeMaster");
            node.SetActive(true);
            var txt = FindComp<Text>(node, "txtChat");
            TweenText(txt, str, () =>
            {
                btnNext.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// 点击下一步
        /// </summary>
        void OnBtnNext()
        {
            // Index 2 is ignored because the question waits for a choice.
            if (index == 1)
            {
                ShowSelect();
            }
            else if (index == 3)
            {
                EndTalk();
                OnBtnClose();
            }
        }

        void OnBtnShow()
        {
            // Once the text is done, a click anywhere acts as next; before that it only skips the
            // typing.
            if (btnNext.gameObject.activeInHierarchy)
            {
                OnBtnNext();
            }
            else
            {
                if (txtTweener != null)
                {
                    // Complete jumps the text to its end and fires its OnComplete callback, which
                    // shows btnNext or starts the next note line.
                    txtTweener.Complete();
                    txtTweener = null;
                }
            }
        }

        void TweenComplete()
        {
            txtTweener = null;
        }

        void TweenText(Text txt, string str, Action complete)
        {
            // Cleared so the typing starts from empty.
            txt.text = "";
            var content = GameBase.Common.convHtml(str);
            // Typing runs at 0.1 seconds per character, so 20 characters take 2 seconds.
            float time = content.Length * 0.1F;

            txtTweener = txt.DOText(content, time).OnComplete(() =>
            {
                if (complete != null)
                {
                    complete();
                }
            });
            txtTweener.SetEase(Ease.Linear);
        }

        void ShowNote(string str)
        {
            HideOther();

            var node = FindObj("nodeNote");
            node.SetActive(true);

            var bg = FindComp<Image>(node);
            // Hidden for the 2.5-second background fade so no click arrives before typing starts.
            btnShow.gameObject.SetActive(false);
            string[] strList = str.Split('\n');
            var txtNode = FindObj(node, "Image");
            int i = 0;
            bg.color = new Color(1f, 1f, 1f, 0);
            bg.DOFade(1, 2.5F).OnComplete(() =>
            {
                _TweenNoteText();
                btnShow.gameObject.SetActive(true);
            });

            // Types the lines one at a time, chained through each tween's OnComplete, using i as
            // the index of the next line.
            void _TweenNoteText()
            {
                // After the last line, btnNext is shown, and the next click then ends the talk
                // through stage 3.
                if (i == strList.Length)
                {
                    btnShow.gameObject.SetActive(true);
                    txtTweener = null;
                    btnNext.gameObject.SetActive(true);
                    return;
                }
                // Needs children named Text0 to Text(n-1) under Image, one for each line.
                var txt = txtNode.transform.Find("Text" + i).gameObject.GetComponent<Text>();
                var content = GameBase.Common.convHtml(strList[i]);
                float time = content.Length * 0.1F;
                txt.lineSpacing = 0.8f;
                if (i == strList.Length - 1)
                {
                    txt.GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 100);
                }
                // If next is already showing, the remaining lines are written instantly by
                // recursion.
                if (btnNext.gameObject.activeInHierarchy)
                {
                    txt.text = content;
                    i++;
                    _TweenNoteText();
                    return;
                }

                txtTweener = txt.DOText(content, time).OnComplete(_TweenNoteText);
                txtTweener.SetEase(Ease.Linear);
                // Incremented after the tween starts, so its callback picks up the following line.
                // A skip by btnShow therefore advances one line per click.
                i++;
            }
        }

        /// <summary>
        /// Deactivates all six stage nodes.
        /// </summary>
        void HideOther()
        {
            FindObj("nodePlayer").SetActive(false);
            FindObj("nodeMaster").SetActive(false);
            FindObj("nodeNote").SetActive(false);
            FindObj("nodeSelect").SetActive(false);
            FindObj("nodeSystem").SetActive(false);
            FindObj("nodeTime").SetActive(false);
        }

        void EndTalk()
        {
            HideOther();
            btnShow.gameObject.SetActive(false);
            // Stores 0 for yes or 1 for no.
            PlayerCtrl.GetIntance().AddNewRecord(result);
        }

        /// <summary>
        /// Collects [config key, step] for every data_talk row whose talk_id matches, sorted by
        /// ascending step. Rows with key 5 and step 2 and key 7 and step 1 give [[7,1],[5,2]]. If
        /// no row matches, the list is empty.
        /// </summary>
        static public List<int[]> GetTalkList(int talkId)
        {
            var arr = new List<int[]>();
            var conf = GameMgr.GameDataConfig.getConfig("data_talk");
            foreach (var kv in conf)
            {
                if ((int)kv.Value["talk_id"] == talkId)
                {
                    arr.Add(new int[] { kv.Key, (int)kv.Value["step"] });
                }
            }
            arr.Sort((int[] a, int[] b) =>
            {
                return a[1] - b[1];
            });
            return arr;
        }
    }
}
