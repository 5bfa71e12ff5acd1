/*
 * Drives a clerk character on the travel map through a data-driven behavior tree and a one-slot
 * move order. InitRoleInfo loads the clerk's config and sprites, places the role at cell (1,1),
 * selects the "travel_start" behavior and starts it a frame later through GTimer. CreateBTAction
 * turns action config into walk or timed-action nodes, and CreateBTCondition binds condition ids
 * to predicates over the order fields. An order flows like this: SetOrder stores a target, the
 * is_mv_order condition sees order > 0, a walk node keyed "act_friend_mv" claims the target
 * through NextPos and paths to it with MoveToPos, and a timed node keyed "act_order_end" calls
 * MoveEnd to clear the order.
 */
using System;
using System.Collections.Generic;
using LitJson;

using Control;
using GameBase;
using GameBase.Type;
using GameMgr;

namespace GameMap
{
    class RoleTravel : RoleBase
    {
        /// <summary>
        /// 服务员订单
        /// </summary>
        public bool inOrder = false;
        /// <summary>
        /// Order state: 0 means no pending order, SetOrder sets 1 and MoveEnd resets it to 0; the
        /// is_mv_order condition reads it as order &gt; 0.
        /// </summary>
        public int order = 0;
        /// <summary>
        /// Kept exactly as passed to InitRoleInfo; the config lookup below uses the inherited
        /// baseId instead.
        /// </summary>
        public int clerkId;

        /// <summary>
        /// GetTileMap returns this field, and both InitRebornPos and MoveToPos cast it to
        /// MapTravel, so it must be assigned before those run; Dispose clears it.
        /// </summary>
        public MapTravel tileMap;
        /// <summary>
        /// 移动到那些格子
        /// </summary>
        private int orderPos;
        /// <summary>
        /// 初始化角色
        /// </summary>
        public override void InitRoleInfo(int mId)
        {
            bClerk = true;

            base.InitRoleInfo(mId);
            clerkId = mId;
            // Row of data_clerk for baseId; its res_name picks the sprite set, e.g. res_name "a"
            // loads frames "clerk-a", while the role node is named from mId, e.g. "travel_3".
            Dictionary<string, JsonData> drInfo = GameDataConfig.getConfigData("data_clerk", baseId);

            //初始化角色的素材
            InitSpriteFrame("clerk-" + (string)drInfo["res_name"]);
            //绘制角色的动画
            CreateRole("travel_" + mId);
            UpdateSpeed(1);
            cellX = 1;
            cellY = 1;

            SetBehaviorId("travel_start");

            // StartPlay goes through GTimer instead of being called directly, so the behavior tree
            // starts in a later frame than the setup above.
            GTimer.GetIntance().AddFrameTask(() => {
                StartPlay();
            }, 1, 1);
        }

        protected override void InitRebornPos()
        {
            //初始化  服务员出生的 坐标
            MapTravel tmap = GetTileMap() as MapTravel;
            // The spawn point comes from the travel map rather than from cellX/cellY, and the node
            // is moved only if it already exists.
            rolePos = tmap.GetRebornPos();

            //位置实时更新
            if (mRoleNode != null)
            {
                mRoleNode.transform.position = rolePos;
            }

        }
        public override void Dispose()
        {
            base.Dispose();
            // Cleared after the base disposal so the role no longer holds the map.
            tileMap = null;
            
        }
        protected override MapTileBase GetTileMap()
        {
            return tileMap;
        }
        /// <summary>
        /// 获得 移动 距离
        /// </summary>
        /// <returns></returns>
        protected override float GetMvDistance()
        {
            // Distance per frame scales with frame time; with moveSpeed 100 this is 2 units per
            // second, about 0.033 per frame at 60 fps.
            return UnityEngine.Time.deltaTime * 2 * moveSpeed / 100;
        }
        /// <summary>
        /// 创建 动作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override CBehavior.Behavior CreateBTAction(string id)
        {
            CBehavior.BTAction action = null;
            Dictionary<string, JsonData> actData = GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_action", id);

            if (actData != null)
            {
                // act_type picks the node: MOVE gives a pathing walk, ACTION gives a timed action,
                // and anything else gives an empty BTAction that is returned without decoration.
                GameMap.RoleActionType act_type = (GameMap.RoleActionType)(int)actData["act_type"];
                //策划同学配置的动作    表现形式类型 
                //动作类型
                if (GameMap.RoleActionType.MOVE == act_type)
                {
                    action = new BTAction_Walk(actData);
                    // Both concrete actions share the tree's blackboard and keep this role as
                    // rootRole, which they cast back to RoleTravel.
                    action.blackboard = treeBuilder.behaviorTree.blackboard;
                    action.rootRole = this;
                }
                else if (GameMap.RoleActionType.ACTION == act_type)
                {
                    action = new BTAction_THING(actData);
                    action.blackboard = treeBuilder.behaviorTree.blackboard;
                    action.rootRole = this;
                }
                else
                {
                    return new CBehavior.BTAction();
                }

                // decort_type may wrap the action in a decorator through CreateDtp; when that
                // returns null, the bare action is returned.
                int decort_type = (int)actData["decort_type"];
                CBehavior.Behavior behavior = CreateDtp(decort_type, action);
                if (behavior != null)
                {
                    return behavior;
                }
            }
            else
            {
                // An id missing from data_behavior_action yields an empty action instead of
                // failing.
                action = new CBehavior.BTAction();
            }
            return action;
        }

