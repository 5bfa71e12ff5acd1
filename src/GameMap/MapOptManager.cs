/*
 * Runs one day of the inn on the map and keeps the part of it that must survive a save. Arrivals
 * come from a day schedule sized by popularity, and Tick spawns them as game time passes. A
 * customer who enters is seated; its customerIndex goes into the order-taking queue, and its
 * order's foodIndex then moves through the cooking, serving and paying queues. Tick hands each
 * queue to the first free clerk of the matching post. Roles report back through AcceptDone,
 * DoneMenu, UnPayMenu, PayMenu, DelCustomer and FreeWaiter. StartOpt must run once the scene
 * exists and before Tick; the hour hooks then drive the day and ClearOpt undoes it.
 */
using System.Collections.Generic;
using LitJson;
using ProtoBuf;
using UnityEngine;
using Control;
using GameBase.Type;

namespace GameMap
{
    /// <summary>
    /// 局内经营管理: the day's operation of the inn on the main map. It seats customers, hands
    /// their orders to waiters, chefs and the cashier, takes the payment, keeps the map-wide buff
    /// and runs the hour schedule MapMain calls. It lives in the record (UserRecordObject.optMgr):
    /// only the ProtoMember fields are saved; the roles, tables and job queues are rebuilt by
    /// StartOpt each time the map opens.
    /// </summary>
    [ProtoContract]
    [System.Serializable]
    public class MapOptManager
    {
        //// 存档数据
        [ProtoMember(1)]
        public int cIndex;                      //顾客索引, 每个进场角色一个
        /// <summary>
        /// CreateMenu pre-increments this, so the first order gets foodIndex 1 and 0 stays free to
        /// mean "no order" in the queues and in GetMenuByFoodIndex.
        /// </summary>
        [ProtoMember(2)]
        public int menuIndex;                   //订单索引 foodIndex, 只增不减
        /// <summary>
        /// Read it through GetGlobalBuff, which creates it when it is null.
        /// </summary>
        [ProtoMember(3)]
        private GameBase.BuffBase globalBuff;   //场景buff
        /// <summary>
        /// Every job queue refers to entries here by foodIndex. ResetDayCustomer keeps only the
        /// orders a clerk still carries.
        /// </summary>
        [ProtoMember(4)]
        private List<CustomerMenuData> menuList = new List<CustomerMenuData>();    //当天的订单
        /// <summary>
        /// Built by BuildDaySchedule. SpawnCheck sets each entry's created flag as it spawns it, so
        /// an entry spawns at most once while this schedule stands.
        /// </summary>
        [ProtoMember(5)]
        private SecondCustomerData daySchedule; //当天的客流安排
        /// <summary>
        /// StartOpt and OnWork rebuild the schedule only when today's DayKey differs from this
        /// value, so reopening the map on the same day keeps the existing schedule.
        /// </summary>
        [ProtoMember(6)]
        private int scheduleDay;                //客流安排所属的一天
        /// <summary>
        /// While set, SpawnCheck stops arrivals, ReturnSceneCustomer drops saved customers,
        /// ReleaseAbortClerk holds aborted clerks, and CloseDoorCheck may turn the room to night.
        /// ResetSettlement sets it from outside.
        /// </summary>
        [ProtoMember(7)]
        private bool settlement;                //当天已结算(打烊)
        /// <summary>
        /// Counted in EnterCustomer for every visitor except one returning from a save. Zeroed by
        /// ResetDayCustomer.
        /// </summary>
        [ProtoMember(8)]
        private int todayCustomerCount;         //当天进店顾客数
        /// <summary>
        /// Sum of dish counts over the day's orders, added in CreateMenu and zeroed by
        /// ResetDayCustomer.
        /// </summary>
        [ProtoMember(9)]
        private int todayFoodCount;             //当天点菜数
        /// <summary>
        /// Reset only by InitOpt; it grows through AddGoodFoodCount.
        /// </summary>
        [ProtoMember(10)]
        private int goodFoodCount;              //精品菜总数
        /// <summary>
        /// Raised once per PayMenu call and passed to the order task as a running total; reset only
        /// by InitOpt.
        /// </summary>
        [ProtoMember(11)]
        private int payCount;                   //结账订单总数
        /// <summary>
        /// Filled by SavaData. ReturnSceneCustomer, ClearOpt and ResetDayCustomer empty it, so it
        /// holds data only between a save and the next replay.
        /// </summary>
        [ProtoMember(12)]
        private List<CustomerCreateData> sceneCustomerList = new List<CustomerCreateData>();  //存档时店内的顾客

        /// <summary>
        /// True while the map is running (StartOpt to ClearOpt). RoleBuff only raises its buff
        /// change events while this is set.
        /// </summary>
        [System.NonSerialized]
        public bool optStart = false;

        //// 场景对象, 不存档
        [System.NonSerialized]
        private List<RoleClerk> clerkList = new List<RoleClerk>();
        /// <summary>
        /// Passers-by and companions are listed here but not in shopList. RemoveCheck scans this
        /// list for roles that their pool has reclaimed.
        /// </summary>
        [System.NonSerialized]
        private List<RoleCustomer> roleList = new List<RoleCustomer>();       //所有出场的顾客和路人
        /// <summary>
        /// The only list that GetCustomer searches, so a role must be here to receive orders, jobs
        /// or payment.
        /// </summary>
        [System.NonSerialized]
        private List<RoleCustomer> shopList = new List<RoleCustomer>();       //已进店的顾客(领队)
        /// <summary>
        /// Maps each leader to its companions. DelCustomer takes a leaving role out of every
        /// companion list, and drops the whole entry when the leader itself leaves.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<RoleCustomer, List<RoleCustomer>> friendDic = new Dictionary<RoleCustomer, List<RoleCustomer>>();
        /// <summary>
        /// EnterCustomer takes a role out of here instead of counting it, so a reload does not
        /// count the same visitor twice.
        /// </summary>
        [System.NonSerialized]
        private List<RoleCustomer> returnList = new List<RoleCustomer>();     //读档后重新进店的顾客
        /// <summary>
        /// Filled by UpdateTableShow and OnTableAdd. Seating, seat lookups and table attributes all
        /// go through this list.
        /// </summary>
        [System.NonSerialized]
        private List<MapTables> tableList = new List<MapTables>();
        /// <summary>
        /// ReleaseAbortClerk clears their forceOut once they are empty again, but not while the day
        /// is settled; OnWork clears the whole list.
        /// </summary>
        [System.NonSerialized]
        private List<RoleClerk> abortList = new List<RoleClerk>();            //顾客离开而中止接待的伙伴

        //// 工作队列
        [System.NonSerialized]
        private List<int> waitOrderList = new List<int>();      //等待点餐的顾客 customerIndex
        /// <summary>
        /// Each queue holds one entry per key (AddJob) and is drained from the front by its
        /// Dispatch method, which also drops stale entries without using a clerk.
        /// </summary>
        [System.NonSerialized]
        private List<int> cookList = new List<int>();           //等待烹饪的 foodIndex
        [System.NonSerialized]
        private List<int> sendList = new List<int>();           //等待上菜的 foodIndex
        [System.NonSerialized]
        private List<int> payList = new List<int>();            //等待结账的 foodIndex

        //// 场景团队buff: 团队id -> 在场成员数
        [System.NonSerialized]
        private Dictionary<int, int> teamBuffDic = new Dictionary<int, int>();
        /// <summary>
        /// Team ids whose member count in teamBuffDic has reached their lowest tier. AddTeamBuff
        /// and DelTeamBuffId keep it in step with the counts.
        /// </summary>
        [System.NonSerialized]
        private List<int> teamBuffList = new List<int>();

        /// <summary>
        /// This flag also lets AddEvents and RemoveEvents be called repeatedly without registering
        /// or removing a listener twice.
        /// </summary>
        [System.NonSerialized]
        private bool eventOn = false;           //EventCenter.Off throws for a listener not added
        /// <summary>
        /// Starts at -1, so the first Tick after ClearRuntime sees a changed tick value and ages
        /// the scene buff.
        /// </summary>
        [System.NonSerialized]
        private double lastTick = -1;
        /// <summary>
        /// The record this manager belongs to. GetIntance compares it with the record in play to
        /// decide whether to swap managers.
        /// </summary>
        [System.NonSerialized]
        private GameNetCenter.LocalDataType.UserRecordObject owner;

        /// <summary>
        /// Customers are scheduled from the opening hour until the last hour they may enter
        /// (GameTimeData.IsEnterTime ends at 17).
        /// </summary>
        private const int OPEN_HOUR = 6;
        private const int ENTER_END_HOUR = 17;
        /// <summary>
        /// Day's customers = popularity / POPULAR_PER_CUSTOMER, kept within the min and max; half
        /// as many passers-by walk past. FRIEND_RATE is the percent of customers who bring a
        /// companion.
        /// </summary>
        private const int POPULAR_PER_CUSTOMER = 2;
        private const int MIN_DAY_CUSTOMER = 3;
        private const int MAX_DAY_CUSTOMER = 40;
        private const int FRIEND_RATE = 20;

        /// <summary>
        /// The cached manager. ClearOpt nulls it when it is the current one, so the next GetIntance
        /// reloads from the record.
        /// </summary>
        private static MapOptManager _intance;

        /// <summary>
        /// The manager of the record in play: the saved one (Server.LoadMapOpt), or a new one when
        /// the record has none. A different record in play gets its own manager.
        /// </summary>
        public static MapOptManager GetIntance()
        {
            GameNetCenter.Server server = GameNetCenter.Server.GetIntance();
            GameNetCenter.LocalDataType.UserRecordObject record = server != null ? server.GetUserRecordData() : null;
            // A new manager is made when none is cached, or when a record exists and this manager
            // belongs to another one. With no record in play, the cached manager is kept even if
            // it came from an earlier record.
            if (_intance == null || (record != null && _intance.owner != record))
            {
                if (_intance != null)
                {
                    // The outgoing manager unhooks its listeners, so it stops reacting to events
                    // once it is replaced.
                    _intance.RemoveEvents();
                }
                if (record != null)
                {
                    _intance = server.LoadMapOpt();
                }
                else
                {
                    _intance = new MapOptManager();
                    // With no record there is nothing to load, so a fresh manager starts from
                    // InitOpt's defaults.
                    _intance.InitOpt();
                }
                // owner is NonSerialized, so a manager loaded from the record has none until it is
                // set here.
                _intance.owner = record;
            }
            return _intance;
        }

