/*
 * Runs one travel expedition held in a single TravelData record, which is loaded from the saved
 * user record or replaced whole by a server message. BuyTicket fills that record with team, budget
 * and schedule, and UpdateTravel then moves its status forward as game time passes. During the
 * trip, ResetPos spends action points to move between map points and picks each point's type from
 * config, and OpenTravelType turns that point into a market popup, a task or nothing. Rewards
 * collect in bagList, while a commerce part buys goods into storeList and sells them at prices
 * that are rerolled on every step. Once backTime passes, TravelEnd gives the clerks back their
 * earlier work status and TravelReward passes the bag contents to the other controllers. Most
 * members dereference travelData without a null check, so a record must already exist;
 * shopItemList holds the stock of the travel market that is open.
 */
using System.Collections.Generic;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameBase;
using GameMap;
using GameUI;
using UnityEngine;
using GameBase.Type;
using LitJson;
using GameMgr;
using RewardType = GameBase.Type.RewardType;

namespace Control
{
    /// <summary>
    /// 游历
    /// </summary>
    internal class TravelCtrl : ControlBase<TravelCtrl>
    {
        //数据
        private TravelData travelData;

        /// <summary>
        /// Stock of the travel market that is open, as MarketDataInfo entries whose count drops as
        /// items are bought. It stays null until InitMarketList first runs, and the market lookups
        /// below iterate it directly, so InitMarketList has to run before them.
        /// </summary>
        private List<MarketDataInfo> shopItemList;

        public override void InitControl()
        {
            // Each server reply on this message replaces travelData completely, through
            // onGetTravel.
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_TRAVEL, onGetTravel);
        }

        public override void InitFuncRecordData()
        {
            // Takes the travel part of the user record already held by Server and then reports
            // back to RecordDataCtrl, the same call onGetTravel makes after a server load.
            travelData = Server.GetIntance().GetUserRecordData().travelData;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }

        public override void ClearFuncRecordData()
        {
            // Drops the expedition record and the market stock. shopItemList is nulled after
            // clearing, so the next InitMarketList allocates a new list.
            travelData = null;
            if(shopItemList!=null)
            {
                shopItemList.Clear();
            }
            shopItemList = null;
        }

