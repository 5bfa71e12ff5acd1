/*
 * Defines the save-game data model that protobuf-net serializes. UserRecordObject is the root of
 * one run's save: it holds a BaseUserInfo header and one container per game area (bag, tables,
 * customers, clerks, daily income, menu, market), and each container wraps lists of small entry
 * classes. The ProtoMember number identifies a field in the saved bytes, not its place in the
 * source, so a number must never be changed or reused for a member of another type. Field
 * initializers give new objects non-null collections and starting values. PupularData.sum and the
 * entry constructors are the only logic here.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace GameNetCenter.LocalDataType
{
    /// <summary>
    /// Summary of a finished run. Apart from otherRecord, every field is a plain value, so a new
    /// instance holds zeros and a null name until it is filled in.
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ClearRecord
    {
        /// <summary>
        /// Time values in this model are stored as double, like createTime and the tick fields in
        /// LocalTimeData.
        /// </summary>
        [ProtoMember(1)] public double recordCreateTime;   //存档时间
        [ProtoMember(2)] public int selectResult;          //选择结果
        [ProtoMember(3)] public int completeCount;         //当前完成次数
        [ProtoMember(4)] public int rank;                  //星级 
        [ProtoMember(5)] public int score;                 //年度得分
        [ProtoMember(6)] public double time;               //毕业时间
        [ProtoMember(7)] public string name;               //店名
        [ProtoMember(8)] public int money;                 //资产
        [ProtoMember(9)] public int maxMoney;              //最大资产
        [ProtoMember(10)] public int bestClerkId;          //毕业功臣
        [ProtoMember(11)] public int bestTeam;             //最佳团队
        [ProtoMember(12)] public int popular;              //人气值
        [ProtoMember(13)] public int customerCount;        //总共服务过的客人个数
        [ProtoMember(14)] public int wealthRank;           //财富榜排名值
        [ProtoMember(15)] public int tableScore;           //餐桌得分值
        [ProtoMember(16)] public int clerkStarCount;       //成员星级计数
        [ProtoMember(17)] public int menuStarCount;        //菜品星级计数
        [ProtoMember(18)] public int menuCount;            //掌握菜品个数
        [ProtoMember(19)] public int clerkTotalCount;      //年度成员总数
        [ProtoMember(20)] public int teamBuffCount;        //team Buff个数
        [ProtoMember(21)] public int warCount;             //年度称号总数
        /// <summary>
        /// Holds string key/value pairs for results that have no tag of their own. The initializer
        /// lets code add entries to a new record without a null check.
        /// </summary>
        [ProtoMember(22)] public Dictionary<string, string> otherRecord = new Dictionary<string, string>();

    }

    /// <summary>
    /// 一局记录
    /// </summary>
    [ProtoContract, System.Serializable]
    public class UserRecordObject
    {
        /// <summary>
        /// record and baseInfo have no initializer, so they are null on a new UserRecordObject
        /// until code assigns them or a load fills them in.
        /// </summary>
        [ProtoMember(1)] public Record record;                                             // 基础属性
        [ProtoMember(2)] public BaseUserInfo baseInfo;                                     // 存档基础显示数据
        /// <summary>
        /// 留作特殊需求
        /// </summary>
        [ProtoMember(3)] public Dictionary<string, string> layer = new Dictionary<string, string>();                      

        /// <summary>
        /// dataDic and layer have the same string-to-string shape but different tags (4 and 3).
        /// Values written under one key set are not visible through the other.
        /// </summary>
        [ProtoMember(4)] public Dictionary<string, string> dataDic = new Dictionary<string, string>();      //用于存储其他不固定数据

        /// <summary>
        /// Each container from here down to heroMarket is built eagerly. A new save therefore
        /// always has empty bag, collect, table, customer, clerk, income, menu and market lists
        /// instead of nulls.
        /// </summary>
        [ProtoMember(5)] public BagList bagList = new BagList();                          //食物存货数据表
        [ProtoMember(6)] public CollectList collectList = new CollectList();  //食物收藏表

        /// <summary>
        /// The table data is split in two. tableBagList counts owned table parts by id, while
        /// tableList holds full TableData for parts in use, with their attributes and buffs.
        /// </summary>
        [ProtoMember(7)] public TableBagList tableBagList = new TableBagList();           //餐桌存货列表
        [ProtoMember(8)] public TableList tableList = new TableList();                    //餐桌使用列表

        [ProtoMember(9)] public CustomerList customerList = new CustomerList();           //客人信息列表

        [ProtoMember(10)] public ClerkList clerkList = new ClerkList();                    //员工信息列表

        [ProtoMember(11)] public DailyIncomeList dailyList = new DailyIncomeList();       //每日收入列表

        [ProtoMember(12)] public MenuList menuList = new MenuList();                       //菜单列表

        /// <summary>
        /// marketList and heroMarket both start as new objects. Their types are not defined in this
        /// file.
        /// </summary>
        [ProtoMember(13)] public MarketListData marketList = new MarketListData();        //商品列表
        [ProtoMember(14)] public HeroMarketListData heroMarket = new HeroMarketListData();  //英雄限时物品信息
       

        /// <summary>
        /// Tag 22 is declared here, ahead of tag 15. Only the number matters to the serializer.
        /// optMgr has no initializer and starts null.
        /// </summary>
        [ProtoMember(22)] public GameMap.MapOptManager optMgr;
        /// <summary>
        /// travelData, gameBuff and gameSet start null, unlike the other Control containers below,
        /// which are created with the record. Code reading them must handle the null case.
        /// </summary>
        [ProtoMember(15)] public Control.TravelData travelData;
        [ProtoMember(16)] public Control.TaskListData taskList = new Control.TaskListData();
        [ProtoMember(17)] public Control.FuncDataList funcList = new Control.FuncDataList();
        [ProtoMember(18)] public Control.WishListData wishList = new Control.WishListData();
        [ProtoMember(19)] public Control.ContestDataList contestList = new Control.ContestDataList();
        [ProtoMember(20)] public Control.LetterListData letterList = new Control.LetterListData();
        [ProtoMember(21)] public Control.StressDataList stressList = new Control.StressDataList();
        [ProtoMember(23)] public GameBase.BuffBase gameBuff;
        /// <summary>
        /// Tags 1 through 24 are all used by UserRecordObject. A new member needs the next free
        /// number, 25.
        /// </summary>
        [ProtoMember(24)] public GameSetting gameSet;
    }

    /// <summary>
    /// 第一层存档到云端的数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class BaseUserInfo
    {
        /// <summary>
        /// The header is kept separate from the bulky per-area lists in UserRecordObject, which
        /// holds it as baseInfo.
        /// </summary>
        [ProtoMember(1)] public double createTime = 0;                       //存档创建时间
        [ProtoMember(2)] public int completeCount = 0;                       //已完成的通关次数
        /// <summary>
        /// A new header starts at level 1, not 0. Code that compares or indexes by level sees 1
        /// first.
        /// </summary>
        [ProtoMember(3)] public int gameLv = 1;                              //游戏等级
        [ProtoMember(4)] public int lvSta = 0;                               //洛阳纸贵状态
        [ProtoMember(5)] public double lvUpEndTime;                          //升级的规划时间，
        [ProtoMember(6)] public string recordName = "";                      //存档名称
        /// <summary>
        /// cion starts at 1000 and gold at 0. maxCion starts at 0 and is not tied to cion here, so
        /// any code that tracks a maximum must update it itself.
        /// </summary>
        [ProtoMember(7)] public int cion = 1000;                             //金币
        [ProtoMember(8)] public int maxCion = 0;                             //金币
        [ProtoMember(9)] public int gold = 0;                                //钻石
        /// <summary>
        /// recordTime has no initializer and is null on a new header. populrInfo, by contrast, is
        /// created immediately.
        /// </summary>
        [ProtoMember(10)] public LocalTimeData recordTime;                   //时间信息
        [ProtoMember(11)] public PupularData populrInfo = new PupularData(); //人气信息
        /// <summary>
        /// recordName and playerName start as empty strings rather than null.
        /// </summary>
        [ProtoMember(12)] public string playerName = "";                     //玩家个人名字
    }

    /// <summary>
    /// 人气信息
    /// </summary>
    [ProtoContract, System.Serializable]
    public class PupularData
    {
        /// <summary>
        /// likeBuff is stored alongside the popularity parts but is not one of the terms that sum()
        /// adds up.
        /// </summary>
        [ProtoMember(1)] public int likeBuff;                //喜爱度信息
        [ProtoMember(2)] public int popular;                 //人气值
        /// <summary>
        /// The five fields from basePopular through tablePopular are the parts that sum() totals
        /// into popular.
        /// </summary>
        [ProtoMember(3)] public int basePopular;             //默认人气值
        [ProtoMember(4)] public int menuPopular;             //菜品带来的人气值
        [ProtoMember(5)] public int customerPopular;         //客人带来的人气值
        [ProtoMember(6)] public int clerkPopular;            //员工带来的人气值
        [ProtoMember(7)] public int tablePopular;            //餐桌带来的人气值
        /// <summary>
        /// Recomputes the stored total from its parts. The parts and the total are all serialized,
        /// and nothing else in this file refreshes popular, so sum must be called after any part
        /// changes or the saved total goes stale.
        /// </summary>
        public void sum()
        {
            // Plain int addition, which overwrites any earlier value. For example, base 10, menu
            // 5, customer 3, clerk 2 and table 0 give popular = 20, and likeBuff has no effect on
            // the result.
            popular = basePopular + menuPopular + customerPopular + clerkPopular + tablePopular;
        }
        
    }

    /// <summary>
    /// 时间数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class LocalTimeData
    {
        /// <summary>
        /// dTick and proDTick both start at 7000 time units, which is 1000 times the 7 units tick
        /// starts with. The factor GameBase.Constant.TimeUnity is read each time an instance is
        /// constructed.
        /// </summary>
        [ProtoMember(1)] public double dTick = 7000 * GameBase.Constant.TimeUnity;          //现实时间，当前时间距离 1.1.1 7.00.00 的游戏计算 tick 数
        /// <summary>
        /// proDTick holds the previous reading of dTick. A new record sets the two equal, so the
        /// first difference computed between them is zero.
        /// </summary>
        [ProtoMember(2)] public double proDTick = 7000 * GameBase.Constant.TimeUnity;       //现实时间，上次时间距离 1.1.1 7.00.00 的游戏计算 tick 数
        /// <summary>
        /// A new record starts with tick at 7 time units, hour at 7, and day, mon, year and season
        /// at 1.
        /// </summary>
        [ProtoMember(3)] public double tick = 7 * GameBase.Constant.TimeUnity;              //游戏的计算 tick 数 (记录游戏推进 tick 量)
        [ProtoMember(4)] public int hour = 7;                                               //记录当前的游戏时间，小时值
        [ProtoMember(5)] public int day = 1;                                                //天
        [ProtoMember(6)] public int year = 1;                                               //年
        [ProtoMember(7)] public int mon = 1;                                                //月
        [ProtoMember(8)] public int season = 1;                                             //季
        /// <summary>
        /// timeStamp and realTime default to 0 until code sets them.
        /// </summary>
        [ProtoMember(9)] public double timeStamp;                                           //玩家选择的时间戳
        [ProtoMember(10)] public double realTime = 0;                                       //当前记录时间

    }

    /// <summary>
    /// 餐桌部件列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TableList
    {
        /// <summary>
        /// An ordered list of the table parts in use. An empty list means nothing is placed.
        /// </summary>
        [ProtoMember(1)] public List<TableData> list = new List<TableData>();
    }

    /// <summary>
    /// 单个家具数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TableData
    {
        [ProtoMember(1)] public int id;                                                 // 餐桌的ID
        [ProtoMember(2)] public int res_id;                                             // 餐桌资源ID
        [ProtoMember(3)] public int cost;                                               // 维护费用
        /// <summary>
        /// seat_price is per seat, so a table's earnings depend on how many seats it has as well as
        /// on this value.
        /// </summary>
        [ProtoMember(4)] public int seat_price;                                         // 每个座位每统计周期单位货币
        [ProtoMember(5)] public int popular;                                            // 人气值
        /// <summary>
        /// attrList and attrListAdd share the AttrInfo type but are stored under separate tags.
        /// Bonuses placed in attrListAdd are kept apart from the values in attrList.
        /// </summary>
        [ProtoMember(6)] public List<AttrInfo> attrList = new List<AttrInfo>();         // 部件属性
        [ProtoMember(7)] public List<AttrInfo> attrListAdd = new List<AttrInfo>();      // 部件属性加成
        [ProtoMember(8)] public List<ItemInfo> itemUseList = new List<ItemInfo>();      // 部件食材属性
        [ProtoMember(9)] public List<BuffInfo> buffList = new List<BuffInfo>();         // 部件Buff属性
        /// <summary>
        /// orderList is created empty, like the other lists of a new TableData, so readers can
        /// iterate it without a null check.
        /// </summary>
        [ProtoMember(10)] public List<int> orderList = new List<int>();                 // 指定放置位置
    }

    /// <summary>
    /// 餐桌部件存货
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TableBagList
    {
        /// <summary>
        /// Owned table parts, one TableItemData per id with a count. Nothing here stops the same id
        /// from appearing twice.
        /// </summary>
        [ProtoMember(1)] public List<TableItemData> list = new List<TableItemData>();
    }

    /// <summary>
    /// 餐桌单条存货数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TableItemData
    {
        /// <summary>
        /// The serializer creates instances with the parameterless constructor. Declaring the id
        /// constructor removes C#'s implicit parameterless one, so the empty constructor below is
        /// required.
        /// </summary>
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int count;
        public TableItemData()
        {

        }

        /// <summary>
        /// Builds an entry for a newly acquired part, starting its count at 1 rather than 0. For
        /// example, new TableItemData(5) gives id 5 and count 1.
        /// </summary>
        public TableItemData(int id)
        {
            this.id = id;
            count = 1;
        }
    }

    /// <summary>
    /// 员工数据列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ClerkList
    {
        /// <summary>
        /// Tags 8 and 10 are declared ahead of tag 1. Across ClerkList the tags 1 to 10 are all
        /// used once.
        /// </summary>
        [ProtoMember(8)] public int purchaseCount = 0;
        [ProtoMember(10)] public int purchaseSelfCount = 0; 
        [ProtoMember(1)] public List<ClerkData> list = new List<ClerkData>();              //员工数据列表
        [ProtoMember(2)] public List<int> teamBuffList = new List<int>();                   //团队加成信息
        /// <summary>
        /// The three post lists use the same TypePosInfo id/pos pair, one list per post type, as
        /// the field comments name them.
        /// </summary>
        [ProtoMember(3)] public List<TypePosInfo> chefPostList = new List<TypePosInfo>();  //后厨岗职
        [ProtoMember(4)] public List<TypePosInfo> waiterPostList = new List<TypePosInfo>(); //前厅岗职
        [ProtoMember(5)] public List<TypePosInfo> purchasePostList = new List<TypePosInfo>(); //采购岗职

        /// <summary>
        /// purchaseList and purchaseItemList are separate tags with different entry types,
        /// PurchaseData and PurchaseItemData.
        /// </summary>
        [ProtoMember(6)] public List<PurchaseData> purchaseList = new List<PurchaseData>();    //采购列表
        [ProtoMember(7)] public List<PurchaseItemData> purchaseItemList = new List<PurchaseItemData>();    //采购未购入列表

        /// <summary>
        /// handbookList holds one ClerkHandbookData per clerk id, with per-clerk running totals.
        /// </summary>
        [ProtoMember(9)] public List<ClerkHandbookData> handbookList = new List<ClerkHandbookData>();       //员工工作进度表
    }

    /// <summary>
    /// 单个员工数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ClerkData
    {
        [ProtoMember(1)] public int id;                                                 //id
        /// <summary>
        /// post and sta are enum types declared elsewhere. Renumbering their members would change
        /// how existing saves read back.
        /// </summary>
        [ProtoMember(2)] public GameBase.Type.ClerkPostType post;                       //岗位
        /// <summary>
        /// Both lv and postLv start at 1 for a new clerk, while exp and the other counters start at
        /// 0.
        /// </summary>
        [ProtoMember(3)] public int lv = 1;                                             //等级
        [ProtoMember(4)] public int exp;                                                //经验
        [ProtoMember(5)] public int postLv = 1;                                         //岗位等级
        /// <summary>
        /// Auto-properties tagged with ProtoMember are serialized the same way as fields, so the
        /// mix of properties and fields in this class does not change what is saved.
        /// </summary>
        [ProtoMember(6)] public bool lockLv { get; set; }                               //锁定等级
        [ProtoMember(7)] public int addSalary;                                          //平均每天涨薪
        [ProtoMember(8)] public int salary;                                             //工资
        [ProtoMember(9)] public string name;                                            //名称
        [ProtoMember(10)] public int menuId = 0;                                        //员工特殊菜品

        [ProtoMember(11)] public int mood { get; set; }                                 //当前心情值
        [ProtoMember(12)] public int moodType { get; set; }                             //当前心情类型
        /// <summary>
        /// angryTime, onWorkTime, lastFreeTime and lastAddSalaryTime are doubles, matching the
        /// tick-based time values in LocalTimeData.
        /// </summary>
        [ProtoMember(13)] public double angryTime { get; set; }                         //已经发怒的时间
        [ProtoMember(14)] public bool applyLeav { get; set; }                           //递交辞呈状态
        [ProtoMember(15)] public int power { get; set; }                                //员工体力状态
        /// <summary>
        /// maxpower pairs with power and has no initial value, so a new clerk starts with both at 0
        /// until code sets them.
        /// </summary>
        [ProtoMember(16)] public int maxpower { get; set; }
        [ProtoMember(17)] public GameBase.Type.ClerkWorkStatus sta { get; set; }        //工作状态


        [ProtoMember(18)] public double onWorkTime = 0;                                 //上次有效工作时间
        [ProtoMember(19)] public double lastFreeTime = 0;                               //上次空闲时间
        [ProtoMember(20)] public bool workDownMood = false;                             //工作时是否掉心情

        [ProtoMember(21)] public double lastAddSalaryTime = 0;                           //上次涨薪时间


        #region 派生属性

        /// <summary>
        /// These lists, like the rest of the record, are created empty for a new clerk and stored
        /// in the save under their own tags.
        /// </summary>
        [ProtoMember(22)] public List<AttrInfo> attrList = new List<AttrInfo>();        //属性列表
        [ProtoMember(23)] public List<AttrInfo> attrListAdd = new List<AttrInfo>();     //属性附加列表
        [ProtoMember(24)] public List<ClerkSkillInfo> newSkill = new List<ClerkSkillInfo>();    //技能信息
        [ProtoMember(25)] public List<BuffInfo> buffList = new List<BuffInfo>();        //自带BUFF
        /// <summary>
        /// dicData gives a clerk free-form string parameters without adding a new tag.
        /// </summary>
        [ProtoMember(26)] public Dictionary<string, string> dicData = new Dictionary<string, string>();       //自定义参数
        [ProtoMember(27)] public List<ItemInfo> itemAttrList = new List<ItemInfo>();    //食材属性

        #endregion
    }

    /// <summary>
    /// 员工岗位身份信息管理
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ClerkPostLv
    {
        /// <summary>
        /// ClerkPostLv is not referenced by any other type in this file.
        /// </summary>
        [ProtoMember(1)] public int lv;              //等级
        [ProtoMember(2)] public int postType;        //岗位
        [ProtoMember(3)] public int exp;             //经验值
        [ProtoMember(4)] public double upTime;       //升级时间
        /// <summary>
        /// sta starts at 1 rather than 0, while the other fields of a new ClerkPostLv default to 0
        /// or false.
        /// </summary>
        [ProtoMember(5)] public int sta = 1;         //状态
        [ProtoMember(6)] public bool downMood;      //降级时是否减心情值
    }

    [ProtoContract, System.Serializable]
    public class PurchaseData
    {
        /// <summary>
        /// One completed purchase, linking clerkId to itemId. The price, savePrice and discoust
        /// fields are all plain ints.
        /// </summary>
        [ProtoMember(1)] public int clerkId;
        [ProtoMember(2)] public int itemId;
        [ProtoMember(3)] public int price;               //采购金额
        [ProtoMember(4)] public int savePrice;           //节约金额
        [ProtoMember(5)] public int discoust;            //折扣
    }

    [ProtoContract, System.Serializable]
    public class PurchaseItemData
    {
        /// <summary>
        /// Tag 5 (people) is declared before tag 4 (itemList). Only the numbers matter to the
        /// serializer.
        /// </summary>
        [ProtoMember(1)] public int clerkId;
        [ProtoMember(2)] public int sta;
        [ProtoMember(3)] public int discoust;
        [ProtoMember(5)] public int people;
        /// <summary>
        /// itemList holds item ids for one pending purchase. It starts empty.
        /// </summary>
        [ProtoMember(4)] public List<int> itemList = new List<int>();
    }

    [ProtoContract, System.Serializable]
    public class ClerkSkillInfo
    {
        /// <summary>
        /// One learned skill, pairing a skillId with its level. ClerkData keeps these in newSkill.
        /// </summary>
        [ProtoMember(1)] public int lv;
        [ProtoMember(2)] public int skillId;
    }

    [ProtoContract, System.Serializable]
    public class ClerkHandbookData
    {
        /// <summary>
        /// The dic field gives each handbook entry room for extra string values beyond the
        /// counters.
        /// </summary>
        [ProtoMember(1)] public int id;                //Cid
        [ProtoMember(2)] public int sta;               //在店状态 0 在店 1离店
        [ProtoMember(3)] public Dictionary<string, string> dic = new Dictionary<string, string>();
        /// <summary>
        /// The counters from cookCount through totalSalary all start at 0 and are stored separately
        /// from ClerkData.
        /// </summary>
        [ProtoMember(4)] public int cookCount;         //做菜次数
        [ProtoMember(5)] public int cookGoodType;     //做“好吃”类型菜品次数
        [ProtoMember(6)] public int customerCount;     //接待顾客人数
        [ProtoMember(7)] public int totalCost;         //累计取得薪水数
        [ProtoMember(8)] public int purchaseCount;     //累计采购次数
        [ProtoMember(9)] public int totalSave;         //累计节约数
        [ProtoMember(10)] public int travelCount;      //累计外出次数
        [ProtoMember(11)] public int totalSalary;      //累计得到工资
    }

    /// <summary>
    /// 客人列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CustomerList
    {
        /// <summary>
        /// Tag 3 (list) is declared before tags 1 and 2. Declaration order does not affect the
        /// saved layout.
        /// </summary>
        [ProtoMember(3)] public List<CustomerData> list = new List<CustomerData>();   //数据列表
        [ProtoMember(1)] public int totalIncome = 0;                    //净赚金额
        [ProtoMember(2)] public int tipCount = 0;                       //广告礼包开启次数
        [ProtoMember(4)] public int totalCount = 0;                     //总计招待数
        /// <summary>
        /// targetCustomer is 0 when no customer is targeted. targetEndTime and
        /// taretCustomerSetTimes keep the spelling used here, and the serializer reads them by tag,
        /// not by name.
        /// </summary>
        [ProtoMember(5)] public int targetCustomer = 0;                 //指定顾客 Id
        [ProtoMember(6)] public double targetEndTime = 0;               //指定顾客时间
        [ProtoMember(7)] public List<int> storyPanelList = new List<int>();         //教程参数
        [ProtoMember(8)] public int taretCustomerSetTimes = 0;          //指定顾客启用次数
    }

    /// <summary>
    /// 单个客人信息
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CustomerData
    {
        /// <summary>
        /// A new customer starts with like at 1 and aprovExp at 0.
        /// </summary>
        [ProtoMember(1)] public int aprovExp = 0;                                       //评估的经验值
        [ProtoMember(2)] public int like = 1;                                           //满意值
        [ProtoMember(3)] public int id;                                                 //客人ID
        [ProtoMember(4)] public List<TaskInfo> taskList = new List<TaskInfo>();         //开场随机任务
        /// <summary>
        /// wishTask has no initializer and is null on a new customer, unlike taskList and the other
        /// lists.
        /// </summary>
        [ProtoMember(5)] public TaskInfo wishTask;                                      //菜品需求
        [ProtoMember(6)] public List<int> menuList = new List<int>();                   //菜品列表
        [ProtoMember(7)] public List<int> reward_list = new List<int>();                //事件打赏列表

        [ProtoMember(8)] public List<BuffInfo> buffList = new List<BuffInfo>();         //Buff信息

        [ProtoMember(9)] public List<int> orderList = new List<int>();                  //点单情况
        /// <summary>
        /// storyData is created eagerly, so a new customer has storyId 0 and sta 0 rather than a
        /// null story.
        /// </summary>
        [ProtoMember(10)] public CustomerStoryData storyData = new CustomerStoryData(); //剧情数据
        /// <summary>
        /// addTime is a double like the other time fields in this model.
        /// </summary>
        [ProtoMember(11)] public double addTime;                                        //创建时间
        [ProtoMember(12)] public int tipTimes = 0;                                      //拥有小费的轮数
        [ProtoMember(13)] public int tipTotal = 0;                                      //收获小费数量
        [ProtoMember(14)] public int totalCoin = 0;                                     //总客单金额
        [ProtoMember(15)] public int totalMenu = 0;                                     //总菜品金额
        /// <summary>
        /// The totals from tipTimes through goodMenuCount all start at 0.
        /// </summary>
        [ProtoMember(16)] public int goodMenuCount = 0;                                 //好吃菜品个数

        /// <summary>
        /// Each CustomerStoryTalk pairs a storyId with a time.
        /// </summary>
        [ProtoMember(17)] public List<CustomerStoryTalk> storyTalkList = new List<CustomerStoryTalk>(); //剧情对白数据
    }


    /// <summary>
    /// 客人身上剧情数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CustomerStoryData
    {
        [ProtoMember(1)] public int storyId;                    //被选中的剧情ID
        [ProtoMember(2)] public int sta;                        //剧情状态
    }


    /// <summary>
    /// 客人剧情对白
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CustomerStoryTalk
    {
        [ProtoMember(1)] public int storyId;                    //剧情ID
        [ProtoMember(2)] public double time;                    //发生条件的时间
    }


    /// <summary>
    /// 存储整个食物背包的列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class BagList
    {
        /// <summary>
        /// Food stock, one BagItemData per id. Nothing here enforces unique ids, so code that adds
        /// stock must look up an existing entry itself.
        /// </summary>
        [ProtoMember(1)] public List<BagItemData> list = new List<BagItemData>();
    }

    /// <summary>
    /// 存储单个食物存储的列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class BagItemData
    {
        [ProtoMember(1)] public int id;       // 食物或食材的Id
        [ProtoMember(2)] public int count;    // Id对应的数量
        [ProtoMember(3)] public int sta;      // 新鲜度
        /// <summary>
        /// Kept for the serializer, because the two-argument constructor removes the implicit
        /// parameterless one.
        /// </summary>
        public BagItemData() { }
        /// <summary>
        /// Builds a stock entry with the given id and count. For example, new BagItemData(12, 3)
        /// gives id 12, count 3 and sta 0.
        /// </summary>
        public BagItemData(int i, int count)
        {
            id = i;
            this.count = count;
            sta = 0;
        }
    }

    /// <summary>
    /// 存储整个食物背包的列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CollectList
    {
        /// <summary>
        /// CollectList has the same shape as BagList, with its own entry type CollectItemData.
        /// </summary>
        [ProtoMember(1)] public List<CollectItemData> list = new List<CollectItemData>();
    }

    /// <summary>
    /// 存储单个食物存储的列表
    /// </summary>
    [ProtoContract, System.Serializable]
    public class CollectItemData
    {
        [ProtoMember(1)] public int id;       // 食物或食材的Id
        [ProtoMember(2)] public int count;    // Id对应的数量
        [ProtoMember(3)] public int sta;      // 存储时间
        public CollectItemData() { }
        /// <summary>
        /// Sets id and count and leaves sta at 0, in the same way as BagItemData.
        /// </summary>
        public CollectItemData(int i, int count)
        {
            id = i;
            this.count = count;
            sta = 0;
        }
    }


    /// <summary>
    /// 每日收入账本列表
    /// </summary>
    [ProtoContract,System.Serializable]
    public class DailyIncomeList
    {
        /// <summary>
        /// maxDayIncome is stored beside the per-day list and starts at 0. It is not computed from
        /// the list here.
        /// </summary>
        [ProtoMember(1)] public List<DailyIncomeData> list = new List<DailyIncomeData>();
        [ProtoMember(2)] public int maxDayIncome = 0;
    }

    /// <summary>
    /// 单日收入数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class DailyIncomeData
    {
        /// <summary>
        /// Tag 6 is not used in DailyIncomeData. The income fields jump from tag 5 to tag 7.
        /// </summary>
        [ProtoMember(1)] public int year;                                             //当前日期的年
        [ProtoMember(2)] public int mon;                                              //当前日期的月
        /// <summary>
        /// complete is false for a new entry.
        /// </summary>
        [ProtoMember(3)] public bool complete = false;                                //日期是否已结束
        /// <summary>
        /// The seven money totals from inMenu through outPurchase start at 0.
        /// </summary>
        [ProtoMember(4)] public int inMenu = 0;                                       //餐饮收入
        [ProtoMember(5)] public int inOther = 0;                                      //其他收入
        [ProtoMember(7)] public int inTips = 0;                                       //小费收入
        [ProtoMember(8)] public int outClerk = 0;                                     //人员开支
        [ProtoMember(9)] public int outTable = 0;                                     //餐桌部件开支
        [ProtoMember(10)] public int outOther = 0;                                    //其他开支
        [ProtoMember(11)] public int outPurchase = 0;                                 //采购开支
        [ProtoMember(12)] public List<DailyMenu> menuList = new List<DailyMenu>();    //客单数据
        /// <summary>
        /// clerkList, tableList, otherCost and otherIncome all reuse DailyData, whose amount field
        /// is named cost even in the otherIncome list.
        /// </summary>
        [ProtoMember(13)] public List<DailyData> clerkList = new List<DailyData>();   //人员开支
        [ProtoMember(14)] public List<DailyData> tableList = new List<DailyData>();   //部件开支
        [ProtoMember(15)] public List<DailyData> otherCost = new List<DailyData>();   //其他开支
        [ProtoMember(16)] public List<DailyData> otherIncome = new List<DailyData>();  //其他收入
        /// <summary>
        /// likeList holds LikeData entries, one per customerId, each with its own list of
        /// FlowerData.
        /// </summary>
        [ProtoMember(17)] public List<LikeData> likeList = new List<LikeData>();      //送花数据
    }

    /// <summary>
    /// 日常开支收入信息
    /// </summary>
    [ProtoContract,System.Serializable]
    public class DailyData
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int cost;
        public DailyData() { }
        /// <summary>
        /// Builds an id/amount pair. For example, new DailyData(3, 150) gives id 3 and cost 150.
        /// </summary>
        public DailyData(int i, int c)
        {
            id = i;
            cost = c;
        }
    }
    /// <summary>
    /// 送花数据
    /// </summary>
    [ProtoContract , System.Serializable]
    public class LikeData
    {
        /// <summary>
        /// flowerList starts empty. customerId and like start at 0.
        /// </summary>
        [ProtoMember(1)] public List<FlowerData> flowerList = new List<FlowerData>();
        [ProtoMember(2)] public int customerId;
        [ProtoMember(3)] public int like;
    }

    /// <summary>
    /// 送花数据
    /// </summary>
    [ProtoContract , System.Serializable]
    public class FlowerData
    {
        /// <summary>
        /// FlowerData holds three plain ints: type, score and talkIndex.
        /// </summary>
        [ProtoMember(1)] public int type;
        [ProtoMember(2)] public int score;
        [ProtoMember(3)] public int talkIndex;
    }

    /// <summary>
    /// 客单信息
    /// </summary>
    [ProtoContract, System.Serializable]
    public class DailyMenu
    {
        /// <summary>
        /// One customer's bill for the day. infoList holds the dishes as MenuInfo entries, and the
        /// income and tip fields are plain ints.
        /// </summary>
        [ProtoMember(1)] public List<MenuInfo> infoList = new List<MenuInfo>();
        [ProtoMember(2)] public int customerId;
        [ProtoMember(3)] public int like;
        [ProtoMember(4)] public int cis;
        [ProtoMember(5)] public int foodIndex;
        [ProtoMember(6)] public int seat_income;
        [ProtoMember(7)] public int menuIncome;
        [ProtoMember(8)] public int tips;
    }

    /// <summary>
    /// 菜品 ID 信息
    /// </summary>
    [ProtoContract, System.Serializable]
    public class MenuInfo
    {
        /// <summary>
        /// MenuInfo pairs a dish id with sell and count values. A DailyMenu holds these in
        /// infoList.
        /// </summary>
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int sell;
        [ProtoMember(3)] public int count;
    }


    /// <summary>
    /// 菜品信息
    /// </summary>
    [ProtoContract, System.Serializable]
    public class MenuList
    {
        [ProtoMember(1)] public List<MenuData> list = new List<MenuData>();            //菜品列表
        /// <summary>
        /// list and RecipeList hold the same MenuData type under separate tags. An entry in one
        /// list is not automatically in the other.
        /// </summary>
        [ProtoMember(2)] public List<MenuData> RecipeList = new List<MenuData>();      //解锁菜谱列表
        /// <summary>
        /// mainList uses the same TypePosInfo id/pos pair as the clerk post lists.
        /// </summary>
        [ProtoMember(3)] public List<TypePosInfo> mainList = new List<TypePosInfo>();
        [ProtoMember(4)] public List<ResearchData> researchList = new List<ResearchData>();     //研究列表
        /// <summary>
        /// LuckNum starts at 100, while popularMenu starts at 0.
        /// </summary>
        [ProtoMember(5)] public int LuckNum = 100;                                     //幸运值
        [ProtoMember(6)] public int popularMenu;                                       //热门菜ID
    }

    /// <summary>
    /// 已解锁的菜品数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class MenuData
    {
        [ProtoMember(1)] public int id;                                                 //id
        [ProtoMember(2)] public int lv;                                                 //等级
        [ProtoMember(3)] public int exp;                                                //经验值
        /// <summary>
        /// featuresList and attrList start empty for each new MenuData.
        /// </summary>
        [ProtoMember(4)] public List<MenuFeaturesInfo> featuresList = new List<MenuFeaturesInfo>(); //配置信息
        [ProtoMember(5)] public List<AttrInfo> attrList = new List<AttrInfo>();         //属性信息
        [ProtoMember(6)] public int type;                                               //类型
        [ProtoMember(7)] public int price;                                              //价格
        [ProtoMember(8)] public int priceAdd;                                           //加价
        /// <summary>
        /// chefId is 0 for a new MenuData.
        /// </summary>
        [ProtoMember(9)] public int chefId;                                             //专属厨师
       
    }


    /// <summary>
    /// 单个菜品研发数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ResearchData
    {
        [ProtoMember(1)] public int id;                                                 //待研发菜品ID
        [ProtoMember(2)] public int sta;                                                //状态
        /// <summary>
        /// rate is stored as a double. Its scale is not fixed by this class.
        /// </summary>
        [ProtoMember(3)] public double rate;                                            //成功率
        [ProtoMember(4)] public int chefId;                                             //厨师ID
        [ProtoMember(5)] public string strSay;                                          //厨师对白
        [ProtoMember(6)] public int researchDay;                                        //菜品研究天数
        /// <summary>
        /// researchTime and totalTime are both doubles, so progress can be compared as researchTime
        /// against totalTime.
        /// </summary>
        [ProtoMember(7)] public double researchTime;                                    //已经研发的有效时间
        [ProtoMember(8)] public double totalTime;                                       //理论研发完成时间
    }

    /// <summary>
    /// 存储配置的是忽排序数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TypePosInfo
    {
        /// <summary>
        /// TypePosInfo is used for ClerkList's post lists and MenuList's mainList.
        /// </summary>
        [ProtoMember(1)] public int id;      //id
        [ProtoMember(2)] public int pos;     //位置
    }

    /// <summary>
    /// 锁定排序数据
    /// </summary>
    [ProtoContract]
    public class LockTypePosInfo
    {
        /// <summary>
        /// Marked only ProtoContract, without System.Serializable. It repeats TypePosInfo's id and
        /// pos under the same tags and adds bLock as tag 3, rather than inheriting from it.
        /// </summary>
        [ProtoMember(1)] public int id;      //id
        [ProtoMember(2)] public int pos;     //位置
        [ProtoMember(3)] public bool bLock;    //锁定
    }

    /// <summary>
    /// 存储配置的是忽排序数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class MenuFeaturesInfo
    {
        /// <summary>
        /// Tag order here is lv first (1) and id second (2), the reverse of TypePosInfo. Swapping
        /// the two would misread existing saves.
        /// </summary>
        [ProtoMember(1)] public int lv;      //等级
        [ProtoMember(2)] public int id;      //id
    }

    /// <summary>
    /// 存储属性ID和临时属性值的数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class AttrInfo
    {
        [ProtoMember(1)] public int id;      //id
        [ProtoMember(2)] public int value;   //临时属性值
        /// <summary>
        /// Kept for the serializer, because the two-argument constructor removes the implicit
        /// parameterless one.
        /// </summary>
        public AttrInfo() { }
        /// <summary>
        /// Builds an id/value pair. For example, new AttrInfo(2, 15) gives id 2 and value 15.
        /// </summary>
        public AttrInfo(int mId,int mV)
        {
            id = mId;
            value = mV;
        }
    }

    /// <summary>
    /// 存储任务信息的数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class TaskInfo
    {
        [ProtoMember(1)] public int taskId;      //任务Id
        /// <summary>
        /// sta uses the GameTaskStatus enum, and the constructor below starts it at
        /// GameTaskStatus.NONE.
        /// </summary>
        [ProtoMember(2)] public GameTaskStatus sta;      //任务状态
        [ProtoMember(3)] public int pro;      //任务进度值
        /// <summary>
        /// subType uses Control.TaskSubType, whereas RandomTaskInfo below uses
        /// Control.RankTaskSubType for its subType.
        /// </summary>
        [ProtoMember(4)] public Control.TaskSubType subType; //随机任务对应添加的task Type
        [ProtoMember(5)] public double endTime; //结束时间
        public TaskInfo() { }
        /// <summary>
        /// Starts a task with its id, status NONE and progress 0. endTime and subType keep their
        /// default values until code sets them.
        /// </summary>
        public TaskInfo(int mId)
        {
            taskId = mId;
            sta = GameTaskStatus.NONE;
            pro = 0;
        }
    }

    /// <summary>
    /// 存储随机任务的单独数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class RandomTaskInfo
    {
        /// <summary>
        /// RandomTaskInfo repeats TaskInfo's first five tags and adds target and targetId as tags 6
        /// and 7.
        /// </summary>
        [ProtoMember(1)] public int taskId;                 //任务Id
        [ProtoMember(2)] public GameTaskStatus sta;         //任务状态
        [ProtoMember(3)] public int pro;                    //任务进度值
        [ProtoMember(4)] public Control.RankTaskSubType subType;    //任务类型,对应不同的计数模式
        [ProtoMember(5)] public double endTime;             //结束时间
        [ProtoMember(6)] public int target;                 //目标数值
        [ProtoMember(7)] public int targetId;               //目标Id

        public RandomTaskInfo() { }
        /// <summary>
        /// Like TaskInfo's constructor, it sets only the id, status NONE and progress 0. target,
        /// targetId, endTime and subType stay at their defaults.
        /// </summary>
        public RandomTaskInfo(int mTaskId)
        {
            taskId = mTaskId;
            sta = GameTaskStatus.NONE;
            pro = 0;
        }
    }

    /// <summary>
    /// 存储食材ID和数量的数据
    /// </summary>
    [ProtoContract, System.Serializable]
    public class ItemInfo
    {
        /// <summary>
        /// ItemInfo pairs an item id with a count. TableData and ClerkData hold it in itemUseList
        /// and itemAttrList.
        /// </summary>
        [ProtoMember(1)] public int id;      //id
        [ProtoMember(2)] public int count;   //count

        public ItemInfo() { }
        /// <summary>
        /// Builds an id/count pair. For example, new ItemInfo(8, 2) gives id 8 and count 2.
        /// </summary>
        public ItemInfo(int mId, int mCount)
        {
            id = mId;
            count = mCount;
        }
    }
}
