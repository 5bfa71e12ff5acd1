/*
 * Drives a map character drawn as frame-by-frame sprite animation. A lazily built static table
 * maps each action name to four direction rows, and each row holds a frame rate followed by
 * frame-name suffixes. GetRoleSpriteFrame loads those frames from the "mapscene.unity3d" bundle
 * once per role name and caches them in a static dictionary that all instances share.
 * InitSpriteFrame must run before SpriteUpdate or FrameCount, and Awake must have found the child
 * objects before any display method is called. Chat bubbles are fetched lazily through
 * InitNodeChat, and effects are child objects under objEffect that an optional timer can remove.
 */
using GameBase;
using GameBase.Type;
using GameMgr;
using System.Collections.Generic;
using UnityEngine;

namespace GameMap
{
    public class Role : MonoBehaviour
    {
        public static bool isPlay = false;
        public static float gloabalSpeed = 1;

        /// <summary>
        /// The cache is keyed by role name only. The first request for a name decides whether clerk
        /// or customer actions are loaded, and later requests with the other flag get that same
        /// dictionary.
        /// </summary>
        private static Dictionary<string, Dictionary<string, List<List<Sprite>>>> roleSpriteDic = new Dictionary<string, Dictionary<string, List<List<Sprite>>>>();//存储所有Role的sprite

        /// <summary>
        /// Points at the shared cached dictionary. It stays empty until InitSpriteFrame runs.
        /// </summary>
        private Dictionary<string, List<List<Sprite>>> aniSpriteList = new Dictionary<string, List<List<Sprite>>>();
        /// <summary>
        /// Also selects the branch in InitNodeChat.
        /// </summary>
        private bool bClerk = true;
        /// <summary>
        /// -1 means no removal timer is pending for the current effect.
        /// </summary>
        private int effectTimeId = -1;

        //动作列表
        private static Dictionary<string, object[][]> aniKeyList;
        //服务动作
        private static List<string> customerAniList;
        //员工动作
        private static List<string> clerkAniList;

        private UnityEngine.GameObject objRole;//绘制层
        private UnityEngine.GameObject objHead;//聊天
        private UnityEngine.GameObject objIcon;//图标
        private UnityEngine.GameObject objEffect;//特效
        private NodeChat nodeChat;
        private UnityEngine.SpriteRenderer mSprite;//绘制层
        private UnityEngine.SpriteRenderer effSprite;

