/*
 * Plays a character's frame-by-frame sprite animation on an Image and can show a timed speech
 * bubble. SetClerkInfo or SetCustomerInfo loads the sprite set and tint from config and starts
 * walking. Update then advances the frames until PlayAni changes the animation. Animations play in
 * a counted loop or forever, and a counted loop falls back to idle when it ends. Say shows a
 * bubble that hides 5 seconds after the most recent call, through a PETimer task that OnDestroy
 * removes.
 */
using System.Collections.Generic;
using GameBase;
using GameBase.Type;
using GameMap;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

//人物动画

namespace GameUI.Comp
{
    public class RoleAni : MonoBehaviour
    {
        /// <summary>
        /// Maps an animation name to its direction lists, each a list of frame sprites. The
        /// direction is chosen by rotation.
        /// </summary>
        private Dictionary<string, List<List<Sprite>>> aniSpriteList = new Dictionary<string, List<List<Sprite>>>();
        private int framerate = 5;
        private float frameScale = 1f;
        private string aniSta = "";
        /// <summary>
        /// Chooses which direction list is played; it starts at 3 and nothing here changes it.
        /// </summary>
        protected int rotation = 3;
        private int frame;
        private int frameIndex;

        private RoleAniState sta = RoleAniState.IDLE;
        /// <summary>
        /// The loop field holds the requested play count (0 means loop forever), and frameLoop
        /// counts the plays already finished.
        /// </summary>
        private int loop;
        private int frameLoop;
        private Image mSprite;

        public int clerkId;
        /// <summary>
        /// Set to -1 when no hide task is pending, which is how Say decides whether to add a new
        /// task or replace the pending one.
        /// </summary>
        private int timeId = -1;
        public GameObject imgChat;

        private void Awake()
        {
            mSprite = GetComponent<Image>();
        }

        private void OnDestroy()
        {
            if (timeId >= 0)
            {
                PETimer.GetIntance().DeleteTimeTask(timeId);
            }
        }

        public void SetClerkInfo(int id)
        {
            clerkId = id;
            Dictionary<string, JsonData> json = GameDataConfig.getConfigData("data_clerk", clerkId);
            InitSpriteFrame(true, "clerk-" + (string)json["res_name"]);
            Common.SetImageMatColor(mSprite, (int)json["color"]);
            PlayAni(RoleAniState.WALK, 0);
        }

        public void SetCustomerInfo(int id)
        {
            // Customers share clerkId with clerks; any non-zero id is enough for FrameAni to start
            // animating.
            clerkId = id;
            Dictionary<string, JsonData> json = GameDataConfig.getConfigData("data_customer", clerkId);
            InitSpriteFrame(false, "customer-" + (string)json["res_name"]);
            Common.SetImageMatColor(mSprite, (int)json["color"]);
            PlayAni(RoleAniState.WALK, 0);
        }

        /// <summary>
        /// 初始化图集
        /// </summary>
        /// <param name="bClerk">true员工false顾客</param>
        public void InitSpriteFrame(bool bClerk, string name)
        {
            aniSpriteList = Role.GetRoleSpriteFrame(bClerk, name);
        }

        private void Update()
        {
            FrameAni();
        }

        protected virtual void FrameAni()
        {
            // While no character is set (id 0), FrameAni stops here and nothing animates.
            if (clerkId == 0)
            {
                return;
            }
            // Each sprite stays on screen until frame reaches framerate*frameScale. With 6 frames,
            // the threshold is 5, so each sprite lasts 6 Updates; with 3 frames, it is
            // 5*(5/3)≈8.33, so each sprite lasts 10 Updates.
            if (frame / (framerate * frameScale) >= 1)
            {
                //动画完成
                if (frameIndex >= aniSpriteList[aniSta][rotation].Count)
                {
//           完成，重置默认
                    if (loop > 0 && frameLoop + 1 >= loop)
                    {
                        PlayAni(RoleAniState.IDLE, 0);
                        return;
                    }

                    if (loop > 0)
                    {
                        frameLoop++;
                    }

                    frameIndex = 0;
                }
                mSprite.sprite = aniSpriteList[aniSta][rotation][frameIndex];
                mSprite.SetNativeSize();
                frameIndex++;
                frame = 0;
            }
            else
            {
                frame++;
            }
        }

        /// <summary>
        /// 动画
        /// </summary>
        /// <param name="mSta">动画状态</param>
        /// <param name="loop">循环次数：0，不循环</param>
        public void PlayAni(RoleAniState mSta, int loop)
        {
            // NONE leaves the current state, loop count and animation untouched.
            if (mSta == RoleAniState.NONE)
            {
                return;
            }
            sta = mSta;
            this.loop = loop;
            // The loop count is stored even if the animation name stays the same, in which case
            // _playAni does not restart frames or reset frameLoop.
            _playAni(_getAniName(sta));
        }

        private void _playAni(string ani)
        {
            // Asking for the animation already playing does not restart it, so repeated WALK
            // requests do not jump back to the first frame.
            if (ani == aniSta)
            {
                return;
            }
            aniSta = ani;
            frame = 0;
            frameIndex = 0;
            frameLoop = 0;
            int count = aniSpriteList[aniSta][0].Count;
            // Short animations are slowed down so that one pass lasts at least about as long as
            // framerate frames. The frame count is taken from the first direction's list.
            if (count < framerate)
            {
                frameScale = (float)framerate / count;
            } else {
                frameScale = 1;
            }

            // Shows the first frame at once instead of waiting for the next timed step.
            mSprite.sprite = aniSpriteList[aniSta][rotation][frameIndex];
            mSprite.SetNativeSize();
        }

        private string _getAniName(RoleAniState sta)
        {
            switch (sta)
            {
                case RoleAniState.IDLE:
                    return "idle";
                case RoleAniState.WALK:
                    return "walk";
                default:
                    return "idle";
            }
        }
        public void Say(string txt)
        {
            if (imgChat == null) return;
            
            imgChat.gameObject.SetActive(true);
            imgChat.transform.Find("txtChat").GetComponent<Text>().text = txt;
            
            //不用删除之前的任务了！
            //修改之前的任务就好啦！
            if (timeId == -1)
            {
                timeId = PETimer.GetIntance().AddTimeTask(() => {
                    imgChat.gameObject.SetActive(false);
                    timeId = -1;
                }, 5000, PETimeUnit.Millisecond, 1);
            }
            else
            {
                PETimer.GetIntance().ReplaceTimeTask(timeId, () => {
                    imgChat.gameObject.SetActive(false);
                    timeId = -1;
                }, 5000, PETimeUnit.Millisecond, 1);
            }
        }
    }
}
