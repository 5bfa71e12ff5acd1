/*
 * Keeps the player's owned customers and turns game actions into changes on them: affection level
 * and experience, unlocked menus, wish and pray tasks, story progress, tips, spending and a timed
 * target customer. The list comes either from the user record data in InitFuncRecordData or as
 * JSON through the SERVER_GET_CUSTOMER message. Each load rebuilds the id/appear_rate pairs that
 * RandomCustomer draws from, then tells RecordDataCtrl through OnMsgBack. Most members read static
 * rows from config tables such as data_customer and data_customer_like_lv, write into the shared
 * customerList, and report to TaskCtrl, PlayerCtrl and WishCtrl or raise EventCenter events.
 * Wishes run in order: UpdateCustomerCis levels up and calls NewWishReward to queue a good_reward
 * task, StartWishCheck starts it, CompleteWish finishes it, and once every task is complete
 * PrayTaskCheck creates the pray wish that CompletePrayWish later completes.
 */
using System.Collections;
using System.Collections.Generic;
using GameNetCenter;
using GameMgr;
using GameMap;
using GameUI;
using LitJson;
using GameBase;
using GameNetCenter.LocalDataType;
using static GameBase.Common;
using GameBase.Type;
using MenuInfo = GameBase.Type.MenuInfo;

namespace Control
{
    public class CustomerCtrl : ControlBase<CustomerCtrl>
    {
        /// <summary>
        /// Shared state read and written by nearly every member. Only _getCustomerList creates it
        /// when null, so the other members need a loaded list and would throw
        /// NullReferenceException after ClearFuncRecordData until the next load.
        /// </summary>
        GameNetCenter.LocalDataType.CustomerList customerList;
        /// <summary>
        /// One {customerId, appear_rate} pair per data_customer row, rebuilt by InitWeightList on
        /// every load and read by RandomCustomer.
        /// </summary>
        List<int[]> weightList;

        public override void InitControl()
        {
            weightList = new List<int[]>();
            // The message payload is a JSON string that onGetCustomer parses into a new
            // CustomerList.
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_CUSTOMER, onGetCustomer);
        }