        #region 生命周期
        //新局初始化
        public void InitOpt()
        {
            // Customer indices start at 1, because GetCustomer and GetServeClerk treat 0 and below
            // as "no customer".
            cIndex = 1;
            menuIndex = 0;
            globalBuff = new GameBase.BuffBase();
            menuList = new List<CustomerMenuData>();
            // With no schedule, SpawnCheck does nothing until BuildDaySchedule runs.
            daySchedule = null;
            scheduleDay = 0;
            settlement = false;
            todayCustomerCount = 0;
            todayFoodCount = 0;
            goodFoodCount = 0;
            payCount = 0;
            sceneCustomerList = new List<CustomerCreateData>();
        }

        /// <summary>
        /// 场景就绪后开始经营: tables and working clerks are placed, the customers saved in the
        /// shop come back in, and today's customers are scheduled if that has not been done.
        /// </summary>
        public void StartOpt()
        {
            // Listeners come off and the runtime lists are emptied first, so a second StartOpt
            // without ClearOpt adds no duplicate listeners and keeps no stale roles or jobs in the
            // lists.
            RemoveEvents();
            ClearRuntime();
            // A saved cIndex of 0 or below is lifted to 1, keeping index 0 free for "no customer".
            if (cIndex < 1)
            {
                cIndex = 1;
            }
            // Role buffs are saved inside the scene buff, but the roles are not: they add theirs
            // again when they are placed.
            PurgeRoleBuff();

            // Tables go into tableList first; ReturnSceneCustomer later seats returning customers
            // against this list.
            UpdateTableShow();
            // Clerks in a post slot, the special clerk, and clerks holding a post outside the
            // slots.
            List<int> idList = ClerkCtrl.GetIntance().GetAllOnWorkClerk();
            // Ids are merged without duplicates. AddClerkRole would also refuse a second role for
            // an id already placed.
            foreach (int id in ClerkCtrl.GetIntance().GetClerkIdList())
            {
                if (!idList.Contains(id))
                {
                    idList.Add(id);
                }
            }
            foreach (int id in idList)
            {
                GameNetCenter.LocalDataType.ClerkData info = ClerkCtrl.GetIntance().GetClerkInfo(id);
                // Only clerks whose status is ON_WORK or OFF_WORK get a role; any other status is
                // skipped. OnClerkOnWork applies the same rule.
                if (info != null && (info.sta == ClerkWorkStatus.ON_WORK || info.sta == ClerkWorkStatus.OFF_WORK))
                {
                    AddClerkRole(id);
                }
            }
            // Attributes are recomputed only after every clerk is placed and its team counts have
            // been added by InitTeamBuff.
            foreach (RoleClerk role in clerkList)
            {
                role.ResetAttr();
            }
            // Tables are recomputed after the clerk roles have added their buffs to the scene
            // again.
            foreach (MapTables table in tableList)
            {
                table.ResetAttr();
            }

            // Listeners and optStart are set before customers return, so buff events raised by
            // returning roles are handled (RoleBuff checks optStart).
            AddEvents();
            optStart = true;

            // Returning customers are placed before any schedule is built. With settlement already
            // set, they are dropped instead.
            ReturnSceneCustomer();
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            // Only a schedule belonging to another day is replaced. On the same day the saved
            // schedule resumes with its created flags.
            if (time != null && scheduleDay != DayKey(time))
            {
                BuildDaySchedule();
            }

            EventCenter.Send<bool>(EventType.OPT_CHANGE, settlement);
            EventCenter.Send<int>(EventType.POPULAR_VALUE_SHOW, (int)GetDayPopular());
            UpdateTodayOrderCount();
            // A load after entering hours with nobody inside settles the day at once. A settled
            // day with no clerk still working turns to night immediately.
            DailyInventCheck();
            CloseDoorCheck();
        }

        /// <summary>
        /// 退出地图: every role and table goes back to its pool (their buffs leave the scene buff)
        /// and the next GetIntance reads the record again.
        /// </summary>
        public void ClearOpt()
        {
            RemoveEvents();
            // Roles and tables go back to the map's pools before the lists that reference them are
            // cleared.
            MapMain map = MapMain.GetIntance();
            if (map != null)
            {
                map.RecoverAllCustomer();
                map.RecoverAllClerk();
                map.CleraTable();
            }
            ClearRuntime();
            // Nothing is left on this object for ReturnSceneCustomer to replay.
            sceneCustomerList.Clear();
            optStart = false;
            // Only the current instance releases the static slot; clearing an older manager leaves
            // the newer one in place.
            if (_intance == this)
            {
                _intance = null;
            }
        }

        /// <summary>
        /// 存档前: the roles are not saved, so the customers now in the shop are noted and walk
        /// back in when the record is loaded. A companion's parentIndex is the 1-based place of
        /// its leader in the list.
        /// </summary>
        public void SavaData()
        {
            sceneCustomerList.Clear();
            foreach (RoleCustomer role in shopList)
            {
                // Leaders already reclaimed by their pool, and passers-by, are skipped. Their
                // companions are skipped with them, because companions are only written under a
                // leader.
                if (role.canRemove || !role.isCustomer)
                {
                    continue;
                }
                CustomerCreateData data = new CustomerCreateData();
                data.customerId = role.baseId;
                data.isCustomer = true;
                data.stressId = role.stressId;
                data.type = role.FriendCount;
                data.parentIndex = 0;
                sceneCustomerList.Add(data);
                // Example: leader A is saved first with two companions, giving A (parent 0), a1
                // (1), a2 (1). Leader B then sits at position 4, so its companions get parentIndex
                // 4.
                int leaderPos = sceneCustomerList.Count;
                List<RoleCustomer> friends;
                if (friendDic.TryGetValue(role, out friends))
                {
                    foreach (RoleCustomer friend in friends)
                    {
                        // A companion entry keeps only its id and parent; isCustomer and stressId
                        // stay at their defaults.
                        CustomerCreateData fData = new CustomerCreateData();
                        fData.customerId = friend.baseId;
                        fData.parentIndex = leaderPos;
                        sceneCustomerList.Add(fData);
                    }
                }
            }
        }

        /// <summary>
        /// 每帧更新 (MapMain.Update): scene buff expiry once per game second, the day's arrivals,
        /// and the hand-out of jobs to free clerks.
        /// </summary>
        public void Tick(double now, double tick, double stamp)
        {
            // Nothing runs before StartOpt or after ClearOpt.
            if (!optStart)
            {
                return;
            }
            // Comparing with lastTick keeps the several frames within one tick from ageing the
            // buff more than once.
            if (tick != lastTick)
            {
                lastTick = tick;
                GetGlobalBuff().Tick(now);
            }
            // The order matters. Arrivals spawn, reclaimed roles leave the lists and release their
            // jobs, and aborted clerks are freed before any seat or job is handed out, so dispatch
            // works on lists already purged this frame.
            SpawnCheck(now);
            RemoveCheck();
            ReleaseAbortClerk();
            DispatchSeat();
            // Serving is dispatched before order taking, so a free waiter carries a finished dish
            // before it greets a newly seated table.
            DispatchSend();
            DispatchWaiter();
            DispatchCook();
            DispatchPay();
        }

        /// <summary>
        /// 6点开工: clerks come to work, the day's ledger month exists and the shop opens.
        /// </summary>
        public void OnWork(double time)
        {
            foreach (RoleClerk role in clerkList)
            {
                // forceOut, set at closing or when an order was aborted, is cleared so every clerk
                // can take jobs again.
                role.forceOut = false;
            }
            abortList.Clear();
            ClerkCtrl.GetIntance().ClerkOnWork();
            GameTimeData gameTime = TimeMgr.GetIntance().GetGameTime();
            if (gameTime != null)
            {
                DailyDataCtrl.GetIntance().InitDailyData(gameTime.year, gameTime.mon);
                // A schedule from an earlier day is replaced; one already built today, for example
                // by StartOpt, is kept.
                if (scheduleDay != DayKey(gameTime))
                {
                    BuildDaySchedule();
                }
            }
            EventCenter.Send<bool>(EventType.OPT_CHANGE, false);
            EventCenter.Send<int>(EventType.POPULAR_VALUE_SHOW, (int)GetDayPopular());
        }

        //今日点菜数与进店人数
        public void UpdateTodayOrderCount()
        {
            EventCenter.Send<int>(EventType.ORDER_MENU_UPDATE, todayFoodCount);
            EventCenter.Send<int>(EventType.ENTER_CUSTOMER_UPDATE, todayCustomerCount);
        }

        /// <summary>
        /// 8点: purchasing clerks at work go out to buy (their tree waits for TO_BUY).
        /// </summary>
        public void StartToBuyFood()
        {
            foreach (RoleClerk role in clerkList)
            {
                // Only an idle, working purchaser still on the map is sent; a purchaser who is
                // busy or already buying is left alone.
                if (role.IsPurchase && role.IsWork && role.IsEmpty && !role.canRemove)
                {
                    role.UpdateStatus(ClerkStatus.TO_BUY);
                }
            }
        }

        /// <summary>
        /// 盘点检查 (20:00 and whenever a customer goes out): once customers may no longer enter
        /// and none is left inside, the day is settled.
        /// </summary>
        public void DailyInventCheck()
        {
            // Settles at most once a day, and does nothing while the map is not running.
            if (settlement || !optStart)
            {
                return;
            }
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            // While customers may still enter, the day stays open even if the shop is empty.
            if (time == null || time.IsEnterTime())
            {
                return;
            }
            // Passers-by and reclaimed roles do not hold the day open; any live customer inside
            // does.
            foreach (RoleCustomer role in shopList)
            {
                if (role.isCustomer && !role.canRemove)
                {
                    return;
                }
            }
            Settlement();
        }

