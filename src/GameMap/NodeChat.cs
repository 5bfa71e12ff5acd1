/*
 * Drives a world-anchored UI overlay that follows a target Transform in screen space. It shows
 * short-lived pop-ups for a character: a chat bubble, tip images, a food order list, an animated
 * experience and like bar, clerk experience and mood, a love icon, and a cooking-progress ring.
 * Pop-ups hide themselves through GTimer time tasks, MonoBehaviour.Invoke calls or DOTween
 * sequence callbacks. The progress ring is driven by a PETimer frame task until its end timestamp
 * passes, after which a cooking animation is spawned. Clear and Recover hide every element and
 * cancel the stored timers.
 */
using DG.Tweening;
using GameBase;
using GameBase.Type;
using GameMgr;
using GameUI.Comp;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace GameMap
{
    public class NodeChat : MonoBehaviour
    {
        public GameObject imgChat;
        public GameObject imgLike;
        public Image imgTimePro;
        public GameObject nodePro;
        public GameObject upArrow;
        public GameObject imgSpec;
        public GameObject imgLove;
        public GameObject imgFood;
        public Image imgTip;
        public GameObject clerkExpNode;
        public GameObject clerkMoodNode;
        /// <summary>
        /// Ids of pending hide tasks; -1 means none is pending, which Say and ShowLove rely on to
        /// decide between adding and replacing a task.
        /// </summary>
        private int sayTimerId = -1;
        private int loveTimerId = -1;
        private bool spec;
        private Transform target;
        private Camera mainCamara;
        private RectTransform rectTrans;
        public int proTimerId = -1;//时间进度ID
        /// <summary>
        /// True while ExpUp's tween runs, so ShowLike does not overwrite the animated slider.
        /// </summary>
        private bool upAni;
        /// <summary>
        /// Absolute millisecond timestamps from TimeMgr for the progress ring; setting endTime to 0
        /// makes timeLoop finish on its next frame.
        /// </summary>
        public double endTime;
        public double startTime;

        void Awake()
        {
            // Hides every element before the first frame; rectTrans is not needed by the clearing
            // code.
            Clear();
            rectTrans = GetComponent<RectTransform>();
        }

        void Start()
        {
            mainCamara = Camera.main;
        }
        public void SetTarget(Transform t)
        {
            target = t;
        }

        void Update()
        {
            if (target == null)
            {
                return;
            }
            // Each frame re-projects the target's world position to screen space and scales by the
            // touch layer's camera scale, so the overlay tracks the target while zooming.
            // mainCamara is only set in Start.
            Vector3 screenPos = mainCamara.WorldToScreenPoint(target.position);
            rectTrans.position = screenPos;
            rectTrans.localScale = Vector3.one * TouchLayer.GetIntane().GetCameraScale();
        }

        public void Say(string s)
        {
            gameObject.SetActive(true);
            imgChat.gameObject.SetActive(true);
            imgChat.transform.localScale = Vector3.zero;
            imgChat.transform.DOScale(Vector3.one, 0.3f);
            imgChat.transform.Find("txtChat").GetComponent<Text>().text = s;
            // Only one hide task exists for the bubble: while one is pending its id is reused
            // through ReplaceTimeTask instead of adding a second task.
            if (sayTimerId == -1)
            {
                sayTimerId = GTimer.GetIntance().AddTimeTask(() =>
                {
                    imgChat.gameObject.SetActive(false);
                    sayTimerId = -1;
                }, 2500, PETimeUnit.Millisecond);
            }
            else
            {
                GTimer.GetIntance().ReplaceTimeTask(sayTimerId, () =>
                {
                    imgChat.gameObject.SetActive(false);
                    sayTimerId = -1;
                }, 2500, PETimeUnit.Millisecond);
            }
        }
        public void GoodTip(int type)
        {
            gameObject.SetActive(true);
            imgTip.gameObject.SetActive(true);
            imgTip.transform.localScale = Vector3.zero;
            imgTip.transform.DOScale(Vector3.one, 0.3f);
            // Only types 1 to 3 pick a sprite; any other value shows the previously assigned
            // sprite.
            if (type == 1)
            {
                imgTip.sprite = GameMgr.TextrueManager.GetUISpr("UIMain-lable-wenzi10");
            }
            else if (type == 2)
            {
                imgTip.sprite = GameMgr.TextrueManager.GetUISpr("UIMain-lable-taici_1");
            }
            else if (type == 3)
            {
                imgTip.sprite = GameMgr.TextrueManager.GetUISpr("UIMain-lable-taici_2");
            }
            imgTip.SetNativeSize();

            // The id of this hide task is not stored, so Clear does not cancel it.
            GTimer.GetIntance().AddTimeTask(() =>
            {
                imgTip.gameObject.SetActive(false);
            }, 2000, PETimeUnit.Millisecond);
        }
        public void SetColor(Color c)
        {
            imgChat.transform.Find("txtChat").GetComponent<Text>().color = c;
        }
        public void SayFood(List<MenuInfo> list)
        {
            gameObject.SetActive(true);
            imgFood.gameObject.SetActive(true);
            // Items are laid out two per row. For example, 3 items give 2 rows: a 190x145
            // background and a 165x120 list area.
            int line = Mathf.CeilToInt((float)list.Count / 2);
            imgFood.GetComponent<RectTransform>().sizeDelta = new Vector2(190, line * 60 + 25);
            GameObject foodList = imgFood.transform.Find("foodList").gameObject;
            foodList.GetComponent<RectTransform>().sizeDelta = new Vector2(165, 60 * line);
            // Only as many entries as foodList has child slots are shown; slots beyond the list
            // length are hidden.
            for (int i = 0; i < foodList.transform.childCount; i++)
            {
                if (i >= list.Count)
                {
                    foodList.transform.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    GameObject foodNode = foodList.transform.GetChild(i).gameObject;
                    foodNode.SetActive(true);

                    MenuInfo info = list[i];
                    Dictionary<string, LitJson.JsonData> menuConfig = GameDataConfig.getConfigData("data_menu", info.id);
                    // This local imgFood is the item's icon and shadows the imgFood field within
                    // the loop.
                    Image imgFood = foodNode.transform.Find("imgFood").GetComponent<Image>();
                    imgFood.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)menuConfig["icon"]);
                    imgFood.SetNativeSize();
                    foodNode.transform.Find("txtCount").GetComponent<Text>().text = "*" + info.count;
                }
            }
            imgFood.transform.localScale = Vector3.zero;
            imgFood.transform.DOScale(Vector3.one, 0.3f);
            GTimer.GetIntance().AddTimeTask(() =>
            {
                imgFood.gameObject.SetActive(false);
            }, 2000, PETimeUnit.Millisecond);
        }
        /// <summary>
        /// 经验上涨
        /// </summary>
        /// <param name="exp">原本经验</param>
        /// <param name="up">上涨经验</param>
        /// <param name="max">上限</param>
        /// <param name="mult">倍率</param>
        public void ExpUp(int exp, int up, int max, int mult)
        {
            // Cancels every pending Invoke on this component, including HideLike and HideMood, so
            // an earlier hide cannot cut this animation short.
            CancelInvoke();
            gameObject.SetActive(true);
            upAni = true;
            upArrow.gameObject.SetActive(true);
            imgLike.gameObject.SetActive(true);
            Text txt = upArrow.transform.Find("txtValue").GetComponent<Text>();
            Slider slider = imgLike.transform.Find("Slider").GetComponent<Slider>();
            Text txtMult = upArrow.transform.Find("txtMult").GetComponent<Text>();
            // Slider value is the fraction exp/max. For example, exp 30, up 20 and max 100 animate
            // the slider from 0.3 to 0.5 while the text counts "+0" to "+20" over 1 s.
            slider.value = ((float)exp / max);
            Sequence seq = DOTween.Sequence();
            seq.SetAutoKill(true);

            if (mult <= 1)
            {
                txtMult.gameObject.SetActive(false);
                seq.Append(
                    DOTween.To(v =>
                    {
                        int tmp = (int)System.Math.Floor(v);
                        txt.text = "+" + tmp;
                        slider.value = (v + exp) / max;
                    }, 0, up, 1f)
                );
                seq.OnComplete(() =>
                {
                    upArrow.SetActive(false);
                    if (!spec)
                    {
                        // With spec set, the like panel stays visible after the animation.
                        Invoke("HideLike", 1f);
                    }
                    upAni = false;
                });
                // The level-up marker shows when the base gain reaches the cap, as in exp 90, up
                // 10 and max 100.
                upArrow.transform.Find("imgUp").gameObject.SetActive(up + exp >= max);
            }
            else
            {
                // With a multiplier there are four steps: a quick 0.1 s count of the base gain, a
                // 0.5 s pause, the multiplier counting 1→mult, then the value counting from up
                // to up*mult. For example, exp 10, up 20, mult 3, max 100: slider 0.1→0.3,
                // "*1"→"*3", then "+20"→"+60" with the slider 0.3→0.7.
                seq.Append(
                DOTween.To(v =>
                {
                    int tmp = (int)System.Math.Floor(v);
                    txt.text = "+" + tmp;
                    slider.value = (v + exp) / max;
                }, 0, up, 0.1f));
                seq.AppendInterval(0.5f);
                // Called directly rather than added to the sequence, so the bubble appears as the
                // animation starts.
                Say("今天的菜实在太好吃了！");
                int nowValue = up * mult;
                txtMult.text = "*" + 1;
                seq.AppendCallback(() =>
                {
                    txtMult.gameObject.SetActive(true);
                });
                seq.Append(DOTween.To(m =>
                {
                    // CeilToInt rounds partial values up, so 1.2 already displays "*2".
                    txtMult.text = "*" + Mathf.CeilToInt(m);
                }, 1, mult, 1f));
                seq.Append(
                        DOTween.To(v =>
                        {
                            int tmp = (int)System.Math.Floor(v);
                            txt.text = "+" + tmp;
                            slider.value = (v + exp) / max;
                        }, up, nowValue, 0.5f)
                    );
                seq.AppendInterval(1);
                seq.OnComplete(() =>
                {
                    upArrow.SetActive(false);
                    if (!spec)
                    {
                        Invoke("HideLike", 0.2f);
                    }
                    upAni = false;
                    txtMult.gameObject.SetActive(false);
                });
                // The marker is based on up + exp, not on up * mult.
                upArrow.transform.Find("imgUp").gameObject.SetActive(up + exp >= max);
            }
        }
        private void HideLike()
        {
            imgLike.gameObject.SetActive(false);
        }
        public void ShowLike(int score, float exp)
        {
            gameObject.SetActive(true);
            imgLike.gameObject.SetActive(true);
            Image img = imgLike.transform.Find("nodeLike").Find("imgLike").GetComponent<Image>();
            // Score 6 maps to like sprite 2, above 6 to sprite 1, and anything below to sprite 3.
            if (score == 6)
            {
                img.sprite = Common.GetLikeSprite(2);
            }
            else if (score > 6)
            {
                img.sprite = Common.GetLikeSprite(1);
            }
            else
            {
                img.sprite = Common.GetLikeSprite(3);
            }
            if (!upAni)
            {
                imgLike.transform.Find("Slider").GetComponent<Slider>().value = exp;
            }
            if (!spec)
            {
                // Each call schedules another Invoke; earlier ones are not cancelled here, only by
                // ExpUp's CancelInvoke.
                Invoke("HideLike", 2.5f);
            }
        }
        /// <summary>
        /// 服务员经验上涨
        /// </summary>
        /// <param name="exp">原本经验</param>
        /// <param name="up">上涨经验</param>
        /// <param name="max">上限</param>
        public void ClerkExpUp(int exp, int up, int max)
        {
            gameObject.SetActive(true);
            clerkExpNode.SetActive(true);
            Text txt = clerkExpNode.transform.Find("txtValue").GetComponent<Text>();
            Sequence seq = DOTween.Sequence();
            // Counts the gain linearly over 0.6 s, holds for 0.5 s, then hides the node.
            seq.Append(
                    DOTween.To(v =>
                    {
                        int tmp = (int)System.Math.Floor(v);
                        txt.text = "+" + tmp;
                    }, 0, up, 0.6f).SetEase(Ease.Linear)
            );
            seq.AppendInterval(0.5f);
            seq.OnComplete(() =>
            {
                clerkExpNode.SetActive(false);
            });
            clerkExpNode.transform.Find("imgUp").gameObject.SetActive(up + exp >= max);
        }
        /// <summary>
        /// 显示心情
        /// </summary>
        public void ShowMood(MoodType mood)
        {
            gameObject.SetActive(true);
            clerkMoodNode.SetActive(true);
            clerkMoodNode.transform.Find("imgLike").GetComponent<Image>().sprite = GameBase.Common.GetMoodSprite(mood);
            // ExpUp's CancelInvoke also cancels this hide.
            Invoke("HideMood", 2.5f);
        }
        public void HideMood()
        {
            clerkMoodNode.SetActive(false);
        }
        public void ShowLove()
        {
            // Calls made while the icon is showing are ignored until the 1500 ms task clears
            // loveTimerId.
            if (loveTimerId == -1)
            {
                imgLove.SetActive(true);
                imgLove.transform.localScale = Vector3.zero;
                // The icon grows from 0 to 1.5 over 0.5 s.
                imgLove.transform.DOScale(1.5f, 0.5f);
                loveTimerId = GTimer.GetIntance().AddTimeTask(() =>
                    {
                        imgLove.SetActive(false);
                        loveTimerId = -1;
                    }, 1500, PETimeUnit.Millisecond);
            }
        }
        public void StartTimePro(double time)
        {
            double now = TimeMgr.GetIntance().NowStampMilliseconds();
            // time is an absolute millisecond timestamp; a time already reached does nothing,
            // which also prevents a zero-length interval in timeLoop.
            if (now >= time)
            {
                return;
            }
            startTime = now;
            endTime = time;
            nodePro.gameObject.SetActive(true);
            imgTimePro.fillAmount = 0;
            // Reuses the existing frame task if one is running, so there is never more than one
            // timeLoop per overlay.
            if (proTimerId >= 0)
            {
                PETimer.GetIntance().ReplaceFrameTask(proTimerId, timeLoop);
                return;
            }
            proTimerId = PETimer.GetIntance().AddFrameTask(timeLoop);
        }
        public void endTimeLoop()
        {
            endTime = 0;
        }
        private void timeLoop()
        {
            double now = TimeMgr.GetIntance().NowStampMilliseconds();
            if (now >= endTime)
            {
                // Guards against a call arriving after the task was already deleted, so the
                // animation is not spawned twice.
                if (proTimerId == -1)
                {
                    return;
                }
                PETimer.GetIntance().DeleteFrameTask(proTimerId);
                proTimerId = -1;
                nodePro.gameObject.SetActive(false);
                // Also reached after endTimeLoop or _clear set endTime to 0, so the cooking
                // animation plays in those cases too.
                AddCookFoodAni();
            }
            else
            {
                // Fill is the elapsed share of the interval. For example, with start 1000, end
                // 5000 and now 2000, the fill is 1 - 3000/4000 = 0.25.
                float amout = 1 - (float)((endTime - now) / (endTime - startTime));
                imgTimePro.fillAmount = amout;
            }
        }
        private void AddCookFoodAni()
        {
            // Placed beside the progress node under the same parent, doubled in size and centred;
            // SetAutoKill(true) is passed to the FrameSpriteAni before StartPlay(1).
            GameObject go = GameObject.Instantiate<GameObject>(GameMgr.TextrueManager.GetUIObj("CookFoodAni"));
            go.transform.SetParent(nodePro.transform.parent);
            go.transform.localScale = Vector3.one * 2;
            go.transform.localEulerAngles = new Vector3(0, 0, 0);
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.name = "cookFoodAni";
            FrameSpriteAni ni = go.GetComponent<FrameSpriteAni>();
            ni.SetAutoKill(true);
            ni.StartPlay(1);
        }
        public void ShowSpec()
        {
            imgSpec.gameObject.SetActive(true);
            // spec keeps the like panel from auto-hiding in ExpUp and ShowLike.
            spec = true;
        }
        public void Clear()
        {
            _clear();
        }
        public void Recover()
        {
            // Detaches from the parent and drops the target so Update stops repositioning, then
            // clears like Clear.
            transform.SetParent(null);
            target = null;
            _clear();
        }
        private void _clear()
        {
            gameObject.SetActive(false);
            imgChat.SetActive(false);

            imgLike.SetActive(false);
            nodePro.gameObject.SetActive(false);
            imgSpec.gameObject.SetActive(false);
            imgLove.SetActive(false);
            imgFood.SetActive(false);
            clerkExpNode.SetActive(false);
            clerkMoodNode.SetActive(false);
            imgTip.gameObject.SetActive(false);
            // Zeroing endTime does not remove a running progress frame task; that task ends itself
            // on its next frame.
            endTime = 0;
            spec = false;
            if (sayTimerId > 0)
            {
                GTimer.GetIntance().DeleteTimeTask(sayTimerId);
            }
            if (loveTimerId > 0)
            {
                GTimer.GetIntance().DeleteTimeTask(loveTimerId);
            }
            sayTimerId = -1;
            loveTimerId = -1;
        }
    }
}