        public int NextPos() {
            // Claiming the target marks the order as in progress, so SetOrder rejects new orders
            // until MoveEnd runs.
            inOrder = true;
            return orderPos;
        }

        public void MoveEnd() {
            inOrder = false;
            order = 0;
            // Both flags are cleared before the event is sent, so TRAVEL_MV_END listeners can
            // place a new order at once.
            EventCenter.Send(EventType.TRAVEL_MV_END);
        }

        public void SetOrder(int orderPos) {
            if (inOrder){
                // While a move is in progress the new target is dropped with a tip; before NextPos
                // claims it, a second call just overwrites the stored target.
                EventCenter.Send<string>(EventType.UI_TIP, "等待移动结束");
                return;
            }
            this.orderPos = orderPos;
            order = 1;
        }

        public bool MoveToPos(int pos) {
            // Any remaining path is replaced; an empty result means there is no route, which is
            // reported as false without starting a move.
            movePosList.Clear();
            MapTravel tmap = GetTileMap() as MapTravel;
            movePosList = tmap.FindTravelPath(pos,movePosList);
            if (movePosList.Count == 0)
            {
                return false;
            }
            _move();
            return true;
        }
        /// <summary>
        /// 创建状态行为  如 装饰器 条件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override CBehavior.Behavior CreateBTCondition(string id)
        {
            Dictionary<string, JsonData> conditionData = GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_condition", id);
            if (conditionData == null)
            {
                // Missing condition config falls back to defaultCondition keyed "to_false", not to
                // the requested id.
                return treeBuilder.CreateCondition(defaultCondition, "to_false");
            }
            CBehavior.BTCondition condition = null;
            // Known ids bind to predicates; an unknown id gets defaultCondition and, like the
            // fallback above, skips decoration.
            switch (id)
            {
                case "to_false":
                    condition = treeBuilder.CreateCondition(defaultFalseCondition, id);
                    break;
                case "to_sucess":
                    condition = treeBuilder.CreateCondition(defaultSucessCondition, id);
                    break;
                case "is_not_inorder":
                    condition = treeBuilder.CreateCondition(IsNotInOrder, id);
                    break;
                case "is_mv_order":
                    condition = treeBuilder.CreateCondition(IsMvOrder, id);
                    break;
                default:
                    return treeBuilder.CreateCondition(defaultCondition, id);
            }

            // Only the four named conditions reach this point, and decort_type may wrap them in a
            // decorator.
            int decort_type = (int)conditionData["decort_type"];
            CBehavior.Behavior create_condition = CreateDtp(decort_type, condition);
            if (create_condition != null)
            {
                return create_condition;
            }
            return condition;
        }
        /// <summary>
        /// Reads inOrder, which NextPos sets and MoveEnd clears; board and key are not used.
        /// </summary>
        private bool IsNotInOrder(CBehavior.Blackboard board, string key)
        {
            return !inOrder;
        }