        /// <summary>
        /// 23点关门: every customer still inside is sent out; orders not yet served are dropped,
        /// while those who have eaten still pay on their way out.
        /// </summary>
        public void ForceClearShop()
        {
            foreach (RoleCustomer role in roleList)
            {
                // Every role on the map gets forceOut, companions and passers-by too. IsWaitSeat
                // and the cooking, serving and order-taking dispatchers skip forced-out customers.
                role.forceOut = true;
            }
            // payList is kept, because DispatchPay does not check the customer, so diners still
            // pay on their way out.
            waitOrderList.Clear();
            cookList.Clear();
            sendList.Clear();
            // If nobody is left inside, the day settles right away.
            DailyInventCheck();
        }

        /// <summary>
        /// 4点新的一天: the map is cleared of customers, an unsettled day is settled, and today's
        /// orders and arrivals start afresh.
        /// </summary>
        public void ResetDayCustomer()
        {
            MapMain map = MapMain.GetIntance();
            if (map != null)
            {
                // Roles go back to the pool first. The lists are then emptied directly instead of
                // waiting for RemoveCheck.
                map.RecoverAllCustomer();
            }
            roleList.Clear();
            shopList.Clear();
            friendDic.Clear();
            returnList.Clear();
            abortList.Clear();
            waitOrderList.Clear();
            cookList.Clear();
            sendList.Clear();
            payList.Clear();
            foreach (MapTables table in tableList)
            {
                // Seats are freed, since every customer was just removed.
                table.ClearSeat();
            }
            // A clerk still carrying an order reads it until its job ends.
            menuList.RemoveAll((CustomerMenuData menu) => !IsMenuHeld(menu.foodIndex));
            sceneCustomerList.Clear();
            todayCustomerCount = 0;
            todayFoodCount = 0;
            // An unsettled day is settled here, before the new schedule, so its costs are still
            // charged and its report still opens.
            if (!settlement)
            {
                Settlement();
            }
            // At 4:00 the start is the 6:00 opening, so arrivals spread over 6:00 to 17:00.
            BuildDaySchedule();
        }

        //结算状态
        public void ResetSettlement(bool b)
        {
            settlement = b;
        }

        /// <summary>
        /// 关门检查: after the day is settled and the last clerk has gone off work, the room turns
        /// to night (back door shut) and the night runs at night speed until 6:00.
        /// </summary>
        public void CloseDoorCheck()
        {
            // An open day never turns to night.
            if (!settlement)
            {
                return;
            }
            // A working clerk still on the map leaves this call without effect. The room turns to
            // night only when this is called with no such clerk left.
            foreach (RoleClerk role in clerkList)
            {
                if (role.IsWork && !role.canRemove)
                {
                    return;
                }
            }
            // timeSpeed is static on GameTimeData, so it changes the pace of all game time, not
            // just this map.
            GameTimeData.timeSpeed = TimeMgr.GetNightSpeed();
            MapMain map = MapMain.GetIntance();
            if (map != null)
            {
                map.ChangeRoomNight(true);
            }
        }

        /// <summary>
        /// 当天人气: the inn's popularity scaled by the popularity buffs of the scene and of the
        /// clerks.
        /// </summary>
        public float GetDayPopular()
        {
            // Example: popularity 45 with a +10% scene buff and a +5% clerk buff gives rate 15 and
            // ceil(45 × 1.15) = ceil(51.75) = 52. A negative rate lowers the value the same way.
            int rate = GetGlobalBuff().GetPopularRate() + ClerkCtrl.GetIntance().GetGameBuff().GetPopularRate();
            return Mathf.CeilToInt(PlayerCtrl.GetIntance().GetPopular() * (1 + rate / 100f));
        }

        /// <summary>
        /// 刷新餐桌: each table of TableCtrl gets its map table, new ones are placed and existing
        /// ones redrawn with their current variant.
        /// </summary>
        public void UpdateTableShow()
        {
            MapMain map = MapMain.GetIntance();
            // Nothing is placed before the map's object layer exists.
            if (map == null || map.GetObjectMap() == null)
            {
                return;
            }
            foreach (GameNetCenter.LocalDataType.TableData data in TableCtrl.GetIntance().GetTableData().list)
            {
                // Tables are matched by id, so this pass adds at most one map table for each
                // TableCtrl table.
                MapTables table = FindTable(data.id);
                if (table == null)
                {
                    AddTableObj(data);
                }
                else if (!table.IsInBuild())
                {
                    table.RefreshTable(data.res_id);
                    table.ResetAttr();
                }
            }
        }
        #endregion

        #region 结算
        /// <summary>
        /// 打烊结算: clerks go off work, the month's costs are charged (scaled by the cost buffs),
        /// the main layer shows the result and the daily report opens; its confirm autosaves.
        /// </summary>
        private void Settlement()
        {
            // The flag is set before anything else, so every check reached from here already sees
            // the day as closed.
            settlement = true;
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            ClerkCtrl.GetIntance().ClerkOffWork(TimeMgr.GetIntance().NowMilliseconds());

            GameBase.BuffBase gameBuff = ClerkCtrl.GetIntance().GetGameBuff();
            // Example: cost buffs of 10 and 15 give max(0, 1 − 0.25) = 0.75, and cost buffs
            // summing past 100 floor at 0. Income buffs of 20 and 0 give 1.2.
            float costBuff = System.Math.Max(0f, 1 - (GetGlobalBuff().GetCostBuff() + gameBuff.GetCostBuff()) / 100f);
            float incomeBuff = 1 + (GetGlobalBuff().GetIncomeBuff() + gameBuff.GetIncomeBuff()) / 100f;
            DailyDataCtrl.GetIntance().SettlementToday(costBuff, incomeBuff);

            EventCenter.Send<bool>(EventType.OPT_CHANGE, true);
            // Tries to close the door now; with clerks still working, this call changes nothing.
            CloseDoorCheck();
            List<int> data = new List<int>();
            // Without game time the report opens with an empty list.
            if (time != null)
            {
                data.Add(time.year);
                data.Add(time.mon);
            }
            GameUI.UIMgr.PopupUI("UIDailyData", data);
        }
        #endregion

        #region buff
        public GameBase.BuffBase GetGlobalBuff()
        {
            if (globalBuff == null)
            {
                globalBuff = new GameBase.BuffBase();
            }
            return globalBuff;
        }

        /// <summary>
        /// Drops from the scene buff every effect placed by a clerk, customer or table (keys
        /// "clerk_", "customer_", "table_"); scene buffs from items stay.
        /// </summary>
        private void PurgeRoleBuff()
        {
            GameBase.BuffBase buff = GetGlobalBuff();
            List<string> keys = new List<string>();
            // Each id is looked up in data_buff to find its main_type, and every effect in that
            // main-type group is checked by key. Ids with no config or no group are skipped.
            foreach (int buffId in buff.GetBuffIdList())
            {
                Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_buff", buffId);
                if (cfg == null)
                {
                    continue;
                }
                GameNetCenter.LocalDataType.BuffInfo info = buff.GetMainTypeBuff((int)cfg["main_type"]);
                if (info == null)
                {
                    continue;
                }
                foreach (GameNetCenter.LocalDataType.BuffData effect in info.effectList)
                {
                    string key = effect.key;
                    // Each key is collected once, since several buff ids can lead to the same
                    // main-type group.
                    if (key != null && !keys.Contains(key)
                        && (key.StartsWith("clerk_") || key.StartsWith("customer_") || key.StartsWith("table_")))
                    {
                        keys.Add(key);
                    }
                }
            }
            // Deletion happens after the scan, so the buff's collections are not changed while
            // they are being walked.
            foreach (string key in keys)
            {
                buff.DelBuff(key);
            }
        }

        //场景团队buff
        public List<int> GetTeamBuffList()
        {
            return teamBuffList;
        }

        //在场的团队成员数
        public int GetTeamBuffCount(int teamBuffId)
        {
            int count;
            if (teamBuffDic.TryGetValue(teamBuffId, out count))
            {
                return count;
            }
            return 0;
        }

        /// <summary>
        /// A clerk of this team came on the map. The team counts as active in the scene once its
        /// members reach the lowest tier of data_team_buff.buff.
        /// </summary>
        public void AddTeamBuff(int teamBuffId)
        {
            Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            if (cfg == null)
            {
                return;
            }
            // Example: a team whose tiers start at 2 members becomes active when its second clerk
            // arrives. Only teams with effect_type 1 ever enter teamBuffList.
            int count = GetTeamBuffCount(teamBuffId) + 1;
            teamBuffDic[teamBuffId] = count;
            if ((int)cfg["effect_type"] == 1 && count >= TeamMinCount(cfg) && !teamBuffList.Contains(teamBuffId))
            {
                teamBuffList.Add(teamBuffId);
            }
            // The task layer is told of every arrival, whether or not the team became active.
            TaskCtrl.GetIntance().TeamBuffShow(teamBuffId, count);
            TaskCtrl.GetIntance().TeamBuffCountUpdate();
        }

        //团队成员离场
        public void DelTeamBuffId(int teamBuffId)
        {
            int count = GetTeamBuffCount(teamBuffId) - 1;
            // At zero or below, the team is forgotten entirely, count and active state both.
            if (count <= 0)
            {
                teamBuffDic.Remove(teamBuffId);
                teamBuffList.Remove(teamBuffId);
                return;
            }
            teamBuffDic[teamBuffId] = count;
            Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            // Falling below the lowest tier deactivates the team but keeps its count.
            if (cfg != null && count < TeamMinCount(cfg))
            {
                teamBuffList.Remove(teamBuffId);
            }
        }