        public override void InitFuncRecordData()
        {
            // Takes the list object held by the server record data rather than a copy, so changes
            // made here are visible through that record data too.
            customerList = Server.GetIntance().GetUserRecordData().customerList;
            InitWeightList();
            // Notification comes last, so listeners see the list and weights already in place.
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {

        }
        public override void ClearFuncRecordData()
        {
            // Empties the list before dropping the reference, so the record-data object that
            // shares it is emptied as well; this needs a loaded list.
            customerList.list.Clear();
            customerList = null;
        }

        private void onGetCustomer(string data)
        {
            // Replaces the whole list, so references taken earlier from GetCustomerData keep
            // pointing at the old object.
            customerList = JsonMapper.ToObject<GameNetCenter.LocalDataType.CustomerList>(data);
            InitWeightList();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public int CustomerCount
        {
            get { return customerList.list.Count; }
        }

        /// <summary>
        /// Counts owned customers whose like level is at or above the threshold; with likes 1, 3
        /// and 5, a threshold of 3 gives 2.
        /// </summary>
        public int GetCustomerLikeCount(int like)
        {
            int total = 0;
            customerList.list.ForEach((data) =>
            {
                if (data.like >= like)
                {
                    total++;
                }
            });

            return total;
        }

        /// <summary>
        /// Counts owned customers whose pray wish task exists and is COMPLETE; a missing wishTask
        /// counts as not complete.
        /// </summary>
        public int GetWishPrayCompleteCount()
        {
            int total = 0;
            customerList.list.ForEach((data) =>
            {
                if (data.wishTask != null && data.wishTask.sta == GameTaskStatus.COMPLETE)
                {
                    total++;
                }
            });

            return total;
        }

        /// <summary>
        /// The only member that tolerates a null list: it creates an empty one, stores it and
        /// returns it, so later calls share that object.
        /// </summary>
        private GameNetCenter.LocalDataType.CustomerList _getCustomerList()
        {
            if (customerList == null)
            {
                customerList = new GameNetCenter.LocalDataType.CustomerList();
                customerList.list = new List<GameNetCenter.LocalDataType.CustomerData>();
            }

            return customerList;
        }

        public GameNetCenter.LocalDataType.CustomerList GetCustomerData()
        {
            return _getCustomerList();
        }

        /// <summary>
        /// Ids come out in the list's own order.
        /// </summary>
        public List<int> GetIdList()
        {
            List<int> l = new List<int>();
            customerList.list.ForEach((data) => {
                l.Add(data.id);
            });

            return l;
        }

        /// <summary>
        /// Builds one entry for every data_customer row, owned or not: state and customer_type come
        /// from config, and like plus bLock=1 only when the player owns the customer, else like 0
        /// and bLock 0.
        /// </summary>
        public List<CustomerShowData> GetShowList()
        {
            List<CustomerShowData> l = new List<CustomerShowData>();

            IDictionary dict = GetConfig("data_customer");
            foreach (DictionaryEntry entry in dict)
            {
                // The config dictionary is keyed by int ids, with each value a map of column name
                // to JsonData.
                int id = (int)entry.Key;
                var item = (Dictionary<string, JsonData>)entry.Value;
                CustomerShowData data = new CustomerShowData();
                data.customerId =id;
                data.state = (int)item["state"];
                data.lv = (int)item["customer_type"];
                GameNetCenter.LocalDataType.CustomerData d = GetCustomerInfo(id);
                if (d != null)
                {
                    data.like = d.like;
                    data.bLock = 1;
                }
                else
                {
                    data.like = 0;
                    data.bLock = 0;
                }
                l.Add(data);
            }

            return l;
        }

        /// <summary>
        /// Linear scan that returns the first matching entry, or null when the id is not owned;
        /// several callers dereference the result without a null check.
        /// </summary>
        public GameNetCenter.LocalDataType.CustomerData GetCustomerInfo(int id)
        {
            foreach(var item in customerList.list)
            {
                if (item.id == id)
                    return item;
            }

            return null;
        }

        public bool IsCustomer(int id)
        {
            foreach (var item in customerList.list)
            {
                if (item.id == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores ids that are already owned, so repeated calls add at most one entry.
        /// </summary>
        public void AddCustomer(int id)
        {
            for (int i = 0; i < customerList.list.Count; ++i)
            {
                if (customerList.list[i].id == id)
                {
                    return;
                }
            }
            GameNetCenter.LocalDataType.CustomerData d = RecordDataCtrl._newCustomer(id);
            // addTime is the time in milliseconds from TimeMgr; GetStrStat later subtracts it from
            // the current time to show how long the customer has been kept.
            d.addTime = TimeMgr.GetIntance().NowMilliseconds();
            customerList.list.Add(d);
            // Unlocks menus whose menu_open threshold the new customer's starting like already
            // meets.
            MenuOpenCheck(d);
            EventCenter.Send<int>(EventType.CUSTOMER_ADD, id);
            var customerdata = GameMgr.GameDataConfig.getConfigData("data_customer", id);
            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 1, "获得新的顾客:"+ColorText("blue", (string)customerdata["name"]), 0);

            // These updates run after the Add, so TaskCtrl receives the new count; owning 4
            // customers before the call reports 5.
            ControlBase<PlayerCtrl>.GetIntance().UpdateCustomerPupular();
            ControlBase<TaskCtrl>.GetIntance().CustomerTypeCountTaskUpdate(customerList.list.Count);
            ControlBase<TaskCtrl>.GetIntance().AddCustomer();
        }

        public List<AttrInfo> GetCustomerAttr(int customerId)
        {
            return null;
        }

        public void UpdateCustomerTask(int id, int task, int sta)
        {
        }

        /// <summary>
        /// Adds affection experience and, when it passes the per-level exp in
        /// data_customer_like_lv, raises like one or more levels. The outer loop only finds the
        /// matching customer and always ends with break, so at most one entry changes.
        /// </summary>
        public void UpdateCustomerCis(int id, int exp, int customerIndex = -1)
        {
            for (int i = 0; i < customerList.list.Count; ++i)
            {
                if (customerList.list[i].id == id)
                {
                    GameNetCenter.LocalDataType.CustomerData data = customerList.list[i];
                    // The row for the current like level holds exp, the amount needed to leave
                    // that level, and bmax, which marks the top level.
                    var item = GetConfigData("data_customer_like_lv", data.like);
                    data.aprovExp += exp;
                    
                    // At the top level the gained experience is thrown away and only
                    // StartWishCheck runs; this path sends no CUSTOMER_EXP_CHANGE event.
                    if ((int)item["bmax"] == 1)
                    {
                        data.aprovExp = 0;
                        StartWishCheck(data);
                        break;
                    }
                    int totalExp = (int)item["exp"];
                    // Example: like 1 with aprovExp 80 gains 200, making 280; level-1 exp 100
                    // gives like 2 with 180 left. If level-2 exp is 150, the loop gives like 3
                    // with 30 left, then stops when 30 is below the level-3 exp.
                    if (data.aprovExp >= totalExp)
                    {
                        data.like+=1;
                        data.aprovExp -= totalExp;
                        while (true)
                        {
                             item = GetConfigData("data_customer_like_lv", data.like);
                            totalExp = (int)item["exp"];
                            // The loop also stops on reaching a level whose bmax is non-zero, so
                            // it never climbs past the top row.
                            if ((int)item["bmax"] != 0 || data.aprovExp < totalExp)
                                break;
                            data.like += 1;
                            data.aprovExp -= totalExp;
                        }
                        // A zero exp at the reached level clears any leftover experience.
                        if(totalExp == 0)
                        {
                            data.aprovExp = 0;
                        }
                        // Queues at most one new good_reward wish for the new level; the return
                        // value is not used here.
                        NewWishReward(data);
                        MenuOpenCheck(customerList.list[i]);
                        // The same zero-exp test also triggers the TaskCtrl like update.
                        if (totalExp == 0)
                        {
                            data.aprovExp = 0;
                            ControlBase<TaskCtrl>.GetIntance().CustomerLikeUpdate();
                        }

                        var customerdata = GetConfigData("data_customer", id);
                        EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 1, ColorText("blue", (string)customerdata["name"]) + "好感度上升至" + ColorText("green", data.like.ToString()) + "级", 0);
                    }
                    // Runs whether or not a level was gained, so any queued NONE wish is started.
                    StartWishCheck(data);
                    EventCenter.Send<int>(EventType.CUSTOMER_EXP_CHANGE, id);
                    break;
                }
            }
        }

        /// <summary>
        /// Each menu_open entry is a [likeThreshold, menuId] pair. Every menu whose threshold the
        /// current like meets is appended to menuList unless it is already there, so calling this
        /// again adds no duplicates.
        /// </summary>
        public void MenuOpenCheck(GameNetCenter.LocalDataType.CustomerData data)
        {
            var t = GetConfigData("data_customer", data.id);
            JsonData level = t["menu_open"];
            bool flag = false;
            for (int i = 0; i < level.Count; ++i)
            {
                if (data.like >= (int)level[i][0])
                {
                    flag = false;
                    for (int j = 0; j < data.menuList.Count; ++j)
                    {
                        if (data.menuList[j] == (int)level[i][1])
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        data.menuList.Add((int)level[i][1]);
                    }
                }
            }
        }

        /// <summary>
        /// Each good_reward entry is a [likeThreshold, taskId] pair. The method returns true when a
        /// wish is still open or still to come, and adds at most one new NONE task per call.
        /// </summary>
        bool NewWishReward(GameNetCenter.LocalDataType.CustomerData data)
        {
            var t = GetConfigData("data_customer", data.id);
            JsonData level = t["good_reward"];
            bool flag = false;
            for(int i = 0; i < level.Count; ++i)
            {
                if(data.like >= (int)level[i][0])
                {
                    int id = (int)level[i][1];
                    flag = false;

                    // While scanning for the entry's task id, any task in the list that is not
                    // COMPLETE ends the method with true, so no new wish is queued while another
                    // is still open. This scan only runs inside an entry whose threshold is met.
                    for (int j = 0; j < data.taskList.Count; ++j)
                    {
                        if (data.taskList[j].taskId == id)
                        {
                            flag = true;
                        }

                        if(data.taskList[j].sta!=GameTaskStatus.COMPLETE)
                        {
                            return true;
                        }
                    }

                    // The first reached entry with no task yet in taskList is appended as NONE and
                    // the method stops, leaving later entries for later calls.
                    if (!flag)
                    {
                        TaskInfo task = new TaskInfo();
                        task.taskId = id;
                        task.sta = GameTaskStatus.NONE;
                        data.taskList.Add(task);
                        return true;
                    }
                }
            }

            // Fewer tasks than good_reward entries means more wishes remain at higher levels, so
            // the result is still true; false is only reached once taskList holds at least as many
            // entries as good_reward.
            if (data.taskList.Count < level.Count)
                return true;

            return false;
        }

        /// <summary>
        /// Moves only the first NONE task to PRO and stops; type 1 tasks are also registered with
        /// WishCtrl, and a positive talk_start opens that talk.
        /// </summary>
        void StartWishCheck(GameNetCenter.LocalDataType.CustomerData data)
        {
            for (int j = 0; j < data.taskList.Count; ++j)
            {
                if (data.taskList[j].sta == GameTaskStatus.NONE)
                {
                    data.taskList[j].sta = GameTaskStatus.PRO;
                    int taskId = data.taskList[j].taskId;
                    var taskItem = GetConfigData("data_wish_task", taskId);
                    if ((int)taskItem["type"] == 1)
                    {
                        WishCtrl.GetIntance().AddWishTask(taskId);
                    }
                    
                    if((int)taskItem["talk_start"]>0)
                    {
                        WishCtrl.GetIntance().OpenWishTalk(taskId, (int)taskItem["talk_start"]);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Needs an owned customer, since the GetCustomerInfo result is used without a null check.
        /// A wish that is already COMPLETE returns at once, so the reward is shown only once.
        /// </summary>
        public void CompleteWish(int customerId, int wishId)
        {
            var customerData = GetCustomerInfo(customerId);
            for (int j = 0; j < customerData.taskList.Count; ++j)
            {
                if (customerData.taskList[j].taskId == wishId)
                {
                    if (customerData.taskList[j].sta == GameTaskStatus.COMPLETE)
                        return;
                    customerData.taskList[j].sta = GameTaskStatus.COMPLETE;
                    WishCtrl.GetIntance().ShowWishReward(wishId);
                    break;
                }
            }

            // True from NewWishReward means a wish is still open or was just queued, so the pray
            // task check waits until every good_reward wish is done.
            if (NewWishReward(customerData))
                return;

            PrayTaskCheck(customerId);
        }

        /// <summary>
        /// If PrayTaskCheck never created a wishTask, one is built from the customer's config wish
        /// id and marked COMPLETE straight away. A task that is already complete returns early, so
        /// the reward and the TaskCtrl update happen once.
        /// </summary>
        public void CompletePrayWish(int customerId)
        {
            for (int i = 0; i < customerList.list.Count; ++i)
            {
                if (customerList.list[i].id == customerId)
                {
                    if (customerList.list[i].wishTask == null)
                    {
                        var t = GetConfigData("data_customer", customerList.list[i].id);
                        var task = new TaskInfo();
                        task.taskId = (int)t["wish"];
                        task.sta = GameTaskStatus.COMPLETE;
                        customerList.list[i].wishTask = task;
                    }
                    else
                    {
                        var task = customerList.list[i].wishTask;
                        if (task.sta == GameTaskStatus.COMPLETE)
                            return;
                        task.sta = GameTaskStatus.COMPLETE;
                    }
                    WishCtrl.GetIntance().ShowWishReward(customerList.list[i].wishTask.taskId);

                    ControlBase<TaskCtrl>.GetIntance().WishPrayCompleteUpdate();
                    break;
                }
            }
        }

        /// <summary>
        /// Needs every task in taskList to be COMPLETE; an empty list passes. It then sets a new
        /// NONE pray wish from the config wish id, replacing any existing wishTask, and opens
        /// UICustomer on page index 1 in MAIN mode.
        /// </summary>
        bool PrayTaskCheck(int customerId)
        {
            for (int i = 0; i < customerList.list.Count; ++i)
            {
                if (customerList.list[i].id == customerId)
                {
                    var t = GetConfigData("data_customer", customerList.list[i].id);
                    bool flag = true;
                    for(int j = 0; j < customerList.list[i].taskList.Count; ++j)
                    {
                        if (customerList.list[i].taskList[j].sta != GameTaskStatus.COMPLETE)
                        {
                            flag = false;
                            break;
                        }
                    }

                    if (!flag)
                        return false;

                    int id = (int)t["wish"];
                    var task = new TaskInfo();
                    task.taskId = id;
                    task.sta = GameTaskStatus.NONE;
                    customerList.list[i].wishTask = task;

                    var taskitem = GetConfigData("data_wish_task", id);
                    CustomerInfoData data = new CustomerInfoData();
                    data.customerId = customerId;
                    data.showType = DlgShowType.MAIN;
                    data.money = 0;
                    data.pageIndex = 1;
                    UIMgr.PopupUI("UICustomer", data);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The check is a strict less-than, so money exactly equal to the cost is enough. On
        /// success the cost is deducted, recorded as a TASK daily cost, all dialogs are closed and
        /// UIGame4 opens with the wish id.
        /// </summary>
        public bool StartPrayGame(int customerId)
        {
            var t = GetConfigData("data_customer", customerId);
            int id = (int)t["wish"];
            var taskitem = GetConfigData("data_wish_task", id);

            if (PlayerCtrl.GetIntance().GetMoney() < (int)taskitem["cost"])
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return false;
            }

            int costnum = (int)taskitem["cost"];
            PlayerCtrl.GetIntance().UseMoney(costnum, true);
            DailyDataCtrl.GetIntance().AddOtherCost(DailyOtherType.TASK, costnum);

            EventCenter.Send(EventType.CLOSE_ALL_DLG);         
            UIMgr.PopupUI("UIGame4", (int)t["wish"]);

            return true;
        }

        /// <summary>
        /// Returns the id of the first data_customer_like_lv row met with bmax 1, which depends on
        /// the dictionary's iteration order, or 0 when no row has it.
        /// </summary>
        public int GetMaxLike()
        {
            IDictionary dict = GetConfig("data_customer_like_lv");
            foreach (DictionaryEntry entry in dict)
            {
                int id = (int)entry.Key;
                var item = (Dictionary<string, JsonData>)entry.Value;
                if ((int)item["bmax"] == 1)
                    return id;
            }

            return 0;
        }

        public void UpdateCustomerGoodExp(int type,int exp)
        {
        }

        private void InitWeightList()
        {
            weightList.Clear();
            IDictionary dict = GameMgr.GameDataConfig.getConfig("data_customer");
            foreach (DictionaryEntry entry in dict)
            {
                int id = (int)entry.Key;
                var item = (Dictionary<string, JsonData>)entry.Value;

                weightList.Add(new int[2] { id, (int)item["appear_rate"]});
            }
        }

        /// <summary>
        /// RandomId returns an index into weightList, and slot 0 of that pair holds the customer
        /// id.
        /// </summary>
        public int RandomCustomer()
        {
            int index = GameBase.Common.RandomId(weightList);
            return weightList[index][0];
        }

        /// <summary>
        /// Sums initial_popularity for each owned customer and adds good_popularity once like
        /// reaches 100; two customers with 10 each, one at like 100 with good_popularity 5, give
        /// 25.
        /// </summary>
        public float GetPopular()
        {
            float total = 0f;
            foreach (GameNetCenter.LocalDataType.CustomerData c in customerList.list)
            {
                var item = GetConfigData("data_customer", c.id);
                total += (int)item["initial_popularity"];
                if (c.like >= 100)
                {
                    total += (int)item["good_popularity"];
                }
            }

            return total;
        }

        /// <summary>
        /// Appends the food index to the first matching customer's orderList; an id that is not
        /// owned is ignored.
        /// </summary>
        public void AddCustomerOrder(int customerId,int foodIndex)
        {
            foreach (GameNetCenter.LocalDataType.CustomerData c in customerList.list)
            {
                if(c.id == customerId)
                {
                    c.orderList.Add(foodIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// True when the clerk's data_clerk state equals the customer's data_customer state.
        /// </summary>
        public bool WithSameState(int clerkId,int customerId)
        {
            var clerkItem = GetConfigData("data_clerk", clerkId);
            var customerItem = GetConfigData("data_customer", customerId);
            return ((int)clerkItem["state"]) == ((int)customerItem["state"]);
        }

        /// <summary>
        /// Updates per-customer counts (tipTimes, tipTotal) and list-wide counts (totalIncome,
        /// tipCount), then passes the new tipCount to TaskCtrl; the customer must be owned.
        /// </summary>
        public void AddCustomerTips(int customerId,int tips)
        {
            var customerData = GetCustomerInfo(customerId);
            customerData.tipTimes += 1;
            customerData.tipTotal += tips;
            customerList.totalIncome += tips;
            customerList.tipCount++;
            ControlBase<TaskCtrl>.GetIntance().CustomerIncomeUpdate();
            ControlBase<TaskCtrl>.GetIntance().TipsCountUpdate(customerList.tipCount);
            ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.GET_TIPS_COUNT,0,1);

        }

        /// <summary>
        /// Spending goes into the customer's totalCoin and into the same list-wide totalIncome that
        /// tips use.
        /// </summary>
        public void CustomerOrderBuy(int customerId, int money)
        {
            var customerData = GetCustomerInfo(customerId);
            customerData.totalCoin += money;
            customerList.totalIncome += money;
            ControlBase<TaskCtrl>.GetIntance().CustomerIncomeUpdate();
        }

        public int GetCustomerTotalIncome()
        {
            return customerList.totalIncome;
        }

        /// <summary>
        /// goodMenuCount is a subset of totalMenu: both grow by menuCount, the first only when
        /// goodMenu is true.
        /// </summary>
        public void AddCustomerEatMenu(int customerId,int menuCount,bool goodMenu)
        {
            var customerData = GetCustomerInfo(customerId);
            customerData.totalMenu += menuCount;
            if(goodMenu)
            {
                customerData.goodMenuCount += menuCount;
            }
        }

        /// <summary>
        /// Appends a record of the story id with the caller's timestamp; nothing is deduplicated.
        /// </summary>
        public void AddStoryTalk(int customerId,int id,double now)
        {
            var customerData = GetCustomerInfo(customerId);
            var item = new CustomerStoryTalk();
            item.storyId = id;
            item.time = now;
            customerData.storyTalkList.Add(item);
        }

        /// <summary>
        /// Indexes 1 to 4 each build one colored stat line from the customer's counters, and any
        /// other index returns an empty string. Index 1 formats the milliseconds since addTime with
        /// FormatTime4.
        /// </summary>
        public string GetStrStat(int id, int index)
        {
            var customerData = GetCustomerInfo(id);
            string retStr = "";
            switch (index)
            {
                case 1:
                    var customer = GetConfigData("data_customer", id);
                    string name = ColorText("green",(string)customer["name"]);
                    string time = FormatTime4(TimeMgr.GetIntance().NowMilliseconds() - customerData.addTime);
                    retStr =  string.Format("这是{0}陪伴顾客成长的第{1}", name, ColorText("green",time));
                    break;
                case 2:
                    retStr = string.Format("在客栈共计吃了{0}道菜，其中有{1}道精品菜", ColorText("green",customerData.totalMenu.ToString()), ColorText("green", customerData.goodMenuCount.ToString()));
                    break;
                case 3:
                    retStr = string.Format("打赏了客栈{0}次小费，共计打赏{1}", ColorText("green", customerData.tipTimes.ToString()), ColorText("green", customerData.tipTotal.ToString()));
                    break;
                case 4:
                    retStr = string.Format("累计在客栈消费了{0}", ColorText("green", customerData.totalCoin.ToString()));
                    break;
            }

            return retStr;
        }

        /// <summary>
        /// Adds up a like value for each menu that has a menu_&lt;id&gt; column in the customer's
        /// data_customer_menu_like row, then scales the sum by difficulty and the global satisfied
        /// bonus.
        /// </summary>
        public float LikeCalculateNew(int customerId, List<MenuInfo> menuList)
        {
            int totalLikeValue = 0;
            var item = this.GetConfigData("data_customer_menu_like", customerId);
            foreach (MenuInfo m in menuList)
            {
                if (item.ContainsKey("menu_" + m.id))
                {
                    int baseLikeValue = (int)item["menu_" + m.id];
                    baseLikeValue += ControlBase<MenuCtrl>.GetIntance().GetMenuCustomerLikeValue(m.id);
                    int likeRate = ControlBase<MenuCtrl>.GetIntance().GetMenuCustomerLikeRate(m.id);
                    // likeRate is in units of 1/10000: a base of 60 with rate 2500 gives extra =
                    // floor(60 * 0.25) = 15.
                    int extra = UnityEngine.Mathf.FloorToInt(baseLikeValue *(float)(likeRate/10000.0f));

                    // The preferred-food bonus is added after extra is computed, so likeRate does
                    // not scale it: with a bonus of 20, the menu above adds 15 + 80 = 95.
                    if (m.orderType == 2)
                    {
                        baseLikeValue += GameBase.Common.GetGlobalValue("customer_pref_food");
                    }
                    totalLikeValue += (extra + baseLikeValue);
                }
            }

            var customerItem = GetConfigData("data_customer", customerId);
            float hardLv = GameBase.Common.GetGlobalValue("satisfied_hardlv");         
            float satisfiedPctRate = GameBase.Common.GetGlobalValue("satisfied")/100f;
            // Example: total 95, satisfied_hardlv 500 and lv_difficulty 2 give (10000 - 1000) /
            // 10000 = 0.9; satisfied 10 gives 1.1; the result is 95 * 0.9 * 1.1 = 94.05.
            return totalLikeValue*(10000-hardLv*(int)customerItem["lv_difficulty"])/10000f*(1+satisfiedPctRate);
        }

        /// <summary>
        /// totalPrice is the sum of every attribute value of every menu, multiplied by 0.1, by
        /// satisfied/100 and by the same difficulty factor; attributes adding to 200 with satisfied
        /// 10 and factor 0.9 give 200 * 0.1 * 0.1 * 0.9 = 1.8.
        /// </summary>
        public float LikeFriendCalculate(float glam, List<MenuInfo> menuList, int customerId)
        {
            float totalPrice = 0.0f;
            foreach (MenuInfo m in menuList)
            {
                float count = 0.0f;
                foreach(var kv in m.menuAttr)
                {
                    count += kv.Value;
                }
                totalPrice += count;
            }
            var customerItem = GetConfigData("data_customer", customerId);
            float hardLv = GameBase.Common.GetGlobalValue("satisfied_hardlv");
            float satisfiedPctRate = GameBase.Common.GetGlobalValue("satisfied") / 100f;
            return totalPrice * 0.1f * satisfiedPctRate*(10000 - hardLv * (int)customerItem["lv_difficulty"]) / 10000f;
        }

        /// <summary>
        /// Sums each menu's eat_time from data_menu, with a half-rate branch for base_type 2 while
        /// sameMaterialCount is positive, then divides by 1.1 + speed * 0.002.
        /// </summary>
        public double EatTimeCalculate(List<MenuInfo> menuList,float speed)
        {
            float totalTime = 0;
            int sameMaterialCount = 0;
            for (int i = 0; i < menuList.Count; i++)
            {
                var item = menuList[i];
                var itemConfig = GameDataConfig.getConfigData("data_menu", item.id);
                if ((int)itemConfig["base_type"] == 2 && sameMaterialCount > 0)
                {                 
                    totalTime += (long)itemConfig["eat_time"] * 0.5f;
                    sameMaterialCount++;
                }
                else
                {
                    totalTime += (long)itemConfig["eat_time"];
                }
            }

            // With speed 50 the divisor is 1.2, so a total of 120 becomes 100.
            return totalTime/(1 + (0.1f + speed * 0.002f));
        }

        /// <summary>
        /// Uses the same 1.1 + speed * 0.002 divisor as EatTimeCalculate: a food time of 33 at
        /// speed 0 gives 30.
        /// </summary>
        public float OrderTimeCalculate(double foodTime,float speed)
        {
           return (float)foodTime / (float)(1.1f + speed * 0.002f);
        }

        /// <summary>
        /// Sums cook_time with the same half-rate branch as EatTimeCalculate but applies no speed
        /// divisor.
        /// </summary>
        public float CookWaitTimeCalculate(List<MenuInfo> menuList)
        {
            float totalTime = 0.0f;
            int sameMaterialCount = 0;
            for (int i = 0; i < menuList.Count; i++)
            {
                var item = menuList[i];
                var itemConfig = GameDataConfig.getConfigData("data_menu", item.id);
                if ((int)itemConfig["base_type"] == 2 && sameMaterialCount > 0)
                {
                    totalTime += (long)itemConfig["cook_time"] * 0.5f;
                    sameMaterialCount++;
                }
                else
                {
                    totalTime += (long)itemConfig["cook_time"];
                }
            }

            return totalTime;
        }

        /// <summary>
        /// The score is the sum of every owned customer's like level.
        /// </summary>
        public int GetTotalScore()
        {
            int score = 0;
            foreach(var item in customerList.list)
            {
                score += item.like;
            }

            return score;
        }

        /// <summary>
        /// Despite the name, adds count to the stored total rather than replacing it.
        /// </summary>
        public void SetCustomerTotalCount(int count)
        {
            customerList.totalCount += count;
        }

        public int GetCustomerTotalCount()
        {
            return customerList.totalCount;
        }

        /// <summary>
        /// Returns 0 once the current time in milliseconds reaches targetEndTime, so an expired
        /// target reads as no target.
        /// </summary>
        public int GetTargetCustomerId()
        {
            if (TimeMgr.GetIntance().NowMilliseconds() >= customerList.targetEndTime)
                return 0;
            return customerList.targetCustomer;
        }

        public double GetTargetCustomerEndTime()
        {
            return customerList.targetEndTime;
        }

        /// <summary>
        /// Always returns true. The end time is now plus GameBase.Constant._monUnit * 3 * 1000
        /// milliseconds, and taretCustomerSetTimes is incremented before TaskCtrl receives it.
        /// </summary>
        public bool ResetTargetCustomer(int customerId)
        {
            double now = TimeMgr.GetIntance().NowMilliseconds();
            customerList.targetCustomer = customerId;
            customerList.targetEndTime = now + GameBase.Constant._monUnit * 3 * 1000;
            customerList.taretCustomerSetTimes += 1;
            EventCenter.Send(EventType.CUSTOMER_TARGET_CHANGE);
            ControlBase< TaskCtrl>.GetIntance().TargetCustomerSetTimes(customerList.taretCustomerSetTimes);
            ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.SET_TARGET_CUSTOMER,0,1);
            return  true;
        }

        /// <summary>
        /// Story ids follow customerId * 1000 + 11 for the first story and config next_id for later
        /// ones; customer 5 starts at 5011. storyData.sta 0 means the current story is open and 1
        /// means finished.
        /// </summary>
        public int GetCustomerStoryId(int customerId)
        {
            var customerData = GetCustomerInfo(customerId);
            if (customerData == null)
                return 0;

            if(customerData.storyData == null)
            {
                customerData.storyData = new CustomerStoryData();
                customerData.storyData.storyId = 0;
                customerData.storyData.sta = 0;
            }           
            
            if(customerData.storyData.storyId == 0) //第一个故事
            {
                int id = customerId * 1000 + 10 + 1;
                // A customer with no first story row keeps storyId 0, and this returns 0 each time
                // it is asked.
                if (GetConfigData("data_customer_story", id) == null)
                    return 0;
                customerData.storyData.storyId = id;
            } else if(customerData.storyData.sta == 1) //完成
            {
                var item = GetConfigData("data_customer_story", customerData.storyData.storyId);
                if ((int)item["next_id"] == 0)
                    return 0;
                customerData.storyData.storyId = (int)item["next_id"];
                customerData.storyData.sta = 0;
            }
            return customerData.storyData.storyId;
        }

        /// <summary>
        /// Marks the current story finished; storyData must already exist, which GetCustomerStoryId
        /// makes sure of.
        /// </summary>
        public void UpdateStory(int customerId)
        {
            var customerData = GetCustomerInfo(customerId);
            customerData.storyData.sta = 1;
        }

        /// <summary>
        /// contain is only set to 0 for an open story, so the caller's starting value passes
        /// through when the story is finished.
        /// </summary>
        private int GetCustomerCurStoryId(int customerId,ref int contain)
        {
            var customerData = GetCustomerInfo(customerId);
            if (customerData == null)
                return 0;
            if (customerData.storyData == null)
            {
                customerData.storyData = new CustomerStoryData();
                customerData.storyData.storyId = 0;
                customerData.storyData.sta = 0;
                return 0;
            }
            if (customerData.storyData.sta == 0)
            {
                contain = 0;
            }
            return customerData.storyData.storyId;
        }

        /// <summary>
        /// Walks the chain from the first story up to, but not including, the current id, adding
        /// the current id only when it is finished. For chain 5011, 5012, 5013 with 5013 current
        /// and open, the result is [5011, 5012]; once finished, 5013 is added too.
        /// </summary>
        public List<int> GetCustomerStoryList(int customerId)
        {
            List<int> ret = new List<int>();
            int containCur = 1;
            int id = GetCustomerCurStoryId(customerId, ref containCur);
            if (id == 0)
            {
                return ret;
            }

            int storyId = customerId * 1000 + 10 + 1;
            while (storyId != id)
            {
                ret.Add(storyId);
                var item = GetConfigData("data_customer_story", storyId);
                // A chain that ends before reaching the current id stops here instead of looping
                // forever.
                if ((int)item["next_id"] == 0)
                    break;
                storyId = (int)item["next_id"];

            }

            if (containCur == 1)
                ret.Add(id);
            return ret;
        }

        /// <summary>
        /// Returns the customer's own list rather than a copy, so callers that change it change the
        /// stored data; an unowned id gives null.
        /// </summary>
        public List<CustomerStoryTalk> GetStoryTalkList(int customerId)
        {
            var customerData = GetCustomerInfo(customerId);
            if (customerData == null)
                return null;
            return customerData.storyTalkList;
        }
    }
}