        /// <summary>
        /// True from SetOrder until MoveEnd.
        /// </summary>
        private bool IsMvOrder(CBehavior.Blackboard board, string key)
        {
            return order > 0;
        }

    }

    /// <summary>
    /// Movement node: on start it plays ani_type and sends the role along a path. It then succeeds
    /// once movement stops, or after 1000 ms when no path was found.
    /// </summary>
    public class BTAction_Walk : CBehavior.BTAction
    {
        private DateTime wakeTime;
        public BTAction_Walk(Dictionary<string, JsonData> actData) : base(actData)
        {
            wakeTime = DateTime.Now;
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            // Reset on every activation, because a node can run again after finishing and the 1000
            // ms fallback is measured from here.
            wakeTime = DateTime.Now;
            int playAniType = (int)actData["ani_type"];
            rootRole.PlayAni((RoleAniState)playAniType);
            RoleTravel role = (RoleTravel)rootRole;
            int targetPos = GetTargetPos();
            // _endTime doubles as the mode: 1000 means no route, so Update waits one second; 0
            // means a path started, so Update waits for rootRole.inMove to drop.
            if (!role.MoveToPos(targetPos))
            {
                _endTime = 1000;
            }
            else
            {
                _endTime = 0;
            }
        }

        public override CBehavior.Status Update()
        {
            // Any _endTime above 1 takes the timed branch; with 0, the node finishes on the first
            // Update in which the role is not moving.
            if (_endTime > 1)
            {
                var ts = (DateTime.Now - wakeTime);
                if (ts.TotalMilliseconds >= _endTime)
                {
                    return CBehavior.Status.SUSCESS;
                }
            }
            else if(!rootRole.inMove)
            {
                return CBehavior.Status.SUSCESS;
            }
            return CBehavior.Status.RUNNING;
        }

        public override void OnTerminate(CBehavior.Status status)
        {
            // next_ani_type is played on termination whatever the status, so the follow-up pose is
            // always set.
            int playAniType = (int)actData["next_ani_type"];
            rootRole.PlayAni((RoleAniState)playAniType);
            base.OnTerminate(status);
        }

        public int GetTargetPos() {
            RoleTravel role = (RoleTravel)rootRole;
            // Only walks keyed act_friend_mv consume the stored order; any other walk heads to
            // position 0.
            if ((string)actData["bkey"] == "act_friend_mv")
            {
                return role.NextPos();
            }
            return 0;
        }

    }

    /// <summary>
    /// Timed action: it plays ani_type, waits time_out milliseconds, and completes the order when
    /// its bkey is act_order_end.
    /// </summary>
    public class BTAction_THING : CBehavior.BTAction
    {
        private DateTime wakeTime;
        public BTAction_THING(Dictionary<string, JsonData> actData) : base(actData)
        {
            wakeTime = DateTime.Now;
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            int playAniType = (int)actData["ani_type"];
            rootRole.PlayAni((RoleAniState)playAniType);
            wakeTime = DateTime.Now;
            // time_out is in milliseconds; e.g. 3000 makes Update succeed on the first frame that
            // comes at least three seconds after this point.
            _endTime = (long)actData["time_out"];
            //开启事件
            doThingStart();
        }

        public override CBehavior.Status Update()
        {
            var ts = (DateTime.Now - wakeTime);
            // doThingEnd runs only on this timeout path, so an act_order_end node that ends any
            // other way leaves the order open.
            if (ts.TotalMilliseconds >= _endTime)
            {
                //结束事件
                doThingEnd();
                return CBehavior.Status.SUSCESS;
            }
            return CBehavior.Status.RUNNING;
        }
        public override void OnTerminate(CBehavior.Status status)
        {
            int playAniType = (int)actData["next_ani_type"];
            rootRole.PlayAni((RoleAniState)playAniType);
            base.OnTerminate(status);
        }

        private void doThingEnd()
        {
            RoleTravel role = (RoleTravel)rootRole;
            string bkey = (string)actData["bkey"];
            //完成订单
            if (bkey == "act_order_end")
            {
                // MoveEnd clears inOrder and order, which lets the next SetOrder through.
                role.MoveEnd();
            }
        }

        private void doThingStart()
        {
            RoleTravel role = (RoleTravel)rootRole;
            string bkey = (string)actData["bkey"];
        }

    }
 }
