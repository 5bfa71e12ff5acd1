/*
 * Coordinates save slots for the game controllers listed here. It registers how many load replies
 * each controller will report, fans load and clear calls out to all of them in a fixed order, and
 * tracks the slot in use. Loading works by counting: InitFuncRecordData resets the completion
 * counter and opens loadMsg, each controller reports through OnMsgBack, and when the count equals
 * msgCount (gathered through AddMsg) LOAD_MSG_BACK is sent once. Slot requests and saves go to the
 * server through NetMgr, and the SERVER_RECORD_SELECT reply sets recordIndex, which gates both
 * save methods. The static helpers build a new UserRecordObject from config tables.
 */
namespace Control

{

    using GameBase;

    using GameBase.Type;

    using GameMap;

    using GameMgr;

    using GameNetCenter;

    using GameNetCenter.LocalDataType;

    using LitJson;

    using System;

    using System.Collections.Generic;

    using System.Runtime.CompilerServices;



    internal class RecordDataCtrl : ControlBase<RecordDataCtrl>

    {

        /// <summary>
        /// The slot in use. -1 means none, and both save methods do nothing while it is negative.
        /// </summary>
        public int recordIndex;

        public string recordName;

        /// <summary>
        /// Open from InitFuncRecordData until the report that reaches msgCount. OnMsgBack ignores
        /// reports outside this window.
        /// </summary>
        private bool loadMsg;

        /// <summary>
        /// Total expected load replies. It is static and in this class it only grows through
        /// AddMsg, so repeated registrations add up.
        /// </summary>
        private static int msgCount;

        /// <summary>
        /// Replies received for the current load; reset at the start of each load.
        /// </summary>
        private static int completeCount;



        public static void AddMsg(int count)

        {

            msgCount += count;

        }



        public override void InitControl()

        {

            // Starts with no slot selected. The counts passed to InitMsgCount below sum to 20.
            this.recordIndex = -1;

            this.recordName = "";

            ControlBase<BagCtrl>.GetIntance().InitMsgCount(2);

            ControlBase<ClerkCtrl>.GetIntance().InitMsgCount(2);

            ControlBase<CustomerCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<DailyDataCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<MenuCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<PlayerCtrl>.GetIntance().InitMsgCount(2);

            ControlBase<TableCtrl>.GetIntance().InitMsgCount(2);

            ControlBase<MarketCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<HeroMarketCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<TravelCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<TaskCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<FuncCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<WishCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<ContestCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<LetterCtrl>.GetIntance().InitMsgCount(1);

            ControlBase<StressCtrl>.GetIntance().InitMsgCount(1);

            NetEventCenter.On<string>(MSG_PROTO.SERVER_RECORD_LIST, new EventCallBack<string>(this.onGetRecordList));

            NetEventCenter.On<string>(MSG_PROTO.SERVER_RECORD_SELECT, new EventCallBack<string>(this.onGetRecordSelect));

            NetEventCenter.On<string>(MSG_PROTO.SERVER_SAVE, new EventCallBack<string>(this.onSaveOk));

        }



        public override void InitFuncRecordData()

        {

            // The counter is reset and the window opened before any controller starts. PlayerCtrl
            // reports inside its own InitFuncRecordData, so reversing this order would lose those
            // reports or count them against the old load.
            completeCount = 0;

            this.loadMsg = true;

            ControlBase<PlayerCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<BagCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<ClerkCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<CustomerCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<DailyDataCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<MenuCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<TableCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<MarketCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<HeroMarketCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<TravelCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<TaskCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<WishCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<ContestCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<LetterCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<StressCtrl>.GetIntance().InitFuncRecordData();

            ControlBase<FuncCtrl>.GetIntance().InitFuncRecordData();

        }



        public override void SaveFuncRecordData()

        {

        }



        /// <summary>
        /// Counts load completions. With a total of 20, reports 1 to 19 only add to the count; the
        /// 20th sends LOAD_MSG_BACK and closes the window, and later reports are ignored. If fewer
        /// reports arrive than were registered, the event is never sent.
        /// </summary>
        public void OnMsgBack()

        {

            if (this.loadMsg)

            {

                completeCount++;

                if (completeCount == msgCount)

                {

                    EventCenter.Send(EventType.LOAD_MSG_BACK);

                    this.loadMsg = false;

                }

            }

        }



        /// <summary>
        /// The order is: close all views, tear down the map, clear every controller's data, then
        /// request a garbage collection.
        /// </summary>
        public void QuitGame()

        {

            EventCenter.Send(EventType.CLOSE_ALL_VIEW);

            MapMain.GetIntance().QuitMap();

            this.ClearFuncRecordData();

            GC.Collect();

        }