        //游历
        private void onGetTravel(string data)
        {
            // Deserializes the full record, so every list inside it is a new object and any
            // reference kept from the old record no longer affects state.
            travelData = JsonMapper.ToObject<TravelData>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        /// <summary>
        /// 游历状态检测用于计时
        /// </summary>
        /// <param name="time"></param>
        public void UpdateTravel(double time)
        {
            // Called with the current game time, which is compared against the times stored by
            // BuyTicket. With no record, no trip (NONE) or a finished trip (END) there is nothing
            // to advance.
            if (travelData == null)
            {
                return;
            }

            if (travelData.sta == TravelStatus.NONE)
            {
                return;
            }

            if (travelData.sta == TravelStatus.END)
            {
                return;
            }

            // Status moves PRE_GO to GOING at goTime, GOING to DO at doTime, and RETURN to END at
            // backTime; only GameEnd moves DO to RETURN. The else-if chain allows at most one step
            // per call. Example: if time has already passed both goTime and doTime, one call only
            // reaches GOING and the next call reaches DO.
            if (travelData.sta == TravelStatus.PRE_GO && time >= travelData.goTime)
            {
                UpdateTravelSta(TravelStatus.GOING);
            }
            else if (travelData.sta == TravelStatus.GOING && time >= travelData.doTime)
            {
                UpdateTravelSta(TravelStatus.DO);
                EventCenter.Send(EventType.BEGAN_TRAVEL);
                EventCenter.Send(EventType.TRAVEL_MARKET_UPDATE);
            }
            else if (travelData.sta == TravelStatus.RETURN && time >= travelData.backTime)
            {
                // END is set before TravelEnd runs, so a call made while the return popup is open
                // already returns early at the END check.
                UpdateTravelSta(TravelStatus.END);
                TravelEnd(time);
        
                // nextDayTime(0) from the current game time is handed to FuncCtrl as the time when
                // the travel function opens again.
                double restTime = GameMap.TimeMgr.GetIntance().GetGameTime().nextDayTime(0);
                ControlBase<FuncCtrl>.GetIntance().UpdateFuncOpenTime(FuncType.TRAVEL, restTime);
                EventCenter.Send(EventType.UI_TIP, "外出游历的员工已经回来了");
            }
        }

        /// <summary>
        /// Every status change goes through here so TRAVEL_UPDATE listeners see it. The record must
        /// not be null.
        /// </summary>
        private void UpdateTravelSta(TravelStatus sta)
        {
            travelData.sta = sta;
            EventCenter.Send(EventType.TRAVEL_UPDATE);
        }

        /// <summary>
        /// 建立游历团队数据
        /// </summary>
        public TravelData CreateTravel()
        {
            // A default record is built only when none exists; an existing record is returned as
            // it is, apart from the null backfill below.
            if (travelData == null)
            {
                TravelData travel = new TravelData();
                travel.sta = TravelStatus.NONE;
                travel.startTime = 0;
                // Three empty team slots. BuyTicket writes clerkList[i] by index, so it can take
                // at most as many clerk ids as there are slots.
                travel.clerkList = new List<TravelTeamData>(3);
                travel.clerkList.Add(new TravelTeamData());
                travel.clerkList.Add(new TravelTeamData());
                travel.clerkList.Add(new TravelTeamData());
                travel.cion = 0;
                travel.power = 0;
                travel.bagList = new List<TravelBagData>();
                travel.state = 0;
                travel.budget = 0;
                travel.maxBag = 0;
                travel.stateList = new List<int>();
                travel.storeList = new List<StoreData>();
                travel.commerceList = new List<CommerceShop>();
                travel.commerceMarketList = new List<CommerceShop>();
                travelData = travel;
            }

            // A deserialized record can carry null lists, and later commerce code calls Clear and
            // Count on these two without null checks.
            if (travelData.storeList == null)
            {
                travelData.storeList = new List<StoreData>();
            }

            if (travelData.commerceList == null)
            {
                travelData.commerceList = new List<CommerceShop>();
            }

            return travelData;
        }

        /// <summary>
        /// 购票
        /// </summary>
        public void BuyTicket(List<int> clerkList, int budget, int state)
        {
            // Needs a record (CreateTravel or a loaded one). It rewrites budget, team, power,
            // money, schedule and position for a new trip, then hands the clerks over to TRAVEL
            // status.
            GameTimeData dateTime = TimeMgr.GetIntance().GetGameTime();
            travelData.budget = budget;
            travelData.state = state;

            //设置游历员工
            for (int i = 0; i < clerkList.Count; i++)
            {
                // Only the first clerkList.Count slots are written. Any later slot keeps its old
                // id, which is 0 after TravelEnd, so the clerkId > 0 checks throughout treat it as
                // empty.
                travelData.clerkList[i].clerkId = clerkList[i];
            }

            //计算游历队伍的战力
            int mulPower = 0;
            int teamNum = 0;
            // POWER buffs from the map and from ClerkCtrl are added in full to every clerk on the
            // team, not once for the whole team.
            int allPower = MapOptManager.GetIntance().GetGlobalBuff().GetGlobalAttrBuff(AttrDicType.POWER)
                + ClerkCtrl.GetIntance().GetGameBuff().GetGlobalAttrBuff(AttrDicType.POWER);

            foreach (TravelTeamData item in travelData.clerkList)
            {
                if (item.clerkId > 0)
                {
                    int addPowerGlobal = ClerkCtrl.GetIntance().GetClerkPowerAdd(item.clerkId);
                    var clerkCfg = ControlBase<TravelCtrl>.GetIntance().GetConfigData("data_clerk", item.clerkId);
                    // Example: base_power 100, allPower 20 and a per-clerk addPowerGlobal of 5
                    // give 125. That value is stored on the slot (ClerkAttrTotal(2) reads it) and
                    // added to mulPower.
                    int clerkPower = System.Convert.ToInt32((int)clerkCfg["base_power"]);
                    //计算战力增益属性
                    clerkPower = clerkPower + allPower + addPowerGlobal;
                    item.power = clerkPower;
                    mulPower += clerkPower;
                    teamNum++;
                }
            }

            // The budget id picks a data_travel_budget row: step becomes the action points spent
            // by ResetPos, money becomes cion, and store becomes maxStore.
            var travelBudget = GetConfigData("data_travel_budget", travelData.budget);
            travelData.power = (int)travelBudget["step"];
            travelData.cion = (int)travelBudget["money"];
            // Capacity is five times the team's summed power. Example: clerks at 125 and 80 give 5
            // × 205 = 1025 units, which BagCountLeft checks commerce purchases against.
            travelData.maxBag = 5 * mulPower;
            travelData.maxStore = (int)travelBudget["store"];

            travelData.startTime = dateTime.now;
            // UpdateTravel compares game time against these three stored times to move PRE_GO to
            // GOING, GOING to DO and RETURN to END.
            travelData.goTime = dateTime.nextDayTime(8);    //同行道路
            travelData.doTime = dateTime.nextDayTime(14);   //游历时间
            travelData.backTime = dateTime.nextDayTime(32); //休整时间

            travelData.pos = 0;                             //游历起点
            travelData.posDone = true;                      //是否在驿站
            travelData.posType = 0;

            // Clears the goods, bag and commerce lists left from the previous trip.
            // commerceMarketList is not cleared here; InitCommerce and UpdateCommerceMarket
            // rebuild it.
            travelData.storeList.Clear();
            travelData.bagList.Clear();
            travelData.commerceList.Clear();

            // Status is set to PRE_GO before Go(0) switches the clerks to TRAVEL work status at
            // time 0.
            UpdateTravelSta(TravelStatus.PRE_GO);
            Go(0);
        }
    
        /// <summary>
        /// 检测能否出发
        /// </summary>
        /// <returns></returns>
        public bool CheckTravel()
        {
            // Returns true when no trip was ever started, or when the last trip ended in an
            // earlier month than now. FormatTime3 gives an array whose index 0 is compared with
            // year and index 1 with month.
            GameTimeData dateTime = TimeMgr.GetIntance().GetGameTime();
            if (travelData == null || travelData.sta == TravelStatus.NONE)
            {
                return true;
            }

            if (travelData.sta == TravelStatus.END)
            {
                // Example: backTime falls in year 3 month 5 and today is year 3 month 5, so the
                // rest tip is shown and false is returned; in month 6 (or any other year) the trip
                // is allowed.
                int[] timeValue = Common.FormatTime3(travelData.backTime);
                if (timeValue[1] != dateTime.mon || timeValue[0] != dateTime.year)
                {
                    return true;
                }
                else
                {
                    EventCenter.Send(EventType.UI_TIP, "需要休整一下才能再次出发");
                }
            }
            else
            {
                // PRE_GO, GOING, DO and RETURN all mean a trip is still underway.
                EventCenter.Send(EventType.UI_TIP, "有队伍正在游历呢，请耐心等待！");
            }
            return false;
        }

        //前往游历
        public void Go(double time)
        {
            foreach (TravelTeamData item in travelData.clerkList)
            {
                if (item.clerkId > 0)
                {
                    // Saves each clerk's current status in preSta before switching it to TRAVEL,
                    // so TravelEnd can restore it. Reversing these two calls would save TRAVEL as
                    // the status to go back to.
                    item.preSta = ClerkCtrl.GetIntance().GetClerkInfo(item.clerkId).sta;
                    ClerkCtrl.GetIntance().UpdateClerkWorkStatus(item.clerkId, ClerkWorkStatus.TRAVEL, time, false);
                }
            }
        }

        //使用游历专用钱
        public void UseCion(int cion)
        {
            // Takes no balance check; BuyGoods checks the balance before calling this.
            travelData.cion -= cion;
            EventCenter.Send(EventType.TRAVEL_MONRY_UPDATE);
        }

        //游历专用钱
        public void AddCion(int cion)
        {
            travelData.cion += cion;
            EventCenter.Send(EventType.TRAVEL_MONRY_UPDATE);
        }

        /// <summary>
        /// 行动力检测
        /// </summary>
        /// <returns></returns>
        public bool StepCheck()
        {
            // power is the action-point budget that ResetPos lowers by one per move; callers check
            // here before moving.
            return travelData.power > 0;
        }

        /// <summary>
        /// 队伍属性计算(走不同的分支，就会有属性加成，，统一接口处理)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int ClerkAttrTotal(int type)
        {
            // Type 2 sums the power figure stored per slot by BuyTicket. Any other type sums, per
            // clerk, the value of the first AttrInfo whose id matches, so a clerk without that
            // attribute adds 0.
            int total = 0;
            foreach (var it in travelData.clerkList)
            {
                if (it.clerkId > 0)
                {
                    if (type == 2)
                    {
                        total += it.power;
                    }
                    else
                    {
                        List<AttrInfo> attrList = ClerkCtrl.GetIntance().GetClerkAttr(it.clerkId);
                        for (int i = 0; i < attrList.Count; i++)
                        {
                            if (attrList[i].id == type)
                            {
                                total += attrList[i].value;
                                break;
                            }
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// 是否有此员工
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public bool HasClerk(int clerkId)
        {
            // All slots are compared, empty ones too, so an id of 0 matches whenever any slot is
            // empty.
            foreach (var it in travelData.clerkList)
            {
                if (it.clerkId == clerkId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 游历状态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool IsState(int state)
        {
            return (travelData.state == state);
        }

        //组队领队ID
        public int GetTeamLeader()
        {
            // Slot 0 counts as leader whatever id it holds, including 0 when empty.
            return travelData.clerkList[0].clerkId;
        }

        /// <summary>
        /// 用行动力到下一步
        /// </summary>
        public int ResetPos(int pos)
        {
            //扣除行动力
            travelData.pos = pos;
            // Spends one action point without checking the balance; StepCheck is the guard.
            // posDone stays false until UpdatePosDone runs for this point.
            travelData.power -= 1;
            travelData.posDone = false; //到新位置了

            /*商铺的信息更新*/
            UpdateCommerceMarket();

            //根据路径计算走出来的类型
            Dictionary<string, JsonData> posCfg = GetConfigData("data_travel_map", pos);
            // travelData.state (1 to 4) picks which type_N column of the data_travel_map row lists
            // the point types possible here.
            JsonData posList = null;
            if (travelData.state == 1)
            {
                posList = posCfg["type_1"];
            }
            else if (travelData.state == 2)
            {
                posList = posCfg["type_2"];
            }
            else if (travelData.state == 3)
            {
                posList = posCfg["type_3"];
            }
            else if (travelData.state == 4)
            {
                posList = posCfg["type_4"];
            }

            int index = 0;
            // One listed type means the point is fixed. With several, only types whose
            // data_travel_type count is 0 enter the draw as [type, rate] pairs, and the index
            // returned by Common.RandomId picks the type. An empty list leaves index 0.
            if (posList.Count == 1)
            {
                //游历地点固定
                index = (int)posList[0];
            }
            else if (posList.Count > 1)
            {
                //游历地点不固定
                List<int[]> typeList = new List<int[]>();
                for (int i = 0; i < posList.Count; i++)
                {
                    Dictionary<string, JsonData> typeCfg = GetConfigData("data_travel_type", (int)posList[i]);
                    if ((int)typeCfg["count"] == 0)
                    {
                        typeList.Add(new int[] { (int)posList[i], (int)typeCfg["rate"] });
                    }
                }

                int pickIndex = Common.RandomId(typeList);
                index = typeList[pickIndex][0];
            }

            // Type 0 means nothing is at this point: posType becomes 0 and no task is chosen.
            if (index == 0)
            {
                travelData.posType = 0;
                return index;
            }

            var cfg = GetConfigData("data_travel_type", index);

            /*线索片段事件*/
            if ((int)cfg["type"] == 2)
            {
                //剧情任务检测
                int storyTaskId = GetStoryTask((int)cfg["story"]);

                //如果有剧情任务，就拿剧情任务来用，否则就随机一个普通任务
                //剧情任务都做完了，而且随机任务都做完了，也就不能走过去了
                if (storyTaskId > 0)
                {
                    // The chosen task id is stored so OpenTravelType can add it when the player
                    // opens this point.
                    travelData.taskId = storyTaskId;
                }
                else
                {
                    travelData.taskId = GetRandomTask(cfg["item_list"]);
                }

                //不能到此处，就无法到下一个点了
                if (travelData.taskId == 0)
                {
                    // With no task left the point is reported as empty (0), and posType is reset
                    // so OpenTravelType does not look up this type.
                    travelData.posType = 0;
                    index = 0;
                    return index;
                }
            }

            /*普通事件*/
            if ((int)cfg["type"] == 3)
            {
                //剧情任务检测
                int storyTaskId = GetStoryTask((int)cfg["story"]);

                //如果有剧情任务，就拿剧情任务来用，否则就随机一个普通任务
                //剧情任务都做完了，而且随机任务都做完了，也就不能走过去了
                if (storyTaskId > 0)
                {
                    travelData.taskId = storyTaskId;
                }
                else
                {
                    travelData.taskId = GetNormalTask(cfg["item_list"]);
                }

                //不能到此处，就无法到下一个点了
                if (travelData.taskId == 0)
                {
                    travelData.posType = 0;
                    index = 0;
                    return index;
                }
            }

            // posType keeps the resolved point type, and OpenTravelType later dispatches on it.
            travelData.posType = index;
            return index;
        }

        /// <summary>
        /// 随机线索任务获取
        /// </summary>
        private int GetRandomTask(JsonData taskList)
        {
            // A task is a candidate when its open condition passes and it is either unlimited
            // (count 0) or has been completed fewer than count times. Example: count 2 and 2
            // completions removes it. All candidates get the same weight, 1000.
            if (taskList.Count > 0)
            {
                var taskItemList = new List<int[]>();
                for (int i = 0; i < taskList.Count; i++)
                {
                    int taskId = (int)taskList[i];
                    var taskCfg = GameMgr.GameDataConfig.getConfigData("data_task", taskId);
                    //开启条件
                    if (TaskCtrl.GetIntance().OpenTaskCheck(TaskMainType.TRAVEL_EVENT, taskCfg["open_condition"]))
                    {
                        if ((int)taskCfg["count"] == 0)
                        {
                            taskItemList.Add(new int[] { taskId, 1000 * 1 });
                        }
                        else
                        {
                            int completeNum = TaskCtrl.GetIntance().TaskCompleteCount(taskId);
                            if (completeNum < (int)taskCfg["count"])
                            {
                                taskItemList.Add(new int[] { taskId, 1000 * 1 });
                            }
                        }
                    }
                }
               
                // Returns 0 when no candidate qualifies; ResetPos then treats the point as
                // unreachable.
                if (taskItemList.Count == 0)
                {
                    return 0;
                }
                int index = Common.RandomId(taskItemList);
                return taskItemList[index][0];
            }
            return 0;
        }

        /// <summary>
        /// 普通事件任务获取
        /// </summary>
        private int GetNormalTask(JsonData taskList)
        {
            // Walks item_list in order and skips completed tasks; the first uncompleted task ends
            // the search. It is returned if its open condition passes, otherwise 0. Example: [a,
            // b, c] with a done and b still locked returns 0 even if c is open, so tasks are
            // unlocked one after another.
            var posTaskList = new List<int[]>();
            if (taskList.Count > 0)
            {
                int taskId = 0;
                for (int i = 0; i < taskList.Count; i++)
                {
                    int subTaskId = (int)taskList[i];
                    var taskCfg = GameMgr.GameDataConfig.getConfigData("data_task", subTaskId);
                    //开启条件
                    int taskNum = TaskCtrl.GetIntance().TaskCompleteCount(subTaskId);
                    if (taskNum <= 0)
                    {
                        bool open = TaskCtrl.GetIntance().OpenTaskCheck(TaskMainType.TRAVEL_EVENT, taskCfg["open_condition"]);
                        if (open)
                        {
                            taskId = subTaskId;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                return taskId;
            }
            return 0;
        }

        /// <summary>
        /// 获取剧情任务
        /// </summary>
        private int GetStoryTask(int taskId)
        {
            // Chain state comes from TaskCtrl and is keyed by the story id from the type config.
            StoryTaskData storyData = TaskCtrl.GetIntance().GetStoryData(taskId);
            //全部任务已经完成
            if (storyData.completed == 1)
            {
                return 0;
            }

            //没有添加任务链，随机第一个
            if (storyData.taskList.Count == 0)
            {
                // For a chain with no entries yet, the story id is registered as its own first
                // task and returned.
                TaskCtrl.GetIntance().AddStoryTask(taskId, taskId);
                return taskId;
            }

            //什么时候才把一个任务链所有任务都完成呀？
            //当随机到一个任务这个任务是已经完成的时候
            for (int i = 0; i < storyData.taskList.Count; i++)
            {
                //随机到一个任务，过滤掉已经完成的任务这里有一个时间差
                if (storyData.taskList[i].completed == 0)
                {
                    // Returns the first entry not yet completed, so the chain advances only as
                    // TaskCtrl marks its tasks complete.
                    return storyData.taskList[i].taskId;
                }
            }

            //任务链都走完都走过了就完成呗
            storyData.completed = 1;
            // Every entry is complete, so the chain is flagged completed on this StoryTaskData
            // object and 0 sends the caller to its non-story fallback.
            return 0;
        }

        //打开类型
        public void OpenTravelType()
        {
            // Dispatches on the config type of posType set by ResetPos: 4 ends the point at once,
            // 1 opens the market popup with this type id, and 2 and 3 hand the task chosen in
            // ResetPos to TaskCtrl. For tasks, the point is finished later through CompleteTask.
            Dictionary<string, JsonData> cfg = GameMgr.GameDataConfig.getConfigData("data_travel_type", travelData.posType);

            /*空类型*/
            if ((int)cfg["type"] == 4)
            {
                UpdatePosDone();
                EventCenter.Send(EventType.UI_TIP, "这里很空旷什么也没有");
            }

            /*商品展示*/
            if ((int)cfg["type"] == 1)
            {
                UIMgr.PopupUI("UITravelMarket", travelData.posType);
            }

            /*线索类*/
            if ((int)cfg["type"] == 2)
            {
                TaskCtrl.GetIntance().AddTask(travelData.taskId);
            }

            /*普通事件类*/
            if ((int)cfg["type"] == 3)
            {
                TaskCtrl.GetIntance().AddTask(travelData.taskId);
            }
        }

        /// <summary>
        /// The taskId argument is not compared with anything; any completed task ends the current
        /// point if it is still open. The posDone check stops the done events from firing twice.
        /// </summary>
        public void CompleteTask(int taskId)
        {
            if (travelData == null)
            {
                return;
            }

            if (!travelData.posDone)
            {
                UpdatePosDone();
            }
        }

        /// <summary>
        /// 完成格点动作
        /// </summary>
        public void UpdatePosDone()
        {
            // Clearing taskId means the next point's task is chosen from scratch. Both events fire
            // for every finished point.
            travelData.posDone = true;
            travelData.taskId = 0;
            EventCenter.Send(EventType.TRAVEL_POS_DONE);
            EventCenter.Send(EventType.TRAVEL_POS_STEP_END);
        }

        /// <summary>
        /// 行囊空间检测
        /// </summary>
        /// <param name="reward"></param>
        /// <returns></returns>
        public bool IsHaveBag(List<int[]> reward)
        {
            return true;
        }

        /// <summary>
        /// 购买物品
        /// </summary>
        public bool BuyItem(int marketId, int count)
        {
            // Steps run in this order: stock, config, reward list, bag check, money check, and
            // only then are cion, stock and bag changed. A failure at any check leaves all state
            // as it was.
            if (GetMarketItemCount(marketId) <= 0)
            {
                EventCenter.Send(EventType.UI_TIP, "已经卖完了，下次再来吧");
                return false;
            }
           
            Dictionary<string, JsonData> marketCfg = GetConfigData("data_travel_item", marketId);
            if (marketCfg == null)
            {
                return false;
            }

            // The item's reward_list value is used as a data_reward id and multiplied by count
            // inside GetReward.
            List<int[]> rewardList = GetReward((int)marketCfg["reward_list"],count);

            if (!IsHaveBag(rewardList))
            {
                EventCenter.Send(EventType.UI_TIP, "没有足够的行囊空间");
                return false;
            }

            float disc = GetMarketItemDisc(marketId);
            // The price is cost × count scaled by the discount percent and rounded up. Example:
            // cost 30, count 3, disc 85 gives 90 × 0.85 = 76.5, so 77 cion.
            int cion = Mathf.CeilToInt((int)marketCfg["cost"] * count * (disc/100));
            if (travelData.cion < cion)
            {
                EventCenter.Send(EventType.UI_TIP, "盘缠不足");
                return false;
            }
            travelData.cion -= cion;
            SubMarketItemCount(marketId, count);

            for (int i = 0; i < rewardList.Count; i++)
            {
                // count 1 is passed because reward[2] already includes the purchase count.
                InsertBag(rewardList[i],1);
            }
            return true;
        }

        /// <summary>
        /// Step, attribute and money rewards take effect at once through the Reward* methods and
        /// return null. Any other type goes into the bag and the added [type, id, amount] list is
        /// returned, or null if the bag check fails.
        /// </summary>
        public List<int[]> AddBag(int rewardId,int count)
        {
            Dictionary<string, JsonData> reward = GetConfigData("data_reward", rewardId);
            int type = (int)reward["type"];
            JsonData rewardList = reward["reward_list"];
            if (type == (int)RewardType.STEP)
            {
                RewardStep(rewardList);
            }
            else if (type == (int)RewardType.ATTR)
            {
                RewardAttr(rewardList);
            }
            else if (type == (int)RewardType.MONEY)
            {
                RewardMoney(rewardList);
            }
            else
            {
                //直接获取奖励
                List<int[]> ItemList = GetReward(rewardId,count);

                if (!IsHaveBag(ItemList))
                {
                    EventCenter.Send(EventType.UI_TIP, "没有足够的行囊空间");
                    return null;
                }

                for (int i = 0; i < ItemList.Count; i++)
                {
                    InsertBag(ItemList[i], 1);
                }
                return ItemList;
            }
            return null;
        }

        /// <summary>
        /// 任务类型奖励（直接获取）
        /// </summary>
        /// <param name="rewardList"></param>
        public void TaskReward(JsonData rewardList)
        {
            // BagCtrl turns the JSON list into reward entries. The popup is shown first and the
            // amounts are applied after it; each amount is count × rewardCount (for example 2 × 3
            // = 6).
            var list = ControlBase<BagCtrl>.GetIntance().GetRewardData(rewardList);
            if (list.Count == 0)
            {
                return;
            }

            //奖励领取提示
            WishRewardData data = new WishRewardData();
            data.tipContent = "获得游历事件奖励：";
            data.title = "奖励";
            data.rewardList = list;
            UIMgr.PopupUI("UIWishReward", data);

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].type == (int)RewardType.STEP)
                {
                    // Step rewards change the action points, and the result is kept at 0 or more
                    // when the amount is negative.
                    travelData.power += list[i].count * list[i].rewardCount;
                    if (travelData.power < 0)
                    {
                        travelData.power = 0;
                    }
                }
                else if (list[i].type == (int)RewardType.ITEM)
                {
                    //直接算作盘缠
                    if (list[i].id == 101)
                    {
                        // Per the existing note, this item id goes straight into cion instead of
                        // the bag, and the result is kept at 0 or more.
                        travelData.cion += list[i].count * list[i].rewardCount;
                        if (travelData.cion < 0)
                        {
                            travelData.cion = 0;
                        }
                    }
                    else
                    {
                        InsertBag(new int[] { list[i].type, list[i].id, list[i].count * list[i].rewardCount }, 1);
                    }
                }
                else
                {
                    InsertBag(new int[] { list[i].type, list[i].id, list[i].count * list[i].rewardCount }, 1);
                }
            }
            // Only TRAVEL_POS_DONE is sent; the point itself is marked done through CompleteTask
            // or UpdatePosDone.
            EventCenter.Send(EventType.TRAVEL_POS_DONE);
        }

        /// <summary>
        /// 行囊管理
        /// </summary>
        /// <param name="reward"></param>
        /// <param name="count"></param>
        private void InsertBag(int[] reward,int count)
        {
            // reward is laid out as [type, id, amount]. An ITEM amount goes onto the first entry
            // with the same id whose stack can still take more; otherwise a new entry is appended
            // with count × amount.
            bool addSucc = false;
            int rewardType = reward[0];
            int rewardId = reward[1];

            //道具已经存在
            foreach (var item in travelData.bagList)
            {
                if (item.type == (int)RewardType.ITEM && item.id == rewardId)
                {
                    Dictionary<string, JsonData> itemCfg = GetConfigData("data_item", rewardId);
                    // group_num 0 means unlimited stacking. Otherwise the existing count is
                    // checked before adding: with group_num 10, an entry holding 9 takes the
                    // amount and one holding 10 is skipped.
                    if ((int)itemCfg["group_num"] == 0)
                    {
                        addSucc = true;
                        item.count += reward[2];
                        break;
                    }
                    else 
                    {
                        if ((int)itemCfg["group_num"] > item.count)
                        {
                            addSucc = true;
                            item.count += reward[2];
                            break;
                        }
                    }
                }

                // TASK entries with this id go up by 1 whatever the amount, and the loop keeps
                // going, so every matching TASK entry is raised.
                if ((int)item.type == (int)RewardType.TASK && (int)item.id == rewardId)
                {
                    addSucc = true;
                    item.count += 1;
                }
            }

            if (!addSucc)
            {
                TravelBagData newItem = new TravelBagData();
                newItem.count = count * reward[2];
                newItem.id = reward[1];
                newItem.type = reward[0];
                travelData.bagList.Add(newItem);
            }
            EventCenter.Send(EventType.TRAVEL_BUY);
        }

        /// <summary>
        /// 获得提示
        /// </summary>
        /// <param name="type"></param>
        /// <param name="rewardId"></param>
        private void RewardTip(RewardType type, int rewardId)
        {
            // Builds a green-colored name tip from the config table matching the reward type and
            // sends it on TRAVEL_BAG_TIP. TASK rewards send nothing.
            string strTip = "";
            if (type == RewardType.CUSTOMER)
            {
                var cfg = GetConfigData("data_customer", rewardId);
                strTip = "游历团队获得新的顾客" + Common.ColorText("green", (string)cfg["name"]);
            }
            else if (type == RewardType.MENU)
            {
                var cfg = GetConfigData("data_menu", rewardId);
                strTip = "游历团队获得新的菜品" + Common.ColorText("green", (string)cfg["name"]);
            }
            else if (type == RewardType.CLERK)
            {
                var cfg = GetConfigData("data_clerk", rewardId);
                strTip = "游历团队获得新的员工" + Common.ColorText("green", (string)cfg["name"]);
            }
            else if (type == RewardType.ITEM)
            {
                var cfg = GetConfigData("data_item", rewardId);
                strTip = "游历团队获得新的道具" + Common.ColorText("green", (string)cfg["name"]);
            }
            else if (type == RewardType.TABLE)
            {
                var cfg = GetConfigData("data_map_res_lv", rewardId);
                strTip = "游历团队获得新的设施" + Common.ColorText("green", (string)cfg["name"]);
            }
            else if (type == RewardType.TASK)
            {
                //COMMAND 不需要提示
                return;
            }
            EventCenter.Send(EventType.TRAVEL_BAG_TIP, 1, strTip);
        }

        /// <summary>
        /// 获得reward
        /// </summary>
        /// <param name="rewardId"></param>
        /// <returns></returns>
        public List<int[]> GetReward(int rewardId,int count)
        {
            // Reads a data_reward row. For MONEY the list is [sign, id, min, max], and the amount
            // is random from min to max inclusive (the int Range excludes its upper bound, hence
            // the +1), times count, and negated unless sign is 1. The entry is typed as ITEM.
            List<int[]> reward = new List<int[]>();
            var rewardCfg = GetConfigData("data_reward", rewardId);
            int type = (int)rewardCfg["type"];
            JsonData rewardList = rewardCfg["reward_list"];

            if (type == (int)RewardType.MONEY)
            {
                int rewardRange = UnityEngine.Random.Range((int)rewardList[2], (int)rewardList[3] + 1);
                if ((int)rewardList[0] == 1)
                {
                    // Example: list [1, 7, 5, 10], count 2 and a roll of 7 give [ITEM, 7, 14].
                    reward.Add( new int[] { (int)RewardType.ITEM, (int)rewardList[1], rewardRange * count });
                }
                else
                {
                    reward.Add(new int[] { (int)RewardType.ITEM, (int)rewardList[1], -rewardRange * count });
                }
            }
            else
            {
                if (rewardList.Count > 0)
                {
                    // Other types read the list as [id, amount] and give [type, id, amount ×
                    // count]; an empty list gives an empty result.
                    reward.Add( new int[] { type, (int)rewardList[0], (int)rewardList[1] * count });
                }
            }
            return reward;
        }

        /// <summary>
        /// 增加营业奖励
        /// </summary>
        private void AddRewardType(RewardType type ,JsonData reward,int count)
        {
            // Appends a new bag entry from [id, amount] scaled by count, without merging into
            // existing entries.
            TravelBagData item = new TravelBagData();
            item.count =count * (int)reward[1];
            item.id = (int)reward[0];
            item.type = (int)type;
            travelData.bagList.Add(item);
        }

        /// <summary>
        /// 获取游历携带数量
        /// </summary>
        /// <param name="rewardId"></param>
        /// <returns></returns>
        public int TravelBagCount(int rewardId, RewardType type)
        {
            // Returns the count of the first matching entry only, while capped ITEM stacks can
            // take up several entries.
            foreach (var item in travelData.bagList)
            {
                if (item.id == rewardId && item.type == (int)type)
                {
                    return item.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// 使用游历道具
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="count"></param>
        public void UseBagItem(int itemId,int count,RewardType type)
        {
            // Subtracts from the first matching entry only and leaves that entry in bagList.
            foreach (var item in travelData.bagList)
            {
                if (item.id == itemId && item.type == (int)type)
                {
                    item.count -= count;
                    return;
                }
            }
        }

        /// <summary>
        /// 获取游历携带
        /// </summary>
        public List<TravelBagData> GetTravelBag()
        {
            // Returns the live list, so a caller's edits change the bag itself.
            return travelData.bagList;
        }

        /// <summary>
        /// 获取游历携带
        /// </summary>
        public int GetTravelCion()
        {
            return travelData.cion;
        }

        /// <summary>
        /// 剩余空间管理
        /// </summary>
        /// <returns></returns>
        public int TravelBagLeftCount()
        {
            // Counts storeList entries, that is distinct goods, while BagCountLeft subtracts the
            // summed quantities.
            return travelData.maxBag - travelData.storeList.Count;
        }

        /// <summary>
        /// 获取携带限制
        /// </summary>
        public int MaxBag()
        {
            return travelData.maxBag;
        }

        /// <summary>
        /// 结束游玩
        /// </summary>
        public void GameEnd()
        {
            // Moves to RETURN; UpdateTravel then reaches END once backTime passes. The per-region
            // counters cover states 1 to 3, and state 4 only raises the total.
            UpdateTravelSta(TravelStatus.RETURN);

            //增加游历次数
            travelData.travelTimes++;
            UpdateTravelTimes();

            if (travelData.state == 1)
            {
                travelData.travelWeiTimes++;
            }
            else if (travelData.state == 2)
            {
                travelData.travelShuTimes++;
            }
            else if (travelData.state == 3)
            {
                travelData.travelWuTimes++;
            }

            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.TRAVEL_COUNT, 0, 1);
        }

        /// <summary>
        /// 游历结束，返回
        /// </summary>
        private void TravelEnd(double time)
        {
            //员工
            for (int i = 0; i < travelData.clerkList.Count; i++)
            {
                // Restores the status saved by Go and grants travel_exp and a handbook event to
                // each clerk who went.
                if (travelData.clerkList[i].clerkId > 0)
                {
                    ClerkCtrl.GetIntance().UpdateClerkWorkStatus(travelData.clerkList[i].clerkId, travelData.clerkList[i].preSta, time, false);
                    //增加经验
                    int expAdd = Common.GetGlobalValue("travel_exp");
                    ClerkCtrl.GetIntance().UpdateClerkExp(travelData.clerkList[i].clerkId, expAdd, time);
                    //图鉴奖励
                    EventCenter.Send(EventType.CLERK_HANDBOOK, travelData.clerkList[i].clerkId, 1, -1, HandbookType.TRAVEL);
                }
                // Every slot is reset to 0, empty ones too, so the next BuyTicket starts from
                // clean slots.
                travelData.clerkList[i].clerkId = 0;
            }

            //奖励
            RewardData data = new RewardData();
            if (travelData.bagList.Count > 0)
            {
                data.center = "员工游历回来了\n还带回了许多好东西，请收下吧！";
            }
            else
            {
                data.center = "员工游历回来了！";
            }
            // The popup gets the live bagList. TravelReward is attached as its forwardObj
            // callback, so the rewards are handed out from there, not here.
            data.bagList = travelData.bagList;
            data.forwardObj += TravelReward;
            data.txtStat = "贸易收入";
            data.score = travelData.commerceIncome;
            UIMgr.PopupUI("UITipReward", data);
        }

        //奖励
        private void TravelReward()
        {
            // Sends each bag entry to its controller by type. A clerk reward only sets a flag, so
            // TravelGetClerk runs once after the loop, however many clerks came back.
            bool addTask = false;
            foreach (var item in travelData.bagList)
            {
                RewardType type = (RewardType)item.type;
               
                if (type == RewardType.CUSTOMER)
                {
                    ControlBase<CustomerCtrl>.GetIntance().AddCustomer(item.id);
                }
                else if (type == RewardType.MENU)
                {
                    ControlBase<MenuCtrl>.GetIntance().AddMenuItem(item.id);
                }
                else if (type == RewardType.CLERK)
                {
                    ClerkCtrl.GetIntance().AddNewClerk(item.id);
                    addTask = true;
                }
                else if (type == RewardType.ITEM)
                {
                    ControlBase<BagCtrl>.GetIntance().AddBagItem(item.id, item.count, true);
                }
                else if (type == RewardType.TABLE)
                {
                    ControlBase<TableCtrl>.GetIntance().AddTableBagItem(item.id, item.count);
                }
                else if (type == RewardType.TASK)
                {
                    ControlBase<TaskCtrl>.GetIntance().AddTask(item.id);
                }
            }
            // The bag is emptied after handing out. The trip's region is appended to stateList
            // even when repeated; TravelStateCount removes duplicates.
            travelData.bagList.Clear();
            travelData.stateList.Add(travelData.state);

            /*营业奖励*/
            travelData.commerceIncome = 0;

            /*盘缠*/
            ControlBase<PlayerCtrl>.GetIntance().AddTravelLeftMoney(travelData.cion);
            // The leftover cion goes to the player and to the daily income stats. cion itself is
            // not reset here; the next BuyTicket sets it from the budget.
            ControlBase<DailyDataCtrl>.GetIntance().AddOtherIn(DailyOtherType.TRAVEL, travelData.cion);

            if (addTask)
            {
                ControlBase<TaskCtrl>.GetIntance().TravelGetClerk();
            }
        }

        /// <summary>
        /// 选物市场随机
        /// </summary>
        /// <returns></returns>
        public void InitMarketList(int type)
        {
            // Reuses the stock list when it exists, so the market shows only the stock drawn by
            // this call.
            if (shopItemList == null)
            {
                shopItemList = new List<MarketDataInfo>();
            }
            else
            {
                shopItemList.Clear();
            }
            
            //随机商品列表
            randomMarketList(type,shopItemList);
        }

        /// <summary>
        /// 市场物品列表
        /// </summary>
        /// <returns></returns>
        public List<MarketDataInfo> GetMarketList()
        {
            // Returns a new list holding only entries that still have stock; the entries are the
            // same objects stored in shopItemList.
            List<MarketDataInfo> list = new List<MarketDataInfo>();
            foreach (var item in shopItemList)
            {
                if (item.count > 0)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取购买数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetMarketItemCount(int id)
        {
            // An id missing from the stock reads as 0, which BuyItem shows as sold out.
            foreach (var item in shopItemList)
            {
                if (item.id == id)
                {
                    return item.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取减少购买数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int SubMarketItemCount(int id,int count)
        {
            // Returns the remaining stock, or 0 when the id is not listed.
            foreach (var item in shopItemList)
            {
                if (item.id == id)
                {
                    item.count -= count;
                    return item.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取物品折扣
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public float GetMarketItemDisc(int id)
        {
            // An unlisted id gets 100, which BuyItem reads as full price because it divides by
            // 100.
            foreach (var item in shopItemList)
            {
                if (item.id == id)
                {
                    return item.disc;
                }
            }
            return 100;
        }

        /// <summary>
        /// 货物随机
        /// </summary>
        private void randomMarketList(int type, List<MarketDataInfo> shopItemList)
        {
            //市场发展等级
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();

            // type is a data_travel_type id; its item_list names the data_travel_item rows that
            // can appear. The parameter shadows the field, so the list passed in is the one
            // filled.
            Dictionary<string, JsonData> randCfg = GetConfigData("data_travel_type", type);
            List<int[]> itemList = new List<int[]>();
            int lenValue = 0;
            bool have = false;
            JsonData data_item_list = randCfg["item_list"];

			//过滤列表
			for (int i = 0; i < data_item_list.Count; i++) {
                Dictionary<string, JsonData> cfgItem = GetConfigData ("data_travel_item", (int)data_item_list [i]);
                // game_lv [low, high) accepts low up to high minus 1. Example: [3, 6] accepts
                // levels 3, 4 and 5 but not 6. An empty game_lv accepts every level.
                if (cfgItem["game_lv"].Count > 0)
                {
                    if (gameLv >= (int)cfgItem["game_lv"][0] && gameLv < (int)cfgItem["game_lv"][1])
                    {
                        itemList.Add(new int[] { (int)data_item_list[i], (int)cfgItem["rate"] });
                    }
                }
                else
                {
                    itemList.Add(new int[] { (int)data_item_list[i], (int)cfgItem["rate"] });
                }
			}

            have = false;
            int min = (int)randCfg["count_min"];
            int max = (int)randCfg["count_max"];
            // The item count is random from count_min to count_max inclusive and capped at the
            // number of candidates. Example: 2 to 4 with three candidates draws at most 3.
            lenValue = min;
            if (min != max)
            {
                lenValue = UnityEngine.Random.Range(min, max + 1);
            }

            lenValue = lenValue > itemList.Count ? itemList.Count : lenValue;
            // A draw whose id is already stocked is thrown away without advancing i, so the loop
            // ends only after lenValue distinct ids are stocked.
            for (int i = 0; i < lenValue;)
            {
                have = false;
                int index_ = Common.RandomId(itemList);
                int id = itemList[index_][0];
                for (int j = 0; j < shopItemList.Count; j++)
                {
                    if (shopItemList[j].id == id)
                    {
                        have = true;
                        break;
                    }
                }

                if (!have)
                {
                    // Each drawn item starts with one unit in stock and a discount percent drawn
                    // from its cost_rate.
                    MarketDataInfo marketInfo = new MarketDataInfo(id, 1);
                    var cfg = GetConfigData("data_travel_item", id);
                    marketInfo.disc = GetMarketDisc(cfg["cost_rate"]);
                    shopItemList.Add(marketInfo);
                    i++;
                }
            }
        }

        /// <summary>
        /// 获取折扣
        /// </summary>
        /// <param name="cost_rate"></param>
        /// <returns></returns>
        private int GetMarketDisc(JsonData cost_rate)
        {
            // cost_rate holds [discount, weight] pairs; an empty list means full price (100).
            if (cost_rate.Count == 0)
            {
                return 100;
            }

            List<int[]> discList = new List<int[]>();
            for (int i = 0; i < cost_rate.Count; i++)
            {
                discList.Add(new int[] { (int)cost_rate[i][0], (int)cost_rate[i][1] });
            }
            int index = Common.RandomId(discList);
            return discList[index][0];
        }

        /// <summary>
        /// 获取建筑物品
        /// </summary>
        public List<int> GetTableList()
        {
            // Collects item_list from every data_market_table row whose game_lv equals the
            // player's level exactly; duplicates are kept.
            List<int> list = new List<int>();
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            Dictionary<int, Dictionary<string, JsonData>> cfgMap = GetConfig("data_market_table");
            foreach (var item in cfgMap)
            {
                if ((int)item.Value["game_lv"] == gameLv)
                {
                    for (int i = 0; i < item.Value["item_list"].Count; i++)
                    {
                        list.Add((int)item.Value["item_list"][i]);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 增加或减少体力
        /// </summary>
        /// <param name="reward"></param>
        public void RewardStep(JsonData reward)
        {
            // reward is [sign, min, max], and the amount is random from min to max inclusive. Sign
            // 1 adds action points; any other sign subtracts and keeps the result at 0 or more.
            int rewardValue = UnityEngine.Random.Range((int)reward[1], (int)reward[2] + 1);
            string strNum = "";
            if ((int)reward[0] == 1)
            {
                travelData.power += rewardValue;
                strNum = "增加 " + rewardValue +"次";
            }
            else
            {
                travelData.power -= rewardValue;
                if (travelData.power < 0)
                {
                    travelData.power = 0;
                }
                strNum = "减少 " + rewardValue + "次";
            }
            strNum = "团队游历次数" + Common.ColorText("green", strNum);
            EventCenter.Send(EventType.TRAVEL_POS_DONE);
        }

        /// <summary>
        /// 增加或减少盘缠
        /// </summary>
        /// <param name="reward"></param>
        public void RewardMoney(JsonData reward)
        {
            // reward has the MONEY layout that GetReward reads, [sign, id, min, max]. Here index 1
            // is ignored and the roll from min to max inclusive is added to cion, or subtracted
            // with a floor of 0.
            int rewardValue = UnityEngine.Random.Range((int)reward[2], (int)reward[3] + 1);
            string strNum = "";
            if ((int)reward[0] == 1)
            {
                travelData.cion += rewardValue;
                strNum = "增加 " + rewardValue;
            }
            else
            {
                travelData.cion -= rewardValue;
                if (travelData.cion < 0)
                {
                    travelData.cion = 0;
                }
                strNum = "消耗 " + rewardValue;
            }
            strNum = "团队盘缠" + Common.ColorText("green", strNum);
            EventCenter.Send(EventType.TRAVEL_POS_DONE);
        }

        /// <summary>
        /// 修改属性值
        /// </summary>
        /// <param name="rewardList"></param>
        public void RewardAttr(JsonData rewardList)
        {
            //[1, 1, 2]
            int type = (int)rewardList[0];
            // rewardList is [type, id, value] with a fixed value, or [type, id, min, max]. In the
            // second form the int Range excludes max, so the roll is from min to max minus 1.
            int id = (int)rewardList[1];
            int rewardValue = 0;
            if (rewardList.Count == 3)
            {
                rewardValue = (int)rewardList[2];
            }
            else
            {
                rewardValue = UnityEngine.Random.Range((int)rewardList[2], (int)rewardList[3]);
            }

            string strNum = (string)GameMgr.GameDataConfig.getConfigData("data_dic", id)["mean"];
            string strTip = "";
            if (type == 1)
            {
                strTip = strNum + "增加 " + Common.ColorText("green", rewardValue.ToString());
            }
            else
            {
                strTip = strNum + "减少 " + Common.ColorText("green", rewardValue.ToString());
            }
            strTip = "全体队员" + strTip;
        }

        //游历的地区
        public int TravelStateCount()
        {
            // Counts distinct regions among finished trips, using the dictionary as a set.
            // Example: stateList [1, 1, 2] gives 2.
            if (travelData == null)
            {
                return 0;
            }
            Dictionary<int, int> dic = new Dictionary<int, int>();
            for (int i = 0; i < travelData.stateList.Count; i++)
            {
                int state = travelData.stateList[i];
                if (!dic.ContainsKey(state))
                {
                    dic.Add(state,1);
                }
            }
            return dic.Count;
        }

        //未用行动力
        public int GetTotalStep()
        {
            return 0;
        }

        //收入统计
        private void UpdateTotalIncome(int income)
        {
            // The lifetime total can drop, because income is negative when goods sell below their
            // average cost.
            travelData.totalCommerceIncome += income;
            TaskCtrl.GetIntance().TravelIncomeUpdate();
            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.TRAVEL_INCOME, 0, income);
        }

        //总盈利
        public int GetTotalIncome()
        {
            if (travelData == null)
            {
                return 0;
            }
            return travelData.totalCommerceIncome;
        }

        //暴涨次数
        private void UpdateUpSellTimes()
        {
            // SellGoods calls this for each sale of a good whose current rate type is 1.
            travelData.totalUpSellTimes++;
            TaskCtrl.GetIntance().TravelUpSellTimes();
            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.TRAVEL_SELL_UP, 0, 1);
        }

        //总暴涨次数
        public int GetUpSellTimes()
        {
            if (travelData == null)
            {
                return 0;
            }
            return travelData.totalUpSellTimes;
        }

        //游历次数
        private void UpdateTravelTimes()
        {
            TaskCtrl.GetIntance().TravelTimesUpdate();
        }

        /// <summary>
        /// 地区游历次数
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public int GetTravelTimes(int state = 0)
        {
            if (travelData == null)
            {
                return 0;
            }

            // 0 asks for the lifetime total; 1 to 3 read the per-region counters raised in
            // GameEnd. Any other value, region 4 included, gives 0.
            if (state == 0)
            {
                return travelData.travelTimes;
            }
            else if (state == 1)
            {
                return travelData.travelWeiTimes;
            }
            else if (state == 2)
            {
                return travelData.travelShuTimes;
            }
            else if (state == 3)
            {
                return travelData.travelWuTimes;
            }
            return 0;
        }

        /// <summary>
        /// 战争线开启条件
        /// </summary>
        public bool IsTravelMapOpen(int state)
        {
            // Region 1 is always open, region 2 needs 6 finished trips in region 1, and region 3
            // needs 6 in region 2. Any other region returns false.
            if (state == 1)
            {
                return true;
            }
            else if (state == 2)
            {
                return travelData.travelWeiTimes >= 6;
            }
            else if (state == 3)
            {
                return travelData.travelShuTimes >= 6;
            }
            return false;
        }

        /*营业收入*/
        public void InitCommerce()
        {

            // Rebuilds the goods list for the current region from data_travel_commerce, skipping
            // goods whose open_lv is above the player's level.
            if (travelData.commerceList == null)
            {
                travelData.commerceList = new List<CommerceShop>();
            }

            travelData.commerceList.Clear();

            var tableCfg = ControlBase<TravelCtrl>.GetIntance().GetConfigData("data_travel_commerce", travelData.state);
            int gameLv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            JsonData buyList = tableCfg["item_list"];
            for (int i = 0; i < buyList.Count; i++)
            {
                
                int itemId = (int)buyList[i];
                var itemCfg = ControlBase<TravelCtrl>.GetIntance().GetConfigData("data_travel_commerce_list", itemId);
               
                if ((int)itemCfg["open_lv"] > gameLv)
                {
                    continue;
                }

                //[0,1,2]//正常，涨价，跌价
                int rateType = GetRateType();
                // Price is the base price times a multiplier from the rolled rate type. Example:
                // price 200 with rate_up [120, 150] and a roll of 135 gives 200 × 1.35 = 270.
                int price = System.Convert.ToInt32((int)itemCfg["price"] * GetChangeRate(itemId, rateType));

                CommerceShop shop = new CommerceShop();
                shop.price = price;
                shop.shopId = itemId;
                // prePrice equals price at first, so the opening snapshot shows no change. Every
                // good starts with 999 in stock.
                shop.prePrice = price;
                shop.count = 999;
                shop.rateType = rateType;

                travelData.commerceList.Add(shop);
            }

            /*商铺照片*/
            if (travelData.commerceMarketList == null)
            {
                travelData.commerceMarketList = new List<CommerceShop>();
            }
            travelData.commerceMarketList.Clear();
            SetCommerceMarketList();
        }

        /// <summary>
        /// 商铺信息更新
        /// </summary>
        private void UpdateCommerceMarket()
        {
            // Runs on every ResetPos step. Each good gets a new rate type and a new price from its
            // config base price, so changes do not build on each other; the old price is kept in
            // prePrice.
            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                var tableCfg = ControlBase<TravelCtrl>.GetIntance().GetConfigData("data_travel_commerce_list", travelData.commerceList[i].shopId);
                int rateType = GetRateType();
                travelData.commerceList[i].prePrice = travelData.commerceList[i].price;
                travelData.commerceList[i].price = System.Convert.ToInt32((int)tableCfg["price"] * GetChangeRate(travelData.commerceList[i].shopId, rateType));
                travelData.commerceList[i].rateType = rateType;
            }

            /*商铺照片*/
            travelData.commerceMarketList.Clear();
            SetCommerceMarketList();
        }

        /// <summary>
        /// 计算浮动类型
        /// </summary>
        /// <returns></returns>
        private int GetRateType()
        {
            float rangeAdd = 0;

            int rateType = 0;
            // A roll of 0.85 or more gives 2, a roll of 0.15 or less gives 1, and anything else
            // gives 0. That is roughly 15%, 15% and 70%, with 1 meaning a rise and 2 a drop per
            // InitCommerce's note.
            float random = UnityEngine.Random.Range(0, 1f);
            if (random >= (0.85f + rangeAdd))
            {
                rateType = 2;
            }
            else if (random <= (0.15f + rangeAdd))
            {
                rateType = 1;
            }
            else
            {
                rateType = 0;
            }

            return rateType;
        }

        /// <summary>
        /// 当日物品浮动
        /// </summary>
        /// <param name="goodId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private float GetChangeRate(int goodId, int type)
        {
            float rateChange = 1f;
            var itemCfg = ControlBase<TravelCtrl>.GetIntance().GetConfigData("data_travel_commerce_list", goodId);
            // The int Range excludes its upper bound, so rate_up [120, 150] yields 1.20 to 1.49.
            // An unknown type keeps the multiplier at 1.
            switch (type)
            {
                case 0:
                    rateChange = UnityEngine.Random.Range((int)itemCfg["rate_normal"][0], (int)itemCfg["rate_normal"][1]) / 100f;
                    break;
                case 1:
                    rateChange = UnityEngine.Random.Range((int)itemCfg["rate_up"][0], (int)itemCfg["rate_up"][1]) / 100f;
                    break;
                case 2:
                    rateChange = UnityEngine.Random.Range((int)itemCfg["rate_down"][0], (int)itemCfg["rate_down"][1]) / 100f;
                    break;
            }

            return rateChange;
        }

        /// <summary>
        /// 增加仓库物品
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="count"></param>
        private bool InsertStoreBag(int shopId, int count, int price)
        {
            // The capacity check uses the summed quantities against maxBag. On failure nothing
            // changes and a tip is shown.
            if (BagCountLeft() < count)
            {
                EventCenter.Send(EventType.UI_TIP, "行囊数量不足");
                return false;
            }

            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                if (travelData.storeList[i].shopId == shopId)
                {
                    travelData.storeList[i].count += count;
                    travelData.storeList[i].totalCost += price * count;
                    // Keeps a running average cost. Example: 10 held at 50 (total 500) plus 5 at
                    // 80 gives 15 held with total 900, so price becomes 900 / 15 = 60, truncated
                    // by integer division.
                    travelData.storeList[i].price = System.Convert.ToInt32(travelData.storeList[i].totalCost / travelData.storeList[i].count);
                    EventCenter.Send(EventType.TRAVEL_STORE_UPDATE);
                    return true;
                }
            }

            StoreData data = new StoreData();
            data.shopId = shopId;
            data.count = count;
            data.totalCost = price * count;
            data.price = price;
            travelData.storeList.Add(data);
            EventCenter.Send(EventType.TRAVEL_STORE_UPDATE);
            return true;
        }

        /// <summary>
        /// 减少仓库物品
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="count"></param>
        private int RemoveStoreBag(int shopId, int count)
        {
            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                if (travelData.storeList[i].shopId == shopId)
                {
                    travelData.storeList[i].count -= count;
                    // Removing keeps the average price and rebuilds totalCost from it. Example: at
                    // price 60, removing 4 of 15 leaves 11 with total 660 and returns 240 as the
                    // cost basis.
                    travelData.storeList[i].totalCost = travelData.storeList[i].price * travelData.storeList[i].count;
                    int cost = travelData.storeList[i].price * count;
                    if (travelData.storeList[i].count <= 0)
                    {
                        // The method returns right after RemoveAt, so removing during the loop
                        // skips no entry. It returns 0 when the good is not held.
                        travelData.storeList.RemoveAt(i);
                    }
                    EventCenter.Send(EventType.TRAVEL_STORE_UPDATE);
                    return cost;
                }
            }
            return 0;
        }

        /// <summary>
        /// 计算剩余数量
        /// </summary>
        /// <returns></returns>
        public int BagCountLeft()
        {
            // Free capacity in units: maxBag minus every unit held in storeList.
            return travelData.maxBag - cusStoreCount();
        }

        /// <summary>
        /// 仓库货品数量
        /// </summary>
        /// <returns></returns>
        public int cusStoreCount()
        {
            int cusCount = 0;
            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                cusCount += travelData.storeList[i].count;
            }
            return cusCount;
        }

        /// <summary>
        /// 记录游历商铺物品
        /// </summary>
        /// <returns></returns>
        public List<int> GetCommerceList()
        {
            List<int> list = new List<int>();

            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                list.Add(travelData.commerceList[i].shopId);
            }
            return list;
        }

        //浮动商铺信息
        private void SetCommerceMarketList()
        {
            // The snapshot holds the same CommerceShop objects as commerceList, not copies.
            List<int> randList = GetRandomIndex();
            foreach (var index in randList)
            {
                travelData.commerceMarketList.Add(travelData.commerceList[index]);
            }
        }

        //商铺信息
        public List<int> GetCommerceMarketList()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < travelData.commerceMarketList.Count; i++)
            {
                list.Add(travelData.commerceMarketList[i].shopId);
            }
            return list;
        }

        //随机抽取商铺列表
        private List<int> GetRandomIndex()
        {
            // Samples up to five distinct indexes without replacement: each pick is removed from
            // the pool, and UnityEngine's int Range excludes its upper bound, so the pick is
            // always within the pool.
            List<int> listRandom = new List<int>();
            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                listRandom.Add(i);
            }

            List<int> retList = new List<int>();

            //随机抽取5个
            int count = Mathf.Min(5, listRandom.Count);
            for (int i = 0; i < count; i++)
            {
                int index = Random.Range(0,listRandom.Count);
                retList.Add(listRandom[index]);

                //已经随机的去掉
                listRandom.RemoveAt(index);
            }
            return retList;
        }

        /// <summary>
        /// 获取物品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CommerceShop GetCommerceGood(int id)
        {
            // Returns the live entry, so callers see price changes made by later steps; null when
            // the id is not listed.
            List<int> list = new List<int>();

            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                if (travelData.commerceList[i].shopId == id)
                {
                    return travelData.commerceList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取仓库物品
        /// </summary>
        /// <returns></returns>
        public List<int> GetCommerceBagList()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                list.Add(travelData.storeList[i].shopId);
            }
            return list;
        }

        /// <summary>
        /// 仓库物品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public StoreData GetStoreGood(int id)
        {
            // Returns the live store entry, or null when the good is not held.
            List<int> list = new List<int>();

            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                if (travelData.storeList[i].shopId == id)
                {
                    return travelData.storeList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 购买交易品
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool BuyGoods(int shopId, int count)
        {
            // Checks the count, the market stock and the money, and InsertStoreBag then checks
            // capacity. cion is deducted only after the goods were stored. Example: 3 at price 270
            // costs 810.
            if (count <= 0)
            {
                return false;
            }

            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                if (shopId == travelData.commerceList[i].shopId)
                {
                    if (travelData.commerceList[i].count < count)
                    {
                        return false;
                    }
                    int cost = count * travelData.commerceList[i].price;
                    if (GetTravelCion() < cost)
                    {
                        return false;
                    }                 

                    //增加物品
                    bool result = InsertStoreBag(shopId, count, travelData.commerceList[i].price);
                    if (result)
                    {
                        UseCion(cost);
                        EventCenter.Send(EventType.TRAVEL_BUY);
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 出售物品
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="count"></param>
        public void SellGoods(int shopId, int count)
        {
            if (count <= 0)
            {
                return;
            }

            for (int i = 0; i < travelData.commerceList.Count; i++)
            {
                if (shopId == travelData.commerceList[i].shopId)
                {
                    // Sells at the current market price. The cost basis comes from the store's
                    // average price, so income is revenue minus basis. Example: 4 sold at 75 with
                    // an average of 60 gives +300 cion and income 60.
                    int price = travelData.commerceList[i].price;

                    //减少营业额
                    int cost = RemoveStoreBag(shopId, count);

                    //增加盘缠
                    AddCion(price * count);

                    //收入统计从仓库扣除成本得到收入
                    int income = (price * count) - cost;

                    UpdateTotalIncome(income);

                    //商铺的营业额
                    AddCommerceIncome(income);

                    //大涨次数
                    if (travelData.commerceList[i].rateType == 1)
                    {
                        UpdateUpSellTimes();
                    }

                    EventCenter.Send(EventType.TRAVEL_BUY);
                    return;
                }
            }
        }

        /// <summary>
        /// 出售所有物品
        /// </summary>
        public int SellAllGoods()
        {
            //累加金额
            int totalCion = 0;
            int income = 0;
            // Each held good that still appears in commerceList is sold at its current price.
            // Income adds count × (price − average cost), and the whole batch raises the income
            // stats once.
            for (int i = 0; i < travelData.storeList.Count; i++)
            {
                int id = travelData.storeList[i].shopId;
                int count = travelData.storeList[i].count;
                int cost = travelData.storeList[i].price;
                if (count <= 0)
                {
                    continue;
                }

                for (int j = 0; j < travelData.commerceList.Count; j++)
                {
                    if (id == travelData.commerceList[j].shopId)
                    {
                        int price = travelData.commerceList[j].price;
                        AddCion(price * count);
                        totalCion += price * count;
                        income += (count * (price - cost));
                        travelData.storeList[i].count = 0;
                        break;
                    }
                }
            }
            // storeList is emptied once all goods have been priced, and a single TRAVEL_BUY event
            // covers the batch.
            travelData.storeList.Clear();
            EventCenter.Send(EventType.TRAVEL_BUY);

            UpdateTotalIncome(income);
            AddCommerceIncome(income);

            return income;
        }

        /// <summary>
        /// 为临时游历商铺营收
        /// </summary>
        /// <param name="income"></param>
        public void AddCommerceIncome(int income)
        {
            // Per-trip income, shown as the trade income in the return popup and reset in
            // TravelReward; totalCommerceIncome holds the lifetime sum.
            travelData.commerceIncome += income;
        }

        /// <summary>
        /// 游历获得5星员工数量
        /// </summary>
        /// <returns></returns>
        public int TravelStar5ClerkCount()
        {
            // Counts how many of these three clerk ids ClerkCtrl returns data for.
            int[] clerkList = new int[] { 101, 201, 301 };
            int count = 0;
            foreach (var it in clerkList)
            {
                ClerkData info = ClerkCtrl.GetIntance().GetClerkInfo(it);
                if (info != null)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