        /// <summary>
        /// Builds the table on first call and returns it afterwards. It also fills clerkAniList and
        /// customerAniList, so any code reading those lists must call this first. Each action has
        /// four rows, one per direction index 0 to 3. Element 0 of a row is a boxed int frame rate,
        /// and the rest are frame suffixes; for example, eat row 1 is rate 6 with frames eat3,
        /// eat4, eat3.
        /// </summary>
        static Dictionary<string, object[][]> GetAniKeyList()
        {
            if (aniKeyList == null)
            {
                aniKeyList = new Dictionary<string, object[][]>();
                aniKeyList.Add("walk", new object[][]{
                    new object[]{ 8, "walk1", "walk2", "walk3", "walk4" },
                    new object[]{ 8, "walk1", "walk2", "walk3", "walk4" },
                    new object[]{ 8, "walk1", "walk2", "walk3", "walk4" },
                    new object[]{ 8, "walk1", "walk2", "walk3", "walk4" },
                });
                aniKeyList.Add("eat", new object[][]{
                    new object[]{ 6, "eat1", "eat2" , "eat1"},
                    new object[]{ 6, "eat3", "eat4", "eat3" },
                    new object[]{ 6, "eat3", "eat4", "eat3" },
                    new object[]{ 6, "eat1", "eat2", "eat1"},
                });
                aniKeyList.Add("idle", new object[][]{
                    new object[]{ 6, "idle", "idle", "idle" },
                    new object[]{ 6, "idle", "idle", "idle" },
                    new object[]{ 6, "idle", "idle", "idle" },
                    new object[]{ 6, "idle", "idle", "idle" },
                });
                aniKeyList.Add("seat", new object[][]{
                    new object[]{ 6, "sit1", "sit1" , "sit1"},
                    new object[]{ 6, "sit2", "sit2", "sit2" },
                    new object[]{ 6, "sit2", "sit2", "sit2" },
                    new object[]{ 6, "sit1", "sit1", "sit1"},
                });
                aniKeyList.Add("order", new object[][]{
                    new object[]{ 6, "idle", "order1" , "order1"},
                    new object[]{ 6, "idle", "order2", "order2" },
                    new object[]{ 6, "idle", "order2", "order2" },
                    new object[]{ 6, "idle", "order1", "order1"},
                });
                aniKeyList.Add("send", new object[][]{
                    new object[]{ 6, "send1", "send2" , "send3","send4"},
                    new object[]{ 6, "send1", "send2", "send3", "send4"},
                    new object[]{ 6, "send1", "send2", "send3", "send4"},
                    new object[]{ 6, "send1", "send2", "send3", "send4"},
                });
                // These rows hold five frames each, unlike the three or four of the other actions.
                aniKeyList.Add("onFood", new object[][]{
                    new object[]{ 6, "onfood1", "onfood1" , "onfood1" , "order1" ,"order1"},
                    new object[]{ 6, "onfood2", "onfood2", "onfood2" ,"order2" , "order1"},
                    new object[]{ 6, "onfood1", "onfood2", "onfood2" ,"order2" , "order1"},
                    new object[]{ 6, "onfood2", "onfood1", "onfood1" , "order1" ,"order1"},
                });
                aniKeyList.Add("cook", new object[][]{
                    new object[]{ 6, "cook1", "cook2" , "cook3"},
                    new object[]{ 6, "cook1", "cook2", "cook3"},
                    new object[]{ 6, "cook1", "cook2", "cook3"},
                    new object[]{ 6, "cook1", "cook2", "cook3"},
                });

                // Clerks get order, send, onFood and cook but no seat or eat; customers get seat
                // and eat only, besides walk and idle.
                clerkAniList = new List<string>();
                clerkAniList.Add("walk");
                clerkAniList.Add("idle");
                clerkAniList.Add("order");
                clerkAniList.Add("send");
                clerkAniList.Add("onFood");
                clerkAniList.Add("cook");
                customerAniList = new List<string>();
                customerAniList.Add("walk");
                customerAniList.Add("idle");
                customerAniList.Add("seat");
                customerAniList.Add("eat");

            }
            return aniKeyList;
        }
        /// <summary>
        /// Subtracts 1 because element 0 is the rate: walk gives 5 - 1 = 4 frames. An unknown name
        /// returns 1, and a rotation outside 0 to 3 throws.
        /// </summary>
        public static int frameCount(string ani, int rotation)
        {
            GetAniKeyList();
            if (aniKeyList.ContainsKey(ani))
            {
                return aniKeyList[ani][rotation].Length - 1;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Reads the rate from the first direction row only and unboxes it to int. An unknown name
        /// returns 60.
        /// </summary>
        public static int frameRate(string ani)
        {
            GetAniKeyList();
            if (aniKeyList.ContainsKey(ani))
            {
                return (int)aniKeyList[ani][0][0];
            }
            else
            {
                return 60;
            }
        }

        /// <summary>
        /// 获取角色资源帧
        /// </summary>
        /// <param name="bclerk"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Dictionary<string, List<List<Sprite>>> GetRoleSpriteFrame(bool bclerk, string name)
        {
            // A cache hit returns the same dictionary instance that other roles with this name
            // use.
            if (roleSpriteDic.ContainsKey(name))
            {
                return roleSpriteDic[name];
            }
            else
            {
                var animation = GetAniKeyList();//获取动作列表
                Dictionary<string, List<List<Sprite>>> dic = new Dictionary<string, List<List<Sprite>>>();
                List<string> curAni = null;
                if (bclerk)
                {
                    curAni = clerkAniList;
                }
                else
                {
                    curAni = customerAniList;
                }
                // Direction order and frame order are kept exactly as in the table, so a sprite
                // list index matches a frame position.
                TextrueManager textureMgr = TextrueManager.getInstance();
                //遍历所有动作
                for (int i = 0; i < curAni.Count; i++)
                {
                    string key = curAni[i];//动作名
                    var frameList = animation[key];//获取对应动作内容
                    List<List<Sprite>> spriteFrameList = new List<List<Sprite>>();
                    //遍历所有方向
                    for (int j = 0; j < frameList.Length; j++)
                    {
                        List<Sprite> frameList2 = new List<Sprite>();//存储单方向资源帧
                        for (int k = 1; k < frameList[j].Length; k++)//“.Length”是总帧数+1，k从1开始
                        {
                            string frameName = (string)frameList[j][k];//获取资源帧名
                            // The asset name is the role name, a hyphen and the suffix; for role X
                            // and frame walk2 that is X-walk2. Repeated suffixes such as idle load
                            // the same asset several times, so the frame count stays the same.
                            Sprite sprite = textureMgr.LoadBundleSprite("mapscene.unity3d", name + "-" + frameName);
                            frameList2.Add(sprite);//存储资源帧
                        }
                        spriteFrameList.Add(frameList2);//一方向资源帧集合
                    }
                    dic.Add(key, spriteFrameList);//存储动作（包含动作方向）
                }
                // Add cannot hit a duplicate because the key was checked above.
                roleSpriteDic.Add(name, dic);//存储Role名
                return dic;
            }
        }

        //初始化帧动画精灵
        public void InitSpriteFrame(bool bclerk, string name)
        {
            // SpriteUpdate and FrameCount index into aniSpriteList, so this must run before either
            // of them.
            bClerk = bclerk;
            aniSpriteList = GetRoleSpriteFrame(bclerk, name);
        }
        protected virtual void Awake()
        {
            // The lookups go by child name. objHead sits directly under the role, while sprIcon
            // and objEffect sit under sprRole. A missing child makes .gameObject throw.
            objRole = transform.Find("sprRole").gameObject;
            objHead = transform.Find("objHead").gameObject;
            objIcon = objRole.transform.Find("sprIcon").gameObject;
            objEffect = objRole.transform.Find("objEffect").gameObject;
            objIcon.SetActive(false);
            mSprite = objRole.GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Fetches a chat node from UIMapLayer only once, then attaches it to objHead so the bubble
        /// follows the head.
        /// </summary>
        protected void InitNodeChat()
        {
            if (nodeChat == null)
            {
                if (bClerk)
                {
                    nodeChat = UIMapLayer.GetIntance().GetChatNode();
                }
                else
                {
                    nodeChat = UIMapLayer.GetIntance().GetChatNode();
                }
                nodeChat.SetTarget(objHead.transform);
            }
        }

        protected virtual void Start()
        {
        }
        protected virtual void Update()
        {

        }

        /// <summary>
        /// 重置角色颜色
        /// </summary>
        public void ResetSpriteColor()
        {
            mSprite.color = Constant.dayColor;
        }

        /// <summary>
        /// 重置角色着色
        /// </summary>
        public void ResetSpriteMat(int color)
        {
            GameBase.Common.SetSpriteMatColor(mSprite, color);
        }

        public virtual void Say(string s)
        {
            // The first message creates the bubble, so none is made until something is said. The
            // same pattern repeats in the methods below.
            InitNodeChat();
            if (nodeChat)
                nodeChat.Say(s);
        }

        public virtual void SayFood(List<MenuInfo> list)
        {
            InitNodeChat();
            nodeChat?.SayFood(list);
        }

        public virtual void ExpUp(int exp, int up, int max, int mult)
        {
            InitNodeChat();
            if (nodeChat)
                nodeChat.ExpUp(exp, up, max, mult);
        }
        public virtual void ShowLike(int score, float exp)
        {
            InitNodeChat();
            if (nodeChat)
                nodeChat.ShowLike(score, exp);
        }

        /// <summary>
        /// 员工经验变化
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="up"></param>
        /// <param name="max"></param>
        public virtual void ClerkExpUp(int exp, int up, int max)
        {
            InitNodeChat();
            if (nodeChat)
                nodeChat.ClerkExpUp(exp, up, max);
        }

        public virtual void ShowMood(MoodType mood)
        {
            InitNodeChat();
            nodeChat?.ShowMood(mood);
        }

        public virtual void StartTimePro(double time)
        {
            InitNodeChat();
            nodeChat?.StartTimePro(time);
        }

        public virtual void endTimePro()
        {
            InitNodeChat();
            if (nodeChat)
                nodeChat.endTimeLoop();
        }
        public void ShowSpec()
        {
            InitNodeChat();
            nodeChat?.ShowSpec();
        }

        public void ShowLove()
        {
            InitNodeChat();
            nodeChat?.ShowLove();
        }

        public void GoodTip(int type)
        {
            InitNodeChat();
            nodeChat?.GoodTip(type);
        }

        public virtual void Clear()
        {
            // Clears only an existing bubble without creating one, then removes every effect and
            // cancels any pending timer.
            if (nodeChat)
                nodeChat.Clear();
            DelEffect();
        }

        /// <summary>
        /// 设置角色动作帧
        /// </summary>
        /// <param name="sta">动作名，如walk</param>
        /// <param name="rotation"></param>
        /// <param name="index">帧序列</param>
        public void SpriteUpdate(string sta, int rotation, int index)
        {
            // An empty action name leaves the current frame unchanged. An action this role did not
            // load throws KeyNotFoundException.
            if (sta == "")
                return;
            // index must be below FrameCount(sta, rotation), and rotation must be 0 to 3.
            mSprite.sprite = aniSpriteList[sta][rotation][index];
        }

        /// <summary>
        /// 角色动作帧总数
        /// </summary>
        /// <param name="sta"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public int FrameCount(string sta, int rotation)
        {
            if (sta == "")
                return 0;
            // Counts the loaded sprites, which equals the static frameCount for the same action
            // and direction.
            return aniSpriteList[sta][rotation].Count;
        }

        /// <summary>
        /// 设置角色层级
        /// </summary>
        /// <param name="order"></param>
        public void UpdateOrder(int order)
        {
            mSprite.sortingOrder = order;
            // Keeps the effect one order below the role so it draws behind it.
            if (effSprite != null)
                effSprite.sortingOrder = order - 1;
        }

        /// <summary>
        /// 设置角色层
        /// </summary>
        /// <param name="layer"></param>
        public void UpdateSortLayer(string layer)
        {
            mSprite.sortingLayerName = layer;
        }

        public void RoleFlip(bool b)
        {
            if (mSprite)
            {
                mSprite.flipX = b;
            }
        }

        public void ShowIcon(string name)
        {
            objIcon.GetComponent<SpriteRenderer>().sprite = TextrueManager.GetUISpr(name);
            objIcon.SetActive(true);
        }

        public void HideIcon()
        {
            objIcon.SetActive(false);
        }

        public void UpdateIconPos(RoleDirect rotation)
        {
            // Top directions put the icon behind the role (order - 1) and higher (y 0.5). Bottom
            // directions put it in front (order + 1) and lower (y 0.2). The sign of x follows left
            // or right, and any other direction leaves the icon unchanged.
            if (rotation == RoleDirect.TOP_RIGHT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder - 1;
                objIcon.transform.localPosition = new Vector3(0.2f, 0.5f, 0);
            }
            else if (rotation == RoleDirect.BOTTOM_RIGHT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder + 1;
                objIcon.transform.localPosition = new Vector3(0.2f, 0.2f, 0);
            }
            else if (rotation == RoleDirect.TOP_LEFT)
            {
                objIcon.transform.localPosition = new Vector3(-0.2f, 0.5f, 0);
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder - 1;
            }
            else if (rotation == RoleDirect.BOTTOM_LEFT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder + 1;
                objIcon.transform.localPosition = new Vector3(-0.2f, 0.2f, 0);
            }
        }
        /// <summary>
        /// Uses the same order rule without moving the icon. It reads the role's current
        /// sortingOrder, so call it after UpdateOrder.
        /// </summary>
        public void UpdateIconOrder(RoleDirect rotation)
        {
            if (rotation == RoleDirect.TOP_RIGHT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder - 1;
            }
            else if (rotation == RoleDirect.BOTTOM_RIGHT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder + 1;
            }
            else if (rotation == RoleDirect.TOP_LEFT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder - 1;
            }
            else if (rotation == RoleDirect.BOTTOM_LEFT)
            {
                objIcon.GetComponent<SpriteRenderer>().sortingOrder = mSprite.sortingOrder + 1;
            }
        }

        /// <summary>
        /// 角色添加特效
        /// </summary>
        /// <param name="res">特效资源名</param>
        /// <param name="time">特效播放时间（ms），0为不删除</param>
        public void AddEffect(string res, float time)
        {
            GameObject eff = TextrueManager.GetUIObj(res);
            // A missing resource returns before the old effect is deleted, so the previous effect
            // stays.
            if (eff == null)
                return;
            // Deleting first also cancels the old timer, so that timer cannot remove the new
            // effect.
            this.DelEffect();//删除上一动作特效
            if (time > 0)
            {
                //定时器执行动作
                effectTimeId = GTimer.GetIntance().AddTimeTask(() =>
                {
                    _delEffect();
                    effectTimeId = -1;
                }, time, PETimeUnit.Millisecond, 1);
            }
            // The local transform is reset so the effect sits at the sprite origin with no extra
            // rotation or scale.
            GameObject go = Instantiate(eff);
            go.transform.SetParent(this.objEffect.transform);
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.name = "effect_" + res;
            // The prefab's first child must carry a SpriteRenderer. Its layer and order are copied
            // so it draws just behind the role, and effSprite is stored so UpdateOrder keeps that
            // offset.
            SpriteRenderer sr = go.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
            sr.sortingLayerName = this.mSprite.sortingLayerName;
            sr.sortingOrder = mSprite.sortingOrder - 1;
            effSprite = sr;
        }

        public void DelEffect(string res)
        {
            // Removes only the first child with this name. effSprite is cleared whether or not a
            // match was found, and any pending timer is left running.
            Transform go = objEffect.transform.Find("effect_" + res);
            if (go)
            {
                Destroy(go.gameObject);
            }
            effSprite = null;
        }

        public void DelEffect()
        {
            // Destroy takes effect at the end of the frame, so the children stay in place while
            // the loop runs.
            for (int i = objEffect.transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.GameObject go = objEffect.transform.GetChild(i).gameObject;
                Destroy(go);
            }
            effSprite = null;
            // Cancels the pending removal timer so it cannot fire later on an effect added
            // afterwards.
            if (effectTimeId > 0)
            {
                GTimer.GetIntance().DeleteTimeTask(effectTimeId);
                effectTimeId = -1;
            }
        }

        /// <summary>
        /// The timer callback's version of DelEffect. It skips timer cancellation because the
        /// running timer is the one calling it.
        /// </summary>
        private void _delEffect()
        {
            for (int i = objEffect.transform.childCount - 1; i >= 0; i--)
            {
                GameObject go = objEffect.transform.GetChild(i).gameObject;
                Destroy(go);
            }
            effSprite = null;
        }

        /// <summary>
        /// 更新职位
        /// </summary>
        /// <param name="type"></param>
        public void UpdatePostType(ClerkPostType type)
        {
        }
    }
}