        public override void ClearFuncRecordData()

        {

            // Fans out in the same controller order as InitFuncRecordData.
            ControlBase<PlayerCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<BagCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<ClerkCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<CustomerCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<DailyDataCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<MenuCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<TableCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<MarketCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<HeroMarketCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<TravelCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<TaskCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<WishCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<ContestCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<LetterCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<StressCtrl>.GetIntance().ClearFuncRecordData();

            ControlBase<FuncCtrl>.GetIntance().ClearFuncRecordData();

        }



        public void CreateNewEmptyRecord()

        {

            // Requests slot 7 with type 2 and a fixed name. recordIndex changes only when the
            // reply arrives.
            this.toSelectRecord(7, "新存档", 2);

        }



        /// <summary>
        /// True for slot 7, the one CreateNewEmptyRecord requests, and slot 1, the one toSaveDaily
        /// writes to.
        /// </summary>
        public bool isEmpty() =>

            ((this.recordIndex == 7) || (this.recordIndex == 1));



        public void toGetRecordList()

        {

            // Sends an empty payload; the reply is forwarded unchanged as RECORD_LIST.
            NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_RECORD_LIST, "");

        }



        /// <summary>
        /// Only sends the request. onGetRecordSelect sets recordIndex and recordName from the
        /// reply.
        /// </summary>
        public void toSelectRecord(int index, string name, int type)

