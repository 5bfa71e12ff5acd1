/*
 * Implements a restaurant clerk as a behavior-tree role. InitRoleInfo reads the clerk's record
 * from ClerkCtrl and its data_clerk config, builds the sprite and buffs, places the clerk at the
 * back door and starts the "clerk_start" tree on a later frame. CreateBTCondition and
 * CreateBTAction turn config ids into condition callbacks and into the nested BTAction_ClerkWalk
 * and BTAction_ClerkTHING actions. Those actions switch on the config "bkey" and call the clerk's
 * order, cooking, serving, payment, purchase and speech methods. clerkSta holds the current task
 * stage, while curWorkSta is a local copy of the ClerkCtrl work status that the transition
 * conditions compare against and then update. ResetAttr rebuilds roleAttr from clerk data, mood
 * and layered buffs, and instances are handed out from a shared static pool.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameBase.Type;
using GameMap.CBehavior;
using LitJson;
using UnityEngine;

namespace GameMap
{
    /// <summary>
    /// 店员角色
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract]
    public class RoleClerk : RoleBase
    {
        /// <summary>
        /// Alias over baseId: reading or writing clerkId reads or writes baseId, so proto member 1
        /// carries the same value that config lookups and ClerkCtrl calls use.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1)]
        public int clerkId
        {
            get
            {
                return baseId;
            }
            set
            {
                baseId = value;
            }
        }
        /// <summary>
        /// Current task stage. It is normally changed through UpdateStatus, which also clears the
        /// order state on EMPTY; ReadyOrder is the one place that assigns ACEPT directly.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2)]
        public ClerkStatus clerkSta;

        /// <summary>
        /// 是否空闲
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return clerkSta == ClerkStatus.EMPTY;
            }
        }

        /// <summary>
        /// True once ReadyOrder has moved the clerk from PRE_ACEPT to ACEPT.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return clerkSta == ClerkStatus.ACEPT;
            }
        }

        /// <summary>
        /// 是否工作中
        /// </summary>
        public bool IsWork
        {
            get
            {
                return curWorkSta == ClerkWorkStatus.ON_WORK;
            }
        }

        public bool IsWaiter
        {
            get
            {
                return pType == global::GameBase.Type.ClerkPostType.WAITER;
            }
        }

        public bool IsChef
        {
            get
            {
                return pType == global::GameBase.Type.ClerkPostType.CHEF;
            }
        }

        public bool IsPurchase
        {
            get
            {
                return pType == global::GameBase.Type.ClerkPostType.PURCHASE;
            }
        }

        /// <summary>
        /// Tests the MASTER post, the same check IsMasterPost makes for the "is_master" and
        /// "is_cashier" conditions.
        /// </summary>
        public bool IsCashier {
            get{
                return pType == global::GameBase.Type.ClerkPostType.MASTER;
            }
        }

        /// <summary>
        /// 店员岗位类型
        /// </summary>
        [global::ProtoBuf.ProtoMember(11)]
        public ClerkPostType pType;

        /// <summary>
        /// 店员工作类型
        /// </summary>
        [global::ProtoBuf.ProtoMember(12)]
        private ClerkWorkStatus curWorkSta;

        /// <summary>
        /// 客户管理
        /// </summary>
        [global::ProtoBuf.ProtoMember(10)]
        public int customerIndex { get; set; }

        /// <summary>
        /// 烹饪结束时间
        /// </summary>
        [global::ProtoBuf.ProtoMember(14)]
        public double cookEndTime;

        /// <summary>
        /// BUFF 效果id
        /// </summary>
        [global::ProtoBuf.ProtoMember(15)]
        public int buffEffect;

        /// <summary>
        /// 上次为空的时间
        /// </summary>
        [global::ProtoBuf.ProtoMember(16)]
        public double lastEmptyTime;
        
        /// <summary>
        /// buff结束时间
        /// </summary>
        [global::ProtoBuf.ProtoMember(17)]
        public double lastEffectEndTime;

        /// <summary>
        /// 上次说话时间
        /// </summary>
        [global::ProtoBuf.ProtoMember(18)]
        public double lastSayTime;

        /// <summary>
        /// 设置为空闲
        /// </summary>
        [global::ProtoBuf.ProtoMember(19)]
        public bool nextFrameToEmpty = false;

        /// <summary>
        /// 返回索引值用于特殊对话
        /// </summary>
        [global::ProtoBuf.ProtoMember(13)]
        public int clerkIndex = 99;

        /// <summary>
        /// One pool shared by every clerk. ClearRolePool sets it to null, and GetRole and
        /// RecoverRole then build a new empty pool on first use, so instances recycled before the
        /// clear are dropped.
        /// </summary>
        [global::System.NonSerialized]
        public static GameMgr.ClassPool<RoleClerk> rolePool = new GameMgr.ClassPool<RoleClerk>();


        /// <summary>
        /// Takes an instance from the pool and re-creates the pool if it was cleared; the caller
        /// still has to run InitRoleInfo on the instance.
        /// </summary>
        public static RoleClerk GetRole()
        {
            if (rolePool == null)
            {
                rolePool = new GameMgr.ClassPool<RoleClerk>();
            }
            return rolePool.New();
        }

        /// <summary>
        /// Returns an instance to the pool. After ClearRolePool, the instance goes into a newly
        /// created pool instead.
        /// </summary>
        public static void RecoverRole(RoleClerk role)
        {
            if (rolePool == null)
            {
                rolePool = new GameMgr.ClassPool<RoleClerk>();
            }
            rolePool.Recover(role);
        }

        /// <summary>
        /// Drops the pool reference; the next GetRole or RecoverRole lazily creates a replacement.
        /// </summary>
        public static void ClearRolePool()
        {
            rolePool = null;
        }


        /// <summary>
        /// 【角色超类】初始化
        /// </summary>
        public override void InitRoleInfo(int mId)
        {
            // The clerk flag is set before the base initialisation runs, so it is already in place
            // while base.InitRoleInfo executes.
            bClerk = true;
            base.InitRoleInfo(mId);
            // baseId is assigned again after base initialisation so that every later lookup in
            // this method uses mId.
            baseId = mId;
            // Stamps the clerk's on-work time in ClerkCtrl with the current millisecond clock
            // before the record is read back.
            Control.ControlBase<Control.ClerkCtrl>.GetIntance().UpdateOnWorkTime(baseId, TimeMgr.GetIntance().NowMilliseconds());
            // The stored record supplies the post and the work status. curWorkSta starts equal to
            // the stored status, so the IsTo* transition conditions fire only when ClerkCtrl
            // changes it later.
            global::GameNetCenter.LocalDataType.ClerkData clerkInfo = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(baseId);
            pType = clerkInfo.post;
            curWorkSta = clerkInfo.sta;

            // The data_clerk row drives the visuals: res_name builds the sprite frame name
            // "clerk-" plus res_name, and the node is named "clerk_" plus the id, for example
            // "clerk_5" for mId 5.
            System.Collections.Generic.Dictionary<string, LitJson.JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            string res_name = (string)tpl_data["res_name"];
            InitSpriteFrame("clerk-" + res_name);
            CreateRole("clerk_" + mId);
            // mRoleNode can still be null after CreateRole, so the post badge is updated only when
            // a node exists.
            if (mRoleNode != null)
            {
                mRoleNode.UpdatePostType(pType);
            }
            // The config "color" value is passed as an int to select the sprite material.
            this.ResetSpriteMat((int)tpl_data["color"]);
            // Buffs are loaded after the visual node exists; InitBuff adds the saved skills but
            // does not call ResetAttr.
            InitBuff();

            // Resolves the slot index now so that the kitchen and free-position lookups have a
            // value; ClerkIndex would otherwise resolve it lazily from the sentinel 99.
            clerkIndex = MapOptManager.GetIntance().GetClerkIndex(baseId, pType);
            // Starts at rate 1; ResetAttr later replaces this with moveRate, and walk actions set
            // their own speeds.
            UpdateSpeed(1f);
            // The clerk spawns on the back-door cell, which is also where the "act_mv_backdoor"
            // walk ends.
            Vector3Int bp = GetBackDoorPos();
            cellX = bp.x;
            cellY = bp.y;

            SetBehaviorId("clerk_start");

            // StartPlay is queued as a PETimer frame task instead of being called inline, so the
            // behavior tree starts only after this initialisation has returned.
            PETimer.GetIntance().AddFrameTask(()=>{
                this.StartPlay();
            }, 1, 1);
        }

        /// <summary>
        /// 当被点击
        /// </summary>
        public override void Click()
        {
            // For the clerk with baseId 1, only the base click handling runs.
            base.Click();
            if (baseId == 1)
            {
                return;
            }
            // A clickTime of 0 means no earlier click. The first click, and any click more than
            // 1000 sceneTime units after the previous one, tries a type-6 line and shows the mood.
            // A quicker second click opens UIClerk instead; for example, clicks at 5000 and 5600
            // open the panel, while clicks at 5000 and 6200 only speak again.
            if (clickTime == 0)
            {
                RandomSay(6);
                clickTime = sceneTime;
                ShowMood(GetMood());
            }
            else
            {
                if (sceneTime - clickTime > 1000)
                {
                    RandomSay(6);
                    clickTime = sceneTime;
                    ShowMood(GetMood());
                }
                else
                {
                    clickTime = sceneTime;
                    // UIClerk receives the parameters [1, baseId].
                    System.Collections.Generic.List<int> intParam = new System.Collections.Generic.List<int>();
                    intParam.Add(1);
                    intParam.Add(this.baseId);
                    GameUI.UIMgr.PopupUI("UIClerk", intParam);
                }
            }
        }

        /// <summary>
        /// 角色清理
        /// </summary>
        public override void Clear()
        {
            // Base cleanup runs first; ClearBuff then removes this clerk's tagged buffs and its
            // config team buffs.
            base.Clear();
            ClearBuff();
        }

        /// <summary>
        /// 【角色超类】重载模型
        /// </summary>
        public override void ReloadObj()
        {
            // Rebuilds the view for an existing clerk from the same data_clerk fields that
            // InitRoleInfo uses, keeping the already-set baseId, and then runs the base reload.
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            string res_name = (string)tpl_data["res_name"];
            InitSpriteFrame("clerk-" + res_name);
            CreateRole("clerk_" + baseId);
            this.ResetSpriteMat((int)tpl_data["color"]);
            base.ReloadObj();
            InitBuff();
            // Visibility follows the saved curWorkSta, so an off-work clerk is hidden again right
            // after the reload.
            UpdateSelfShow();

            // Restarts the progress bar from the serialized cookEndTime, so a cook that was in
            // progress when the clerk was saved shows its bar again.
            StartTimePro(cookEndTime);
            //更新岗位类型
            if(mRoleNode != null)
            {
                mRoleNode.UpdatePostType(pType);
            }
        }

        public override void BuffTick(double now, double now_seconds)
        {
            base.BuffTick(now, now_seconds);
        }

        /// <summary>
        /// 网格改变时，更新自身
        /// </summary>
        protected override void GridChange()
        {
            // After the base grid update, every "meet" effect from the buff manager is checked
            // against its data_buff row. Rows whose meet_list has fewer than three entries are
            // skipped; otherwise the first three entries are passed to ClerkMeet.
            base.GridChange();
            System.Collections.Generic.List<int> effectList = buffMgr.GetMeetEffect();
            if(effectList == null || effectList.Count == 0)
            {
                return;
            }
            foreach(int effId in effectList)
            {
                Dictionary<String, JsonData> mpl_data = GameMgr.GameDataConfig.getConfigData("data_buff", effId);
                if (mpl_data["meet_list"].Count >= 3)
                {
                    if (MapOptManager.GetIntance().ClerkMeet((int)mpl_data["meet_list"][0], (int)mpl_data["meet_list"][1], (int)mpl_data["meet_list"][2]))
                {
                    // On a meet there is a 10% roll. If it succeeds, CLERK_SKILL_UPDATE is sent
                    // when next_buff has at least two entries, and CLERK_BUFF_EFFECT is always
                    // sent with the row's effect_id; if the roll fails, nothing is sent.
                    if(UnityEngine.Random.Range(0f, 1f) < 0.1f)
                    {
                        if (mpl_data["next_buff"].Count > 1)
                        {
                            EventCenter.Send<int, int>(EventType.CLERK_SKILL_UPDATE, (int)mpl_data["next_buff"][0], (int)mpl_data["next_buff"][1]);
                        }
                        //获取值
                        EventCenter.Send<int>(EventType.CLERK_BUFF_EFFECT, (int)mpl_data["effect_id"]);
                    }
                }    
                }
            }
        }

        /// <summary>
        /// 初始化BUFF
        /// </summary>
        public void InitBuff()
        {
            // The buff manager is created only once, so ReloadObj reuses the existing one.
            // SetTypeInfo labels it with type 1 and the clerk id before the saved skill ids from
            // newSkill are added.
            if (buffMgr == null)
            {
                buffMgr = new RoleBuff();
            }
            buffMgr.SetTypeInfo(1, clerkId);
            global::GameNetCenter.LocalDataType.ClerkData data = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(baseId);
            _addBuffList(data.newSkill);            
        }


        /// <summary>
        /// 初始化集体BUFF
        /// </summary>
        public void InitTeamBuff()
        {
            // Registers each team_buff_list id from config with MapOptManager; ClearBuff removes
            // the same list through DelTeamBuffId.
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            _addTeamBuff(tpl_data["team_buff_list"]);
        }


        /// <summary>
        /// 添加BUFF
        /// </summary>
        /// <param name="buffId"></param>
        public void AddNewBuff(int buffId)
        {
            // Attributes are rebuilt only when AddBuffClerk returns 1. Every other return leaves
            // roleAttr as it was.
            int ret = buffMgr.AddBuffClerk(buffId, nowTime, "clerk_"+ clerkId);
            if (ret == 1)
            {
                ResetAttr();
            }
        }

        public void DelBuffByMainType(int buffType)
        {
            buffMgr.DelBuffByMainType(buffType);
        }

        /// <summary>
        /// BUFF删除通知
        /// </summary>
        /// <param name="buffId"></param>
        public void OnBuffRemove(int buffId)
        {

        }

        /// <summary>
        /// 添加BUFF列表
        /// </summary>
        /// <param name="list"></param>
        private void _addBuffList(LitJson.JsonData list)
        {
            // Adds each id in a JSON array as a clerk buff, tagged "clerk_" plus clerkId, the same
            // tag ClearBuff removes by. An empty array adds nothing.
            if(list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int buffId = (int)list[i];
                    buffMgr.AddBuffClerk(buffId, nowTime, "clerk_" + clerkId);
                }
            }
        }

        /// <summary>
        /// Overload for saved skill records; each skillId becomes a buff with the same owner tag.
        /// </summary>
        private void _addBuffList(System.Collections.Generic.List<global::GameNetCenter.LocalDataType.ClerkSkillInfo> list)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int buffId = list[i].skillId;
                    buffMgr.AddBuffClerk(buffId, nowTime, "clerk_" + clerkId);
                }
            }
        }

        /// <summary>
        /// Overload for a plain id list, with the same tagging and empty-list behaviour.
        /// </summary>
        private void _addBuffList(System.Collections.Generic.List<int> list)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int buffId = list[i];
                    buffMgr.AddBuffClerk(buffId, nowTime, "clerk_" + clerkId);
                }
            }
        }

        /// <summary>
        /// Each id in the JSON array is registered as a map-wide team buff through MapOptManager.
        /// </summary>
        private void _addTeamBuff(LitJson.JsonData list)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int buffId = (int)list[i];
                    MapOptManager.GetIntance().AddTeamBuff(buffId);
                }
            }
        }

        /// <summary>
        /// Reverse of _addTeamBuff: each listed id is removed from MapOptManager's team buffs.
        /// </summary>
        private void _delTeamBuff(LitJson.JsonData list)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    int buffId = (int)list[i];
                    MapOptManager.GetIntance().DelTeamBuffId(buffId);
                }
            }
        }

        /// <summary>
        /// 清理所有 BUFF
        /// </summary>
        public override void ClearBuff()
        {
            // buffMgr is null if InitBuff never ran, so only the tagged removal is guarded. The
            // config team buffs are removed in every case.
            if(buffMgr != null)
            {
                buffMgr.ClearBuff("clerk_" + clerkId);
            }
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            _delTeamBuff(tpl_data["team_buff_list"]);
        }

        /// <summary>
        /// 重置店员属性
        /// </summary>
        public override void ResetAttr()
        {
            // The order of steps matters: each SacleAttr call applies to everything accumulated so
            // far, while values added after a scale are not affected by it. The sequence is clerk
            // attributes, the mood rate, flat self buffs, the self rate percent divided by 100,
            // and then global and game buffs for each target type from CLERK_ID through ALL.
            base.ResetAttr();
            roleAttr.Clear();
            MoodType mood = GetMood();
            float rate = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetMoodRate(mood);
            GameBase.Common.AddAttr(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkAttr(baseId), roleAttr);//for item
            GameBase.Common.SacleAttr(rate, roleAttr);//for item
            GameBase.Common.AddAttr(buffMgr.GetClerkAttrBuff(baseId, BuffTargetType.SELF), roleAttr);//for self
            GameBase.Common.SacleAttr((float)buffMgr.GetClerkAttrRateBuff(baseId, BuffTargetType.SELF) / 100f, roleAttr);//for self
            ResetClerkAttrBuff(baseId, BuffTargetType.CLERK_ID, roleAttr);
            ResetClerkAttrBuff(baseId, BuffTargetType.NEAR, roleAttr);
            ResetClerkAttrBuff(baseId, BuffTargetType.POST_TYPE, roleAttr);
            ResetClerkAttrBuff(baseId, BuffTargetType.STATE_TYPE, roleAttr);
            ResetClerkAttrBuff(baseId, BuffTargetType.CLERK_SEX_TYPE, roleAttr);
            ResetClerkAttrBuff(baseId, BuffTargetType.ALL, roleAttr);
            // The speed and the forced mood are refreshed after attributes, so both reflect the
            // newly built values.
            UpdateSpeed(moveRate);
            UpdateClerkBuff();
        }

        /// <summary>
        /// Adds flat attribute bonuses from the map-wide buffs (MapOptManager) and the game buffs
        /// (ClerkCtrl) for one target type. It then scales by their combined percent; for example,
        /// rates of 10 and 5 pass 0.15 to SacleAttr.
        /// </summary>
        private void ResetClerkAttrBuff(int id, BuffTargetType type, System.Collections.Generic.Dictionary<string, float> attrInfo)
        {
            GameBase.Common.AddAttr(MapOptManager.GetIntance().GetGlobalBuff().GetClerkAttrBuff(id, type), attrInfo);
            GameBase.Common.AddAttr(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetClerkAttrBuff(id, type), attrInfo);
            int add1 = MapOptManager.GetIntance().GetGlobalBuff().GetClerkAttrRateBuff(id, type);
            int add2 = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetClerkAttrRateBuff(id, type);
            GameBase.Common.SacleAttr((float)(add1 + add2) / 100f, attrInfo);
        }

        /// <summary>
        /// 获取角色当前移动速度 m/s
        /// </summary>
        /// <returns></returns>
        protected float GetRoleSpeed()
        {
            // Returns the "speed" attribute when ResetAttr has produced one, and 100 otherwise.
            if (roleAttr.ContainsKey("speed"))
            {
                return roleAttr["speed"];
            }
            return 100f;
        }

        /// <summary>
        /// 返还体力
        /// </summary>
        /// <param name="time"></param>
        public void RecoverPower(double time)
        {

        }

        /// <summary>
        /// 增加经验
        /// </summary>
        /// <param name="type"></param>
        private void AddExpAndPower(int type)
        {
            // The type selects the base experience key: 1 acpt (EventKitchen), 2 send (OnFood), 3
            // cook (DoneMenu), 4 buy (SayBuyFood). Any other type leaves the base at 0.
            int setExp = 0;
            if (type == 1)
            {
                setExp = GameBase.Common.GetGlobalValue("acpt_exp");
                GameBase.Common.GetGlobalValue("acpt_power");
            }
            else if (type == 2)
            {
                setExp = GameBase.Common.GetGlobalValue("send_exp");
                GameBase.Common.GetGlobalValue("send_power");
            }
            else if (type == 3)
            {
                setExp = GameBase.Common.GetGlobalValue("cook_exp");
                GameBase.Common.GetGlobalValue("cook_power");
            }
            else if (type == 4)
            {
                setExp = GameBase.Common.GetGlobalValue("buy_exp");
                GameBase.Common.GetGlobalValue("cook_power");
            }
            global::GameNetCenter.LocalDataType.ClerkData data = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(baseId);
            // ExpCalculate combines the base experience with the clerk's intel and exp_Add
            // attributes, and Convert.ToInt32 rounds a fractional result to the nearest integer,
            // with ties going to even.
            int exp = System.Convert.ToInt32(Control.ControlBase<Control.ClerkCtrl>.GetIntance().ExpCalculate(setExp, AttrValue("intel"), AttrValue("exp_Add")));
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk_lv", data.lv);
            int maxLv = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetMaxlv(baseId);
            // ClerkExpUp runs only while the clerk is below its maximum level and its post level
            // matches the post_lv of its current level row. UpdateClerkExp records the gain in
            // every case.
            if(data.lv < maxLv && data.postLv == (int)tpl_data["post_lv"])
            {
                Dictionary<String, JsonData> nextTable = GameMgr.GameDataConfig.getConfigData("data_clerk_lv", data.lv);
                this.ClerkExpUp(data.exp, exp, (int)nextTable["exp"]);
            }
            //exp_up完成经验升级
            Control.ControlBase<Control.ClerkCtrl>.GetIntance().UpdateClerkExp(this.baseId, exp, this.nowTime);
        }

        /// <summary>
        /// Applies the same intel and exp_Add scaling as AddExpAndPower to an explicit amount,
        /// without the level-up step.
        /// </summary>
        public void AddExp(int exp)
        {
            int allExp = System.Convert.ToInt32(Control.ControlBase<Control.ClerkCtrl>.GetIntance().ExpCalculate(exp, AttrValue("intel"), AttrValue("exp_Add")));
            Control.ControlBase<Control.ClerkCtrl>.GetIntance().UpdateClerkExp(this.baseId, allExp, this.nowTime);
        }

        /// <summary>
        /// 是否体力足够开始工作
        /// </summary>
        /// <returns></returns>
        public bool IsPowerOk()
        {
            return true;
        }

        /// <summary>
        /// 获取店员心情
        /// </summary>
        /// <returns></returns>
        public MoodType GetMood()
        {
            //这是岗位心情
            MoodType mood = buffMgr.GetClerkPostMood((int)pType);
            // The mood is taken from the first source that is not NONE: the post mood from this
            // clerk's buffs, then the per-clerk mood from global buffs, then from game buffs. When
            // all three are NONE, ClerkCtrl computes a mood for baseId at nowTime.
            if (mood != MoodType.NONE)
            {
                return mood;
            }
            //这是个人心情
            mood = MapOptManager.GetIntance().GetGlobalBuff().GetClerkMood(clerkId);
            if (mood != MoodType.NONE)
            {
                return mood;
            }
            mood = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetClerkMood(clerkId);
            if(mood != MoodType.NONE)
            {
                return mood;
            }
            //根据店员经验值实时更新
            return Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkMoodType(baseId, nowTime);
        }

        public int GetCustomerEvalBuff()
        {
            // Returns the customer-evaluation bonus read from this clerk's own buff manager.
            int add = buffMgr.GetCustomerEval();
            return add;
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateStatus(ClerkStatus sta)
        {
            // Only EMPTY has side effects. It detaches the customer (index 0), drops the menu,
            // hides the icon and ends the progress bar, and a chef also stops the cook animation
            // at its kitchen slot. Other statuses only set the field.
            clerkSta = sta;
            if(sta == ClerkStatus.EMPTY)
            {
                customerIndex = 0;
                RemoveMenu();
                HideIcon();
                endTimePro();
                if (this.IsChef)
                {
                    MapMain.GetIntance().GetObjectMap().StopCookAni(this.ClerkIndex());
                }
            }
        }

        /// <summary>
        /// Uses the same three buff sources and the same order as GetMood, and pushes the first
        /// mood that is not NONE into ClerkCtrl. When all three are NONE, nothing is forced and
        /// ClerkCtrl's computed mood stays.
        /// </summary>
        public void UpdateClerkBuff()
        {
            MoodType mood = buffMgr.GetClerkPostMood((int)pType);
            if(mood != MoodType.NONE)
            {
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().ForceResetMood(baseId, mood, nowTime);
                return;
            }
            mood = MapOptManager.GetIntance().GetGlobalBuff().GetClerkMood(clerkId);
            if(mood != MoodType.NONE)
            {
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().ForceResetMood(baseId, mood, nowTime);
                return;
            }
            mood = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetClerkMood(clerkId);
            if(mood != MoodType.NONE)
            {
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().ForceResetMood(baseId, mood, nowTime);
                return;
            }
        }

        /// <summary>
        /// 获取站定点
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3Int GetSeatStandPos()
        {
            // Follows the attached menu to its customer and then to that customer's table. It
            // returns Vector3Int.zero when no table is found, and the walk action treats zero as
            // "do not move".
            int mCustomerIndex = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).customerIndex;
            MapTables mt = MapOptManager.GetIntance().GetTableByCustomer(mCustomerIndex);
            if (mt)
            {
                return mt.OnFoodPos();
            }
            return UnityEngine.Vector3Int.zero;
        }

        /// <summary>
        /// Uses the accepted customer, unless a menu is attached, in which case the menu's customer
        /// wins. With no table it falls back to facing BOTTOM_RIGHT.
        /// </summary>
        public RoleDirect CustomerSeatDir()
        {
            int index = customerIndex;
            if(foodIndex > 0)
            {
                int mCustomerIndex = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).customerIndex;
                index = mCustomerIndex;
            }
            MapTables mt = MapOptManager.GetIntance().GetTableByCustomer(index);
            if (mt)
            {
                return mt.OnFoodDir();
            }
            return RoleDirect.BOTTOM_RIGHT;
        }

        /// <summary>
        /// 获取自己的工作点位
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3Int GetWorkPos()
        {
            // Checks the post in a fixed order: chef goes to the kitchen slot, cashier to the pay
            // spot, purchaser to the back door once the game hour is 9 or later, and every other
            // clerk to its indexed free position.
            if (this.IsChef)
            {
                return GetKitchPos();
            }
            if(IsCashier)
            {
                return MovePayPos();
            }
            else if (this.IsPurchase && TimeMgr.GetIntance().GetGameTime().hour > 8)
            {
                //收出货
                return MapTileManager.BackDoorPos;
            }
            else
            {
                //这是非厨师岗位
                return GetClerkPos();
            }
        }

        /// <summary>
        /// 获取随机安全位置点
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3Int GetRandomFreePos()
        {
            // Chefs and waiters pick a random idle cell. Random.Range with int bounds excludes the
            // upper bound, so every index is valid, provided CookFreePos and FreePos are not
            // empty. A cashier only turns to BOTTOM_RIGHT and returns zero, so it stays where it
            // is.
            if(this.IsChef)
            {
                //厨师
                int rand = UnityEngine.Random.Range(0, MapTileManager.CookFreePos.Count);
                return MapTileManager.CookFreePos[rand];
            }
            else if(this.IsCashier)
            {
                //收银员
                ResetRotation(RoleDirect.BOTTOM_RIGHT);
                return UnityEngine.Vector3Int.zero;
            }
            else if(this.IsPurchase && TimeMgr.GetIntance().GetGameTime().hour > 8)
            {
                //收出货
                return MapTileManager.BackDoorPos;
            }
            else
            {
                //服务员
                int rand = UnityEngine.Random.Range(0, MapTileManager.FreePos.Count);
                return MapTileManager.FreePos[rand];
            }
        }

        /// <summary>
        /// 获取取餐台
        /// </summary>
        /// <returns></returns>
        public Vector3Int GetFoodPos()
        {
            return MapTileManager.FoodPos;
        }

        /// <summary>
        /// 获取厨师点
        /// </summary>
        /// <returns></returns>
        public Vector3Int GetCookPos()
        {
            // The clerk's slot index picks a cooking spot and wraps to slot 0 when it exceeds the
            // list; for example, index 3 with two spots gives spot 0.
            int index = this.ClerkIndex();
            if (index >= MapTileManager.CookDoPostList.Count)
            {
                index = 0;
            }
            return MapTileManager.CookDoPostList[index];
        }

        /// <summary>
        /// 获取厨师点
        /// </summary>
        /// <returns></returns>
        public override Vector3Int GetKitchPos()
        {
            // Same index lookup and wrap-to-0 as GetCookPos.
            int index = this.ClerkIndex();
            if (index >= MapTileManager.CookDoPostList.Count)
            {
                index = 0;
            }
            return MapTileManager.CookDoPostList[index];
        }

        /// <summary>
        /// 获取服务员点
        /// </summary>
        /// <returns></returns>
        public override Vector3Int GetClerkPos()
        {
            // The slot index selects a cell in FreePos, with the same wrap to 0 when it is out of
            // range.
            int index = this.ClerkIndex();
            if (index >= MapTileManager.FreePos.Count)
            {
                index = 0;
            }
            return MapTileManager.FreePos[index];
        }

        public override Vector3Int MovePayPos()
        {
            return MapTileManager.MasterPos;
        }

        /// <summary>
        /// 获取大门
        /// </summary>
        /// <returns></returns>
        public Vector3Int GetFrontDoor()
        {
            return MapTileManager.FlagPos;
        }

        public override void AddMenu(int mFoodIndex)
        {
            base.AddMenu(mFoodIndex);
        }

        /// <summary>
        /// 根据ID，创建行为任务。
        /// </summary>
        /// <param name="id">ID，可以参考 data_behaviortree行为树模板。 </param>
        /// <returns>返回创建的行为任务</returns>
        protected override GameMap.CBehavior.Behavior CreateBTAction(string id)
        {
            // A missing config row, or an act_type other than ACTION or MOVE, yields a plain
            // BTAction with no decorator. ACTION builds BTAction_ClerkTHING and MOVE builds
            // BTAction_ClerkWalk, and both share the tree's blackboard and point back to this
            // clerk.
            BTAction bBase = null;
            System.Collections.Generic.Dictionary<string, JsonData> tpl_data =  GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_action", id);
            if (tpl_data == null)
            {
                return new BTAction();
            }
            RoleActionType actionType = (RoleActionType)(int)tpl_data["act_type"];
            switch (actionType)
            {
                case RoleActionType.ACTION:
                    {
                        bBase = new BTAction_ClerkTHING(tpl_data);
                        bBase.blackboard = this.treeBuilder.behaviorTree.blackboard;
                        bBase.rootRole = this;
                    }
                    break;
                case RoleActionType.MOVE:
                    {
                        bBase = new BTAction_ClerkWalk(tpl_data);
                        bBase.blackboard = this.treeBuilder.behaviorTree.blackboard;
                        bBase.rootRole = this;
                    }
                    break;
                default:
                    return new BTAction();
            }
            // decort_type picks an optional decorator through CreateDtp; when CreateDtp returns
            // null, the bare action is used.
            int type2 = (int)tpl_data["decort_type"];
            GameMap.CBehavior.Behavior decotor = CreateDtp(type2, bBase);
            if (decotor != null)
            {
                return decotor;
            }
            return bBase;
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void ToEmpty()
        {
            // The switch to EMPTY is deferred: the flag is applied the next time the "is_empty"
            // condition runs IsOnEmpty. lastEmptyTime is stamped even if the clerk is already
            // empty, and IsBuffEffect waits 1000 after this stamp.
            if (!this.IsEmpty)
            {
                this.nextFrameToEmpty = true;
            }
            this.lastEmptyTime = this.nowTime;
        }

        /// <summary>
        /// 获取烹饪时间
        /// </summary>
        /// <returns></returns>
        public double GetCookTime()
        {
            // With no menu, the cook ends immediately at sceneTime. Otherwise the base time from
            // CookTimeCalculate is divided by 1 plus speed_add percent; for example, a base of
            // 6000 with speed_add 50 ends 4000 after sceneTime.
            GameBase.Type.CustomerMenuData mcmd = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (mcmd == null)
            {
                cookEndTime = sceneTime;
                return cookEndTime;
            }
            cookEndTime = Control.ControlBase<Control.ClerkCtrl>.GetIntance().CookTimeCalculate(mcmd.foodList, AttrValue("speed")) / (1 + AttrValue("speed_add") / 100f) + sceneTime;
            return cookEndTime;
        }

        public int ClerkIndex()
        {
            // 99 is the unresolved marker, so the first call asks MapOptManager for the slot.
            // ClearIndex sets 0, which is not the marker, so the index stays 0 until ResetIndex
            // runs.
            if(clerkIndex == 99)
            {
                clerkIndex = MapOptManager.GetIntance().GetClerkIndex(this.baseId, this.pType);
            }
            return clerkIndex;
        }

        /// <summary>
        /// Used by the "act_clear_index" action.
        /// </summary>
        public void ClearIndex()
        {
            clerkIndex = 0;
        }

        /// <summary>
        /// Used by the "act_reset_index" action; unlike ClerkIndex, it always queries MapOptManager
        /// again.
        /// </summary>
        public void ResetIndex()
        {
            clerkIndex = MapOptManager.GetIntance().GetClerkIndex(this.baseId, this.pType);
        }

        public void DoTask1()
        {
            // Starts the task in the config "task_id" column, and only when that id is positive.
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            if((int)tpl_data["task_id"] > 0)
            {
                this._doTask((int)tpl_data["task_id"]);
            }
        }

        /// <summary>
        /// Same as DoTask1 for "task_id2", run after the clerk first reaches its work position.
        /// </summary>
        public void DoTask2()
        {
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
            if ((int)tpl_data["task_id2"] > 0)
            {
                this._doTask((int)tpl_data["task_id2"]);
            }
        }

        private void _doTask(int taskId)
        {
            // When AddTask succeeds, the clerk is only marked "startTalk" = "true". When it fails,
            // a clerk already marked tries a random type-7 line; an unmarked clerk says its config
            // "talk" text if that text is not empty and is then marked, so the config text plays
            // only before the flag is set.
            bool ret_task = Control.ControlBase<Control.TaskCtrl>.GetIntance().AddTask(taskId);
            if (!ret_task)
            {
                string tagert = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkOtherSet(this.baseId, "startTalk");
                if(tagert == "true")
                {
                    this.RandomSay(7);
                }
                else
                {
                    Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_clerk", baseId);
                    if ((string)tpl_data["talk"] != "")
                    {
                        this.Say((string)tpl_data["talk"]);
                    }
                    Control.ControlBase<Control.ClerkCtrl>.GetIntance().UpdateClerkOtherSet(this.baseId, "startTalk", "true");
                }
            }
            else
            {
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().UpdateClerkOtherSet(this.baseId, "startTalk", "true");
            }
        }

        public void UpdateSelfShow()
        {
            // OFF_WORK hides and clears the node and asks MapOptManager to run its door check;
            // ON_WORK shows the node. Other work statuses leave visibility unchanged.
            if(curWorkSta == ClerkWorkStatus.OFF_WORK)
            {
                mRoleNode?.gameObject.SetActive(false);
                mRoleNode?.Clear();
                MapOptManager.GetIntance().CloseDoorCheck();
            }
            else if(curWorkSta == ClerkWorkStatus.ON_WORK)
            {
                mRoleNode?.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the node without changing any status.
        /// </summary>
        public void HideNode()
        {
            mRoleNode?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the node only while the clerk is on work.
        /// </summary>
        public void ShowNode()
        {
            if(curWorkSta == ClerkWorkStatus.ON_WORK)
            {
                mRoleNode?.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Non-purchasers are shown whenever ShowNode allows it. A purchaser is hidden once the
        /// game hour is 9 or later, and earlier than that its visibility is not changed.
        /// </summary>
        public void HideCheck()
        {
            if(!IsPurchase)
            {
                ShowNode();
            }
            else
            {
                if(TimeMgr.GetIntance().GetGameTime().hour > 8)
                {
                    HideNode();
                }
            }
        }

        /// <summary>
        /// Returns false without a node; otherwise it reads activeSelf, so a clerk whose parent is
        /// inactive can still report true.
        /// </summary>
        public bool IsActive()
        {
            if(mRoleNode == null)
            {
                return false;
            }
            return mRoleNode.gameObject.activeSelf;
        }

        /// <summary>
        /// Moves the clerk's cell to the back door, resets its respawn point and runs GridChange,
        /// which can trigger the meet-effect roll.
        /// </summary>
        public void ResetDoorPos()
        {
            Vector3Int pos = GetBackDoorPos();
            this.cellX = pos.x;
            this.cellY = pos.y;
            this.InitRebornPos();
            this.GridChange();
        }

        /// <summary>
        /// 根据ID，创建条件。
        /// </summary>
        /// <param name="id">ID，可以参考 data_behaviortree行为树模板。npc模板 NpcTemplateData </param>
        /// <returns></returns>
        protected override GameMap.CBehavior.Behavior CreateBTCondition(string id)
        {
            // A missing config row yields a defaultCondition labelled "to_false". Known ids map to
            // callbacks; "is_order_ok" and "is_pay_end" use CreateRetCondition because they return
            // RUNNING until done. An unknown id that has a config row yields an undecorated
            // defaultCondition.
            System.Collections.Generic.Dictionary<string, JsonData> tpl_data = GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_condition", id);
            if (tpl_data == null)
            {
                return this.treeBuilder.CreateCondition(defaultCondition, "to_false");
            }
            GameMap.CBehavior.BTCondition rBase = null;
            switch (id)
            {
                case "is_unrecv_customer":
                    rBase = this.treeBuilder.CreateCondition(IsUnRecvCustomer, id);
                break;
                case "is_unsend_food":
                    rBase = this.treeBuilder.CreateCondition(IsUnsendFood, id);
                    break;
                case "is_uncook_food":
                    rBase = this.treeBuilder.CreateCondition(IsUncookFood, id);
                    break;
                case "is_unpayMenu":
                    rBase = this.treeBuilder.CreateCondition(IsUnPayMenu, id);
                    break;
                case "is_order_ok":
                    rBase = this.treeBuilder.CreateRetCondition(IsOrderOk, id);
                    break;
                case "is_empty":
                    rBase = this.treeBuilder.CreateCondition(IsOnEmpty, id);
                    break;
                case "is_unempty":
                    rBase = this.treeBuilder.CreateCondition(IsNotOnEmpty, id);
                    break;
                case "is_fire"://是否开除
                    rBase = this.treeBuilder.CreateCondition(IsFire, id);
                    break;
                case "is_free":
                    rBase = this.treeBuilder.CreateCondition(IsOnFree, id);
                    break;
                case "is_work":
                    rBase = this.treeBuilder.CreateCondition(IsOnWork, id);
                    break;
                case "is_offwork":
                    rBase = this.treeBuilder.CreateCondition(IsOffWork, id);
                    break;
                case "is_to_free":
                    rBase = this.treeBuilder.CreateCondition(IsToFree, id);
                    break;
                case "is_to_free_end":
                    rBase = this.treeBuilder.CreateCondition(IsToFreeEnd, id);
                    break;
                case "is_to_work":
                    rBase = this.treeBuilder.CreateCondition(IsToWork, id);
                    break;
                case "is_to_offwork":
                    rBase = this.treeBuilder.CreateCondition(IsToOffWork, id);
                    break;
                case "is_to_travel":
                    rBase = this.treeBuilder.CreateCondition(IsToTravel, id);
                    break;
                case "is_chef":
                    rBase = this.treeBuilder.CreateCondition(IsChefPost, id);
                    break;
                case "is_waiter":
                    rBase = this.treeBuilder.CreateCondition(IsWaiterPost, id);
                    break;
                case "is_master":
                    rBase = this.treeBuilder.CreateCondition(IsMasterPost, id);
                    break;
                case "is_pos_update":
                    rBase = this.treeBuilder.CreateCondition(IsPosUpdate, id);
                    break;
                case "to_false":
                    rBase = this.treeBuilder.CreateCondition(defaultFalseCondition, id);
                    break;
                case "to_sucess":
                    rBase = this.treeBuilder.CreateCondition(defaultSucessCondition, id);
                    break;
                case "is_closed":
                    rBase = this.treeBuilder.CreateCondition(IsClosed, id);
                    break;
                // Shares IsMasterPost with "is_master".
                case "is_cashier":
                    rBase = this.treeBuilder.CreateCondition(IsMasterPost, id);
                    break;
                case "is_buffEffect":
                    rBase = this.treeBuilder.CreateCondition(IsBuffEffect, id);
                    break;
                case "is_purchase":
                    rBase = this.treeBuilder.CreateCondition(IsPurchasePost, id);
                    break;
                case "is_to_buy_food":
                    rBase = this.treeBuilder.CreateCondition(IsToBuyFood, id);
                    break;
                case "is_pay_end":
                    rBase = this.treeBuilder.CreateRetCondition(IsPayComplete, id);
                    break;
                default:
                    {
                        return this.treeBuilder.CreateCondition(defaultCondition, id);
                    }
            }
            // The same decort_type wrapping as CreateBTAction; a null result from CreateDtp keeps
            // the bare condition.
            int type = (int)tpl_data["decort_type"];
            GameMap.CBehavior.Behavior decotor = CreateDtp(type, rBase);
            if (decotor != null)
            {
                return decotor;
            }
            return rBase;
        }

        #region 条件函数

        /// <summary>
        /// Reads the stored ClerkCtrl status directly and does not touch curWorkSta.
        /// </summary>
        private bool IsFire(Blackboard board, string key)
        {
            if(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId).sta == ClerkWorkStatus.FIRE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fires once per change: when ClerkCtrl reports FREE while the local copy is ON_WORK, the
        /// copy becomes FREE, so the next evaluation returns false.
        /// </summary>
        private bool IsToFree(Blackboard board, string key)
        {
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (info.sta == ClerkWorkStatus.FREE && this.curWorkSta == ClerkWorkStatus.ON_WORK)
            {
                curWorkSta = info.sta;
                return true;
            }
            return false;
        }

        /// <summary>
        /// If ClerkCtrl has moved back to ON_WORK or OFF_WORK while the local copy is FREE, the
        /// copy is updated and false keeps the clerk in the tree. Every other case, including
        /// ClerkCtrl still reporting FREE, releases the clerk from MapOptManager, marks it
        /// removable and returns true.
        /// </summary>
        private bool IsToFreeEnd(Blackboard board, string key)
        {
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (info.sta == ClerkWorkStatus.ON_WORK || info.sta == ClerkWorkStatus.OFF_WORK)
            {
                if(this.curWorkSta == ClerkWorkStatus.FREE)
                {
                    curWorkSta = info.sta;
                    return false;
                }
            }
            MapOptManager.GetIntance().FreeWaiter(this);
            canRemove = true;
            return true;
        }

        //到岗位
        private bool IsToWork(Blackboard board, string key)
        {
            // Fires once when ClerkCtrl reports ON_WORK while the local copy is OFF_WORK; the copy
            // is updated so later evaluations return false.
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (info.sta == ClerkWorkStatus.ON_WORK && this.curWorkSta == ClerkWorkStatus.OFF_WORK)
            {
                curWorkSta = info.sta;
                return true;
            }
            return false;
        }

        //下班
        private bool IsToOffWork(Blackboard board, string key)
        {
            // Mirror of IsToWork for the change from ON_WORK to OFF_WORK.
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (info.sta == ClerkWorkStatus.OFF_WORK && this.curWorkSta == ClerkWorkStatus.ON_WORK)
            {
                curWorkSta = info.sta;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adopts a new post from ClerkCtrl and refreshes the post badge. A NONE post from
        /// ClerkCtrl is ignored.
        /// </summary>
        private bool IsPosUpdate(Blackboard board, string key)
        {
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (this.pType != info.post && info.post != ClerkPostType.NONE)
            {
                this.pType = info.post;
                if(mRoleNode != null)
                {
                    mRoleNode.UpdatePostType(this.pType);
                }
                return true;
            }
            return false;
        }

        //开始摆摊
        private bool IsToTravel(Blackboard board, string key)
        {
            // Unlike the other transitions, there is no check on the local copy, so this returns
            // true on every evaluation while ClerkCtrl reports TRAVEL.
            global::GameNetCenter.LocalDataType.ClerkData info = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkInfo(this.clerkId);
            if (info.sta == ClerkWorkStatus.TRAVEL)
            {
                this.curWorkSta = info.sta;
                return true;
            }
            return false;
        }

        /// <summary>
        /// These three checks read only the local copy and change nothing.
        /// </summary>
        private bool IsOnWork(Blackboard board, string key)
        {
            return curWorkSta == ClerkWorkStatus.ON_WORK;
        }

        private bool IsOnFree(Blackboard board, string key)
        {
            return curWorkSta == ClerkWorkStatus.FREE;
        }

        private bool IsOffWork(Blackboard board, string key)
        {
            return curWorkSta == ClerkWorkStatus.OFF_WORK;
        }

        /// <summary>
        /// Applies a pending ToEmpty through UpdateStatus so its cleanup runs, clears the flag in
        /// every case, and then reports whether the clerk is empty.
        /// </summary>
        private bool IsOnEmpty(Blackboard board, string key)
        {
            if (this.nextFrameToEmpty)
            {
                this.UpdateStatus(ClerkStatus.EMPTY);
            }
            this.nextFrameToEmpty = false;
            return this.IsEmpty;
        }

        private bool IsNotOnEmpty(Blackboard board, string key)
        {
            return !this.IsEmpty;
        }

        private bool IsChefPost(Blackboard board, string key)
        {
            return this.IsChef;
        }

        private bool IsWaiterPost(Blackboard board, string key)
        {
            return this.IsWaiter;
        }

        private bool IsMasterPost(Blackboard board, string key)
        {
            return this.pType == global::GameBase.Type.ClerkPostType.MASTER;
        }

        private bool IsPurchasePost(Blackboard board, string key)
        {
            return this.pType == global::GameBase.Type.ClerkPostType.PURCHASE;
        }
        /// <summary>
        /// 是否出现buff效果
        /// </summary>
        /// <param name="board"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool IsBuffEffect(Blackboard board, string key)
        {
            // Needs an on-work, empty clerk with a pending effect and more than 1000 nowTime since
            // the last ToEmpty; for example, emptied at 20000, it fails at 20800 and passes at
            // 21200. Switching to DO_AI makes the clerk non-empty, so the check does not pass
            // again until the clerk is emptied.
            if (!this.IsWork)
            {
                return false;
            }
            if (this.nowTime - this.lastEmptyTime > 1000 && this.buffEffect > 0 && this.IsEmpty)
            {
                UpdateStatus(ClerkStatus.DO_AI);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置BUFF效果
        /// </summary>
        /// <param name="effectId"></param>
        public void AddBuffEffect(int effectId)
        {
            // At most one effect is accepted per 40000 nowTime, counted from the last accepted
            // effect. Requests inside that window are dropped; for example, after an effect at
            // 10000, a request at 45000 is ignored and one at 50001 is taken.
            if (this.nowTime - this.lastEffectEndTime > 40000)
            {
                this.lastEffectEndTime = this.nowTime;
                this.buffEffect = effectId;
                return;
            }
        }

        /// <summary>
        /// 是否可工作吗
        /// </summary>
        /// <param name="board"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool IsClosed(Blackboard board, string key)
        {
            // A forced-out clerk is emptied and the condition fails; otherwise it passes without
            // side effects.
            if (this.forceOut)
            {
                this.UpdateStatus(ClerkStatus.EMPTY);
            }
            return !this.forceOut;
        }

        /// <summary>
        /// True for an on-work waiter holding a menu in the SEND_MENU stage that SendOrder sets.
        /// </summary>
        private bool IsUnsendFood(Blackboard board, string key)
        {
            if (!this.IsWork)
            {
                return false;
            }
            if(foodIndex > 0 && this.clerkSta == ClerkStatus.SEND_MENU)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The menu for mFoodIndex must exist. It is marked SEND with this clerk as sender and
        /// attached, and SEND_MENU is the stage IsUnsendFood waits for.
        /// </summary>
        public void SendOrder(int mFoodIndex)
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(mFoodIndex);
            data.senderId = baseId;
            data.sta = MenuStatus.SEND;
            AddMenu(mFoodIndex);
            UpdateStatus(ClerkStatus.SEND_MENU);
        }

        public void GetFood()
        {
            int pId = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).foodList[0].id;
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_menu", pId);
        }

        /// <summary>
        /// Hands the attached menu to its customer and then awards type-2 experience. A missing
        /// menu or customer empties the clerk instead, with no experience.
        /// </summary>
        public void OnFood()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return;
            }
            int mId = data.customerIndex;
            RoleCustomer cc = MapOptManager.GetIntance().GetCustomer(mId);
            if (cc == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return;
            }
            cc.OnFood(data);
            AddExpAndPower(2);
        }

        /// <summary>
        /// True for an on-work clerk in the PRE_ACEPT stage that AcceptCustomer sets.
        /// </summary>
        private bool IsUnRecvCustomer(Blackboard board, string key)
        {
            if (!this.IsWork)
            {
                return false;
            }
            return clerkSta == ClerkStatus.PRE_ACEPT;
        }

        /// <summary>
        /// Records the customer first, because UpdateStatus to PRE_ACEPT does not reset it, while a
        /// later EMPTY sets it back to 0.
        /// </summary>
        public void AcceptCustomer(int mId)
        {
            customerIndex = mId;
            UpdateStatus(ClerkStatus.PRE_ACEPT);
        }

        /// <summary>
        /// Sets ACEPT directly, so none of UpdateStatus's cleanup runs, then tells MapOptManager
        /// the customer is ordering and turns the clerk to BOTTOM_RIGHT.
        /// </summary>
        public void ReadyOrder()
        {
            clerkSta = ClerkStatus.ACEPT;
            MapOptManager.GetIntance().UpdateCustomerSta(customerIndex, CustomerStatus.ORDER);
            ResetRotation(RoleDirect.BOTTOM_RIGHT);
        }

        /// <summary>
        /// 客户点餐
        /// </summary>
        /// <param name="mFoodIndex"></param>
        public void CustomerOrder(int mFoodIndex)
        {
            // Records the taking clerk and its glam on the menu, marks it WAIT_COOKING and
            // attaches it; once attached, IsOrderOk can succeed.
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(mFoodIndex);
            data.clerkId = baseId;
            data.clerkGlam = AttrValue("glam");
            data.sta = MenuStatus.WAIT_COOKING;
            AddMenu(mFoodIndex);
        }

        /// <summary>
        /// Returns FAILURE after emptying a forced-out clerk; once a menu is attached, it sends the
        /// handbook event with the menu's clerk, its tips, -1 and 2 and returns SUCCESS; otherwise
        /// it keeps RUNNING.
        /// </summary>
        private CBehavior.Status IsOrderOk(Blackboard board, string key)
        {
            if (forceOut)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return CBehavior.Status.FAILURE;
            }
            if (foodIndex > 0)
            {
                GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
                EventCenter.Send<int, int, int, int>(EventType.CLERK_HANDBOOK, data.clerkId, data.tips, -1, 2);
                return CBehavior.Status.SUSCESS;
            }
            return CBehavior.Status.RUNNING;
        }

        /// <summary>
        /// When the attached menu exists, awards type-1 experience, sets WAIT_COOKING and hands the
        /// menu to MapOptManager.OrderMenu; with no menu, nothing happens.
        /// </summary>
        public void EventKitchen()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data != null)
            {
                AddExpAndPower(1);
                data.sta = MenuStatus.WAIT_COOKING;
                MapOptManager.GetIntance().OrderMenu(foodIndex);
            }
        }

        /// <summary>
        /// True for an on-work clerk holding a menu in the COOKING stage that CookMenu sets.
        /// </summary>
        private bool IsUncookFood(Blackboard board, string key)
        {
            if (!this.IsWork)
            {
                return false;
            }
            if(foodIndex > 0 && this.clerkSta == ClerkStatus.COOKING)
            {
                UpdateStatus(ClerkStatus.COOKING);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The menu must exist. It is marked COOKING with this clerk as cook and attached, giving
        /// the COOKING stage that IsUncookFood waits for.
        /// </summary>
        public void CookMenu(int mFoodIndex)
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(mFoodIndex);
            data.cookId = baseId;
            data.sta = MenuStatus.COOKING;
            AddMenu(mFoodIndex);
            UpdateStatus(ClerkStatus.COOKING);
        }

        /// <summary>
        /// GetCookTime has to run first, because the progress bar reads cookEndTime; the "act_cook"
        /// action calls them in that order. The fire effect appears only when the quality roll
        /// produces a positive value.
        /// </summary>
        public void StartCook()
        {
            //显示进度条
            StartTimePro(cookEndTime);
            ResetRotation(RoleDirect.TOP_LEFT);
            //添加动画
            MapMain.GetIntance().GetObjectMap().PlayCookAni(this.ClerkIndex());
            //特殊处理
            if(MenuGoodTypeCheck() > 0)
            {
                AddEffect("Effect_fire", 0);
            }
        }


        /// <summary>
        /// The chance of a good dish is good_base_rate/100 plus CookAttrCalculate(cook). A hit
        /// gives 2, and then each good_food_rate row [minCook, value, chance/10000] is tried in
        /// order, each pass overwriting the value and the first failure stopping the walk. With
        /// hypothetical rows [30,3,5000] and [60,4,3000] and cook 50, the first row gives 3 half
        /// the time and the second stops the walk.
        /// </summary>
        private int MenuGoodTypeCheck()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return 0;
            }
            float cookAttr = AttrValue("cook");
            float goodRate = GameBase.Common.GetGlobalValue("good_base_rate")/100f + Control.ControlBase<Control.ClerkCtrl>.GetIntance().CookAttrCalculate(cookAttr);
            float randValue = UnityEngine.Random.Range(0f, 1f);
            int goodValue = 0;
            if (randValue < goodRate)
            {
                //获得随机稀有度
                goodValue = 2;

                JsonData randGoodRate2 = GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_global", "good_food_rate")["value_list"];
                for (int i = 0; i < randGoodRate2.Count; ++i)
                {
                    if(cookAttr >= (int)randGoodRate2[i][0]
                        && UnityEngine.Random.Range(0f, 1f) < (int)randGoodRate2[i][2]/10000f)
                    {
                        goodValue = (int)randGoodRate2[i][1];
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // The rolled value is written to every dish on the menu, so IsGoodTypeMenu and
            // DoneMenu later see one quality for the whole order.
            foreach(GameBase.Type.MenuInfo mi in data.foodList)
            {
                mi.goodType = goodValue;
            }
            return goodValue;
        }

        /// <summary>
        /// Any dish above 1 counts as good. A missing menu empties the clerk and returns false.
        /// </summary>
        private bool IsGoodTypeMenu()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return false;
            }
            foreach (GameBase.Type.MenuInfo mi in data.foodList)
            {
                if(mi.goodType > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A good result adds one good-food count. With a menu present, the handbook event carries
        /// the cook id, the dish count, the good flag and 1, and type-3 experience follows; the
        /// fire effect is removed in both branches.
        /// </summary>
        public void DoneMenu()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            int isGood = 0;
            if (IsGoodTypeMenu())
            {
                MapOptManager.GetIntance().AddGoodFoodCount(1);
                isGood = 1;
            }
            if (data == null)
            {
                DelEffect();
                return;
            }
            EventCenter.Send<int, int, int, int>(EventType.CLERK_HANDBOOK, data.cookId, data.foodList.Count, isGood, 1);
            AddExpAndPower(3);
            //移除特效
            DelEffect();
        }

        /// <summary>
        /// Adds flat menu-attribute bonuses from three sources (global, game and this clerk's own
        /// buffs) for one target type, then scales by the sum of their three percents divided by
        /// 100.
        /// </summary>
        private void ResetMenuAttrBuff(int id, BuffTargetType type, System.Collections.Generic.Dictionary<string, float> attrInfo)
        {
            GameBase.Common.AddAttr(MapOptManager.GetIntance().GetGlobalBuff().GetMenuAttrBuff(id, type), attrInfo);
            GameBase.Common.AddAttr(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetMenuAttrBuff(id, type), attrInfo);
            GameBase.Common.AddAttr(buffMgr.GetMenuAttrBuff(id, type), attrInfo);
            int add1 = MapOptManager.GetIntance().GetGlobalBuff().GetMenuAttrRateBuff(id, type);
            int add2 = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetGameBuff().GetMenuAttrRateBuff(id, type);
            int add3 = buffMgr.GetMenuAttrRateBuff(id, type);
            GameBase.Common.SacleAttr((float)(add1 + add2 + add3) / 100f, attrInfo);
        }

        /// <summary>
        /// Marks the attached menu WAIT_SEND and tells MapOptManager the dish is done; a missing
        /// menu empties the clerk.
        /// </summary>
        public void ReadyFood()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return;
            }
            data.sta = MenuStatus.WAIT_SEND;
            MapOptManager.GetIntance().DoneMenu(foodIndex);
        }

        /// <summary>
        /// True while a menu is attached in the PAY stage set by AddPayOrder.
        /// </summary>
        private bool IsUnPayMenu(Blackboard board, string key)
        {
            return foodIndex > 0 && this.clerkSta == ClerkStatus.PAY;
        }

        /// <summary>
        /// A menu that is gone counts as paid, as does one in COMPLETE; otherwise the condition
        /// keeps RUNNING.
        /// </summary>
        private CBehavior.Status IsPayComplete(Blackboard board, string key)
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                return CBehavior.Status.SUSCESS;
            }
            if (data.sta == MenuStatus.COMPLETE)
            {
                return CBehavior.Status.SUSCESS;
            }
            return CBehavior.Status.RUNNING;
        }

        /// <summary>
        /// Attaches the paying menu and enters the PAY stage that IsUnPayMenu checks.
        /// </summary>
        public void AddPayOrder(int foodIndex)
        {
            AddMenu(foodIndex);
            UpdateStatus(ClerkStatus.PAY);
        }

        /// <summary>
        /// Marks the menu REAY_PAY and tells the customer to pay. A missing menu or customer
        /// empties the clerk instead.
        /// </summary>
        public void ReadyPayOrder()
        {
            GameBase.Type.CustomerMenuData data = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
            if (data == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return;
            }
            int mId = data.customerIndex;
            RoleCustomer cc = MapOptManager.GetIntance().GetCustomer(mId);
            if (cc == null)
            {
                UpdateStatus(ClerkStatus.EMPTY);
                return;
            }
            data.sta = MenuStatus.REAY_PAY;
            cc.ReadyPay();
        }

        /// <summary>
        /// Reports the TO_BUY stage, and as a side effect hides the node once the game hour is 10
        /// or later, whatever the stage.
        /// </summary>
        private bool IsToBuyFood(Blackboard board, string key)
        {
            bool ret = this.clerkSta == ClerkStatus.TO_BUY;
            if(TimeMgr.GetIntance().GetGameTime().hour > 9)
            {
                this.HideNode();
            }
            return ret;
        }

        public void BuyFoodStart()
        {
        }

        /// <summary>
        /// Signals that purchasing has finished and moves the clerk to BACK_BUY.
        /// </summary>
        public void BuyFoodEnd()
        {
            //完成买货
            EventCenter.Send<bool>(EventType.CLERK_PURCHASE_CHANGE, false);
            UpdateStatus(ClerkStatus.BACK_BUY);
        }

        /// <summary>
        /// When ClerkCtrl already has a purchase status, only its data is refreshed. Otherwise a
        /// new purchase uses ceil(elo) as the limit and speed times (1 + speed_add/100); for
        /// example, elo 2.3 gives 3, and speed 10 with speed_add 20 gives 12. Type-4 experience is
        /// awarded in both cases.
        /// </summary>
        public void SayBuyFood()
        {
            if(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetPurchaseSta() != null)
            {
                //补货
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().SetPurchaseData();
            }
            else
            {
                //进货
                int pNum = UnityEngine.Mathf.CeilToInt(AttrValue("elo"));//进货上限
                float speed = AttrValue("speed") * (1f + AttrValue("speed_add") / 100f);
                Control.ControlBase<Control.ClerkCtrl>.GetIntance().SetPurchase(clerkId, pNum, speed);
            }
            this.AddExpAndPower(4);
        }

        /// <summary>
        /// Enters GOTO_BUY, signals that purchasing has started, prepares items with ceil(elo) as
        /// the limit and reports the purchase count plus one to TaskCtrl. The type-9 line is spoken
        /// only when it is not empty.
        /// </summary>
        public void SayToBuy()
        {
            UpdateStatus(ClerkStatus.GOTO_BUY);
            EventCenter.Send<bool>(EventType.CLERK_PURCHASE_CHANGE, true);
            //可以买货
            int pNum = UnityEngine.Mathf.CeilToInt(AttrValue("elo"));//进货上限
            Control.ControlBase<Control.ClerkCtrl>.GetIntance().SetPurchaseItemInitData(clerkId, pNum);
            int ccc = Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetpurchaseCount();
            Control.ControlBase<Control.TaskCtrl>.GetIntance().PurchaseOutCountUpdate(ccc + 1);
            string talk = GameBase.Common.GetClerkTalk(9);
            if(talk == "")
            {
                return;
            }
            this.Say(talk);
        }


        /// <summary>
        /// data_buff_effect target_type 1 resolves a clerk position, 2 a customer position and 3
        /// the back door. Any other type, or a missing row, returns zero, which the walk action
        /// treats as "stay".
        /// </summary>
        public Vector3Int GetBuffEffectPos()
        {
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_buff_effect", this.buffEffect);
            if (tpl_data == null)
            {
                return Vector3Int.zero;
            }
            if ((int)tpl_data["target_type"] == 1)
            {
                return MapOptManager.GetIntance().GetClerkPosInt((int)tpl_data["target_id"]);
            }
            if ((int)tpl_data["target_type"] == 2)
            {
                return MapOptManager.GetIntance().GetCustomerPosInt((int)tpl_data["target_id"]);
            }
            if ((int)tpl_data["target_type"] == 3)
            {
                return MapTileManager.BackDoorPos;
            }
            return Vector3Int.zero;
        }

        /// <summary>
        /// Speaks the effect row's "say" text; a missing row does nothing.
        /// </summary>
        public void DoEffect()
        {
            Dictionary<String, JsonData> tpl_data = GameMgr.GameDataConfig.getConfigData("data_buff_effect", this.buffEffect);
            if (tpl_data == null)
            {
                return;
            }
            this.Say((string)tpl_data["say"]);
        }
        /// <summary>
        /// Clearing buffEffect stops IsBuffEffect from firing again, and EMPTY returns the clerk to
        /// normal work.
        /// </summary>
        public void EffectEnd()
        {
            this.buffEffect = 0;
            this.UpdateStatus(ClerkStatus.EMPTY);
        }



        /// <summary>
        /// Lines are limited to one attempt per 5000 nowTime and only for a node that is active in
        /// the hierarchy. The cooldown is stamped before the 20% roll, so a failed roll still uses
        /// it; for example, an attempt at 12000 that rolls 0.5 says nothing and blocks attempts
        /// until 17000.
        /// </summary>
        private void RandomSay(int sayType)
        {
            if (this.nowTime - this.lastSayTime < 5000)
            {
                return;
            }
            if (this.mRoleNode == null)
            {
                return;
            }
            Transform trans = this.mRoleNode.gameObject.transform;
            if (trans == null)
            {
                return;
            }
            if (!trans.gameObject.activeInHierarchy)
            {
                return;
            }
            this.lastSayTime = this.nowTime;
            float rr = UnityEngine.Random.Range(0f, 1f);
            if (rr < 0.8f)
            {
                return;
            }
            string talk = GameBase.Common.GetClerkTalk(sayType);
            if (talk == "")
            {
                return;
            }
            this.Say(talk);
        }

        /// <summary>
        /// A good dish shows the good-food tip; otherwise a type-2 line is tried.
        /// </summary>
        private void SayFood()
        {
            if (this.IsGoodTypeMenu())
            {
                GoodTip(1);
            }
            else
            {
                this.RandomSay(2);
            }
        }
        #endregion

        #region 动作函数
        /// <summary>
        /// Walk action: it moves the clerk to a bkey-chosen cell, or waits briefly when there is
        /// nowhere to go, and runs arrival hooks when it succeeds.
        /// </summary>
        public class BTAction_ClerkWalk : CBehavior.BTAction
        {
            public BTAction_ClerkWalk(System.Collections.Generic.Dictionary<String, JsonData> actData) : base(actData)
            {

            }

            /// <summary>
            /// A zero target, or a failed path setup, switches to a timed wait: 1000 for
            /// "act_free_onwork" and 100 for every other key, with the follow-up animation played
            /// at once. Otherwise _endTime 0 marks movement mode and the clerk starts walking.
            /// </summary>
            public override void OnInitialize()
            {
                base.OnInitialize();
                this._startTime = TimeMgr.GetIntance().NowStampMilliseconds();
                int ani_type = (int)this.actData["ani_type"];
                this.rootRole.PlayAni((RoleAniState)ani_type);
                UnityEngine.Vector3Int targerPos = GetTargetPos();
                if (targerPos.Equals(UnityEngine.Vector3Int.zero) || !this.rootRole.InitMovePath(targerPos))
                {
                    //不用移动
                    string bkey = (string)this.actData["bkey"];
                    if (bkey == "act_free_onwork")
                    {
                        this._endTime = 1000;//一秒休息
                    }
                    else
                    {
                        this._endTime = 100;//0.1秒休息
                    }
                    int next_ai = (int)this.actData["next_ani_type"];
                    this.rootRole.PlayAni((RoleAniState)next_ai);
                    rootRole.StopMove();
                }
                else
                {
                    this._endTime = 0;//没有休息时间
                    rootRole.StartMove();
                }
            }

            /// <summary>
            /// An _endTime above 0.001 means wait mode, which succeeds once the elapsed stamp
            /// reaches it; for example, started at 5000 with 100, it succeeds at 5100. In movement
            /// mode it succeeds when the role is no longer moving.
            /// </summary>
            public override CBehavior.Status Update()
            {
                if(this._endTime > 0.001f)
                {
                    if( TimeMgr.GetIntance().NowStampMilliseconds() - this._startTime >= _endTime)
                    {
                        return CBehavior.Status.SUSCESS;
                    }
                }
                else if(!this.rootRole.inMove)
                {
                    return CBehavior.Status.SUSCESS;
                }
                return CBehavior.Status.RUNNING;
            }

            /// <summary>
            /// Arrival hooks and the follow-up animation run only when the action ended in SUCCESS.
            /// </summary>
            public override void OnTerminate(CBehavior.Status status)
            {
                if (base.NowStatus == Status.SUSCESS)
                {
                    doThing();
                    int next_ai = (int)this.actData["next_ani_type"];
                    this.rootRole.PlayAni((RoleAniState)next_ai);
                }
                base.OnTerminate(status);
            }

            /// <summary>
            /// Besides choosing the target, each key sets the walking speed as a side effect, so
            /// the speed depends on the last walk started. "act_free_offwork" hides the clerk and
            /// returns zero so it does not move, and an unmatched key falls through to the fixed
            /// cell at the end.
            /// </summary>
            public Vector3Int GetTargetPos()
            {
                RoleClerk role = ((RoleClerk)this.rootRole);
                string bkey = (string)this.actData["bkey"];
                if (bkey == "act_mv_customer")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED * 2);
                    MapTables mt = MapOptManager.GetIntance().GetTableByCustomer(role.customerIndex);
                    if (mt)
                    {
                        return mt.OnFoodPos();
                    }
                    return Vector3Int.zero;
                }
                else if (bkey == "act_mv_food" || bkey == "act_mv_ready_food")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED * 2);
                    return role.GetFoodPos();
                }
                else if (bkey == "act_free_onwork")
                {
                    role.UpdateSpeed(CLERK_FREE_SPEED);
                    return role.GetRandomFreePos();
                }
                else if (bkey == "act_free_offwork")
                {
                    role.UpdateSpeed(CLERK_FREE_SPEED);
                    role.HideNode();
                    return UnityEngine.Vector3Int.zero;
                }
                else if (bkey == "act_mv_send")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED * 2);
                    return role.GetSeatStandPos();
                }
                else if (bkey == "act_mv_work_pos_start")
                {
                    // The shift-start walk is the fastest: 4 × 0.5 = 2.0 with the default
                    // CLERK_MV_SPEED.
                    role.UpdateSpeed(CLERK_MV_SPEED * 4);
                    return role.GetWorkPos();
                }else if (bkey == "act_mv_work_pos")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED * 2);
                    return role.GetWorkPos();
                }
                else if (bkey == "act_mv_kitch_pos")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetKitchPos();
                }
                else if (bkey == "act_mv_lounge")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetClerkPos();
                }
                else if (bkey == "act_mv_cook_table")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetCookPos();
                }
                else if (bkey == "act_mv_backdoor")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetBackDoorPos();
                }
                else if (bkey == "act_mv_travel")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return new Vector3Int(11, 11, 0);
                }
                else if(bkey == "act_mv_pay_pos")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.MovePayPos();
                }
                else if(bkey == "act_mv_effect_pos")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetBuffEffectPos();
                }
                else if(bkey == "act_mv_market")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return new Vector3Int(11, 11, 0);
                }
                else if(bkey == "act_mv_fron_door")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetFrontDoor();
                }
                else if(bkey == "act_mv_food_table")
                {
                    role.UpdateSpeed(CLERK_MV_SPEED);
                    return role.GetFoodPos();
                }
                return new Vector3Int(13, 15, 0);
            }

            /// <summary>
            /// Reaching the shift-start position runs the second config task and forces the buff
            /// mood; reaching the normal work position only forces the mood.
            /// </summary>
            private void doThing()
            {
                RoleClerk role = ((RoleClerk)this.rootRole);
                string bkey = (string)this.actData["bkey"];
                if (bkey == "act_mv_work_pos_start")
                {
                    role.DoTask2();
                    role.UpdateClerkBuff();
                }
                else if (bkey == "act_mv_backdoor")
                {
                }
                else if (bkey == "act_mv_work_pos")
                {
                    role.UpdateClerkBuff();
                }
            }
        }

        /// <summary>
        /// Timed action: it runs a start hook keyed by bkey, waits until an end stamp, then runs an
        /// end hook and succeeds.
        /// </summary>
        public class BTAction_ClerkTHING : CBehavior.BTAction
        {
            public BTAction_ClerkTHING(System.Collections.Generic.Dictionary<String, JsonData> actData) : base(actData)
            {

            }
            /// <summary>
            /// The order, serve and payment keys pass 1 as the extra PlayAni argument. The end
            /// stamp is time_out milliseconds after the start, for example 100000 + 2000 = 102000,
            /// unless doThingStart replaces it.
            /// </summary>
            public override void OnInitialize()
            {
                base.OnInitialize();
                int ani_type = (int)this.actData["ani_type"];
                string bkey = (string)this.actData["bkey"];
                if (bkey == "act_ready_order" || bkey == "act_on_food" || bkey == "act_ready_pay" || bkey == "act_pay_end")
                {
                    this.rootRole.PlayAni((RoleAniState)ani_type, 1);
                }
                else
                {
                    this.rootRole.PlayAni((RoleAniState)ani_type);
                }
                this._startTime = TimeMgr.GetIntance().NowStampMilliseconds();
                this._endTime = (long)this.actData["time_out"] + this._startTime;
                this.doThingStart();
            }

            /// <summary>
            /// The end hook runs inside Update just before SUCCESS, so an action that is
            /// interrupted before its stamp never runs doThingEnd.
            /// </summary>
            public override CBehavior.Status Update()
            {
                RoleClerk role = ((RoleClerk)this.rootRole);
                if(TimeMgr.GetIntance().NowStampMilliseconds() >= this._endTime)
                {
                    this.doThingEnd();
                    return CBehavior.Status.SUSCESS;
                }
                return CBehavior.Status.RUNNING;
            }
            /// <summary>
            /// The follow-up animation plays only after a successful finish.
            /// </summary>
            public override void OnTerminate(CBehavior.Status status)
            {
                if (base.NowStatus == Status.SUSCESS)
                {
                    int next_ai = (int)this.actData["next_ani_type"];
                    this.rootRole.PlayAni((RoleAniState)next_ai);
                }
                base.OnTerminate(status);
            }
            /// <summary>
            /// Dispatches the start hook on bkey; keys with no match do nothing.
            /// </summary>
            private void doThingStart()
            {
                RoleClerk role = ((RoleClerk)this.rootRole);
                string bkey = (string)this.actData["bkey"];
                if (bkey == "act_ready_order")
                {
                    role.ReadyOrder();
                    role.ResetRotation(role.CustomerSeatDir());
                }
                else if (bkey == "act_on_food")
                {
                    role.ResetRotation(role.CustomerSeatDir());
                }
                else if (bkey == "act_cook")
                {
                    // Cooking replaces the config timeout with the computed cook end, and it must
                    // come before StartCook, which reads cookEndTime for the progress bar.
                    this._endTime = role.GetCookTime();
                    role.StartCook();
                }
                else if (bkey == "act_ready_food")
                {
                    role.ReadyFood();
                }
                else if (bkey == "act_log")
                {
                }
                else if (bkey == "act_task")
                {
                    role.DoTask1();
                }
                else if (bkey == "act_ready_pay")
                {
                    role.ResetRotation(RoleDirect.BOTTOM_RIGHT);
                    role.ReadyPayOrder();
                }
                else if (bkey == "act_clear_index")
                {
                    role.ClearIndex();
                }else if(bkey == "act_reset_index")
                {
                    role.ResetIndex();
                }else if(bkey == "act_update_show")
                {
                    role.UpdateSelfShow();
                }
                else if(bkey == "act_do_effect")
                {
                    role.DoEffect();
                }else if(bkey == "act_hide_node")
                {
                    role.HideNode();
                }else if(bkey == "act_show_node")
                {
                    role.ShowNode();
                }else if(bkey == "act_hide_check")
                {
                    role.HideCheck();
                }else if(bkey == "act_pay_end")
                {
                    role.HideCheck();
                }
                else if(bkey == "act_buy_food")
                {
                    // Purchasing lasts 4 × TimeUnity × 1000 after the start; for example, a
                    // TimeUnity of 3 gives 12000.
                    this._endTime = this._startTime + 4 * GameBase.Constant.TimeUnity * 1000;
                    role.BuyFoodStart();
                }
                else if(bkey == "act_say_onwork")
                {
                    role.RandomSay(3);
                }else if(bkey == "act_say_offwork")
                {
                    role.RandomSay(5);
                }else if(bkey == "act_say_travel")
                {
                    role.RandomSay(0);
                }else if(bkey == "act_say_freework")
                {
                    role.RandomSay(8);
                }else if(bkey == "act_say_firework")
                {
                    role.RandomSay(0);
                }else if(bkey == "act_say_onfood")
                {
                    role.RandomSay(1);
                }else if(bkey == "act_say_cookfood")
                {
                    role.SayFood();
                }else if(bkey == "act_say_free")
                {
                    role.RandomSay(4);
                }else if(bkey == "act_say_order")
                {
                    role.RandomSay(0);
                }else if(bkey == "act_say_buy_food")
                {
                    role.SayBuyFood();
                }else if(bkey == "act_say_to_buy")
                {
                    role.SayToBuy();
                }
            }

            /// <summary>
            /// Dispatches the end hook on bkey after the timer completes; unmatched keys do
            /// nothing.
            /// </summary>
            private void doThingEnd()
            {
                RoleClerk role = ((RoleClerk)this.rootRole);
                string bkey = (string)this.actData["bkey"];
                if (bkey == "act_on_food")
                {
                    role.OnFood();
                }
                else if (bkey == "act_cook")
                {
                    role.DoneMenu();
                }
                else if (bkey == "act_free" || bkey == "act_fire")
                {
                    // Leaving or being fired releases the clerk from MapOptManager and marks it
                    // removable, the same as the end branch of IsToFreeEnd.
                    MapOptManager.GetIntance().FreeWaiter(role);
                    role.canRemove = true;
                }else if(bkey == "act_get_food")
                {
                    role.GetFood();
                }
                else if(bkey == "act_event_kitchen")
                {
                    role.EventKitchen();
                }else if(bkey == "act_to_empty")
                {
                    role.ToEmpty();
                }else if(bkey == "act_effect_end")
                {
                    role.EffectEnd();
                }else if(bkey == "act_buy_food")
                {
                    role.BuyFoodEnd();
                }
            }
        }
        #endregion


        /// <summary>
        /// 移动速度
        /// </summary>
        public static float CLERK_MV_SPEED = 0.5f;
        /// <summary>
        /// The idle walking speed, half of CLERK_MV_SPEED by default. Both are static and mutable,
        /// so a change applies to every clerk's next walk.
        /// </summary>
        public static float CLERK_FREE_SPEED = 0.25f;
    }
}