        private int TeamMinCount(Dictionary<string, JsonData> cfg)
        {
            // Reads the first number of each tier in cfg.buff as a member threshold and returns
            // the smallest. Tiers starting at 3 and 2 give 2; an empty tier list gives 1, so one
            // member is enough.
            JsonData tiers = cfg["buff"];
            int min = int.MaxValue;
            for (int i = 0; i < tiers.Count; i++)
            {
                min = System.Math.Min(min, (int)tiers[i][0]);
            }
            return min == int.MaxValue ? 1 : min;
        }

        //在场伙伴的buff
        public List<int> GetClerkBuffList(int clerkId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role == null)
            {
                // A clerk not on the map has no buffs here; an empty list is returned rather than
                // null.
                return new List<int>();
            }
            return role.GetBuffIdList();
        }

        //服务该顾客的伙伴的评价buff
        public int GetClerkEvalBuff(int customerIndex)
        {
            RoleClerk role = GetServeClerk(customerIndex);
            if (role == null)
            {
                // No clerk serving this customer adds no evaluation buff.
                return 0;
            }
            return role.GetCustomerEvalBuff();
        }
        #endregion

        #region 伙伴
        //在场伙伴id
        public List<int> GetClerkIdList()
        {
            List<int> list = new List<int>();
            foreach (RoleClerk role in clerkList)
            {
                // Roles already reclaimed by their pool are left out.
                if (!role.canRemove)
                {
                    list.Add(role.clerkId);
                }
            }
            return list;
        }

        public bool ClerkInScene(int clerkId)
        {
            return FindClerk(clerkId) != null;
        }

        /// <summary>
        /// The clerk's place among the clerks of its post on the map (chef stoves and waiting
        /// spots are indexed by it); a clerk not yet on the map comes after the others.
        /// </summary>
        public int GetClerkIndex(int clerkId, ClerkPostType post)
        {
            // Example: with clerkList chef A, waiter W, chef B, asking for B as CHEF counts only A
            // and returns 1. An id not in the list returns the number of live chefs, 2.
            int index = 0;
            foreach (RoleClerk role in clerkList)
            {
                if (role.clerkId == clerkId)
                {
                    return index;
                }
                if (role.pType == post && !role.canRemove)
                {
                    index++;
                }
            }
            return index;
        }