        {

            MSG_SELECT_RECORD msg_select_record = new MSG_SELECT_RECORD();

            msg_select_record.index = index;

            msg_select_record.name = name;

            msg_select_record.type = type;

            string jsonData = JsonMapper.ToJson(msg_select_record);

            NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_RECORD_SELECT, jsonData);

        }



        public void toSaveRecord(int index)

        {

            // Nothing is saved until a slot is active. recordIndex then moves to the target slot
            // before sending, so later saves use it. The name comes from PlayerCtrl, whose base
            // record must be loaded.
            if (this.recordIndex >= 0)

            {

                this.SaveFuncRecordData();

                this.recordIndex = index;

                MSG_SAVE_RECORD msg_save_record = new MSG_SAVE_RECORD();

                msg_save_record.index = index;

                msg_save_record.name = ControlBase<PlayerCtrl>.GetIntance().GetPlayerName();

                string jsonData = JsonMapper.ToJson(msg_save_record);

                NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_SAVE, jsonData);

            }

        }



        public void toSaveDaily()

        {

            // Writes to slot 1 without changing recordIndex. It logs the elapsed milliseconds
            // twice: once after SaveFuncRecordData and once after the message is sent.
            if (this.recordIndex >= 0)

            {

                DateTime now = DateTime.Now;

                this.SaveFuncRecordData();

                LogMgr.Log((DateTime.Now - now).TotalMilliseconds);

                MSG_SAVE_RECORD msg_save_record = new MSG_SAVE_RECORD();

                msg_save_record.index = 1;

                msg_save_record.name = ControlBase<PlayerCtrl>.GetIntance().GetPlayerName();

                string jsonData = JsonMapper.ToJson(msg_save_record);

                NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_SAVE, jsonData);

                LogMgr.Log((DateTime.Now - now).TotalMilliseconds);

            }

        }



        public int GetCurRecordIndex() =>

            this.recordIndex;



        public void SetCurRecordIndex(int index)

        {

            // No range check. Setting -1 disables both save methods.
            this.recordIndex = index;

        }



        public void autoSave()

        {

        }



        private void onGetRecordList(string data)

        {

            // The raw JSON is forwarded for the UI to parse.
            EventCenter.Send<string>(EventType.RECORD_LIST, data);

        }



        private void onGetRecordSelect(string data)

        {

            MSG_SELECT_RECORD msg_select_record = JsonMapper.ToObject<MSG_SELECT_RECORD>(data);

            // Reply types 1 and 2 adopt the slot and its name. Any other type resets the slot to
            // -1, which stops saves. RECORD_SELECT is sent with the raw data in every case.
            if ((msg_select_record.type == 1) || (msg_select_record.type == 2))

            {

                this.recordIndex = msg_select_record.index;

                this.recordName = msg_select_record.name;

            }

            else

            {

                this.recordIndex = -1;

            }

            EventCenter.Send<string>(EventType.RECORD_SELECT, data);

        }



        private void onSaveOk(string data)

        {

        }



        /// <summary>
        /// Builds a new record. The given name and completeCount go into the base info, then each
        /// list is seeded from config. The list objects come from UserRecordObject and must exist
        /// before the helpers add to them.
        /// </summary>
        public static UserRecordObject NewRecord(string name, int completeCount)

        {

            UserRecordObject record = new UserRecordObject();

            record.baseInfo = _NewBaseInfo(name);

            record.baseInfo.completeCount = completeCount;

            _initBag(record.bagList);

            _initCollectList(record.collectList);

            _initTableBagList(record.tableBagList);

            _initTableList(record.tableList);

            _initMenuList(record.menuList);

            _initClerkList(record.clerkList);

            _initCustomerList(record.customerList);

            record.travelData = _newTravelData();

            record.gameSet = _newGameSetting();

            record.gameBuff = new BuffBase();

            return record;

        }



        private static BaseUserInfo _NewBaseInfo(string name)

        {

            BaseUserInfo info = new BaseUserInfo();

            info.createTime = Common.GetNowSeconds();

            info.recordName = name;

            // A new record starts at level 1 with a fixed starting cion and no gold. The name goes
            // into recordName, not playerName.
            info.gameLv = 1;

            info.cion = 0x4b0;

            info.gold = 0;

            info.recordTime = new LocalTimeData();

            info.populrInfo = new PupularData();

            return info;

        }



        private static void _initBag(BagList list)

        {

            // Every row's item_list is read, and the first two values of each entry build a
            // BagItemData. Rows add up, so an id listed in two rows gives two bag entries.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GameDataConfig.getConfig("data_item_init"))

            {

                JsonData data = pair.Value["item_list"];

                for (int i = 0; i < data.Count; i++)

                {

                    list.list.Add(new BagItemData((int) data[i][0], (int) data[i][1]));

                }

            }

        }



        private static void _initTableBagList(TableBagList list)

        {

            // A new record gets this one table item with count 2.
            TableItemData item = new TableItemData(111);

            item.count = 2;

            list.list.Add(item);

        }



        private static void _initCollectList(CollectList list)

        {

        }



        private static void _initTableList(TableList list)

        {

            // Only entries whose open_lv is 1 get a table in a new record.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GameDataConfig.getConfig("data_map_res"))

            {

                Dictionary<string, JsonData> dictionary = pair.Value;

                if ((int) dictionary["open_lv"] == 1)

                {

                    list.list.Add(_newTable((int) dictionary["id"]));

                }

            }

        }



        /// <summary>
        /// A new table takes res_id from the row's init_id, starts with empty lists and has zero
        /// cost.
        /// </summary>
        public static TableData _newTable(int id)

        {

            TableData table = new TableData();

            table.id = id;

            table.attrList = new List<AttrInfo>();

            table.attrListAdd = new List<AttrInfo>();

            table.itemUseList = new List<ItemInfo>();

            Dictionary<string, JsonData> configData = GameDataConfig.getConfigData("data_map_res", id);

            table.res_id = (int) configData["init_id"];

            table.cost = 0;

            return table;

        }



        private static void _initClerkList(ClerkList list)

        {

            // Only data_clerk rows marked if_initial are used. Each gets a clerk and a handbook;
            // posts other than chef, waiter and purchase join the list without a post slot.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GameDataConfig.getConfig("data_clerk"))

            {

                Dictionary<string, JsonData> dictionary = pair.Value;

                if ((int) dictionary["if_initial"] == 1)

                {

                    ClerkData data = _NewClerk((int) dictionary["id"], 0.0);

                    // Starting clerks are put to work in the next slot of their post, overriding
                    // the FREE status that _NewClerk sets.
                    data.sta = ClerkWorkStatus.ON_WORK;

                    List<TypePosInfo> slots = data.post == ClerkPostType.CHEF ? list.chefPostList : data.post == ClerkPostType.WAITER ? list.waiterPostList : data.post == ClerkPostType.PURCHASE ? list.purchasePostList : null;

                    // The object initializer runs before Add, so pos is the count before this
                    // clerk. Two initial chefs get positions 1 and 2, in config order.
                    slots?.Add(new TypePosInfo { id = data.id, pos = slots.Count + 1 });

                    list.list.Add(data);

                    list.handbookList.Add(_NewHandbook(data.id, 0.0));

                }

            }

        }



        public static ClerkData _NewClerk(int id, double time)

        {

            // The clerk takes its level, post and name from config, starts at post level 1 with
            // power from ClerkCtrl.GetMaxPower, and is FREE.
            Dictionary<string, JsonData> configData = GameDataConfig.getConfigData("data_clerk", id);

            ClerkData clerk = new ClerkData();

            clerk.id = id;

            clerk.lv = (int) configData["default_lv"];

            clerk.postLv = 1;

            clerk.post = (ClerkPostType) ((int) configData["default_post"]);

            clerk.exp = 0;

            clerk.salary = 0;

            clerk.addSalary = 0;

            clerk.name = (string) configData["name"];

            clerk.menuId = 0;

            clerk.lastAddSalaryTime = 0.0;

            clerk.onWorkTime = 0.0;

            clerk.lastFreeTime = 0.0;

            clerk.workDownMood = false;

            clerk.power = ControlBase<ClerkCtrl>.GetIntance().GetMaxPower(id);

            clerk.mood = 0;

            clerk.moodType = 2;

            clerk.sta = ClerkWorkStatus.FREE;

            clerk.attrList = new List<AttrInfo>();

            clerk.attrListAdd = new List<AttrInfo>();

            clerk.newSkill = new List<ClerkSkillInfo>();

            return clerk;

        }



        public static ClerkHandbookData _NewHandbook(int id, double time)

        {

            ClerkHandbookData handbook = new ClerkHandbookData();

            handbook.id = id;

            // A new handbook has status 1 and every counter at zero.
            handbook.sta = 1;

            handbook.dic = new Dictionary<string, string>();

            handbook.cookCount = 0;

            handbook.cookGoodType = 0;

            handbook.customerCount = 0;

            handbook.totalCost = 0;

            handbook.purchaseCount = 0;

            handbook.totalSave = 0;

            handbook.travelCount = 0;

            handbook.totalSalary = 0;

            return handbook;

        }



        private static List<ClerkPostLv> CreatePostInfoList(double time)

        {

            // Builds one level-1 ClerkPostLv per data_clerk_type row, with upTime set to the given
            // time.
            Dictionary<int, Dictionary<string, JsonData>> config = GameDataConfig.getConfig("data_clerk_type");

            List<ClerkPostLv> list = new List<ClerkPostLv>();

            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in config)

            {

                Dictionary<string, JsonData> dictionary = pair.Value;

                ClerkPostLv item = new ClerkPostLv();

                item.lv = 1;

                item.postType = (int) dictionary["id"];

                item.exp = 0;

                item.sta = 1;

                item.upTime = time;

                item.downMood = false;

                list.Add(item);

            }

            return list;

        }



        private static void _initCustomerList(CustomerList list)

        {

            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GameDataConfig.getConfig("data_customer"))

            {

                Dictionary<string, JsonData> dictionary = pair.Value;

                // Only rows marked if_initial become customers, each with addTime 0.
                if ((int) dictionary["if_initial"] == 1)

                {

                    CustomerData data = _newCustomer((int) dictionary["id"]);

                    data.addTime = 0.0;

                    list.list.Add(data);

                }

            }

        }



        public static CustomerData _newCustomer(int id)

        {

            CustomerData cData = new CustomerData();

            cData.like = 1;

            cData.aprovExp = 0;

            cData.id = id;

            cData.menuList = new List<int>();

            cData.taskList = new List<TaskInfo>();

            cData.orderList = new List<int>();

            cData.menuList = new List<int>();

            // Each list is created before this call, because CustomerCtrl.MenuOpenCheck receives
            // the new customer, so CustomerCtrl must be usable while a record is built.
            ControlBase<CustomerCtrl>.GetIntance().MenuOpenCheck(cData);

            return cData;

        }



        private static void _initMenuList(MenuList list)

        {

            foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in GameDataConfig.getConfig("data_menu"))

            {

                Dictionary<string, JsonData> dictionary = pair.Value;

                if ((int) dictionary["if_initial"] == 1)

                {

                    list.list.Add(_newMenu((int) dictionary["id"]));

                }

            }

            // mainList is replaced with an empty list after the menus are added.
            list.mainList = new List<TypePosInfo>();

        }



        public static MenuData _newMenu(int menuId)

        {

            MenuData item = new MenuData();

            item.id = menuId;

            item.price = 0;

            item.attrList = new List<AttrInfo>();

            item.lv = 1;

            item.exp = 0;

            item.featuresList = new List<MenuFeaturesInfo>();

            item.type = 0;

            item.chefId = 0;

            // MenuCtrl fills the features first and then the price, so MenuCtrl must be available
            // when records are created.
            ControlBase<MenuCtrl>.GetIntance().UpdateMenuFeatures(item, false);

            ControlBase<MenuCtrl>.GetIntance().UpdatePrice(item);

            return item;

        }



        public static TravelData _newTravelData()

        {

            TravelData travel = new TravelData();

            travel.sta = TravelStatus.NONE;

            travel.startTime = 0.0;

            // Three empty team entries are added up front, one for each travel slot, with status
            // NONE and zero budget.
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

            return travel;

        }



        public static GameSetting _newGameSetting()

        {

            GameSetting setting = new GameSetting();

            // Defaults: speed 1, both sounds on, volume 0.3.
            setting.speedType = 1;

            setting.bgSound = true;

            setting.effSound = true;

            setting.soundValue = 0.3f;

            return setting;

        }

    }

}