        public Vector3Int GetClerkPosInt(int clerkId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role == null)
            {
                // Vector3Int.zero is returned when the clerk is not on the map.
                return Vector3Int.zero;
            }
            return role.GetRolePosInt();
        }

        /// <summary>
        /// 邂逅: clerks a and b are both on the map within dist cells of each other.
        /// </summary>
        public bool ClerkMeet(int clerkA, int clerkB, int dist)
        {
            RoleClerk a = FindClerk(clerkA);
            RoleClerk b = FindClerk(clerkB);
            // Both clerks must be on the map and working.
            if (a == null || b == null || !a.IsWork || !b.IsWork)
            {
                return false;
            }
            Vector3Int pa = a.GetRolePosInt();
            Vector3Int pb = b.GetRolePosInt();
            // Distance counts grid steps (|dx| + |dy|) and ignores z. Cells (2,3) and (4,2) are 3
            // apart, so dist 3 counts as a meeting.
            return System.Math.Abs(pa.x - pb.x) + System.Math.Abs(pa.y - pb.y) <= dist;
        }

        public MoodType GetClerkMoodById(int clerkId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role != null)
            {
                return role.GetMood();
            }
            // For a clerk off the map, the mood stored in the clerk data is used; an unknown id
            // gives NONE.
            GameNetCenter.LocalDataType.ClerkData info = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);
            if (info == null)
            {
                return MoodType.NONE;
            }
            return (MoodType)info.moodType;
        }

        //服务该顾客的伙伴心情
        public MoodType GetClerkMoodByCustomer(int customerIndex)
        {
            RoleClerk role = GetServeClerk(customerIndex);
            if (role == null)
            {
                // With no serving clerk the mood reads as NORMAL, not NONE.
                return MoodType.NORMAL;
            }
            return role.GetMood();
        }

        /// <summary>
        /// 伙伴离场 (freed, fired or off to travel): the job it held goes back to its queue and it
        /// leaves the clerk list.
        /// </summary>
        public void FreeWaiter(RoleClerk role)
        {
            if (role == null)
            {
                return;
            }
            // The job is found through the clerk's foodIndex. A clerk without an order gets null
            // here, and only its customer can be requeued.
            CustomerMenuData menu = GetMenuByFoodIndex(role.foodIndex);
            switch (role.clerkSta)
            {
                case ClerkStatus.PRE_ACEPT:
                case ClerkStatus.ACEPT:
                    // An order not yet written puts the customer back at the front of
                    // waitOrderList, so it is served next, as long as it is still waiting.
                    if (menu == null)
                    {
                        RoleCustomer customer = GetCustomer(role.customerIndex);
                        if (customer != null && customer.customerSta == CustomerStatus.WAIT_ORDER && !waitOrderList.Contains(role.customerIndex))
                        {
                            waitOrderList.Insert(0, role.customerIndex);
                        }
                    }
                    else
                    {
                        // An order already written goes to the kitchen, as AcceptDone does when no
                        // clerk is present.
                        menu.sta = MenuStatus.WAIT_COOKING;
                        AddJob(cookList, menu.foodIndex);
                    }
                    break;
                case ClerkStatus.COOKING:
                    if (menu != null)
                    {
                        // An unfinished dish goes back to the kitchen queue with its status reset,
                        // because DispatchCook drops any entry not in WAIT_COOKING.
                        menu.sta = MenuStatus.WAIT_COOKING;
                        AddJob(cookList, menu.foodIndex);
                    }
                    break;
                case ClerkStatus.SEND_MENU:
                    if (menu != null)
                    {
                        // A dish being carried goes back to the serving queue, ready for the next
                        // free waiter.
                        menu.sta = MenuStatus.WAIT_SEND;
                        AddJob(sendList, menu.foodIndex);
                    }
                    break;
                case ClerkStatus.PAY:
                    // A pay job is requeued only while the menu still waits for payment; once its
                    // status has moved on, nothing is requeued.
                    if (menu != null && menu.sta == MenuStatus.PAY)
                    {
                        AddJob(payList, menu.foodIndex);
                    }
                    break;
            }
            clerkList.Remove(role);
            // Taking the role out of abortList as well keeps ReleaseAbortClerk from touching a
            // role that has left.
            abortList.Remove(role);
            EventCenter.Send<int>(EventType.CLERK_POS_UPDATE, role.clerkId);
        }

        //是否有收银伙伴
        public bool HasCashier()
        {
            foreach (RoleClerk role in clerkList)
            {
                if (role.IsCashier && role.IsWork && !role.canRemove)
                {
                    return true;
                }
            }
            return false;
        }

        //是否有伙伴外出采买
        public bool IsClerkInPurchase()
        {
            foreach (RoleClerk role in clerkList)
            {
                if (role.IsPurchase && role.clerkSta == ClerkStatus.GOTO_BUY)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddGoodFoodCount(int count)
        {
            goodFoodCount += count;
            // The task counts good dishes with id 0, for any dish.
            TaskCtrl.GetIntance().RandomTaskUpdate(Control.RankTaskSubType.COOK_GOOD_FOOD, 0, count);
        }

        public int GetGoofFoodCount()
        {
            return goodFoodCount;
        }

        /// <summary>
        /// Places a clerk on the map (MapObjectManager refuses a second role for the same id) and
        /// counts it in its teams.
        /// </summary>
        private RoleClerk AddClerkRole(int clerkId)
        {
            // Returns null for a clerk already placed, for a missing map, or when the map refuses
            // the role; callers treat null as nothing added.
            if (FindClerk(clerkId) != null)
            {
                return null;
            }
            MapMain map = MapMain.GetIntance();
            if (map == null)
            {
                return null;
            }
            RoleClerk role = map.AddClerk(clerkId);
            if (role == null)
            {
                return null;
            }
            // Roles come from a pool: a reused one may still carry its last job.
            role.nextFrameToEmpty = false;
            // The flags are cleared and the status set to EMPTY, so IsFreeClerk can hand this
            // clerk work on the next dispatch.
            role.buffEffect = 0;
            role.UpdateStatus(ClerkStatus.EMPTY);
            clerkList.Add(role);
            role.InitTeamBuff();
            return role;
        }

        private RoleClerk FindClerk(int clerkId)
        {
            foreach (RoleClerk role in clerkList)
            {
                // Reclaimed roles are skipped, so a clerk whose role is waiting for RemoveCheck
                // already counts as absent.
                if (role.clerkId == clerkId && !role.canRemove)
                {
                    return role;
                }
            }
            return null;
        }

        //接待该顾客的伙伴
        private RoleClerk GetServeClerk(int customerIndex)
        {
            // Indices below 1 return null at once, so an unset customerIndex is never matched.
            if (customerIndex <= 0)
            {
                return null;
            }
            foreach (RoleClerk role in clerkList)
            {
                if (role.customerIndex == customerIndex && !role.canRemove)
                {
                    return role;
                }
            }
            return null;
        }

        private bool IsMenuHeld(int foodIndex)
        {
            foreach (RoleClerk role in clerkList)
            {
                // Used by ResetDayCustomer to keep an order a live clerk still carries.
                if (role.foodIndex == foodIndex && !role.canRemove)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsFreeClerk(RoleClerk role)
        {
            // Free means working, idle, not sent out, not reclaimed and not marked to become empty
            // next frame.
            return role.IsWork && role.IsEmpty && !role.forceOut && !role.canRemove && !role.nextFrameToEmpty;
        }

        private RoleClerk GetFreeClerk(ClerkPostType post)
        {
            // The first free clerk in list order wins, so clerks placed earlier get work first.
            foreach (RoleClerk role in clerkList)
            {
                if (role.pType == post && IsFreeClerk(role))
                {
                    return role;
                }
            }
            return null;
        }
        #endregion

        #region 顾客
        /// <summary>
        /// 顾客进店 (the customer's is_enter check, which may run more than once): counted once,
        /// and seated at once when a table has room.
        /// </summary>
        public void EnterCustomer(RoleCustomer role)
        {
            // A repeat call for a role already inside does nothing.
            if (role == null || shopList.Contains(role))
            {
                return;
            }
            shopList.Add(role);
            // roleList may already hold the role from the moment it was spawned.
            if (!roleList.Contains(role))
            {
                roleList.Add(role);
            }
            // For a visitor returning from a save, Remove returns true and the visitor is not
            // counted again. Any other visitor counts once toward today's total, the lifetime
            // total and the tasks.
            if (!returnList.Remove(role))
            {
                todayCustomerCount++;
                CustomerCtrl.GetIntance().SetCustomerTotalCount(1);
                TaskCtrl.GetIntance().CustomerCountTaskUpdate(CustomerCtrl.GetIntance().GetCustomerTotalCount());
                TaskCtrl.GetIntance().RandomTaskUpdate(Control.RankTaskSubType.CUSTOMER_ENTER_TIMES, role.baseId, 1);
                // The enter task is raised twice: once for this customer id and once with id 0.
                TaskCtrl.GetIntance().RandomTaskUpdate(Control.RankTaskSubType.CUSTOMER_ENTER_TIMES, 0, 1);
                EventCenter.Send<int>(EventType.ENTER_CUSTOMER_UPDATE, todayCustomerCount);
            }
            // If no table fits the group, the customer keeps waiting; DispatchSeat retries on
            // every Tick.
            SeatCustomer(role);
        }

        /// <summary>
        /// 顾客离场: it leaves every list and queue; a clerk still waiting to take its order is
        /// released. The last customer out after hours closes the day.
        /// </summary>
        public void DelCustomer(RoleCustomer role)
        {
            if (role == null)
            {
                return;
            }
            roleList.Remove(role);
            returnList.Remove(role);
            // The role first leaves every companion list, so a companion leaving alone drops out
            // of its leader's group.
            foreach (KeyValuePair<RoleCustomer, List<RoleCustomer>> item in friendDic)
            {
                item.Value.Remove(role);
            }
            // Roles that never entered the shop, such as companions, passers-by and customers
            // still outside, stop here and trigger no queue cleanup or day check.
            if (!shopList.Remove(role))
            {
                return;
            }
            friendDic.Remove(role);
            // cookList and sendList entries are dropped by their dispatchers once GetCustomer no
            // longer finds the customer. payList entries stay as long as their menu waits for
            // payment.
            waitOrderList.Remove(role.customerIndex);
            RoleClerk clerk = GetServeClerk(role.customerIndex);
            // Only a clerk on its way to the customer or taking the order with none written
            // (foodIndex 0 or below) is aborted; a clerk holding an order finishes its job.
            if (clerk != null && (clerk.clerkSta == ClerkStatus.PRE_ACEPT || clerk.clerkSta == ClerkStatus.ACEPT) && clerk.foodIndex <= 0)
            {
                // The clerk's tree gives up the wait on forceOut; it is cleared again once the
                // clerk is empty.
                clerk.forceOut = true;
                if (!abortList.Contains(clerk))
                {
                    abortList.Add(clerk);
                }
            }
            DailyInventCheck();
        }

        //店内顾客
        public RoleCustomer GetCustomer(int customerIndex)
        {
            if (customerIndex <= 0)
            {
                return null;
            }
            // Only customers inside the shop are found; companions and passers-by are not.
            foreach (RoleCustomer role in shopList)
            {
                if (role.customerIndex == customerIndex && !role.canRemove)
                {
                    return role;
                }
            }
            return null;
        }

        //店内的该顾客 (领队或同伴)
        public RoleCustomer GetCustomerById(int customerId)
        {
            foreach (RoleCustomer role in shopList)
            {
                // A reclaimed leader is skipped together with its companions.
                if (role.canRemove)
                {
                    continue;
                }
                // The leader's own id is tested before its companions, so when a leader and a
                // companion share an id the leader is returned.
                if (role.baseId == customerId)
                {
                    return role;
                }
                List<RoleCustomer> friends;
                if (friendDic.TryGetValue(role, out friends))
                {
                    foreach (RoleCustomer friend in friends)
                    {
                        if (friend.baseId == customerId && !friend.canRemove)
                        {
                            return friend;
                        }
                    }
                }
            }
            return null;
        }

        //地图上该顾客的格子
        public Vector3Int GetCustomerPosInt(int customerId)
        {
            // Searches every role on the map, passers-by included, and returns the first live
            // match; Vector3Int.zero when there is none.
            foreach (RoleCustomer role in roleList)
            {
                if (role.baseId == customerId && !role.canRemove)
                {
                    return role.GetRolePosInt();
                }
            }
            return Vector3Int.zero;
        }

        //接待该顾客的伙伴属性
        public float GetCustomerClerkAttr(int customerIndex, string key)
        {
            RoleClerk role = GetServeClerk(customerIndex);
            if (role == null)
            {
                // With no serving clerk, every attribute reads as 0.
                return 0f;
            }
            return role.AttrValue(key);
        }

        public int GetFirstCustomerBaseId()
        {
            // Prefers a customer inside the shop, then any role on the map; 0 when the map has no
            // live role.
            foreach (RoleCustomer role in shopList)
            {
                if (!role.canRemove)
                {
                    return role.baseId;
                }
            }
            foreach (RoleCustomer role in roleList)
            {
                if (!role.canRemove)
                {
                    return role.baseId;
                }
            }
            return 0;
        }

        //店内还没有座位的顾客数
        public int emptyCustomerCount()
        {
            int count = 0;
            foreach (RoleCustomer role in shopList)
            {
                if (IsWaitSeat(role))
                {
                    count++;
                }
            }
            return count;
        }

        public void UpdateCustomerSta(int customerIndex, CustomerStatus sta)
        {
            RoleCustomer role = GetCustomer(customerIndex);
            if (role != null)
            {
                role.customerSta = sta;
            }
        }

        //顾客入座, 等待伙伴点餐
        public void OnSeat(int customerIndex)
        {
            // A customer already being served, or already in the queue, is not queued again.
            if (GetServeClerk(customerIndex) == null && !waitOrderList.Contains(customerIndex))
            {
                waitOrderList.Add(customerIndex);
            }
        }

        public List<CustomerMenuData> GetCustomerMenuDatas()
        {
            // Returns the live list, not a copy, so callers change the saved orders directly.
            return menuList;
        }

        private bool IsWaitSeat(RoleCustomer role)
        {
            // Seat candidates are live, not sent out, have isCustomer set, have no seatId yet, and
            // are in ENTER or WAIT_SEAT status.
            return !role.canRemove && !role.forceOut && role.isCustomer && string.IsNullOrEmpty(role.seatId)
                && (role.customerSta == CustomerStatus.ENTER || role.customerSta == CustomerStatus.WAIT_SEAT);
        }

        /// <summary>
        /// Seats a waiting customer and its companions at one table with room for all, preferring
        /// the tables its data_customer.friend_rate names.
        /// </summary>
        private bool SeatCustomer(RoleCustomer role)
        {
            if (!IsWaitSeat(role))
            {
                return false;
            }
            List<MapTables> list = new List<MapTables>();
            foreach (MapTables table in tableList)
            {
                // The table must hold the leader plus its FriendCount companions: a leader with
                // one friend needs IsEmpty(2).
                if (table.IsEmpty(role.FriendCount + 1))
                {
                    list.Add(table);
                }
            }
            if (list.Count == 0)
            {
                return false;
            }
            // GetFriendTable may choose a preferred table among the candidates; otherwise one is
            // picked uniformly at random.
            MapTables target = role.GetFriendTable(list);
            if (target == null)
            {
                target = list[UnityEngine.Random.Range(0, list.Count)];
            }
            role.DistTable(target);
            return true;
        }

        /// <summary>
        /// The day's arrivals that are due walk onto the map.
        /// </summary>
        private void SpawnCheck(double now)
        {
            // With no schedule, or once the day is settled, nobody spawns.
            if (daySchedule == null || settlement)
            {
                return;
            }
            // The whole list is scanned each frame, so several entries due at once all spawn in
            // the same Tick.
            foreach (RandomCustomerData data in daySchedule.list)
            {
                if (!data.created && now >= data.time)
                {
                    // created is set before spawning, so an entry whose spawn fails is not tried
                    // again.
                    data.created = true;
                    SpawnCustomer(data);
                }
            }
        }

        private void SpawnCustomer(RandomCustomerData data)
        {
            // Only the target customer is scheduled with an id. For the others the id is drawn
            // when the entry falls due, using the buffs and known customers of that moment.
            if (data.id <= 0)
            {
                data.id = PickCustomerId(data.isCustomer, 0);
            }
            // With no eligible customer, the entry is spent without a spawn.
            if (data.id <= 0)
            {
                return;
            }
            RoleCustomer role = AddCustomerRole(data.id, data.isCustomer, 0);
            if (role == null)
            {
                return;
            }
            // type is the companion count. Each companion is drawn among known customers other
            // than the leader's id, and drawing stops at the first failure.
            for (int i = 0; i < data.type; i++)
            {
                int friendId = PickCustomerId(true, data.id);
                if (friendId <= 0)
                {
                    break;
                }
                AddFriendRole(role, friendId);
            }
        }

        private RoleCustomer AddCustomerRole(int customerId, bool isCustomer, int stressId)
        {
            MapMain map = MapMain.GetIntance();
            if (map == null)
            {
                return null;
            }
            CustomerCreateData create = new CustomerCreateData();
            create.customerId = customerId;
            create.isCustomer = isCustomer;
            create.stressId = stressId;
            RoleCustomer role = map.AddCustomer(create);
            if (role == null)
            {
                return null;
            }
            // The role keeps the stress id, and SavaData reads it back from there.
            role.stressId = stressId;
            roleList.Add(role);
            return role;
        }

        private RoleCustomer AddFriendRole(RoleCustomer leader, int customerId)
        {
            RoleCustomer friend = MapMain.GetIntance().AddCustomerFriend(customerId);
            if (friend == null)
            {
                return null;
            }
            // The leader records the companion on itself, and friendDic keeps the same link for
            // this manager.
            leader.AddFriendRole(friend);
            List<RoleCustomer> friends;
            if (!friendDic.TryGetValue(leader, out friends))
            {
                friends = new List<RoleCustomer>();
                friendDic.Add(leader, friends);
            }
            friends.Add(friend);
            roleList.Add(friend);
            return friend;
        }

        /// <summary>
        /// The customers noted by SavaData walk in again, with their companions and their stress
        /// events.
        /// </summary>
        private void ReturnSceneCustomer()
        {
            // A settled day or a missing map drops the saved customers instead of replaying them.
            if (settlement || MapMain.GetIntance() == null)
            {
                sceneCustomerList.Clear();
                return;
            }
            // leaders gets one slot per saved entry, in order, so parentIndex − 1 indexes it
            // directly. Companion entries and failed spawns leave null in their slot.
            List<RoleCustomer> leaders = new List<RoleCustomer>();
            foreach (CustomerCreateData data in sceneCustomerList)
            {
                RoleCustomer role = null;
                if (data.parentIndex <= 0)
                {
                    role = AddCustomerRole(data.customerId, data.isCustomer, data.stressId);
                    if (role != null)
                    {
                        // Added to returnList so EnterCustomer does not count this visitor a
                        // second time.
                        returnList.Add(role);
                    }
                }
                else if (data.parentIndex <= leaders.Count && leaders[data.parentIndex - 1] != null)
                {
                    AddFriendRole(leaders[data.parentIndex - 1], data.customerId);
                }
                leaders.Add(role);
            }
            sceneCustomerList.Clear();
        }

        /// <summary>
        /// Weighted pick from data_customer by appear_rate, raised by the customer-enter buffs.
        /// Customers meant to come in are picked among those the inn knows.
        /// </summary>
        private int PickCustomerId(bool known, int exceptId)
        {
            GameBase.BuffBase gameBuff = ClerkCtrl.GetIntance().GetGameBuff();
            List<int[]> weightList = new List<int[]>();
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in GameMgr.GameDataConfig.getConfig("data_customer"))
            {
                int id = item.Key;
                // exceptId keeps the leader's own id out when drawing companions; known limits the
                // pick to ids that CustomerCtrl.IsCustomer accepts.
                if (id == exceptId || (known && !CustomerCtrl.GetIntance().IsCustomer(id)))
                {
                    continue;
                }
                int add = GetGlobalBuff().GetCustomerEnterRate(id) + gameBuff.GetCustomerEnterRate(id);
                // Example: appear_rate 30 with +50% enter buffs gives 30 × 150 / 100 = 45. Integer
                // division truncates, and a total buff of −100 or less drops the id.
                int rate = (int)item.Value["appear_rate"] * (100 + add) / 100;
                if (rate > 0)
                {
                    weightList.Add(new int[] { id, rate });
                }
            }
            if (weightList.Count == 0)
            {
                return 0;
            }
            // RandomId returns an index into weightList, and element 0 of that pair is the
            // customer id.
            return weightList[GameBase.Common.RandomId(weightList)][0];
        }

        /// <summary>
        /// 当天客流: arrivals spread at random from now (or the opening hour) to the last entering
        /// hour; their number follows the day's popularity. The target customer comes once.
        /// </summary>
        private void BuildDaySchedule()
        {
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            if (time == null)
            {
                return;
            }
            // The day key is stored before the early return, so a day whose entering hours have
            // passed is not rebuilt on every StartOpt; it simply keeps an empty schedule.
            scheduleDay = DayKey(time);
            daySchedule = new SecondCustomerData();
            // The start is the later of 6:00 and now: a schedule built at 10:00 spreads arrivals
            // over 10:00 to 17:00 only.
            double from = System.Math.Max(time.dayTime(OPEN_HOUR), time.now);
            double end = time.dayTime(ENTER_END_HOUR);
            if (from >= end)
            {
                return;
            }
            // Example: popularity 52 gives ceil(52 / 2) = 26 customers and 13 passers-by.
            // Popularity 3 gives ceil(1.5) = 2, raised to the minimum of 3; popularity 100 gives
            // 50, capped at 40.
            int count = System.Math.Min(MAX_DAY_CUSTOMER, System.Math.Max(MIN_DAY_CUSTOMER, Mathf.CeilToInt(GetDayPopular() / POPULAR_PER_CUSTOMER)));
            for (int i = 0; i < count; i++)
            {
                // Each customer gets one companion with an independent 20% chance; the schedule
                // never gives more than one.
                int friend = UnityEngine.Random.Range(0, 100) < FRIEND_RATE ? 1 : 0;
                AddSchedule(new RandomCustomerData(friend, true), from, end);
            }
            for (int i = 0; i < count / 2; i++)
            {
                AddSchedule(new RandomCustomerData(0, false), from, end);
            }
            // The target customer, when there is one, is added on top of the count with a fixed
            // id.
            int targetId = CustomerCtrl.GetIntance().GetTargetCustomerId();
            if (targetId > 0)
            {
                RandomCustomerData target = new RandomCustomerData(0, true);
                target.id = targetId;
                AddSchedule(target, from, end);
            }
            // Sorted by arrival time. SpawnCheck still scans every entry, so the order only
            // decides which of several due arrivals spawns first.
            daySchedule.list.Sort((RandomCustomerData a, RandomCustomerData b) => a.time.CompareTo(b.time));
        }

        private void AddSchedule(RandomCustomerData data, double from, double end)
        {
            // The time is uniform between from and end; Unity's float Random.Range can return end
            // itself.
            data.time = from + (end - from) * UnityEngine.Random.Range(0f, 1f);
            data.created = false;
            daySchedule.list.Add(data);
        }

        //一天 = 一个月 (Constant._dayUnit == _monUnit)
        private int DayKey(GameTimeData time)
        {
            // Example: year 2, month 3 gives 12 + 3 = 15, so each month of each year has its own
            // key.
            return (time.year - 1) * 12 + time.mon;
        }
        #endregion

        #region 订单
        /// <summary>
        /// 生成订单 from the dishes the customer chose: each dish sells at its menu price (with
        /// the dish income buffs) times its count; the seat income is the price of the group's
        /// seats.
        /// </summary>
        public CustomerMenuData CreateMenu(List<OrderData> orderList, int customerId, int customerIndex, int tableId, int basePrice)
        {
            GameBase.BuffBase gameBuff = ClerkCtrl.GetIntance().GetGameBuff();
            CustomerMenuData menu = new CustomerMenuData();
            menu.foodIndex = ++menuIndex;
            menu.foodList = new List<MenuInfo>();
            menu.customerIndex = customerIndex;
            menu.customerId = customerId;
            menu.tableId = tableId;
            GameNetCenter.LocalDataType.TableData table = TableCtrl.GetIntance().GetTableInfo(tableId);
            // A table unknown to TableCtrl records res id 0.
            menu.tableResId = table != null ? table.res_id : 0;
            // seat_income is stored as passed in; no buff is applied to it here.
            menu.seat_income = basePrice;
            int count = 0;
            foreach (OrderData order in orderList)
            {
                MenuInfo info = new MenuInfo();
                info.id = order.id;
                info.count = order.count;
                info.orderType = order.orderType;
                int sellBuff = GetGlobalBuff().GetFoodSellBuff(order.id) + gameBuff.GetFoodSellBuff(order.id);
                // Example: price 25 with +20% sell buffs gives floor(25 × 1.2) = 30 per dish, and
                // 3 of them sell for 90. Flooring happens per dish, before multiplying by the
                // count.
                info.sell = Mathf.FloorToInt(MenuCtrl.GetIntance().GetMenuPrice(order.id) * (1 + sellBuff / 100f)) * order.count;
                info.menuAttr = new Dictionary<string, float>();
                if (MenuCtrl.GetIntance().GetMenuInfo(order.id) != null)
                {
                    // Attributes are copied only for dishes MenuCtrl knows; other dishes keep an
                    // empty dictionary.
                    GameBase.Common.AddAttr(MenuCtrl.GetIntance().GetMenuAttr(order.id), info.menuAttr);
                }
                menu.menuIncome += info.sell;
                count += order.count;
                menu.foodList.Add(info);
            }
            menu.sta = MenuStatus.ORDER_DONE;
            menuList.Add(menu);
            // Counts dishes, not orders: one order of 2 plus 1 dishes adds 3.
            todayFoodCount += count;
            EventCenter.Send<int>(EventType.ORDER_MENU_UPDATE, todayFoodCount);
            return menu;
        }

        public CustomerMenuData GetMenuByFoodIndex(int foodIndex)
        {
            // Indices of 0 or below never match, so a clerk with no order gets null.
            if (foodIndex <= 0)
            {
                return null;
            }
            foreach (CustomerMenuData menu in menuList)
            {
                if (menu.foodIndex == foodIndex)
                {
                    return menu;
                }
            }
            return null;
        }

        /// <summary>
        /// 下单完成: the order goes to the clerk who took it; without one it goes straight to the
        /// kitchen.
        /// </summary>
        public void AcceptDone(int customerIndex, int foodIndex)
        {
            RoleClerk role = GetServeClerk(customerIndex);
            if (role != null && (role.clerkSta == ClerkStatus.ACEPT || role.clerkSta == ClerkStatus.PRE_ACEPT))
            {
                role.CustomerOrder(foodIndex);
                return;
            }
            CustomerMenuData menu = GetMenuByFoodIndex(foodIndex);
            if (menu != null)
            {
                // The status is set before queueing, because DispatchCook drops any entry not in
                // WAIT_COOKING.
                menu.sta = MenuStatus.WAIT_COOKING;
                AddJob(cookList, foodIndex);
            }
        }

        //订单交给后厨
        public void OrderMenu(int foodIndex)
        {
            // Unlike AcceptDone, this leaves the status unchanged; DispatchCook drops the job
            // unless the menu is already WAIT_COOKING.
            AddJob(cookList, foodIndex);
        }

        //菜做好了, 等待上菜
        public void DoneMenu(int foodIndex)
        {
            // DispatchSend serves it only while the menu is WAIT_SEND and its customer is still
            // inside and not sent out.
            AddJob(sendList, foodIndex);
        }

        //顾客要结账, 等待收银
        public void UnPayMenu(int foodIndex)
        {
            // Waits for a free MASTER clerk; DispatchPay keeps the job only while the menu is in
            // PAY status.
            AddJob(payList, foodIndex);
        }

        /// <summary>
        /// 结账: the menu and seat income go to the player and into the day's ledger with the
        /// customer's flowers and like; companions gain like from the same meal. Returns the coins
        /// paid.
        /// </summary>
        public int PayMenu(CustomerMenuData menu, int flower, int cis)
        {
            if (menu == null)
            {
                return 0;
            }
            menu.flower = flower;
            RoleCustomer role = GetCustomer(menu.customerIndex);
            List<RoleCustomer> friends;
            // Companions gain only through a leader that GetCustomer still finds inside.
            if (role != null && friendDic.TryGetValue(role, out friends))
            {
                foreach (RoleCustomer friend in friends)
                {
                    if (!friend.canRemove)
                    {
                        // The companion shared the meal; its like is read from that menu.
                        friend.AddMenu(menu.foodIndex);
                        friend.UpdateCustomerCisFriend(menu);
                    }
                }
            }
            // Example: menuIncome 90 and seat_income 20 pay 110 coins, with no further buff
            // applied here.
            int coin = menu.menuIncome + menu.seat_income;
            PlayerCtrl.GetIntance().AddMoney(coin, false);
            DailyDataCtrl.GetIntance().CompleteMenu(menu, cis);
            CustomerCtrl.GetIntance().CustomerOrderBuy(menu.customerId, coin);
            payCount++;
            TaskCtrl.GetIntance().OrderBuyCountTaskUpdate(payCount);
            return coin;
        }

        private void AddJob(List<int> list, int foodIndex)
        {
            // Duplicates and indices below 1 are ignored, so queueing the same order twice leaves
            // a single entry.
            if (foodIndex > 0 && !list.Contains(foodIndex))
            {
                list.Add(foodIndex);
            }
        }
        #endregion

        #region 座位/餐桌
        public MapSeat GetSeat(string seatId)
        {
            if (string.IsNullOrEmpty(seatId))
            {
                return null;
            }
            // Returns the seat from the first table that knows seatId.
            foreach (MapTables table in tableList)
            {
                MapSeat seat = table.GetSeat(seatId);
                if (seat != null)
                {
                    return seat;
                }
            }
            return null;
        }

        public void UpdateSeatStatus(string seatId, SeatStatus sta)
        {
            MapSeat seat = GetSeat(seatId);
            if (seat != null)
            {
                seat.UpdateStatus(sta);
            }
        }

        //座位所在的餐桌id, 0表示没有
        public int GetTableId(string seatId)
        {
            if (string.IsNullOrEmpty(seatId))
            {
                return 0;
            }
            foreach (MapTables table in tableList)
            {
                // A table returns 0 when the seat is not one of its own.
                int id = table.GetTableId(seatId);
                if (id > 0)
                {
                    return id;
                }
            }
            return 0;
        }

        //该座位的餐桌上是否坐着该顾客
        public bool GetTableCustomer(string seatId, int customerId)
        {
            foreach (MapTables table in tableList)
            {
                // Only the table holding the seat is asked; false when no table has it.
                if (table.GetSeat(seatId) != null)
                {
                    return table.customerCheck(customerId);
                }
            }
            return false;
        }

        public MapTables GetTableByCustomer(int customerIndex)
        {
            if (customerIndex <= 0)
            {
                return null;
            }
            foreach (MapTables table in tableList)
            {
                if (table.GetSeatByCustomer(customerIndex) != null)
                {
                    return table;
                }
            }
            return null;
        }

        //餐桌属性 (data_dic word)
        public int GetTableAttr(int tableId, string key)
        {
            MapTables table = FindTable(tableId);
            if (table == null)
            {
                return 0;
            }
            return (int)table.likeAttr(key);
        }

        //没有可用的餐桌
        public bool IsTableNone()
        {
            // Also true when there are no tables at all.
            foreach (MapTables table in tableList)
            {
                if (!table.IsNone())
                {
                    return false;
                }
            }
            return true;
        }

        //有一张餐桌能坐下 count 人
        public bool SeatCountCheck(int count)
        {
            foreach (MapTables table in tableList)
            {
                if (table.IsEmpty(count))
                {
                    return true;
                }
            }
            return false;
        }

        //是否有餐桌正在建造
        public bool SencondTableCheck()
        {
            foreach (MapTables table in tableList)
            {
                if (table.IsInBuild())
                {
                    return true;
                }
            }
            return false;
        }

        //餐桌空着才能更换
        public bool TablelvUpCheck(int tableId)
        {
            MapTables table = FindTable(tableId);
            if (table == null)
            {
                // A table that is not on the map can be changed freely.
                return true;
            }
            return table.IsNone() || table.IsEmptyAll();
        }

        private MapTables FindTable(int tableId)
        {
            foreach (MapTables table in tableList)
            {
                if (table.IsTable(tableId))
                {
                    return table;
                }
            }
            return null;
        }

        private MapTables AddTableObj(GameNetCenter.LocalDataType.TableData data)
        {
            MapTables table = MapMain.GetIntance().AddTable();
            if (table == null)
            {
                return null;
            }
            // The table is set up and its attributes computed before it joins tableList.
            table.InitTable(data);
            table.ResetAttr();
            tableList.Add(table);
            return table;
        }
        #endregion

        #region 派工
        /// <summary>
        /// Customers still standing get a seat as soon as a table frees up.
        /// </summary>
        private void DispatchSeat()
        {
            // With no tables there is nothing to try.
            if (tableList.Count == 0)
            {
                return;
            }
            // The loop walks a copy, so shopList may change while customers are seated.
            foreach (RoleCustomer role in shopList.ToArray())
            {
                SeatCustomer(role);
            }
        }

        //上菜: 做好的菜交给空闲的招募官
        private void DispatchSend()
        {
            // i never advances: each pass removes the entry at i, as stale or as assigned, so the
            // list drains from the front.
            for (int i = 0; i < sendList.Count;)
            {
                CustomerMenuData menu = GetMenuByFoodIndex(sendList[i]);
                RoleCustomer customer = menu != null ? GetCustomer(menu.customerIndex) : null;
                // Stale entries are dropped without using a clerk: the menu is gone, its status
                // has moved on, or its customer is gone or sent out.
                if (menu == null || menu.sta != MenuStatus.WAIT_SEND || customer == null || customer.forceOut)
                {
                    sendList.RemoveAt(i);
                    continue;
                }
                RoleClerk role = GetFreeClerk(ClerkPostType.WAITER);
                if (role == null)
                {
                    // With no free waiter, the remaining entries wait for the next Tick in their
                    // order.
                    return;
                }
                sendList.RemoveAt(i);
                role.SendOrder(menu.foodIndex);
            }
        }

        //接待: 入座的顾客交给空闲的招募官
        private void DispatchWaiter()
        {
            for (int i = 0; i < waitOrderList.Count;)
            {
                int index = waitOrderList[i];
                RoleCustomer customer = GetCustomer(index);
                // A customer leaves the queue when it is gone, sent out, no longer WAIT_ORDER, or
                // already served; OnSeat or FreeWaiter queue it again when needed.
                if (customer == null || customer.forceOut || customer.customerSta != CustomerStatus.WAIT_ORDER || GetServeClerk(index) != null)
                {
                    waitOrderList.RemoveAt(i);
                    continue;
                }
                RoleClerk role = GetFreeClerk(ClerkPostType.WAITER);
                if (role == null)
                {
                    return;
                }
                waitOrderList.RemoveAt(i);
                role.AcceptCustomer(index);
            }
        }

        //烹饪: 订单交给空闲的厨师
        private void DispatchCook()
        {
            for (int i = 0; i < cookList.Count;)
            {
                CustomerMenuData menu = GetMenuByFoodIndex(cookList[i]);
                RoleCustomer customer = menu != null ? GetCustomer(menu.customerIndex) : null;
                // The same stale-entry rule as serving, keyed on WAIT_COOKING.
                if (menu == null || menu.sta != MenuStatus.WAIT_COOKING || customer == null || customer.forceOut)
                {
                    cookList.RemoveAt(i);
                    continue;
                }
                RoleClerk role = GetFreeClerk(ClerkPostType.CHEF);
                if (role == null)
                {
                    return;
                }
                cookList.RemoveAt(i);
                role.CookMenu(menu.foodIndex);
            }
        }

        //收银: 结账交给空闲的掌柜
        private void DispatchPay()
        {
            for (int i = 0; i < payList.Count;)
            {
                CustomerMenuData menu = GetMenuByFoodIndex(payList[i]);
                // Unlike the other queues, the customer is not checked, so a customer sent out at
                // closing still pays.
                if (menu == null || menu.sta != MenuStatus.PAY)
                {
                    payList.RemoveAt(i);
                    continue;
                }
                RoleClerk role = GetFreeClerk(ClerkPostType.MASTER);
                if (role == null)
                {
                    return;
                }
                payList.RemoveAt(i);
                role.AddPayOrder(menu.foodIndex);
            }
        }

        //顾客离开后中止接待的伙伴, 空闲后恢复工作
        private void ReleaseAbortClerk()
        {
            // The loop walks backwards, so RemoveAt does not shift entries not yet visited.
            for (int i = abortList.Count - 1; i >= 0; i--)
            {
                RoleClerk role = abortList[i];
                if (role.canRemove)
                {
                    abortList.RemoveAt(i);
                }
                else if (role.IsEmpty && !settlement)
                {
                    role.forceOut = false;
                    abortList.RemoveAt(i);
                }
            }
        }

        //已回收的角色移出列表
        private void RemoveCheck()
        {
            // The loop walks backwards because DelCustomer removes the role from roleList during
            // it; FreeWaiter does the same for clerkList.
            for (int i = roleList.Count - 1; i >= 0; i--)
            {
                if (roleList[i].canRemove)
                {
                    DelCustomer(roleList[i]);
                }
            }
            for (int i = clerkList.Count - 1; i >= 0; i--)
            {
                if (clerkList[i].canRemove)
                {
                    FreeWaiter(clerkList[i]);
                }
            }
        }

        private void ClearRuntime()
        {
            // Only the lists are emptied; ClearOpt returns the roles and tables themselves to the
            // map's pools.
            clerkList.Clear();
            roleList.Clear();
            shopList.Clear();
            friendDic.Clear();
            returnList.Clear();
            tableList.Clear();
            abortList.Clear();
            waitOrderList.Clear();
            cookList.Clear();
            sendList.Clear();
            payList.Clear();
            teamBuffDic.Clear();
            teamBuffList.Clear();
            lastTick = -1;
        }
        #endregion

        #region 事件
        private void AddEvents()
        {
            // Guarded by eventOn, so listeners are never registered twice.
            if (eventOn)
            {
                return;
            }
            eventOn = true;
            EventCenter.On<int>(EventType.CLERK_ON_WORK, OnClerkOnWork);
            EventCenter.On(EventType.CLERK_BUFF_CHANGE, OnClerkBuffChange);
            EventCenter.On<int>(EventType.CLERK_MOOD_TYPE_UPDATE, OnClerkMoodUpdate);
            EventCenter.On<int, int>(EventType.CLERK_BUFF_REMOVE, OnClerkBuffRemove);
            EventCenter.On<int>(EventType.CLERK_BUFF_EFFECT, OnClerkBuffEffect);
            EventCenter.On<int, int>(EventType.CLERK_SKILL_UPDATE, OnClerkSkillUpdate);
            EventCenter.On(EventType.CUSTOMER_BUFF_CHANGE, OnCustomerBuffChange);
            EventCenter.On(EventType.TABLE_BUFF_CHANGE, OnTableBuffChange);
            // TABLE_UPDATE shares the handler, so any table change recomputes every table.
            EventCenter.On(EventType.TABLE_UPDATE, OnTableBuffChange);
            EventCenter.On<int>(EventType.TABLE_ADD, OnTableAdd);
            EventCenter.On<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
            EventCenter.On<int>(EventType.BUILD_TABLE_END, OnBuildTableEnd);
            EventCenter.On(EventType.POPULAR_UPDATE, OnPopularUpdate);
            EventCenter.On<int>(EventType.NEW_SCENE_BUFF, OnNewSceneBuff);
            EventCenter.On<int, int>(EventType.STRESS_START, OnStressStart);
        }

        private void RemoveEvents()
        {
            if (!eventOn)
            {
                return;
            }
            eventOn = false;
            EventCenter.Off<int>(EventType.CLERK_ON_WORK, OnClerkOnWork);
            EventCenter.Off(EventType.CLERK_BUFF_CHANGE, OnClerkBuffChange);
            EventCenter.Off<int>(EventType.CLERK_MOOD_TYPE_UPDATE, OnClerkMoodUpdate);
            EventCenter.Off<int, int>(EventType.CLERK_BUFF_REMOVE, OnClerkBuffRemove);
            EventCenter.Off<int>(EventType.CLERK_BUFF_EFFECT, OnClerkBuffEffect);
            EventCenter.Off<int, int>(EventType.CLERK_SKILL_UPDATE, OnClerkSkillUpdate);
            EventCenter.Off(EventType.CUSTOMER_BUFF_CHANGE, OnCustomerBuffChange);
            EventCenter.Off(EventType.TABLE_BUFF_CHANGE, OnTableBuffChange);
            EventCenter.Off(EventType.TABLE_UPDATE, OnTableBuffChange);
            EventCenter.Off<int>(EventType.TABLE_ADD, OnTableAdd);
            EventCenter.Off<int>(EventType.TABLE_LV_UPDATE, OnTableLvUpdate);
            EventCenter.Off<int>(EventType.BUILD_TABLE_END, OnBuildTableEnd);
            EventCenter.Off(EventType.POPULAR_UPDATE, OnPopularUpdate);
            EventCenter.Off<int>(EventType.NEW_SCENE_BUFF, OnNewSceneBuff);
            EventCenter.Off<int, int>(EventType.STRESS_START, OnStressStart);
        }

        //伙伴上岗: 不在场的伙伴进入地图
        private void OnClerkOnWork(int clerkId)
        {
            GameNetCenter.LocalDataType.ClerkData info = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);
            if (info == null || (info.sta != ClerkWorkStatus.ON_WORK && info.sta != ClerkWorkStatus.OFF_WORK))
            {
                return;
            }
            // Null means the clerk is already on the map or was not placed, and then nothing else
            // happens.
            RoleClerk role = AddClerkRole(clerkId);
            if (role != null)
            {
                role.ResetAttr();
                EventCenter.Send<int>(EventType.CLERK_POS_UPDATE, clerkId);
            }
        }

        private void OnClerkBuffChange()
        {
            // The loop walks a copy of the list.
            foreach (RoleClerk role in clerkList.ToArray())
            {
                role.ResetAttr();
            }
        }

        private void OnClerkMoodUpdate(int clerkId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role != null)
            {
                role.ResetAttr();
            }
        }

        private void OnClerkBuffRemove(int clerkId, int buffId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role != null)
            {
                role.OnBuffRemove(buffId);
                role.ResetAttr();
            }
        }

        /// <summary>
        /// A buff effect (data_buff_effect) is acted out by the working clerk whose skill carries
        /// it, or by any working clerk.
        /// </summary>
        private void OnClerkBuffEffect(int effectId)
        {
            RoleClerk actor = null;
            foreach (RoleClerk role in clerkList)
            {
                if (!role.IsWork || role.canRemove)
                {
                    continue;
                }
                // The first working clerk is kept as a fallback actor.
                if (actor == null)
                {
                    actor = role;
                }
                GameNetCenter.LocalDataType.ClerkData info = ClerkCtrl.GetIntance().GetClerkInfo(role.clerkId);
                if (info == null)
                {
                    continue;
                }
                foreach (GameNetCenter.LocalDataType.ClerkSkillInfo skill in info.newSkill)
                {
                    Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_buff", skill.skillId);
                    // A clerk whose newSkill points to a data_buff with this effect_id acts it
                    // out, and the search stops there.
                    if (cfg != null && (int)cfg["effect_id"] == effectId)
                    {
                        role.AddBuffEffect(effectId);
                        return;
                    }
                }
            }
            // When no skill matched, the first working clerk acts it out; with no working clerk
            // the effect is not shown.
            if (actor != null)
            {
                actor.AddBuffEffect(effectId);
            }
        }

        //技能进阶: data_buff.next_buff [伙伴id, buffId]
        private void OnClerkSkillUpdate(int clerkId, int buffId)
        {
            RoleClerk role = FindClerk(clerkId);
            if (role != null)
            {
                role.AddNewBuff(buffId);
            }
        }

        private void OnCustomerBuffChange()
        {
            foreach (RoleCustomer role in roleList.ToArray())
            {
                // Reclaimed roles are left untouched.
                if (!role.canRemove)
                {
                    role.ResetAttr();
                }
            }
        }

        private void OnTableBuffChange()
        {
            foreach (MapTables table in tableList)
            {
                table.ResetAttr();
            }
        }

        //新开放的桌位
        private void OnTableAdd(int tableId)
        {
            if (FindTable(tableId) != null)
            {
                return;
            }
            GameNetCenter.LocalDataType.TableData data = TableCtrl.GetIntance().GetTableInfo(tableId);
            if (data != null)
            {
                AddTableObj(data);
            }
        }

        //换了餐桌 (首次建造时播放建造效果, 建完 BUILD_TABLE_END)
        private void OnTableLvUpdate(int tableId)
        {
            MapTables table = FindTable(tableId);
            GameNetCenter.LocalDataType.TableData data = TableCtrl.GetIntance().GetTableInfo(tableId);
            if (table == null || data == null)
            {
                return;
            }
            // Attributes are recomputed here only when RefreshTableLv returns true; otherwise
            // OnBuildTableEnd recomputes them.
            if (table.RefreshTableLv(data.res_id))
            {
                table.ResetAttr();
            }
        }

        private void OnBuildTableEnd(int tableId)
        {
            MapTables table = FindTable(tableId);
            if (table != null)
            {
                table.TableBuildEnd();
                table.ResetAttr();
            }
        }

        private void OnPopularUpdate()
        {
            EventCenter.Send<int>(EventType.POPULAR_VALUE_SHOW, (int)GetDayPopular());
        }

        /// <summary>
        /// A buff won from a reward covers the whole scene until its time runs out.
        /// </summary>
        private void OnNewSceneBuff(int buffId)
        {
            Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_buff", buffId);
            if (cfg == null)
            {
                return;
            }
            // The key passed here has none of the clerk_, customer_ or table_ prefixes, so
            // PurgeRoleBuff leaves this buff in place.
            GetGlobalBuff().AddBuff(buffId, TimeMgr.GetIntance().NowMilliseconds(), "");
            BuffType type = (BuffType)(int)cfg["buff_type"];
            // The matching recompute event is sent so roles, tables or the popularity display pick
            // up the new buff; other buff types send nothing.
            if (type == BuffType.CLERK_ATTR || type == BuffType.CLERK_MOOD)
            {
                EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
            }
            else if (type == BuffType.CUSTOMER_ATTR)
            {
                EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
            }
            else if (type == BuffType.TABLE_ATTR)
            {
                EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
            }
            else if (type == BuffType.POPULAR)
            {
                EventCenter.Send(EventType.POPULAR_UPDATE);
            }
        }

        //压力事件: 特殊顾客来店
        private void OnStressStart(int customerId, int stressId)
        {
            // The stress customer is spawned at once, outside the day's schedule, with its stress
            // id set on the role.
            AddCustomerRole(customerId, true, stressId);
        }
        #endregion
    }
}
