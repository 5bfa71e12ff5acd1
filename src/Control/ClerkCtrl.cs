/*
 * Keeps the player's inn staff roster and everything derived from it: loading from saved data or
 * server messages, hiring and firing, post slots, experience and levels, salary, mood, attributes
 * with buffs, team buffs, purchasing runs and per-clerk handbook records. All state sits in two
 * fields, clerkList (roster, slot lists, purchase records, handbook, active team buff ids) and
 * gameBuff. InitFuncRecordData or the two network handlers fill them, and methods that read the
 * roster assume they are set. Each clerk's attributes are cached in attrList and rebuilt by
 * ResetClerkAttr when level, post level, items or bonuses change; readers use either that cache or
 * GetSceneAttr, which layers skill, global and game buffs onto a copy. Hiring runs AddNewClerk,
 * then team buff evaluation, then AutoSetClerkPost and SetPosCherk; firing sets the FIRE status
 * first so team buff counts no longer include the leaver.
 */
using GameBase;
using GameBase.Type;
using GameMap;
using GameMgr;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameUI;
using GameUI.Comp;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Control
{
    /// <summary>
    /// Reached through ClerkCtrl.GetIntance() from ControlBase&lt;ClerkCtrl&gt;, the same way this
    /// class calls itself in GetSceneAttr and ResetClerkAttrBuff.
    /// </summary>
    public class ClerkCtrl : ControlBase<ClerkCtrl>
    {
        /// <summary>
        /// Persisted roster container. It holds the ClerkData list (fired clerks stay in it with
        /// FIRE status), three slot lists of TypePosInfo matched by their pos field, purchase
        /// records, handbook records and the ids of active team buffs.
        /// </summary>
        private ClerkList clerkList;
        /// <summary>
        /// Buffs granted by clerks and team combinations: personal ones are stored under the key
        /// "clerk_"+id, team ones with a null key and are found again by main type.
        /// </summary>
        private BuffBase gameBuff;


        public static int MinPower = 12;

        //----------  override methods ------------------------------
        public ClerkCtrl() : base()
        {
        }

        /// <summary>
        /// Each handler replaces its whole object with the deserialized payload instead of merging.
        /// </summary>
        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_CLERK, onGetClerk);
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_GAMEBUFF, onGetGameBuff);
        }

        public override void InitFuncRecordData()
        {
            // The roster and buff objects are taken from the user record data itself, so edits
            // here change that record. The null guards let the purchase methods append without
            // checks.
            clerkList = Server.GetIntance().GetUserRecordData().clerkList;
            if (clerkList.purchaseList == null)
            {
                clerkList.purchaseList = new List<PurchaseData>();
            }
            if (clerkList.purchaseItemList == null)
            {
                clerkList.purchaseItemList = new List<PurchaseItemData>();
            }
            // OnMsgBack is called once per loaded piece, the same count the two network handlers
            // produce between them.
            RecordDataCtrl.GetIntance().OnMsgBack();
            gameBuff = Server.GetIntance().GetUserRecordData().gameBuff;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }

        public override void ClearFuncRecordData()
        {
            // Afterwards, any method that reads clerkList or gameBuff dereferences null until
            // InitFuncRecordData or onGetClerk runs again.
            clerkList.list.Clear();
            clerkList = null;
            gameBuff = null;
        }

        //--------  script methods ----------------------
        private void onGetClerk(string data)
        {
            // The roster is replaced wholesale, so cached attrList and salary values come from the
            // payload as they are.
            this.clerkList = JsonMapper.ToObject<ClerkList>(data);
            if (clerkList.purchaseList == null)
            {
                clerkList.purchaseList = new List<PurchaseData>();
            }
            if (clerkList.purchaseItemList == null)
            {
                clerkList.purchaseItemList = new List<PurchaseItemData>();
            }
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        private void onGetGameBuff(string data)
        {
            // Buffs added earlier through AddGameBuff survive only if they are in the payload,
            // because the container is swapped rather than merged.
            this.gameBuff = JsonMapper.ToObject<BuffBase>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        //员工总数
        public int ClerkCount
        {
            // The count includes fired clerks, whose records stay in the list; an empty list gives
            // -1.
            get
            {
                //客栈自带一个员工-组别规划师
                return clerkList.list.Count - 1;
            }
        }

        ClerkList _getClerkList()
        {
            // Creates an empty roster with an empty clerk list when none is loaded.
            if (clerkList == null)
            {
                this.clerkList = new ClerkList();
                this.clerkList.list = new List<ClerkData>();
            }
            return clerkList;
        }

        //获取普通员工id集合
        public List<int> GetClerkIdList()
        {
            // Keeps clerks with a post number above 0 that are neither the special clerk nor
            // fired, and are neither FREE nor travelling; roster order is kept.
            List<int> list = new List<int>();
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.post <= 0)
                {
                    continue;
                }
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                if (item.sta == ClerkWorkStatus.FREE || item.sta == ClerkWorkStatus.TRAVEL)
                {
                    continue;
                }
                list.Add(item.id);
            }
            return list;
        }
        /// <summary>
        /// 所有在工作位置的员工
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllOnWorkClerk()
        {
            // Collects occupants of filled chef, waiter and purchase slots in that order; an empty
            // slot holds id 0 and is skipped.
            List<int> list = new List<int>();
            for (int i = 0; i < this.clerkList.chefPostList.Count; i++)
            {
                if (clerkList.chefPostList[i].id > 0)
                {
                    list.Add(clerkList.chefPostList[i].id);
                }
            }
            for (int i = 0; i < this.clerkList.waiterPostList.Count; i++)
            {
                if (clerkList.waiterPostList[i].id > 0)
                {
                    list.Add(clerkList.waiterPostList[i].id);
                }
            }
            for (int i = 0; i < this.clerkList.purchasePostList.Count; i++)
            {
                if (clerkList.purchasePostList[i].id > 0)
                {
                    list.Add(clerkList.purchasePostList[i].id);
                }
            }
            // The special clerk (id 1) has no slot, so it is appended whenever its record is in
            // the roster, whatever its status.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (SpecialClerkCheck(item.id))
                {
                    list.Add(item.id);
                }
            }

            return list;
        }


        //获取普通员工id集合
        public List<int> GetAllClerkIdList()
        {
            List<int> list = new List<int>();
            // Sorts the shared roster in place, which changes the order every later loop over
            // clerkList.list sees. List.Sort is not stable, so clerks with equal keys may swap
            // places between calls.
            clerkList.list.Sort((ClerkData a, ClerkData b) =>
            {
                // Status enum value ascending, then post number descending: two clerks with the
                // same status and posts 3 and 1 come out as 3, 1.
                if (a.sta != b.sta)
                {
                    return (int)a.sta - (int)b.sta;
                }
                else
                {
                    return b.post - a.post;
                }
            });

            foreach (ClerkData item in this.clerkList.list)
            {
                // Fired clerks and the special clerk are dropped after sorting; travelling clerks
                // stay.
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                list.Add(item.id);
            }
            return list;
        }

        public List<ClerkShowDataList> GetAllClerkDataList()
        {
            // One display row per kept clerk: star and state from the data_clerk row, the four
            // stats from the cached attribute list.
            List<ClerkShowDataList> list = new List<ClerkShowDataList>();

            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                //初始属性
                Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", item.id);

                ClerkShowDataList itemShow = new ClerkShowDataList();

                itemShow.id = item.id;
                itemShow.star = (int)dataClerk["star"];
                itemShow.state = (int)dataClerk["state"];

                // ResetClerkAttr assigns the rebuilt list to this same record, so the reads below
                // see the new values.
                if (item.attrList == null || item.attrList.Count == 0)
                {
                    ResetClerkAttr(item.id);
                }

                // Attribute ids 8, 11, 9 and 10 fill speed, glam, elo and cook; an id missing from
                // the list reads as 0 through GetAttrValue.
                itemShow.speed = GetAttrValue(item.attrList, 8);
                itemShow.glam = GetAttrValue(item.attrList, 11);
                itemShow.elo = GetAttrValue(item.attrList, 9);
                itemShow.cook = GetAttrValue(item.attrList, 10);

                list.Add(itemShow);
            }

            return list;
        }


        /// <summary>
        /// 已排序好的非游历中员工
        /// List[0] 为当前选择员工
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllWorkOrFreeIdList()
        {
            List<int> list = new List<int>();
            // Same in-place sort as GetAllClerkIdList. Fired, special and travelling clerks are
            // then dropped, which leaves working, off-work and free ones.
            clerkList.list.Sort((ClerkData a, ClerkData b) =>
            {
                if (a.sta != b.sta)
                {
                    return (int)a.sta - (int)b.sta;
                }
                else
                {
                    return b.post - a.post;
                }
            });

            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                if (item.sta == ClerkWorkStatus.TRAVEL)
                {
                    continue;
                }
                list.Add(item.id);
            }
            return list;
        }

        /// <summary>
        /// 已排序好的空闲中员工
        /// List[0] 为当前选择员工
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllFreeIdList()
        {
            List<int> list = new List<int>();
            // Same in-place sort as the other list getters; only FREE clerks other than the
            // special one are returned.
            clerkList.list.Sort((ClerkData a, ClerkData b) =>
            {
                if (a.sta != b.sta)
                {
                    return (int)a.sta - (int)b.sta;
                }
                else
                {
                    return b.post - a.post;
                }
            });
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta != ClerkWorkStatus.FREE)
                {
                    continue;
                }
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }

                list.Add(item.id);
            }
            return list;
        }

        public List<ClerkShowDataList> GetAllFreeDataList()
        {
            List<ClerkShowDataList> list = new List<ClerkShowDataList>();

            foreach (ClerkData item in this.clerkList.list)
            {
                // Takes FREE clerks and travelling clerks other than id 1. Fired clerks fail both
                // status tests, but a FREE special clerk passes the first one.
                if (item.sta == ClerkWorkStatus.FREE || (item.sta == ClerkWorkStatus.TRAVEL && !SpecialClerkCheck(item.id)))
                {
                    //初始属性
                    Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", item.id);

                    ClerkShowDataList itemShow = new ClerkShowDataList();

                    itemShow.id = item.id;
                    itemShow.star = (int)dataClerk["star"];
                    itemShow.state = (int)dataClerk["state"];

                    if (item.attrList == null || item.attrList.Count == 0)
                    {
                        ResetClerkAttr(item.id);
                    }

                    itemShow.speed = GetAttrValue(item.attrList, 8);
                    itemShow.glam = GetAttrValue(item.attrList, 11);
                    itemShow.elo = GetAttrValue(item.attrList, 9);
                    itemShow.cook = GetAttrValue(item.attrList, 10);

                    list.Add(itemShow);
                }
            }

            return list;
        }

        public int GetAttrValue(List<AttrInfo> list, int key)
        {
            // Linear search for the first entry with the id; returns 0 when none matches. The list
            // must not be null.
            for (int k = 0; k < list.Count; k++)
            {
                if (list[k].id == key)
                {
                    return list[k].value;
                }
            }
            return 0;
        }

        /// <summary>
        /// 游客员工
        /// </summary>
        /// <returns></returns>
        public List<ClerkShowDataList> GetTravelClerkIdList()
        {
            List<ClerkShowDataList> list = new List<ClerkShowDataList>();

            // Only FREE clerks reach the output, each with power and the four stats. Fired,
            // special and travelling clerks are skipped, and any other status fails the FREE test.
            foreach (ClerkData item in this.clerkList.list)
            {
                //排除游历中的员工
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                if (item.sta == ClerkWorkStatus.TRAVEL)
                {
                    continue;
                }

                if (item.sta == ClerkWorkStatus.FREE)
                {
                    //可选择员工列表
                    Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", item.id);

                    ClerkShowDataList itemShow = new ClerkShowDataList();

                    itemShow.id = item.id;
                    itemShow.star = (int)dataClerk["star"];
                    itemShow.state = (int)dataClerk["state"];

                    if (item.attrList == null || item.attrList.Count == 0)
                    {
                        ResetClerkAttr(item.id);
                    }

                    itemShow.power = item.power;
                    itemShow.speed = GetAttrValue(item.attrList, 8);
                    itemShow.glam = GetAttrValue(item.attrList, 11);
                    itemShow.elo = GetAttrValue(item.attrList, 9);
                    itemShow.cook = GetAttrValue(item.attrList, 10);

                    list.Add(itemShow);
                }

            }
            return list;
        }






        //不同状态员工集合
        public List<int> GetCookClerkIdList()
        {
            List<int> list = new List<int>();
            // Every clerk that is not travelling, fired or special, in roster order, whatever its
            // post.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta != ClerkWorkStatus.TRAVEL)
                {
                    if (IsSpecialOrFireClerk(item))
                    {
                        continue;
                    }
                    list.Add(item.id);
                }
            }
            return list;
        }

        public int GetTotalSalary()
        {
            // Sums salaries of clerks that are neither fired nor special. A salary still at 0 is
            // computed first and written back to the record.
            int totalSalary = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                //基础未计算时
                UpdateSalary(item);

                totalSalary += item.salary;
            }
            return totalSalary;
        }
        /// <summary>
        /// 获取全部员工加薪总和
        /// </summary>
        /// <returns></returns>
        public int GetTotalAddSalary()
        {
            // Sums raise amounts of all clerks that are not fired; unlike GetTotalSalary, the
            // special clerk counts.
            int totalSalary = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta == ClerkWorkStatus.FIRE)
                {
                    continue;
                }
                totalSalary += item.addSalary;
            }
            return totalSalary;
        }
        /// <summary>
        /// 当前薪水
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetClerkSalary(int id)
        {
            // Returns 0 for an unknown id; a known clerk's salary is computed on its first read.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    //基础未计算时
                    UpdateSalary(item);

                    return item.salary;
                }
            }
            return 0;
        }

        /// <summary>
        /// Salary 0 means "not yet computed": the value becomes addSalary plus the level base from
        /// GetBaseLvSalary. E.g. salary_base 100, salary_add 20, lv 3 and addSalary 10 give 100 +
        /// 3*20 + 10 = 170. Callers that change the level or the raise first reset salary to 0 so
        /// this recomputes it.
        /// </summary>
        private void UpdateSalary(ClerkData clerk)
        {
            if (clerk.salary == 0)
            {
                //基础未计算时
                clerk.salary = clerk.addSalary + GetBaseLvSalary(clerk.lv, clerk.id);
            }
        }

        /// <summary>
        /// 加减薪数值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetClerkAddSalary(int id)
        {
            // Returns the stored raise, fired clerks included; 0 when the id is absent.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    return item.addSalary;
                }
            }
            return 0;
        }


        /// <summary>
        /// 月总开销单支员工开销
        /// </summary>
        /// <returns></returns>
        public List<DailyData> GetCostList()
        {
            // One entry per clerk that is not fired, special clerk included, pairing the id with
            // its salary; zero salaries are computed on the way.
            List<DailyData> list = new List<DailyData>();
            foreach (ClerkData item in clerkList.list)
            {
                if (item.sta != ClerkWorkStatus.FIRE)
                {
                    //基础未计算时
                    UpdateSalary(item);

                    list.Add(new DailyData(item.id, item.salary));
                }
            }
            return list;
        }
        /// <summary>
        /// 员工属性列表
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public List<AttrInfo> GetClerkAttr(int clerkId)
        {
            // The id must be in the roster, since GetClerkInfo returns null otherwise. The cached
            // list is returned itself, so a caller that edits it changes the clerk's stored
            // attributes; an empty or null cache triggers a rebuild.
            ClerkData item = GetClerkInfo(clerkId);
            if (item.attrList != null && item.attrList.Count > 0)
            {
                return item.attrList;
            }
            //未计算时计算属性列表
            return ResetClerkAttr(clerkId);
        }
        /// <summary>
        /// 计算基础属性
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        private List<AttrInfo> ResetClerkAttr(int clerkId)
        {
            // Rebuilds the list from config through NewAttrList, then adds the stored bonus list
            // attrListAdd once. Returns null when the id is not in the roster.
            foreach (ClerkData clerk in clerkList.list)
            {
                if (clerk.id == clerkId)
                {
                    if (clerk.attrList == null)
                    {
                        clerk.attrList = new List<AttrInfo>();
                    }

                    clerk.attrList = NewAttrList(clerkId, clerk.lv, clerk.postLv);

                    //[0,0,0,0]属性加成值列表
                    combineAttr(clerk.attrList, clerk.attrListAdd, 1);

                    return clerk.attrList;
                }
            }
            return null;
        }
        /// <summary>
        /// Merges list2 into list in place: matching ids gain value*lv and missing ids are appended
        /// as new AttrInfo objects, so entries of list2 are never shared with list. E.g. list
        /// [10:50] with list2 [10:5, 8:3] and lv 3 gives [10:65, 8:9].
        /// </summary>
        public void combineAttr(List<AttrInfo> list, List<AttrInfo> list2, int lv)
        {
            bool bExist = false;
            for (int i = 0; i < list2.Count; i++)
            {
                bExist = false;
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].id == list2[i].id)
                    {
                        bExist = true;
                        list[j].value += list2[i].value * lv;
                        break;
                    }
                }

                if (!bExist)
                {
                    list.Add(new AttrInfo(list2[i].id, list2[i].value * lv));
                }
            }
        }



        /// <summary>
        /// 根据clerkId查找员工数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ClerkData GetClerkInfo(int id)
        {
            // Returns the live record, fired ones included, or null. It also fills in a zero
            // salary as a side effect.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    //基础未计算时
                    UpdateSalary(item);
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Like GetClerkInfo, but the special clerk and fired clerks give null. Their record is
        /// skipped, and AddNewClerk never adds a second record with the same id.
        /// </summary>
        public ClerkData GetStaClerkInfo(int id)
        {
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    if (IsSpecialOrFireClerk(item))
                    {
                        continue;
                    }
                    //基础未计算时
                    UpdateSalary(item);
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 是否拥有该员工
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool HasClerk(int id)
        {
            // True for any record with the id, fired ones included.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    return true;
                }
            }
            return false;
        }

        public int SexClerkCount(int sex)
        {
            // Counts clerks that are neither fired nor special and whose data_clerk sex equals the
            // argument.
            int count = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }
                Dictionary<string, JsonData> clerkConfig = GameDataConfig.getConfigData("data_clerk", item.id);
                if ((int)clerkConfig["sex"] == sex)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 添加新的员工
        /// 
        /// 
        /// 调用接口案例：AddNewClerk(2);
        /// 
        /// </summary>
        public void AddNewClerk(int clerkId)
        {
            // Rehiring a fired clerk deletes the old record and its handbook entry first, so the
            // clerk starts over. A clerk present in any other status makes the call do nothing.
            ClerkData itemfind = GetClerkInfo(clerkId);

            // The handbook entry is looked up before removal; List.Remove with a null entry leaves
            // the list unchanged.
            ClerkHandbookData itemBook = GetHandbookData(clerkId);

            if (itemfind != null && itemfind.sta == ClerkWorkStatus.FIRE)
            {
                clerkList.list.Remove(itemfind);
                itemfind = null;

                //记录表
                clerkList.handbookList.Remove(itemBook);
            }

            if (itemfind != null)
            {
                return;
            }

            // The hire time comes from the player's game clock and goes to both the new record and
            // its handbook entry.
            double timeNow = PlayerCtrl.GetIntance().GetGameTime().dTick;
            
            ClerkData itemNew = RecordDataCtrl._NewClerk(clerkId, timeNow);

            //新加入
            clerkList.list.Add(itemNew);

            //记录表
             ClerkHandbookData itemBookNew = RecordDataCtrl._NewHandbook(clerkId, timeNow);
             // Key "1" is the join entry that GetStrStaDic turns into the joining line.
             itemBookNew.dic.Add("1", GetStrTime());
             clerkList.handbookList.Add(itemBookNew);


            Dictionary<string, JsonData> dataClerk = GameDataConfig.getConfigData("data_clerk", clerkId);

            //添加菜单
            JsonData bMenus = dataClerk["self_menu"];
            // The menus and customers tied to the clerk in config are unlocked on each hire,
            // rehires included.
            if (bMenus.Count > 0)
            {
                for (int k = 0; k < bMenus.Count; k++)
                {
                    MenuCtrl.GetIntance().AddMenuItem((int)bMenus[k]);
                }
            }
            //添加进客客
            JsonData bCustomers = dataClerk["customer_list"];
            if (bCustomers.Count > 0)
            {
                for (int k = 0; k < bCustomers.Count; k++)
                {
                    CustomerCtrl.GetIntance().AddCustomer((int)bCustomers[k]);
                }
            }

            //重新计算客栈人气
            PlayerCtrl.GetIntance().UpdateClerkPopular();

            // Team buffs are evaluated after the clerk is in the list, so TeamBuffOpenCheck counts
            // the new clerk.
            InitClerkBuff(clerkId);

            //自动安排岗位

            bool auto = AutoSetClerkPost(clerkId);
            // AutoSetClerkPost already placed the clerk through SetPosCherk, which updates this
            // same record's post and status. The starting label is overwritten in every branch
            // that reaches the tip.
            string postName = "后厨";
            if (auto)
            {
                if (IsChef(itemNew.post))
                {
                    postName = "厨房";
                }
                else if (IsWaiter(itemNew.post))
                {
                    postName = "大堂";
                }
                else if (IsPurchase(itemNew.post))
                {
                    postName = "采买";
                }
                else
                {
                    // A placement whose post is none of the three slot types returns here and
                    // skips the CLERK_ADD event and the task updates below.
                    return;
                }
                EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
    "新员工" + Common.ColorText("blue", (string)dataClerk["name"])
    + "已被安排到" + postName + "工作",
    (int)0);

                itemNew.sta = ClerkWorkStatus.ON_WORK;
                EventCenter.Send(EventType.CLERK_ON_WORK, clerkId);
            }
            else
            {
                // No free unlocked slot was found, so the clerk is parked as FREE with no post.
                this.UpdateClerkWorkStatus(clerkId, ClerkWorkStatus.FREE, ClerkPostType.NONE);

                EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
"新员工" + Common.ColorText("blue", (string)dataClerk["name"])
+ "已被安排到休息室",
(int)0);

            }




            //通知页面更新
            EventCenter.Send(EventType.CLERK_ADD, clerkId);

            // GetClerkLvCount(0) counts every clerk that is neither fired nor special, which gives
            // the headcount for the clerk-count task.
            TaskCtrl.GetIntance().ClerkTypeCountTaskUpdate(GetClerkLvCount(0));
            TaskCtrl.GetIntance().ClerkSexCountTaskUpdate((int)dataClerk["sex"], SexClerkCount((int)dataClerk["sex"]));
            EventCenter.Send(EventType.UI_TIP, "获得新的员工 " + (string)dataClerk["name"]);
            TaskCtrl.GetIntance().AddClerk();
        }



        //构建一个新的属性列表
        public List<AttrInfo> NewAttrList(int clerkId, int lv, int postLv)
        {
            // Builds a fresh list in four stages. The base pairs come from data_clerk_base_lv. For
            // lv above 1 it adds attr_list_add times lv, plus the star row's attr_add times
            // (lv-1). Each post level from 1 to postLv then applies a compounding percentage,
            // floored at each step. Last come the equipped item bonuses.
            List<AttrInfo> list = new List<AttrInfo>();
            List<AttrInfo> addList = new List<AttrInfo>();

            //初始属性
            Dictionary<string, JsonData> config = GetConfigData("data_clerk_base_lv", clerkId);
            JsonData attr_list = config["attr_list"];
            for (int i = 0; i < attr_list.Count; i++)
            {
                AttrInfo itemAttr = new AttrInfo();
                itemAttr.id = (int)attr_list[i][0];
                itemAttr.value = (int)attr_list[i][1];

                list.Add(itemAttr);
            }

            //等级加成属性
            if (lv > 1)
            {
                JsonData attr_list_add = config["attr_list_add"];
                for (int i = 0; i < attr_list_add.Count; i++)
                {
                    AttrInfo itemAddAttr = new AttrInfo();
                    itemAddAttr.id = (int)attr_list_add[i][0];
                    itemAddAttr.value = (int)attr_list_add[i][1];
                    addList.Add(itemAddAttr);
                }

                combineAttr(list, addList, lv);


                //加上星级加成属性
                Dictionary<string, JsonData> dataClerk = GameDataConfig.getConfigData("data_clerk", clerkId);
                // The star bonus only raises ids already in the list; star ids missing from the
                // base list are ignored.
                Dictionary<string, JsonData> dataStar = GameDataConfig.getConfigData("data_clerk_star", (int)dataClerk["star"]);
                for (int k = 0; k < list.Count; k++)
                {
                    //带新属性表
                    for (int l = 0; l < dataStar["attr_add"].Count; l++)
                    {
                        if ((int)dataStar["attr_add"][l][0] == list[k].id)
                        {
                            list[k].value += (int)dataStar["attr_add"][l][1] * (lv - 1);
                            break;
                        }                        
                    }
                }
            }



            //对不同类型的属性值做调整
            for (int i = 1; i <= postLv; i++)
            {
                Dictionary<string, JsonData> post_config = GetConfigData("data_clerk_post_lv", i);
                for (int j = 0; j < list.Count; j++)
                {
                    AttrInfo item = list[j];

                    JsonData attr_add = post_config["attr_add"];
                    for (int m = 0; m < attr_add.Count; m++)
                    {
                        if ((int)attr_add[m][0] == item.id)
                        {
                            item.value = Mathf.FloorToInt(item.value * (1f + (int)attr_add[m][1] / 10000f));
                            break;
                        }
                    }
                }
            }


            // GetClerkInfo supplies the equipment list and also fills a zero salary; a clerk not
            // in the roster gets no item bonus.
            ClerkData itemClerk = GetClerkInfo(clerkId);
            if (itemClerk != null)
            {
                //是否有加属性的装备
                for (int k = 0; k < list.Count; k++)
                {
                    for (int l = 0; l < itemClerk.itemAttrList.Count; l++)
                    {
                        ItemInfo itemLocal = itemClerk.itemAttrList[l];
                        JsonData effect = GameDataConfig.getConfigData("data_item", itemLocal.id)["effect_value"];
                        // Only the first effect pair of each item is read. The loop stops at the
                        // first item that matches the attribute, so at most one item adds to each
                        // attribute, and the item count is not multiplied in.
                        if ((int)effect[0][0] == list[k].id)
                        {
                            list[k].value += (int)effect[0][1];
                            break;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 基础等级属性
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="lv"></param>
        /// <returns></returns>
        private List<AttrInfo> BasettrList(int clerkId, int lv)
        {
            // Base plus attr_list_add times lv, applied even at lv 1. There is no star bonus,
            // post-level scaling or item bonus; GetPopular relies on this lighter list. E.g. base
            // glam 30, add 4 and lv 1 give 34, where NewAttrList would give 30.
            List<AttrInfo> list = new List<AttrInfo>();
            List<AttrInfo> addList = new List<AttrInfo>();

            //初始属性
            Dictionary<string, JsonData> config = GetConfigData("data_clerk_base_lv", clerkId);
            JsonData attr_list = config["attr_list"];
            for (int i = 0; i < attr_list.Count; i++)
            {
                AttrInfo itemAttr = new AttrInfo();
                itemAttr.id = (int)attr_list[i][0];
                itemAttr.value = (int)attr_list[i][1];

                list.Add(itemAttr);
            }

            //等级加成属性
            JsonData attr_list_add = config["attr_list_add"];
            for (int i = 0; i < attr_list_add.Count; i++)
            {
                AttrInfo itemAddAttr = new AttrInfo();
                itemAddAttr.id = (int)attr_list_add[i][0];
                itemAddAttr.value = (int)attr_list_add[i][1];
                addList.Add(itemAddAttr);
            }

            combineAttr(list, addList, lv);

            return list;
        }


        /// <summary>
        /// 解雇
        /// </summary>
        /// <param name="id"></param>
        public void FireClerk(int id)
        {
            // Travelling clerks and clerks on or off work are refused, so only clerks in other
            // statuses, such as FREE, can be fired; an unknown id does nothing.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    if (item.sta == ClerkWorkStatus.TRAVEL)
                    {
                        EventCenter.Send(EventType.UI_TIP, "员工正在游历呢，等他回来了再说吧");
                        return;
                    }
                    //在职不可解雇
                    else if (item.sta == ClerkWorkStatus.ON_WORK || item.sta == ClerkWorkStatus.OFF_WORK)
                    {
                        EventCenter.Send(EventType.UI_TIP, "工作状态员工不可解雇!!!");
                        return;
                    }
                    // The status is set before the buff calls so TeamBuffOpenCheck no longer
                    // counts this clerk when _delTeamBuff re-evaluates tiers. The record stays in
                    // the roster for the handbook and for rehiring.
                    item.sta = ClerkWorkStatus.FIRE;
                    // Removes the buffs stored under this clerk's "clerk_"+id key.
                    DelClerkBuff(id);
                    _delTeamBuff(GetConfigData("data_clerk", id)["team_buff_list"]);

                    SetClerkHandbookFire(id);

                    EventCenter.Send(EventType.CLERK_FIRE, id);
                    return;
                }
            }
        }




        //更新属性
        private void UpdateAttrInfo(JsonData newList, List<AttrInfo> addList, List<AttrInfo> baseList, double rate)
        {
            // For each [id, value] pair, the value is scaled by rate and rounded up. It is then
            // added to addList (appended when missing) and to the matching baseList entry, but
            // only if baseList already has one. E.g. value 7 at rate 1.5 gives ceil(10.5) = 11.
            int id = 0;
            int value = 0;

            bool bFind = false;


            for (int i = 0; i < newList.Count; i++)
            {
                bFind = false;
                id = (int)newList[i][0];
                value = Convert.ToInt32(Math.Ceiling((int)newList[i][1] * rate));

                foreach (AttrInfo item in addList)
                {
                    if (item.id == id)
                    {
                        item.value += value;
                        bFind = true;
                        break;
                    }
                }

                if (!bFind)
                {
                    AttrInfo newItem = new AttrInfo();
                    newItem.id = id;
                    newItem.value = value;
                    addList.Add(newItem);
                }

                foreach (AttrInfo item in baseList)
                {
                    if (item.id == id)
                    {
                        item.value += value;
                        break;
                    }
                }
            }
        }
        //exp
        public void UpdateClerkExp(int id, int exp, double time)
        {
            // The special clerk never gains experience; fired records are skipped below.
            if (SpecialClerkCheck(id))
            {
                return;
            }
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    if (item.sta == ClerkWorkStatus.FIRE)
                    {
                        continue;
                    }
                    // BaseLvUp returns 0 for no level change, 1 for a level gain, and 2 when the
                    // gain stopped at the level cap or at the post-level gate.
                    int ret = BaseLvUp(item, exp, time);
                    if (ret > 0)
                    {
                        // oldSalary is read before the reset so the salary event carries the
                        // difference: 160 becoming 180 with salary_add 20 sends 20. If the salary
                        // was still 0, the whole new salary is sent.
                        int oldSalary = item.salary;
                        //清空：重新计算
                        item.salary = 0;
                        UpdateSalary(item);

                        // Attributes are rebuilt because NewAttrList depends on lv.
                        ResetClerkAttr(id);
                        _UpdateMood(item, Common.GetGlobalValue("up_lv_mood"), time);
                        EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
                            string.Format("{0}努力工作,等级提成至{1}级", Common.ColorText("blue", item.name), Common.ColorText("green", item.lv.ToString())),
                             (int)0);

                        EventCenter.Send(EventType.CLERK_BUFF_CHANGE);

                        EventCenter.Send(EventType.CLERK_SALARY_UPDATE, id, item.salary - oldSalary);

                        PlayerCtrl.GetIntance().UpdateClerkPopular();
                        //触发事件检测引导
                        EventCenter.Send(EventType.CLERK_LV_UP);
                        //任务更新

                        TaskCtrl.GetIntance().ClerkLvTaskUpdate(item.lv);
                        TaskCtrl.GetIntance().ClerkLvUpdate();

                        //锁定经验的员工，升满一级解锁
                        if (ret == 2)
                        {
                            // ClerkPostLvUp and RefreshClerkFeatures clear this flag; while it is
                            // set, ClerkOffWork applies lock_lv_mood to the clerk at each shift
                            // end.
                            item.lockLv = true;
                        }
                    }
                    // Sent for every experience grant that finds the clerk, whether or not a level
                    // was gained.
                    EventCenter.Send(EventType.CLERK_EXP_UPDATE, id);
                    return;
                }
            }

        }

        /// <summary>
        /// 岗位升级
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="nextPostLv"></param>
        public bool ClerkPostLvUp(int clerkId, int nextPostLv, double time)
        {
            // Checks run before anything is spent, in this order: same level, the target row's
            // min_lv, an existing skill at the target level, bag items, and finally a successful
            // skill roll. Item needs and the money cost come from the current post level's row,
            // not the target's, and are consumed only after all checks pass.
            foreach (ClerkData clerk in this.clerkList.list)
            {
                if (clerk.id == clerkId)
                {
                    if (IsSpecialOrFireClerk(clerk))
                    {
                        continue;
                    }
                    if (clerk.postLv == nextPostLv)
                    {
                        return false;
                    }

                    //下一岗位相关对话框数据

                    Dictionary<string, JsonData> postLvNextConfig = GetConfigData("data_clerk_post_lv", nextPostLv);

                    //做了升级前的数据检查-员工等级是否达标
                    if (clerk.lv < (int)postLvNextConfig["min_lv"])
                    {
                        return false;
                    }
                    //升级前的数据检查-
                    if (!PostLvCheck(clerk, nextPostLv))
                    {
                        return false;
                    }

                    //岗位升级需求数据
                    JsonData item_list = null;

                    Dictionary<string, JsonData> postLvConfig = GetConfigData("data_clerk_post_lv", clerk.postLv);

                    item_list = postLvConfig["item_list"];
                    for (int i = 0; i < item_list.Count; i++)
                    {
                        //物品数量不满足
                        if (BagCtrl.GetIntance().GetItemCount((int)item_list[i][0]) < (int)item_list[i][1])
                        {
                            return false;
                        }
                    }

                    //获得新的技能
                    int skillId = NewClerkSkill(clerk, nextPostLv);
                    // No skill id left at the target level fails the whole upgrade, leaving items
                    // and money untouched; the skill record is written only on success.
                    if (skillId == 0)
                    {
                        return false;
                    }
                    // postLv changes before ResetClerkAttr so the rebuilt list includes the new
                    // level's percentage stage.
                    clerk.postLv = nextPostLv;

                    //重新计算属性列表
                    ResetClerkAttr(clerkId);
                    _UpdateMood(clerk, Common.GetGlobalValue("up_post_mood"), time);

                    //解锁经验锁定员工
                    clerk.lockLv = false;

                    //岗位各种消耗
                    for (int i = 0; i < item_list.Count; i++)
                    {
                        BagCtrl.GetIntance().UseBagItem((int)item_list[i][0], (int)item_list[i][1]);
                    }

                    //各种日常消耗更新
                    PlayerCtrl.GetIntance().UseMoney((int)postLvConfig["cost"], true);
                    EventCenter.Send(EventType.CLERK_NEW_SKILL, clerk.id, skillId);

                    //触发事件检测引导
                    EventCenter.Send(EventType.CLERK_LV_UP);
                    //任务更新
                    TaskCtrl.GetIntance().ClerkPostLvUpUpdate();
                    TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.CLERK_POST_LVUP, 0, 1);

                    //记录表
                    foreach (ClerkHandbookData handbook in this.clerkList.handbookList)
                    {
                        // The handbook keeps the post level as sta plus a time entry keyed by it;
                        // GetStrStaDic maps keys 2 to 4 to promotion lines.
                        if (handbook.id == clerkId)
                        {
                            handbook.sta = clerk.postLv;
                            handbook.dic.Add(clerk.postLv.ToString(), GetStrTime());
                        }
                    }

                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 获得一个新的自带技能
        /// </summary>
        /// <param name="clerk"></param>
        /// <param name="isRefresh">
        ///       默认false，添加新技能：查看新技能，是否在原有技能基础上判断
        /// </param>
        /// <returns>
        ///        返回新的自带技能id
        /// </returns>
        private int NewClerkSkill(ClerkData clerk, int postLv, bool isRefresh = false)
        {
            // skill_list rows are [postLv, [buff ids]]. The candidates are the ids listed for the
            // requested level that the clerk does not hold yet, each weighted by its data_buff
            // rate and drawn with Common.RandomId. Returns 0 when no candidate is left.
            JsonData skill_list = GetConfigData("data_clerk", clerk.id)["skill_list"];
            List<int[]> list = new List<int[]>();

            for (int i = 0; i < skill_list.Count; i++)
            {
                if ((int)skill_list[i][0] == postLv)
                {
                    for (int j = 0; j < skill_list[i][1].Count; j++)
                    {
                        int id = (int)skill_list[i][1][j];
                        if (!IdExist(id))
                        {
                            //概率
                            Dictionary<string, JsonData> buffConfig = GetConfigData("data_buff", id);
                            list.Add(new int[] { id, (int)buffConfig["rate"] });
                        }
                    }
                }
            }

            if (list.Count == 0)
            {
                return 0;
            }

            int rid = Common.RandomId(list);
            int oldskillId = list[rid][0];
            // In refresh mode nothing is recorded, because the caller writes the id into an
            // existing slot. Held ids are excluded, so a refresh never returns the skill being
            // replaced.
            if (!isRefresh)
            {
                ClerkSkillInfo info = new ClerkSkillInfo();
                info.skillId = oldskillId;
                info.lv = postLv;
                clerk.newSkill.Add(info);
            }
            return oldskillId;

            //验证id是否重置
            bool IdExist(int id)
            {
                // Compares against every held skill, whatever level it was gained at.
                for (int i = 0; i < clerk.newSkill.Count; i++)
                {
                    if (clerk.newSkill[i].skillId == id)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 岗位技能是否已经升级，新技能
        /// </summary>
        /// <param name="clerk"></param>
        /// <param name="postLv"></param>
        /// <returns>
        /// true：未升级
        /// false：升级
        /// </returns>
        public bool PostLvCheck(ClerkData clerk, int postLv)
        {
            // True when no held skill was gained at postLv, meaning no upgrade to that post level
            // has happened yet.
            for (int i = 0; i < clerk.newSkill.Count; i++)
            {
                if (clerk.newSkill[i].lv == postLv)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取升到下一级的经验
        /// </summary>
        /// <param name="lv">下一级等级</param>
        /// <returns></returns>
        public int GetBasePostLvExp(int lv)
        {
            // Scans every data_clerk_lv row for id == lv and returns that row's exp, or 0 when no
            // row matches.
            Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_clerk_lv");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in config)
            {
                if (lv == (int)item.Value["id"])
                {
                    return (int)item.Value["exp"];
                }
            }
            return 0;
        }
        /// <summary>
        /// 计算基础工资
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public int GetBaseLvSalary(int lv, int clerkId)
        {
            // Base salary is the clerk's salary_base plus lv times the star row's salary_add, e.g.
            // 100 + 4*20 = 180.
            Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", clerkId);
            Dictionary<string, JsonData> dataStar = GetConfigData("data_clerk_star", (int)dataClerk["star"]);
            int key = (int)dataClerk["salary_base"] + lv * (int)dataStar["salary_add"];
            return key;
        }

        /// <summary>
        /// Reads base_power from the clerk config; no buffs are applied here.
        /// </summary>
        public int GetMaxPower(int id)
        {
            Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", id);
            return (int)dataClerk["base_power"];
        }

        /// <summary>
        /// BaseLvUp stops adding experience once lv reaches this config cap.
        /// </summary>
        public int GetMaxlv(int id)
        {
            Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", id);
            return (int)dataClerk["max_lv"];
        }

        /// <summary>
        /// 员工薪资修改
        /// 
        /// 
        /// 调用接口案例：UpdateClerkSalary(2, 1);
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="salary"></param>
        /// <param name="time"></param>
        public void UpdateClerkSalary(int id, int salary, double time)
        {
            // salary is a change, not a new total. The stored raise may not go below zero, so a
            // cut larger than the current raise is refused with a tip: addSalary 10 with salary
            // -15 is refused, while -10 brings the raise to 0.
            if (SpecialClerkCheck(id))
            {
                return;
            }
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    if (item.sta == ClerkWorkStatus.FIRE)
                    {
                        continue;
                    }
                    if (item.addSalary + salary < 0)
                    {
                        EventCenter.Send(EventType.UI_TIP, "不能低于最低薪水");
                        return;
                    }

                    item.addSalary += salary;
                    if (item.addSalary <= 0)
                    {
                        item.addSalary = 0;
                    }
                    //基础重新计算
                    item.salary = 0;
                    UpdateSalary(item);
                    // Mood changes by salary_mood times the change, so with a positive salary_mood
                    // a cut lowers mood.
                    UpdateMood(id, Common.GetGlobalValue("salary_mood") * (salary), time);

                    EventCenter.Send(EventType.CLERK_SALARY_UPDATE, id, salary);

                    // Handbook key "0" keeps only the time of the latest raise; the amount shown
                    // later is read from addSalary when it is displayed.
                    SetClerkHandbookSalary(item.id, item.addSalary);
                    return;
                }
            }


        }

        /// <summary>
        /// 接口 PostInfo
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public ClerkPostLv GetPostInfo(List<ClerkPostLv> list, int post)
        {
            // Returns the first entry with a matching postType, or null.
            foreach (ClerkPostLv item in list)
            {
                if (post == item.postType)
                {
                    return item;
                }
            }
            return null;
        }


        //无地使用
        private void UpdatePostSta(List<ClerkPostLv> list, int post, int sta)
        {
            foreach (ClerkPostLv item in list)
            {
                if (post == item.postType)
                {
                    item.sta = sta;
                    return;
                }
            }
        }
        /// <summary>
        /// 员工工作状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sta"></param>
        /// <param name="post"></param>
        public void UpdateClerkWorkStatus(int id, ClerkWorkStatus sta, ClerkPostType post)
        {

            // Sets post and status directly, with no capacity check and no events. The slot lists
            // are not touched, so callers must keep them in step.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    item.post = post;
                    item.sta = sta;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false for an unknown id, an unchanged status or a full post. Only ON_WORK is
        /// checked for capacity, against the post already stored on the clerk, and only ON_WORK
        /// sends CLERK_ON_WORK; every successful change sends CLERK_WORK_UPDATE.
        /// </summary>
        public bool UpdateClerkWorkStatus(int id, ClerkWorkStatus sta, double time, bool tip)
        {
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    //不能设置相同状态
                    if (item.sta == sta)
                    {
                        return false;
                    }
                    if (sta == ClerkWorkStatus.ON_WORK)
                    {
                        //岗位人数上限检查
                        if (OnWorkCountCheck(item.post))
                        {
                            EventCenter.Send(EventType.UI_TIP, "员工数量上限");
                            return false;
                        }

                        item.sta = sta;
                        EventCenter.Send(EventType.CLERK_ON_WORK, id);
                    }
                    //工作中到空闲
                    else if (sta == ClerkWorkStatus.FREE)
                    {
                        //没有安排到工作岗位：休息室/布告栏/休息
                        item.sta = sta;
                    }
                    //工作中到布告栏
                    else
                    {
                        //没有安排到工作岗位：休息室/布告栏/休息
                        item.sta = sta;
                    }
                    EventCenter.Send(EventType.CLERK_WORK_UPDATE, id);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检测该工作岗位是否达到岗位上限
        /// </summary>
        /// <returns></returns>
        public bool OnWorkCountCheck(ClerkPostType post)
        {
            // Returns true when the post is full, counting filled slots rather than clerk
            // statuses. Other post types count 0 against a cap of 1 and are never full. E.g. chef
            // rows unlocked at game levels 1, 5 and 10 give a cap of 2 at game level 6, so two
            // filled chef slots mean full.
            int onWorkCount = OnWorkClerkCount(post);

            //岗位上限
            int maxCount = 1;
            if (IsChef(post))
            {
                maxCount = MaxCookerCount();
            }
            else if (IsWaiter(post))
            {
                maxCount = MaxWaiterCount();
            }
            else if (IsPurchase(post))
            {
                maxCount = MaxPurchaseCount();
            }
            else
            {
                maxCount = 1;
            }
            if (onWorkCount >= maxCount)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 厨师
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public bool IsChef(ClerkPostType post)
        {
            return post == ClerkPostType.CHEF;
        }
        /// <summary>
        /// 大厅员工
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public bool IsWaiter(ClerkPostType post)
        {
            return post == ClerkPostType.WAITER;
        }
        /// <summary>
        /// 采购员工
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public bool IsPurchase(ClerkPostType post)
        {
            return post == ClerkPostType.PURCHASE;
        }
        /// <summary>
        /// 会计员工
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public bool IsCashier(ClerkPostType post)
        {
            return post == ClerkPostType.MASTER;
        }

        /// <summary>
        /// 总在工的员工数量
        /// </summary>
        /// <returns></returns>
        public int OnWorkClerkCount()
        {
            // Counts by status: ON_WORK and OFF_WORK both count, the special clerk included when
            // it is in one of them.
            int count = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta == ClerkWorkStatus.ON_WORK || item.sta == ClerkWorkStatus.OFF_WORK)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 指定岗位的在工员工数量
        /// </summary>
        /// <returns></returns>
        public int OnWorkClerkCount(ClerkPostType post)
        {
            // Counts filled slots in the post's slot list; any other post type returns 0.
            int count = 0;
            if (post == ClerkPostType.CHEF)
            {
                for (int i = 0; i < this.clerkList.chefPostList.Count; i++)
                {
                    if (clerkList.chefPostList[i].id > 0)
                    {
                        count++;
                    }
                }
            }
            else if (post == ClerkPostType.WAITER)
            {
                for (int i = 0; i < this.clerkList.waiterPostList.Count; i++)
                {
                    if (clerkList.waiterPostList[i].id > 0)
                    {
                        count++;
                    }
                }
            }
            else if (post == ClerkPostType.PURCHASE)
            {
                for (int i = 0; i < this.clerkList.purchasePostList.Count; i++)
                {
                    if (clerkList.purchasePostList[i].id > 0)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        //获取大厅最大员工上限
        public int MaxWaiterCount()
        {
            return GetPostOpenCount((int)GameBase.Type.ClerkPostType.WAITER);
        }
        //获取厨师最大员工上限
        public int MaxCookerCount()
        {
            return GetPostOpenCount((int)GameBase.Type.ClerkPostType.CHEF);
        }
        //获取采购最大上限
        public int MaxPurchaseCount()
        {
            return GetPostOpenCount((int)GameBase.Type.ClerkPostType.PURCHASE);
        }

        /// <summary>
        /// 获取岗位解锁数
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        private int GetPostOpenCount(int post)
        {
            // Counts the data_clerk_post rows for the post whose game_lv the player has reached,
            // which is the number of unlocked slots.
            int num = 0;
            Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_clerk_post");
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in config)
            {
                if ((int)item.Value["post"] == post && gameLv >= (int)item.Value["game_lv"])
                {
                    num++;
                }
            }
            return num;
        }
        /// <summary>
        /// 同一岗位
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public bool SamePost(ClerkPostType p1, ClerkPostType p2)
        {
            return p1 == p2;
        }


        /// <summary>
        /// 上工时间计算
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public void UpdateOnWorkTime(int id, double time)
        {
            // Only the first start time is recorded: a nonzero onWorkTime leaves the record
            // unchanged.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == id)
                {
                    if (item.onWorkTime != 0)
                    {
                        break;
                    }
                    item.onWorkTime = time;
                    return;
                }
            }
        }
        /// <summary>
        /// 员工都上班
        /// </summary>
        public void ClerkOnWork()
        {
            // Every OFF_WORK clerk goes back to ON_WORK with one event each; FREE and travelling
            // clerks are untouched.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta == ClerkWorkStatus.OFF_WORK)
                {
                    item.sta = ClerkWorkStatus.ON_WORK;
                    EventCenter.Send(EventType.CLERK_ON_WORK, item.id);
                }
            }
            UpdateAllMood();
        }
        /// <summary>
        /// 员工都下班
        /// </summary>
        public void ClerkOffWork(double time)
        {
            // Moves ON_WORK clerks to OFF_WORK and then applies the end-of-shift mood changes.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta == ClerkWorkStatus.ON_WORK)
                {
                    item.sta = ClerkWorkStatus.OFF_WORK;

                    // The happy test reads the mood from MapOptManager, not the record's moodType.
                    // Happy clerks skip both mood changes.
                    if (MapOptManager.GetIntance().GetClerkMoodById(item.id) == MoodType.HAPPY)
                    {
                        continue;
                    }

                    _UpdateMood(item, Common.GetGlobalValue("onwork_mood"), time);

                    if (item.lockLv)
                    {
                        _UpdateMood(item, Common.GetGlobalValue("lock_lv_mood"), time);
                    }
                }
            }
        }

        //员工心情
        public void UpdateMood(int clerkId, int mood, double time)
        {
            // Unknown, special and fired clerks are ignored; the others go through _UpdateMood.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    if (IsSpecialOrFireClerk(item))
                    {
                        continue;
                    }
                    _UpdateMood(item, mood, time);
                    return;
                }
            }
        }

        /// <summary>
        /// Does nothing when mood is already at the limit in the direction of change. Otherwise it
        /// adds, clamps to [MOOD_MIN, MOOD_MAX] and reclassifies: at or above MOOD_HAPPY_NUM is
        /// HAPPY, below MOOD_ANGRY_NUM is ANGRY, anything else NORMAL.
        /// </summary>
        private void _UpdateMood(ClerkData role, int mood, double time)
        {
            if (role.mood >= Constant.MOOD_MAX && mood > 0 || (mood < 0 && role.mood <= Constant.MOOD_MIN))
            {
                return;
            }

            role.mood = role.mood + mood;

            int oldType = role.moodType;

            role.mood = role.mood > Constant.MOOD_MAX ? Constant.MOOD_MAX : role.mood;

            role.mood = role.mood < Constant.MOOD_MIN ? Constant.MOOD_MIN : role.mood;
            if (role.mood >= Constant.MOOD_HAPPY_NUM)
            {
                role.moodType = (int)MoodType.HAPPY;
            }
            else if (role.mood < Constant.MOOD_ANGRY_NUM)
            {
                role.moodType = (int)MoodType.ANGRY;
            }
            else
            {
                role.moodType = (int)MoodType.NORMAL;
            }

            // On a type change, entering ANGRY stamps angryTime for the leave timers in
            // GetClerkMoodType, and leaving ANGRY clears applyLeav.
            if (oldType != role.moodType)
            {
                if (role.moodType == (int)MoodType.ANGRY)
                {
                    role.angryTime = time;
                }
                if (role.moodType != (int)MoodType.ANGRY)
                {
                    role.applyLeav = false;
                }

                EventCenter.Send(EventType.CLERK_MOOD_TYPE_UPDATE, role.id);
            }
            // The event carries the requested change, not the clamped amount.
            EventCenter.Send(EventType.CLERK_MOOD_UPDATE, role.id, mood);
        }

        //返回比率，此比率结果修改价格
        public float GetClerkMoodRate(int clerkId)
        {
            // Returns 0 for an unknown id.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    return GetMoodRate((MoodType)item.moodType);
                }
            }
            return 0;
        }
        //比率
        public float GetMoodRate(MoodType mood)
        {
            //心情系数1%单位的数值
            if (mood == MoodType.ANGRY)
            {
                // E.g. a stored 20 returns 0.2; NORMAL returns 0.
                return Common.GetGlobalValue("mood_angry_rate") / 100f;
            }
            else if (mood == MoodType.HAPPY)
            {
                return Common.GetGlobalValue("mood_happy_rate") / 100f;
            }
            return 0;
        }

        /// <summary>
        /// Reading an ANGRY clerk's mood also advances its leave timers, measured from angryTime in
        /// the units of time. Past the longer limit the clerk is set to FIRE and the team buffs are
        /// re-evaluated. Past the shorter one applyLeav is set, and the request event is sent again
        /// on each call.
        /// </summary>
        public MoodType GetClerkMoodType(int clerkId, double time)
        {
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    if (item.moodType == (int)MoodType.ANGRY)
                    {
                        // The 720000 branch is tested first, so the longer threshold takes
                        // precedence over the 600000 one.
                        if (time - item.angryTime >= 720000d)
                        {
                            EventCenter.Send(EventType.CLERK_MOOD_LEAV, clerkId);
                            item.sta = ClerkWorkStatus.FIRE;
                            _delTeamBuff(GetConfigData("data_clerk", clerkId)["team_buff_list"]);
                        }
                        else if (time - item.angryTime >= 600000d)
                        {
                            item.applyLeav = true;
                            EventCenter.Send(EventType.CLERK_MOOD_APPLY_LEAV, clerkId);
                        }
                    }

                    return (MoodType)item.moodType;
                }
            }
            return MoodType.NORMAL;
        }
        public void UpdateAllMood()
        {
            foreach (ClerkData item in this.clerkList.list)
            {
            }
        }


        //强制改员工心情状态
        public void ForceResetMood(int clerkId, MoodType mood, double time)
        {
            // Sets the type directly and puts mood exactly at that type's threshold. NORMAL is
            // ignored, and a type that is already set sends nothing. angryTime is not stamped
            // again, and the mood event carries the enum value rather than a change.
            foreach (ClerkData clerk in clerkList.list)
            {
                if (clerk.id == clerkId)
                {
                    if (mood == MoodType.HAPPY)
                    {
                        if (clerk.moodType != (int)mood)
                        {
                            clerk.moodType = (int)mood;
                            clerk.mood = Constant.MOOD_HAPPY_NUM;
                            EventCenter.Send(EventType.CLERK_MOOD_TYPE_UPDATE, clerk.id);
                            EventCenter.Send(EventType.CLERK_MOOD_UPDATE, clerk.id, (int)mood);
                        }
                    }
                    else if (mood == MoodType.ANGRY)
                    {
                        if (clerk.moodType != (int)mood)
                        {
                            clerk.moodType = (int)mood;
                            clerk.mood = Constant.MOOD_ANGRY_NUM;
                            EventCenter.Send(EventType.CLERK_MOOD_TYPE_UPDATE, clerk.id);
                            EventCenter.Send(EventType.CLERK_MOOD_UPDATE, clerk.id, (int)mood);
                        }
                    }
                    return;
                }
            }
        }

        //奖励属性，也许是临时奖励
        public void RewardAttr(int clerkId, int attrType, int addType, int value)
        {
            // clerkId 0 applies the reward to every roster record, fired ones included; a positive
            // id stops after its record. addType 1 adds and any other value subtracts.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId || clerkId == 0)
                {
                    if (attrType == 2)
                    {
                        //该类型不处理
                    }
                    else if (attrType == 6)
                    {
                        // Type 6 is passed on as an experience event rather than applied here.
                        EventCenter.Send(EventType.CLERK_EXP_ADD, item.id, value);
                    }
                    else if (attrType == 50)
                    {
                        // Type 50 edits mood directly. It is clamped and reclassified like
                        // _UpdateMood, but without events and without changing angryTime or
                        // applyLeav.
                        if (addType == 1)
                        {
                            item.mood += value;
                        }
                        else
                        {
                            item.mood -= value;
                        }
                        item.mood = item.mood > Constant.MOOD_MAX ? Constant.MOOD_MAX : item.mood;
                        item.mood = item.mood < Constant.MOOD_MIN ? Constant.MOOD_MIN : item.mood;

                        if (item.mood >= Constant.MOOD_HAPPY_NUM)
                        {
                            item.moodType = (int)MoodType.HAPPY;
                        }
                        else if (item.mood < Constant.MOOD_ANGRY_NUM)
                        {
                            item.moodType = (int)MoodType.ANGRY;
                        }
                        else
                        {
                            item.moodType = (int)MoodType.NORMAL;
                        }
                    }
                    else
                    {
                        // Other types change an existing attrListAdd entry only; a type not in
                        // that list is ignored. The cached attrList is not rebuilt here, so
                        // GetClerkAttr shows the change after the next ResetClerkAttr, while
                        // GetPopular reads attrListAdd directly.
                        foreach (AttrInfo attr in item.attrListAdd)
                        {
                            if (attr.id == attrType)
                            {
                                if (addType == 1)
                                {
                                    attr.value += value;
                                }
                                else
                                {
                                    attr.value -= value;
                                }
                                break;
                            }
                        }
                    }
                    if (clerkId > 0)
                    {
                        break;
                    }
                }
            }
        }





        /// <summary>
        /// 员工经验
        /// </summary>
        /// //0-没升，1层级，2满级
        private int BaseLvUp(ClerkData clerk, int exp, double time)
        {
            // Nothing is added when the clerk is at the cap or below the post level the current
            // level row requires, so experience granted while blocked is dropped.
            int lvCap = GetMaxlv(clerk.id);
            if (clerk.lv >= lvCap)
            {
                return 0;
            }
            Dictionary<string, JsonData> nextLevel = GetConfigData("data_clerk_lv", clerk.lv);
            if (clerk.postLv < (int)nextLevel["post_lv"])
            {
                return 0;
            }

            bool bUp = false;//升级标志
            bool bFull = false;//满级标志

            //下一级需要的经验
            int nextExp = (int)nextLevel["exp"];
            // A row with exp at or below 0 adds nothing either.
            if (nextExp > 0)//未满级
            {
                //增加经验
                clerk.exp += exp;
                // E.g. lv 3 with exp 80, needing 100 and gaining 50: exp 130 reaches 100, so lv
                // becomes 4. If level 4 is allowed, the carry is 30 and the loop below keeps
                // levelling while the carry still meets the threshold.
                if (clerk.exp >= nextExp)//当前经验大于下一级升级经验
                {
                    clerk.lv++;

                    nextLevel = GetConfigData("data_clerk_lv", clerk.lv);
                    // When the new level is at the cap or needs a higher post level, exp is zeroed
                    // and the result is 2, which UpdateClerkExp turns into lockLv.
                    if (clerk.postLv < (int)nextLevel["post_lv"] || clerk.lv >= lvCap)//且下级所需的岗位等级>当前等级 或 岗位等级 >= 员工满级到顶
                    {
                        clerk.exp = 0;
                        bFull = true;
                    }
                    else
                    {
                        clerk.exp -= nextExp;
                        while (true)
                        {
                            if (clerk.exp < (int)nextLevel["exp"])
                            {
                                break;
                            }
                            clerk.lv++;
                            Dictionary<string, JsonData> checkLevel = GetConfigData("data_clerk_lv", clerk.lv);
                            if (clerk.postLv < (int)checkLevel["post_lv"] || clerk.lv >= lvCap)
                            {
                                bFull = true;
                                clerk.exp = 0;
                                break;
                            }
                            clerk.exp -= (int)nextLevel["exp"];
                        }
                    }
                    bUp = true;
                }
            }

            if (bFull)
            {
                return 2;
            }
            else if (bUp)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 查找员工
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public ClerkPostType GetClerkPost(int clerkId)
        {
            // Finds which slot list holds the id, checking chef, then waiter, then purchase. Pass
            // a real id: empty slots hold 0 and would match 0.
            for (int i = 0; i < this.clerkList.chefPostList.Count; i++)
            {
                if (clerkList.chefPostList[i].id == clerkId)
                {
                    return ClerkPostType.CHEF;
                }
            }
            for (int i = 0; i < this.clerkList.waiterPostList.Count; i++)
            {
                if (clerkList.waiterPostList[i].id == clerkId)
                {
                    return ClerkPostType.WAITER;
                }
            }
            for (int i = 0; i < this.clerkList.purchasePostList.Count; i++)
            {
                if (clerkList.purchasePostList[i].id == clerkId)
                {
                    return ClerkPostType.PURCHASE;
                }
            }
            return ClerkPostType.NONE;
        }
        public int GetPostIndex(int clerkId)
        {
            // Returns the index within whichever list holds the clerk, not the slot's pos value;
            // an absent clerk also gives 0, the same as the first index.
            for (int i = 0; i < this.clerkList.chefPostList.Count; i++)
            {
                if (clerkList.chefPostList[i].id == clerkId)
                {
                    return i;
                }
            }
            for (int i = 0; i < this.clerkList.waiterPostList.Count; i++)
            {
                if (clerkList.waiterPostList[i].id == clerkId)
                {
                    return i;
                }
            }
            for (int i = 0; i < this.clerkList.purchasePostList.Count; i++)
            {
                if (clerkList.purchasePostList[i].id == clerkId)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// Places the clerk in slot pos of the post and marks them ON_WORK with that post, with no
        /// capacity check. The id must be in the roster, and fired or travelling clerks are
        /// refused. For other post types no slot changes, but status and post are still set.
        /// </summary>
        public void SetPosCherk(ClerkPostType postType, int pos, int clerkId)
        {
            ClerkData clerk = GetClerkInfo(clerkId);
            if (clerk.sta == ClerkWorkStatus.FIRE || clerk.sta == ClerkWorkStatus.TRAVEL)
            {
                EventCenter.Send(EventType.UI_TIP, "游历中，不可操作");
                return;
            }

            if (postType == ClerkPostType.CHEF)
            {
                _SetPosClerk(clerkList.chefPostList, pos, clerkId);
            }
            else if (postType == ClerkPostType.WAITER)
            {
                _SetPosClerk(clerkList.waiterPostList, pos, clerkId);
            }
            else if (postType == ClerkPostType.PURCHASE)
            {
                _SetPosClerk(clerkList.purchasePostList, pos, clerkId);
            }
            //岗位操作

            UpdateClerkWorkStatus(clerkId, ClerkWorkStatus.ON_WORK, postType);
            EventCenter.Send(EventType.CLERK_WORK_UPDATE, clerkId);
            EventCenter.Send(EventType.CLERK_ON_WORK, clerkId);
        }
        /// <summary>
        /// Slots are matched by their pos field, not by list index. An occupied slot's clerk is set
        /// FREE with no post before being replaced, and a pos with no slot yet appends a new one.
        /// </summary>
        private void _SetPosClerk(List<TypePosInfo> postList, int pos, int clerkId)
        {
            for (int i = 0; i < postList.Count; i++)
            {
                if (postList[i].pos == pos)
                {
                    if (postList[i].id > 0)
                    {
                        UpdateClerkWorkStatus(postList[i].id, ClerkWorkStatus.FREE, ClerkPostType.NONE);
                    }
                    postList[i].id = clerkId;

                    return;
                }
            }
            TypePosInfo newPost = new TypePosInfo();
            newPost.pos = pos;
            newPost.id = clerkId;
            postList.Add(newPost);
        }


        public void RemovePosCherk(ClerkPostType postType, int pos)
        {
            if (postType == ClerkPostType.CHEF)
            {
                _RemovePosClerk(clerkList.chefPostList, pos);
            }
            else if (postType == ClerkPostType.WAITER)
            {
                _RemovePosClerk(clerkList.waiterPostList, pos);
            }
            else if (postType == ClerkPostType.PURCHASE)
            {
                _RemovePosClerk(clerkList.purchasePostList, pos);
            }
        }
        /// <summary>
        /// Frees the occupant and sets the slot id to 0 but keeps the slot. The update event
        /// carries the old id even when it was 0, and a pos with no slot does nothing.
        /// </summary>
        private void _RemovePosClerk(List<TypePosInfo> postList, int pos)
        {
            for (int i = 0; i < postList.Count; i++)
            {
                if (postList[i].pos == pos)
                {
                    int old = postList[i].id;

                    if (postList[i].id > 0)
                    {
                        UpdateClerkWorkStatus(postList[i].id, ClerkWorkStatus.FREE, ClerkPostType.NONE);
                    }
                    postList[i].id = 0;

                    EventCenter.Send(EventType.CLERK_WORK_UPDATE, old);
                    return;
                }
            }
        }
        /// <summary>
        /// 0 means an empty or missing slot, or a post type without slots.
        /// </summary>
        public int GetPosCherk(ClerkPostType postType, int pos)
        {
            if (postType == ClerkPostType.CHEF)
            {
                return _GetPosClerk(clerkList.chefPostList, pos);
            }
            else if (postType == ClerkPostType.WAITER)
            {
                return _GetPosClerk(clerkList.waiterPostList, pos);
            }
            else if (postType == ClerkPostType.PURCHASE)
            {
                return _GetPosClerk(clerkList.purchasePostList, pos);
            }
            return 0;
        }
        private int _GetPosClerk(List<TypePosInfo> postList, int pos)
        {
            for (int i = 0; i < postList.Count; i++)
            {
                if (postList[i].pos == pos)
                {
                    return postList[i].id;
                }
            }
            return 0;
        }

        /// <summary>
        /// One entry per data_clerk_post row of this type, in config enumeration order. An entry is
        /// locked while the player's game level is below the row's game_lv; its occupant comes from
        /// the slot lists, or 0 when empty.
        /// </summary>
        public List<LockTypePosInfo> GetClerkPosList(ClerkPostType postType)
        {
            List<LockTypePosInfo> list = new List<LockTypePosInfo>();
            Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_clerk_post");
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in config)
            {
                if ((int)item.Value["post"] == (int)postType)
                {
                    LockTypePosInfo lockPos = new LockTypePosInfo();
                    lockPos.bLock = gameLv < (int)item.Value["game_lv"];
                    lockPos.pos = (int)item.Value["pos"];
                    lockPos.id = GetPosCherk(postType, lockPos.pos);
                    list.Add(lockPos);
                }
            }
            return list;
        }
        public int GetPosCherkCount(ClerkPostType postType)
        {
            if (postType == ClerkPostType.CHEF)
            {
                return _GetPosClerkCount(clerkList.chefPostList);
            }
            else if (postType == ClerkPostType.WAITER)
            {
                return _GetPosClerkCount(clerkList.waiterPostList);
            }
            else if (postType == ClerkPostType.PURCHASE)
            {
                return _GetPosClerkCount(clerkList.purchasePostList);
            }
            return 0;
        }
        /// <summary>
        /// Counts slots whose occupant id is above 0.
        /// </summary>
        private int _GetPosClerkCount(List<TypePosInfo> postList)
        {
            int num = 0;
            for (int i = 0; i < postList.Count; i++)
            {
                if (postList[i].id > 0)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// 员工自动安置
        /// </summary>
        /// <param name="clerkId"></param>
        public bool AutoSetClerkPost(int clerkId)
        {
            // Tries post types 1, 2 and 3, paired with attributes 10, 11 and 9, and takes the
            // first unlocked empty slot in config order. Placement goes through SetPosCherk, which
            // marks the clerk ON_WORK. Returns false with the clerk unplaced when every unlocked
            // slot is taken.
            Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", clerkId);

            List<AttrInfo> attrList = GetClerkAttr(clerkId);



            //单元素可以分离,配置id，属性值，岗位调配权重
            int[] cook = { 0, 0, 0 };
            int[] waiter = { 0, 0, 0 };
            int[] police = { 0, 0, 0 };

            foreach (AttrInfo itemAttr in attrList)
            {
                if (itemAttr.id == 10)
                {
                    cook = new int[] { itemAttr.id, itemAttr.value, 1 };
                }
                else if (itemAttr.id == 11)
                {
                    waiter = new int[] { itemAttr.id, itemAttr.value, 2 };
                }
                else if (itemAttr.id == 9)
                {
                    police = new int[] { itemAttr.id, itemAttr.value, 3 };
                }
            }

            List<int[]> attrList1 = new List<int[]>();
            attrList1.Add(cook);
            attrList1.Add(waiter);
            attrList1.Add(police);

            //按岗位顺序排序
            attrList1.Sort((int[] a, int[] b) =>
            {
                // Sorting uses only the third column, so attribute values do not affect the order.
                // A clerk lacking one of the attributes keeps that triplet at zeros, which sorts
                // first and searches post type 0.
                return a[2] - b[2];
            });
            //优先负责厨师，如果没有则负责大堂，然后是采买
            for (int i = 0; i < attrList1.Count; i++)
            {
                ClerkPostType pType = (ClerkPostType)(attrList1[i][2]);
                Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_clerk_post");
                int gameLv = PlayerCtrl.GetIntance().GetGameLv();

                foreach (KeyValuePair<int, Dictionary<string, JsonData>> itemFind in config)
                {
                    if ((int)itemFind.Value["post"] == (int)pType && gameLv >= (int)itemFind.Value["game_lv"])
                    {
                        int pos = (int)itemFind.Value["pos"];
                        if (GetPosCherk(pType, pos) == 0)
                        {
                            SetPosCherk(pType, pos, clerkId);
                            return true;
                        }

                    }
                }
            }
            //处理待机
            return false;
        }


        /// <summary>
        /// Id 1 is the only special clerk; IsSpecialOrFireClerk tests the same id.
        /// </summary>
        public bool SpecialClerkCheck(int clerkId)
        {
            if (clerkId == 1)//贾娜
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 贾娜或开除
        /// </summary>
        /// <param name="clerk"></param>
        /// <returns></returns>
        public bool IsSpecialOrFireClerk(ClerkData clerk)
        {
            // The combined filter used by most roster lists and counts here.
            if (clerk.id == 1 || clerk.sta == ClerkWorkStatus.FIRE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取岗位
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public ClerkWorkStatus GetWorkStatus(int clerkId)
        {
            // An unknown id reports FREE.
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    return item.sta;
                }
            }
            return ClerkWorkStatus.FREE;
        }
        /// <summary>
        /// 岗位名
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public string GetPostName(ClerkPostType post)
        {
            // Matches the data_clerk_type row whose id equals the post number; null when there is
            // none.
            Dictionary<int, Dictionary<string, JsonData>> config = GameDataConfig.getConfig("data_clerk_type");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in config)
            {
                Dictionary<string, JsonData> detail = item.Value;
                if ((int)detail["id"] == (int)post)
                {
                    return (string)detail["post_name"];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取员工系统配置信息
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public Dictionary<string, JsonData> GetClerkConfigInfo(int clerkId)
        {
            return GameDataConfig.getConfigData("data_clerk", clerkId);
        }

        /// <summary>
        /// 客栈人气值
        /// </summary>
        /// <returns></returns>
        public float GetPopular()
        {
            // Uses base-plus-level attributes and attrListAdd for every roster entry, fired ones
            // excluded. Glamour (GLAM) is summed. Popularity is the highest add_popularity whose
            // sum_glam threshold is reached.
            float totalGlam = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.sta == ClerkWorkStatus.FIRE)
                {
                    continue;
                }
                List<AttrInfo> attrList = BasettrList(item.id, item.lv);
                combineAttr(attrList, item.attrListAdd, 1);

                foreach (AttrInfo attr in attrList)
                {
                    if (attr.id == (int)AttrDicType.GLAM)
                    {
                        totalGlam += attr.value;
                        break;
                    }
                }
            }

            float popular = 0;
            Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_clerk_popularity");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in config)
            {
                int line = (int)item.Value["sum_glam"];
                int means = (int)item.Value["add_popularity"];
                if (totalGlam >= line)
                {
                    popular = popular >= means ? popular : means;
                }
            }

            return popular;
        }


        /// <summary>
        /// 获得大厅员工的总属性值
        /// </summary>
        /// <returns></returns>
        public int GetWaiterScore()
        {
            // Sums attribute 11 from GetSceneAttr, so scene buffs count. The filter is the stored
            // post alone, not status or firing.
            int value = 0;

            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsWaiter(item.post))
                {
                    List<AttrInfo> attrList = GetSceneAttr(item.id, item.postLv);
                    foreach (AttrInfo attr in attrList)
                    {
                        if (attr.id == 11)//魅力属性
                        {
                            value += attr.value;
                            break;
                        }
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// 获得采买员工的总属性值
        /// </summary>
        /// <returns></returns>
        public int GetPurchaseScore()
        {
            // Same as GetWaiterScore for PURCHASE posts and attribute 9.
            int value = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsPurchase(item.post))
                {
                    List<AttrInfo> attrList = GetSceneAttr(item.id, item.postLv);
                    foreach (AttrInfo attr in attrList)
                    {
                        if (attr.id == 9)//勤快属性
                        {
                            value += attr.value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获得厨师的总属性值
        /// </summary>
        /// <returns></returns>
        public int GetCookerScore()
        {
            // Same as GetWaiterScore for CHEF posts and attribute 10.
            int value = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsChef(item.post))
                {
                    List<AttrInfo> attrList = GetSceneAttr(item.id, item.postLv);
                    foreach (AttrInfo attr in attrList)
                    {
                        if (attr.id == 10)//炒菜属性
                        {
                            value += attr.value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获得所有在工员工的速度总和
        /// </summary>
        /// <returns></returns>
        public int GetClerkAllSpeed()
        {
            // Adds attribute 8, after scene buffs and the percentage speed step, for non-special
            // clerks that are on or off work.
            int value = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))
                {
                    continue;
                }

                if (item.sta == ClerkWorkStatus.OFF_WORK || (int)item.sta == (int)ClerkWorkStatus.ON_WORK)
                {
                    List<AttrInfo> attrList = GetSceneAttr(item.id, item.postLv);

                    foreach (AttrInfo attr in attrList)
                    {
                        if (attr.id == 8)
                        {
                            value += attr.value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 刚安排员工指定id属性列表
        /// </summary>
        /// <param name="baseId"></param>
        /// <returns></returns>
        public List<AttrInfo> GetSceneAttr(int baseId, int postLv)
        {
            //员工属性列表
            List<AttrInfo> attrInfo = GetClerkAttr(baseId);
            //自带技能增加属性列表
            List<AttrInfo> buffList = GetBuffAttr(baseId, postLv);

            // The cached attributes and skill buffs are merged into a new list, so the later buff
            // layers never touch the clerk's stored attrList. Clerks not in the scene get only
            // these two layers.
            List<AttrInfo> newAttrList = new List<AttrInfo>();
            ClerkCtrl.GetIntance().combineAttr(newAttrList, attrInfo, 1);
            ClerkCtrl.GetIntance().combineAttr(newAttrList, buffList, 1);


            if (!MapOptManager.GetIntance().ClerkInScene(baseId))
            {
                return newAttrList;
            }
            //按员工Id属性增加
            ResetClerkAttrBuff(baseId, BuffTargetType.CLERK_ID, newAttrList);
            //附近的员工属性
            ResetClerkAttrBuff(baseId, BuffTargetType.NEAR, newAttrList);
            //同职业属性增加--单技能
            ResetClerkAttrBuff(baseId, BuffTargetType.POST_TYPE, newAttrList);
            //同心情属性

            ResetClerkAttrBuff(baseId, BuffTargetType.STATE_TYPE, newAttrList);
            //同性别属性
            ResetClerkAttrBuff(baseId, BuffTargetType.CLERK_SEX_TYPE, newAttrList);

            //全体/客栈全局属性
            ResetClerkAttrBuff(baseId, BuffTargetType.ALL, newAttrList);


            //按百分比加速
            for (int i = 0; i < newAttrList.Count; i++)
            {
                // Attribute 51 is a percentage boost to attribute 8: speed 40 with 51 at 25 gives
                // 50. Convert.ToInt16 rounds to the nearest value with ties to even, so 41 * 1.25
                // = 51.25 gives 51.
                if (newAttrList[i].id == 51)
                {
                    for (int j = 0; j < newAttrList.Count; j++)
                    {
                        if (newAttrList[j].id == 8)
                        {
                            newAttrList[j].value = Convert.ToInt16(newAttrList[j].value * (1 + (newAttrList[i].value / 100f)));
                            break;
                        }
                    }
                }
            }

            return newAttrList;
        }
        //叠加全局和游戏buff属性
        private void ResetClerkAttrBuff(int id, BuffTargetType type, List<AttrInfo> attrInfo)
        {
            //全局属性增益计算
            List<AttrInfo> globleBuff = MapOptManager.GetIntance().GetGlobalBuff().GetClerkAttrBuff(id, type);
            // Adds two sources for the target type: global buffs from MapOptManager and this
            // controller's game buffs.
            ClerkCtrl.GetIntance().combineAttr(attrInfo, globleBuff, 1);

            List<AttrInfo> newBuff = ClerkCtrl.GetIntance().GetGameBuff().GetClerkAttrBuff(id, type);
            ClerkCtrl.GetIntance().combineAttr(attrInfo, newBuff, 1);
        }




        /// <summary>
        /// 获取厨艺属性
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public float GetClerkCookAttr(int clerkId)
        {
            // Reads attribute 10 from the cached list, without skill or scene buffs.
            foreach (AttrInfo attr in GetClerkAttr(clerkId))
            {
                if (attr.id == 10)//炒菜属性
                {
                    return attr.value;
                }
            }
            return 0;
        }




        /// <summary>
        /// 设置厨师系统属性表
        /// 做哪个菜
        /// </summary>
        /// <param name="menuId"></param>
        /// <param name="clerkId"></param>
        public void SetCookerMenu(int menuId, int clerkId)
        {
            // A different menu first releases the old menu's chef in MenuCtrl; the same menu or an
            // unknown clerk changes nothing.
            for (int i = 0; i < this.clerkList.list.Count; i++)
            {
                if (clerkList.list[i].id == clerkId)
                {
                    if (menuId == clerkList.list[i].menuId)
                    {
                        return;
                    }

                    MenuCtrl.GetIntance().DelMenuChef(clerkList.list[i].menuId);
                    clerkList.list[i].menuId = menuId;
                    break;
                }
            }
        }


        /// <summary>
        /// Gives an empty result for an unknown clerk or key; a null dicData is created on read.
        /// </summary>
        public string GetClerkOtherSet(int clerkId, string key)
        {
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    if (item.dicData == null)
                    {
                        item.dicData = new Dictionary<string, string>();
                        return "";
                    }
                    else
                    {
                        if (item.dicData.ContainsKey(key))
                        {
                            return item.dicData[key];
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Inserts or overwrites the key; unknown clerks are ignored.
        /// </summary>
        public void UpdateClerkOtherSet(int clerkId, string key, string value)
        {
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.id == clerkId)
                {
                    if (item.dicData == null)
                    {
                        item.dicData = new Dictionary<string, string>();
                    }
                    item.dicData[key] = value;
                    break;
                }
            }
        }

        /// <summary>
        /// 经验加成计算
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="intel"></param>
        /// <param name="exp_add"></param>
        /// <returns></returns>
        public float ExpCalculate(float exp, float intel, float exp_add)
        {
           // The multiplier is 1 + exp_add/100 + intel*0.002: exp 100, exp_add 20 and intel 50
           // give 1.3 * 100 = 130.
           return ((1 + exp_add/100 + intel * 0.002f) * exp);
        }
        /// <summary>
        /// 精力上限计算
        /// </summary>
        /// <param name="power_max"></param>
        /// <returns></returns>
        public float MaxPowerCalculate(float power_max)
        {
            return power_max;
        }
        /// <summary>
        /// 烹饪属性加成计算
        /// 员工厨艺属性/400
        /// </summary>
        /// <param name="cook"></param>
        /// <returns></returns>
        public float CookAttrCalculate(float cook)
        {
            // A cook value of 200 gives 0.5.
            return cook / 400f;
        }


        /// <summary>
        /// 菜品花费时间计算
        /// </summary>
        /// <param name="menuList"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public float CookTimeCalculate(List<GameBase.Type.MenuInfo> menuList, float speed)
        {
            // Global cook_time divided by 1 + (speed + menu speed)/100: cook_time 60, speed 30 and
            // menu speed 20 give 60 / 1.5 = 40.
            float menuSpeed = MenuCtrl.GetIntance().GetMenuSpeedAttr(menuList);
            return ((float)((float)Common.GetGlobalValue("cook_time") / (1 + (speed + menuSpeed) / 100f)));
        }


        /// <summary>
        /// 单次员工生成订单数
        /// </summary>
        /// <param name="valueElo"></param>
        /// <returns></returns>
        public float OrderCountCalculate(float valueElo)
        {
            // elo 100 gives 0.1 + 0.2 = 0.3.
            return 0.1f + (valueElo * 0.002f);
        }


        /// <summary>
        /// 初始化员工团队buff
        /// </summary>
        private void InitClerkBuff(int clerkId)
        {

            // Only team buffs are evaluated when a clerk is hired; no personal buff is added here.
            Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", clerkId);
            _addTeamBuff(dataClerk["team_buff_list"]);
        }

        /// <summary>
        /// 增加-员工
        /// </summary>
        /// <param name="list"></param>
        /// <param name="clerkId"></param>
        private void _addBuffList(JsonData list, int clerkId)
        {
            // Each buff is stored under "clerk_"+id, the key DelClerkBuff removes on firing.
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int buffId = (int)list[i];
                    AddGameBuff(buffId, "clerk_" + clerkId);
                }
            }
        }
        /// <summary>
        /// 增加-员工-新功能升级获得技能
        /// </summary>
        /// <param name="list"></param>
        /// <param name="clerkId"></param>
        private void _addBuffList(List<int> list, int clerkId)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int buffId = list[i];
                    AddGameBuff(buffId, "clerk_" + clerkId);
                }
            }
        }
        /// <summary>
        /// 增加-团队
        /// </summary>
        /// <param name="list"></param>
        private void _addTeamBuff(JsonData list)
        {
            // Each team buff id listed for the clerk is evaluated through AddTeamBuff.
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int teamBuffId = (int)list[i];
                    AddTeamBuff(teamBuffId);
                }
            }
        }
        /// <summary>
        /// 删除-团队: a team buff that is on is re-evaluated once a member has left
        /// </summary>
        /// <param name="list"></param>
        private void _delTeamBuff(JsonData list)
        {
            // Ids not in teamBuffList are skipped.
            for (int i = 0; i < list.Count; i++)
            {
                int teamBuffId = (int)list[i];
                if (TeamBuffExistCheck(teamBuffId))
                {
                    DelTeamBuff(teamBuffId);
                }
            }
        }
        /// <summary>
        /// 删除指定类型的buff
        /// </summary>
        /// <param name="clerkId"></param>
        private void DelClerkBuff(int clerkId)
        {
            DelGameBuff("clerk_" + clerkId);
        }









        /// <summary>
        /// Creates an empty container when none is loaded. AddGameBuff and the delete methods use
        /// the field directly and need it set already.
        /// </summary>
        public BuffBase GetGameBuff()
        {
            if (this.gameBuff == null)
            {
                this.gameBuff = new BuffBase();
            }
            return this.gameBuff;
        }
        /// <summary>
        /// 增加一个buff
        /// </summary>
        /// <param name="buffId"></param>
        /// <returns></returns>
        private void AddGameBuff(int buffId, string key)
        {
            // Only buffs with effect_type 1 are stored, and a refused add sends no event. The
            // buff_type picks which refresh event goes out: clerk, customer, table or popularity.
            Dictionary<string, JsonData> buffConfig = GameDataConfig.getConfigData("data_buff", buffId);

            if ((int)buffConfig["effect_type"] != 1)
            {
                return;
            }
            bool bExecute = this.gameBuff.AddBuff(buffId, 0, key);
            if (!bExecute)
            {
                return;
            }
            BuffType type = (BuffType)(int)buffConfig["buff_type"];
            if (type == BuffType.CLERK_ATTR)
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

        private void DelGameBuff(int buffId)
        {
            // Removal goes by the config main_type, not by the buff id; events follow the same
            // buff_type mapping as AddGameBuff.
            Dictionary<string, JsonData> buffConfig = GameDataConfig.getConfigData("data_buff", buffId);

            if ((int)buffConfig["effect_type"] != 1)
            {
                return;
            }
            this.gameBuff.DelBuffByMainType((int)buffConfig["main_type"]);
            BuffType type = (BuffType)(int)buffConfig["buff_type"];
            if (type == BuffType.CLERK_ATTR)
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
        private void DelGameBuff(string key)
        {
            this.gameBuff.DelBuff(key);
        }














        /// <summary>
        /// 员工当前技能是否有该buff
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="buffId"></param>
        /// <returns></returns>
        public bool IsBuffExist(int clerkId, int buffId)
        {
            // Checks only the clerk's configured spec_list, not the buffs currently active.
            Dictionary<string, JsonData> clerkConfig = GetConfigData("data_clerk", clerkId);
            JsonData skillList = clerkConfig["spec_list"];
            for (int i = 0; i < skillList.Count; i++)
            {
                if (buffId == (int)skillList[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends skillId unless it is already in the list.
        /// </summary>
        private void AddClerkSkill(int skillId, List<int> skillList)
        {
            foreach (int item in skillList)
            {
                if (skillId == item)
                {
                    return;
                }
            }
            skillList.Add(skillId);
        }
        /// <summary>
        /// 删除teambuff
        /// </summary>
        /// <param name="teamBuffId"></param>
        private void DelTeamBuff(int teamBuffId)
        {
            // Re-evaluates a team buff after the roster shrank. The current buff is found by using
            // the team row's buff_type as main type. If no tier is reached it is removed and the
            // team id dropped; if a different tier is reached it is swapped; an unchanged tier
            // returns early.
            Dictionary<string, JsonData> teamBuffConfig = GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            if ((int)teamBuffConfig["effect_type"] != 1)
            {
                return;
            }

            BuffInfo oldBuffInfo = this.gameBuff.GetMainTypeBuff((int)teamBuffConfig["buff_type"]);

            int newBuffId = TeamBuffOpenCheck(teamBuffId);
            if (newBuffId == 0)
            {
                if (oldBuffInfo != null)
                {
                    DelGameBuff(oldBuffInfo.buffId);

                    this.clerkList.teamBuffList.Remove(teamBuffId);
                }
            }
            else
            {
                if (oldBuffInfo != null)
                {
                    if (oldBuffInfo.buffId != newBuffId)
                    {
                        DelGameBuff(oldBuffInfo.buffId);

                        this.clerkList.teamBuffList.Remove(teamBuffId);
                    }
                    else
                    {
                        return;
                    }
                }

                AddGameBuff(newBuffId, null);
                this.clerkList.teamBuffList.Add(teamBuffId);
            }
        }

        public List<int> GetTeamBuffList()
        {
            // Returns the stored list itself, so changes made by a caller alter the saved team
            // buff ids.
            return this.clerkList.teamBuffList;
        }
        /// <summary>
        /// 增加teambuff
        /// </summary>
        /// <param name="teamBuffId"></param>
        private void AddTeamBuff(int teamBuffId)
        {
            // Counterpart of DelTeamBuff for a grown roster: no tier changes nothing and an equal
            // tier returns early. A different tier replaces the old buff and records the team id
            // again.
            Dictionary<string, JsonData> teamBuffConfig = GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            //可继续增加
            if ((int)teamBuffConfig["effect_type"] != 1)
            {
                return;
            }
            JsonData conditions = teamBuffConfig["open_condition"];

            int newBuffId = TeamBuffOpenCheck(teamBuffId);
            if (newBuffId == 0)
            {
                //未开启
                return;
            }
            BuffInfo oldBuffInfo = this.gameBuff.GetMainTypeBuff((int)teamBuffConfig["buff_type"]);
            if (oldBuffInfo != null)
            {
                if (oldBuffInfo.buffId != newBuffId)
                {
                    DelGameBuff(oldBuffInfo.buffId);

                    this.clerkList.teamBuffList.Remove(teamBuffId);
                }
                else
                {
                    return;
                }
            }
            AddGameBuff(newBuffId, null);
            this.clerkList.teamBuffList.Add(teamBuffId);
        }

        /// <summary>
        /// 是否存在该teambuff
        /// </summary>
        /// <param name="teamBuffId"></param>
        /// <returns></returns>
        private bool TeamBuffExistCheck(int teamBuffId)
        {
            // True when the team id is recorded as active.
            foreach (int item in this.clerkList.teamBuffList)
            {
                if (item == teamBuffId)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// teamBuff当前指定数量条件满足数[2,20]
        /// </summary>
        /// <param name="teamBuffId"></param>
        /// <returns></returns>
        public int TeamBuffOpenCheck(int teamBuffId)
        {
            // Counts how far a team condition is met and maps the count through buff pairs
            // [threshold, buffId], taking the largest threshold not above the count. E.g. pairs
            // [2,A] and [4,B] give A for a count of 3 and 0 for a count of 1. A threshold of 0
            // never wins because lastCount starts at 0.
            Dictionary<string, JsonData> teamBuffConfig = GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            JsonData conditions = teamBuffConfig["open_condition"];//例如：[153,18]
            JsonData buffInfoList = teamBuffConfig["buff"];//例如：[0，0]
            int num = (int)teamBuffConfig["open_type"];
            bool bExist = false;//未解锁

            // Type ONE: conditions list clerk ids, and the count is how many are in the roster,
            // not fired and not special.
            if (num == (int)TeamBuffOpenType.ONE)//指定员工数量
            {
                int totalMoney = 0;
                for (int i = 0; i < conditions.Count; i++)
                {
                    bExist = false;
                    foreach (ClerkData item in this.clerkList.list)
                    {
                        if (item.id == (int)conditions[i])
                        {
                            if (IsSpecialOrFireClerk(item))//特殊人物
                            {
                                continue;
                            }
                            bExist = true;
                            break;
                        }
                    }

                    if (bExist)
                    {
                        totalMoney++;
                    }
                }

                int lastMoney = 0;
                int tabelId = 0;
                for (int i = 0; i < buffInfoList.Count; i++)
                {
                    if (totalMoney >= (int)buffInfoList[i][0] && (int)buffInfoList[i][0] > lastMoney)
                    {
                        lastMoney = (int)buffInfoList[i][0];
                        tabelId = (int)buffInfoList[i][1];
                    }
                }
                return tabelId;
            }
            else if (num == (int)TeamBuffOpenType.TWO)//同类型员工数量
            {
                // Type TWO counts clerks whose data_clerk state equals conditions[0].
                int state = (int)conditions[0];
                int count = 0;
                foreach (ClerkData item in this.clerkList.list)
                {
                    if (IsSpecialOrFireClerk(item))//特殊人物
                    {
                        continue;
                    }
                    if ((int)GetConfigData("data_clerk", item.id)["state"] == state)
                    {
                        count++;
                    }
                }

                int lastCount = 0;
                int buffId = (int)0;
                for (int i = 0; i < buffInfoList.Count; i++)
                {
                    if (count >= (int)buffInfoList[i][0] && (int)buffInfoList[i][0] > lastCount)
                    {
                        lastCount = (int)buffInfoList[i][0];
                        buffId = (int)buffInfoList[i][1];
                    }
                }
                return buffId;
            }
            else if (num == (int)TeamBuffOpenType.THREE)
            {
                //性别
                int sex = (int)conditions[0];
                // Type THREE counts clerks whose data_clerk sex equals conditions[0].
                int count = 0;
                foreach (ClerkData item in this.clerkList.list)
                {
                    if (IsSpecialOrFireClerk(item))//特殊人物
                    {
                        continue;
                    }
                    if ((int)GetConfigData("data_clerk", item.id)["sex"] == sex)
                    {
                        count++;
                    }
                }

                int lastCount = 0;
                int buffId = (int)0;
                for (int i = 0; i < buffInfoList.Count; i++)
                {
                    if (count >= (int)buffInfoList[i][0] && (int)buffInfoList[i][0] > lastCount)
                    {
                        lastCount = (int)buffInfoList[i][0];
                        buffId = (int)buffInfoList[i][1];
                    }
                }
                return buffId;
            }
            else if (num == (int)TeamBuffOpenType.FOUR)//员工组合数量
            {
                // Type FOUR: each condition is a group of ids, and a group counts only when all
                // its members are present, not fired and not special. The first missing member
                // ends that group's check.
                int count = 0;
                for (int i = 0; i < conditions.Count; i++)
                {
                    for (int j = 0; j < conditions[i].Count; j++)
                    {
                        bExist = false;
                        foreach (ClerkData item in this.clerkList.list)
                        {
                            if (item.id == (int)conditions[i][j])
                            {
                                if (IsSpecialOrFireClerk(item))//特殊人物
                                {
                                    continue;
                                }
                                bExist = true;
                                break;
                            }
                        }

                        if (!bExist)
                        {
                            break;
                        }
                    }

                    if (bExist)
                    {
                        count++;
                    }
                }

                int lastCount = 0;
                int tableId = 0;
                for (int i = 0; i < buffInfoList.Count; i++)
                {
                    if (count >= (int)buffInfoList[i][0] && (int)buffInfoList[i][0] > lastCount)
                    {
                        lastCount = (int)buffInfoList[i][0];
                        tableId = (int)buffInfoList[i][1];
                    }
                }
                return tableId;
            }
            return 0;
        }

        /// <summary>
        /// 获取员工能量增加技能加成
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public int GetClerkPowerAdd(int clerkId)
        {
            // Adds the attribute 2 values from POST_TYPE buffs in both the global and this
            // controller's buff containers; other target types are not read.
            List<AttrInfo> glBuff = MapOptManager.GetIntance().GetGlobalBuff().GetClerkAttrBuff(clerkId, BuffTargetType.POST_TYPE);
            List<AttrInfo> newBuff = ClerkCtrl.GetIntance().GetGameBuff().GetClerkAttrBuff(clerkId, BuffTargetType.POST_TYPE);
            int pv = 0;
            for (int i = 0; i < glBuff.Count; i++)
            {
                if (glBuff[i].id == 2)//体力
                {
                    pv += glBuff[i].value;
                }
            }
            for (int i = 0; i < newBuff.Count; i++)
            {
                if (newBuff[i].id == 2)//体力
                {
                    pv += newBuff[i].value;
                }
            }
            return pv;
        }

        /// <summary>
        /// 叠加技能属性增益值
        /// </summary>
        public List<AttrInfo> GetBuffAttr(int clerkId, int postLv)
        {
            // clerkId must be in the roster. Merges the buff_attr pairs of held skills gained at
            // or below postLv whose data_buff row has buff_type 1 and targets POST_TYPE.
            ClerkData item = GetClerkInfo(clerkId);
            List<AttrInfo> newList = new List<AttrInfo>();

            for (int i = 0; i < item.newSkill.Count; i++)
            {
                //岗位等级未达到的技能不叠加
                if (item.newSkill[i].lv > postLv)
                {
                    continue;
                }
                int skillId = item.newSkill[i].skillId;
                Dictionary<string, JsonData> skillConfig = GameDataConfig.getConfigData("data_buff", skillId);
                if ((int)skillConfig["buff_type"] != 1)
                {
                    continue;
                }
                //叠加增益技能属性
                if ((int)skillConfig["buff_target_type"] != (int)BuffTargetType.POST_TYPE)
                {
                    continue;
                }
                List<AttrInfo> list = FormatAttr(skillConfig["buff_attr"]);
                combineAttr(newList, list, 1);
            }
            return newList;
        }

        private List<AttrInfo> FormatAttr(JsonData list)
        {
            // Turns [id, value] pairs into new AttrInfo entries.
            List<AttrInfo> newList = new List<AttrInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                AttrInfo newItem = new AttrInfo();
                newItem.id = (int)list[i][0];
                newItem.value = (int)list[i][1];
                newList.Add(newItem);
            }
            return newList;
        }

        public bool ISClerkBaseAttr(AttrDicType type)
        {
            // True only for SPEED, COOK, GLAM and ELO.
            if (type == AttrDicType.SPEED)
            {
                return true;
            }
            else if (type == AttrDicType.COOK)
            {
                return true;
            }
            else if (type == AttrDicType.GLAM)
            {
                return true;
            }
            else if (type == AttrDicType.ELO)
            {
                return true;
            }
            return false;
        }

        public int TotalAttr()
        {
            // Sums every cached attribute value, not just the four stats, for non-special clerks
            // with a post above 0 that are on or off work.
            int value = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (item.post > 0)
                {
                    if (item.sta == ClerkWorkStatus.ON_WORK || item.sta == ClerkWorkStatus.OFF_WORK)
                    {
                        if (IsSpecialOrFireClerk(item))//特殊人物
                        {
                            continue;
                        }
                        foreach (AttrInfo attr in item.attrList)
                        {
                            value += attr.value;
                        }
                    }
                }
            }
            return value;
        }

        public int GetClerkStarCount(int star)
        {
            // Counts clerks that are neither fired nor special and whose config star is at least
            // star.
            int count = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))//特殊人物
                {
                    continue;
                }
                if ((int)GetConfigData("data_clerk", item.id)["star"] >= star)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 等级数量
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public int GetClerkLvCount(int lv)
        {
            // An lv of 0 counts every clerk that is neither fired nor special.
            int count = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))//特殊人物
                {
                    continue;
                }
                if (item.lv >= lv)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetClerkPostLvCount(int lv)
        {
            // Counts clerks that are neither fired nor special and whose post level is at least
            // lv.
            int count = 0;
            foreach (ClerkData item in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(item))//特殊人物
                {
                    continue;
                }
                if (item.postLv >= lv)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 自动排班
        /// </summary>
        /// <param name="bestClerkId"></param>
        /// <returns></returns>
        public void GetBestClerkInfo(ref int bestClerkId, ref int bestTeam)
        {
            // Groups clerks that are neither fired nor special by config state into three post
            // groups. It picks the largest group, with ties going to chef and then waiter, and
            // within it the clerk with the highest sum of cached attribute values.
            List<ClerkData> attr1 = new List<ClerkData>();
            List<ClerkData> attr2 = new List<ClerkData>();
            List<ClerkData> attr3 = new List<ClerkData>();

            for (int i = 0; i < this.clerkList.list.Count; i++)
            {
                //不显示组别规划师
                if (this.clerkList.list[i].sta == ClerkWorkStatus.FIRE || IsSpecialOrFireClerk(this.clerkList.list[i]))
                {
                    continue;
                }

                Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", this.clerkList.list[i].id);




                int state = (int)dataClerk["state"];//岗位类型
                if (state == (int)ClerkPostType.CHEF)
                {
                    attr1.Add(this.clerkList.list[i]);
                }
                else if (state == (int)ClerkPostType.WAITER)
                {
                    attr2.Add(this.clerkList.list[i]);
                }
                else if (state == (int)ClerkPostType.PURCHASE)
                {
                    attr3.Add(this.clerkList.list[i]);
                }
            }


            if (attr1.Count >= attr2.Count && attr1.Count >= attr3.Count)
            {
                bestTeam = (int)ClerkPostType.CHEF;
                int best = 0;
                int id = 0;
                int tmp = 0;
                for (int i = 0; i < attr1.Count; i++)
                {
                    tmp = 0;
                    foreach (AttrInfo attr in attr1[i].attrList)
                    {
                        tmp += attr.value;
                    }

                    // A strict comparison keeps the first of equal sums. A group whose sums are
                    // all 0 or less leaves the id at 0, as does an empty roster, where the chef
                    // group is chosen.
                    if (tmp > best)
                    {
                        best = tmp;
                        id = attr1[i].id;
                    }
                }
                bestClerkId = id;
            }
            else if (attr2.Count >= attr1.Count && attr2.Count >= attr3.Count)
            {
                bestTeam = (int)ClerkPostType.WAITER;
                int best = 0;
                int id = 0;
                int tmp = 0;
                for (int i = 0; i < attr2.Count; i++)
                {
                    tmp = 0;
                    foreach (AttrInfo attr in attr2[i].attrList)
                    {
                        tmp += attr.value;
                    }

                    if (tmp > best)
                    {
                        best = tmp;
                        id = attr2[i].id;
                    }
                }
                bestClerkId = id;
            }
            else if (attr3.Count >= attr1.Count && attr3.Count >= attr2.Count)
            {
                bestTeam = (int)ClerkPostType.PURCHASE;
                int best = 0;
                int id = 0;
                int tmp = 0;
                for (int i = 0; i < attr3.Count; i++)
                {
                    tmp = 0;
                    foreach (AttrInfo attr in attr3[i].attrList)
                    {
                        tmp += attr.value;
                    }

                    if (tmp > best)
                    {
                        best = tmp;
                        id = attr3[i].id;
                    }
                }
                bestClerkId = id;
            }
        }

        // 采买相关-------------
        /// <summary>
        /// 获取采买岗位上的员工id集合
        /// </summary>
        /// <returns></returns>
        public List<int> GetPurchaseIdList()
        {
            // Occupants of purchase slots in config row order; empty slots are skipped.
            List<int> list = new List<int>();
            foreach (LockTypePosInfo item in GetClerkPosList(ClerkPostType.PURCHASE))
            {
                if (item.id > 0)
                {
                    list.Add(item.id);
                }
            }
            return list;
        }
        /// <summary>
        /// 采买
        /// </summary>
        /// <param name="clerkId"></param>
        public PurchaseData GetPurchase(int clerkId, int itemId, int r)
        {
            // r is the price percentage. discoust is r/10 in whole tenths, and savePrice is
            // ceil(cost * r/100), the amount passed to BuyPurchaseFood. E.g. cost 250 and r 75
            // give discoust 7 and savePrice 188 (187.5 rounded up); an r of 0 gives 0 and the
            // free-purchase tips.
            PurchaseData purchase = new PurchaseData();
            purchase.clerkId = clerkId;
            purchase.itemId = itemId;
            int cost = (int)GameDataConfig.getConfigData("data_market_random", itemId)["cost"];
            purchase.price = cost;
            purchase.discoust = r / 10;
            float num = cost * (r / 100f);
            purchase.savePrice = Mathf.CeilToInt(num);
            return purchase;
        }
        /// <summary>
        /// One purchase attempt for a clerk. The first attempt of the save always succeeds; later
        /// ones succeed when a uniform roll is at most purchase_base_rate/100 + speed/400, e.g. 0.6
        /// for a rate of 50 and speed 40.
        /// </summary>
        public void SetPurchase(int clerkId, int elo, float speed)
        {
            string clerkName = (string)GameDataConfig.getConfigData("data_clerk", clerkId)["name"];
            //随机当前采买成功率
            float randValue = UnityEngine.Random.Range(0f, 1f);
            float ggBase = Common.GetGlobalValue("purchase_base_rate") / 100f + speed / 400f;
            // A failed roll returns before purchaseCount rises, so the guaranteed success stays in
            // place until a successful pass runs.
            if (clerkList.purchaseCount > 0 && randValue > ggBase)
            {
                string answer = Common.GetClerkTalk(ANSWER.PURCHASE_NO_GOOD);
                EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
               $"{Common.ColorText("blue", clerkName)}{answer}",
               (int)0);
                return;
            }
            else
            {
                foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in GameDataConfig.getConfig("data_clerk_buy"))
                {
                    Dictionary<string, JsonData> detailData = item.Value;
                    int minValue = (int)detailData["value_range"][0];
                    int maxValue = (int)detailData["value_range"][1];
                    // Each data_clerk_buy row whose value_range holds elo, bounds included, makes
                    // its own purchase. Overlapping ranges therefore give several purchases, and
                    // no match gives none.
                    if (elo >= minValue && elo <= maxValue)
                    {
                        JsonData discoust = detailData["cost_rate"];

                        List<int[]> listDiscoust = new List<int[]>();

                        for (int i = 0; i < discoust.Count; i++)
                        {
                            listDiscoust.Add(new int[] { (int)discoust[i][0], (int)discoust[i][1] });
                        }

                        // The discount percentage and the item are each drawn by weight: discounts
                        // from the cost_rate pairs, items by their data_market_random rate.
                        int posDiscount = Common.RandomId(listDiscoust);

                        int r = (int)discoust[posDiscount][0];

                        JsonData itemList = detailData["item_list"];

                        List<int[]> listRand = new List<int[]>();

                        for (int i = 0; i < itemList.Count; i++)
                        {
                            int itemId = (int)itemList[i];
                            int rate = (int)GameDataConfig.getConfigData("data_market_random", itemId)["rate"];

                            listRand.Add(new int[] { itemId, rate });
                        }

                        int posItem = Common.RandomId(listRand);

                        int p = listRand[posItem][0];

                       

                        PurchaseData purchase = GetPurchase(clerkId, p, r);

                        clerkList.purchaseList.Add(purchase);

                        Dictionary<string, JsonData> dataItemSet = GameDataConfig.getConfigData("data_market_random", purchase.itemId);
                        // The tip names the first item of the reward row linked to the market
                        // entry.
                        Dictionary<string, JsonData> dataReward = GameDataConfig.getConfigData("data_reward", (int)dataItemSet["reward_list"]);
                        Dictionary<string, JsonData> itemRewardItem = GameDataConfig.getConfigData("data_item", (int)dataReward["reward_list"][0]);

                        if (purchase.discoust == 0)
                        {
                            MainTipType typeDis = new MainTipType();
                            typeDis.type = 1;
                            typeDis.s = $"采买：员工{Common.ColorText("blue", clerkName)}空手套白狼，获得了{(string)itemRewardItem["name"]}";
                            MainTipData tipModel = new MainTipData();
                            tipModel.dataList.Add(typeDis);
                            EventCenter.Send(EventType.UI_MAIN_TIP2, tipModel);
                            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.PURCHASE_FREE, 0, 1);

                        }
                        else
                        {
                            MainTipType typeDis = new MainTipType();
                            typeDis.type = 1;
                            typeDis.s = $"采买：{Common.ColorText("blue", clerkName)}以{Common.ColorText("green", purchase.discoust.ToString())}折的价格带回了{(string)itemRewardItem["name"]}";
                            MainTipData tipModel = new MainTipData();
                            tipModel.dataList.Add(typeDis);
                            EventCenter.Send(EventType.UI_MAIN_TIP2, tipModel);
                        }
                        MarketCtrl.GetIntance().BuyPurchaseFood(p, purchase.savePrice);

                        // The handbook event gets the saving, price minus the amount paid.
                        EventCenter.Send(EventType.CLERK_HANDBOOK, clerkId, 1, purchase.price - purchase.savePrice, 3);
                    }
                }
            }
            // The count rises on every successful roll, even when no range matched.
            ++clerkList.purchaseCount;
            TaskCtrl.GetIntance().PurchaseCountUpdate(clerkList.purchaseCount);
        }
        /// <summary>
        /// 返回采买信息
        /// </summary>
        /// <returns></returns>
        public List<int[]> GetPurchaseList()
        {
            // Each row is [clerkId, itemId, discoust, savePrice, price]; records with itemId 0 are
            // left out.
            List<int[]> list = new List<int[]>();

            foreach (PurchaseData item in clerkList.purchaseList)
            {
                if (item.itemId != 0)
                {
                    list.Add(new int[] { item.clerkId, item.itemId, item.discoust, item.savePrice, item.price });
                }
            }
            return list;
        }
        /// <summary>
        /// 清除采买信息
        /// </summary>
        public void ClearPurchaseList()
        {
        }
        // 采买相关-------end





        // 大采买相关-------------
        //新建一个物品数据
        private PurchaseItemData NewPurchaseItemData(int clerkId, List<int> itemList)
        {
            // Initial records start at sta 0 with no discount and people 0.
            PurchaseItemData data = new PurchaseItemData();
            data.clerkId = clerkId;
            data.sta = 0;
            data.discoust = 0;
            data.itemList = itemList;
            data.people = 0;
            return data;
        }

        //根据员工属性，获得随机物品id列表
        /// <summary>
        /// 设置采买物品
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="elo"></param>
        public void SetPurchaseItemInitData(int clerkId, int elo)
        {
            // Ids at or below 0 are ignored. For each data_clerk_buy row whose range holds elo, it
            // draws three items with replacement, so repeats can occur, and stores one record per
            // matching row.
            if (clerkId <= 0)
            {
                return;
            }
            string clerkName = (string)GameDataConfig.getConfigData("data_clerk", clerkId)["name"];

            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in GameDataConfig.getConfig("data_clerk_buy"))
            {
                Dictionary<string, JsonData> detailData = item.Value;
                int minValue = (int)detailData["value_range"][0];
                int maxValue = (int)detailData["value_range"][1];
                if (elo >= minValue && elo <= maxValue)
                {
                    JsonData itemList = detailData["item_list"];

                    List<int[]> listRand = new List<int[]>();

                    for (int i = 0; i < itemList.Count; i++)
                    {
                        int itemId = (int)itemList[i];
                        int rate = (int)GameDataConfig.getConfigData("data_market_random", itemId)["rate"];

                        listRand.Add(new int[] { itemId, rate });
                    }
                    List<int> listRandomList = new List<int>();

                    for (int i = 0; i < 3; i++)
                    {
                        int posItem = Common.RandomId(listRand);
                        listRandomList.Add(listRand[posItem][0]);
                    }


                    PurchaseItemData purchaseItem = NewPurchaseItemData(clerkId, listRandomList);
                    clerkList.purchaseItemList.Add(purchaseItem);
                }
            }
        }

        /// <summary>
        /// Adds the self-purchase record with clerkId 1, sta 1 and people set to the number of
        /// records before it, which SetPurchaseData counts down. E.g. three initial records give
        /// people 3.
        /// </summary>
        public void SetPurchaseItemData(List<int> itemList, int discoust)
        {
            PurchaseItemData purchaseItem = new PurchaseItemData();
            purchaseItem.clerkId = 1;
            purchaseItem.sta = 1;
            purchaseItem.discoust = discoust;
            purchaseItem.itemList = itemList;
            purchaseItem.people = clerkList.purchaseItemList.Count;
            clerkList.purchaseItemList.Add(purchaseItem);

            clerkList.purchaseSelfCount++;
            TaskCtrl.GetIntance().PurchaseSelfCount(clerkList.purchaseSelfCount);
        }


        /// <summary>
        /// 获取指定采买状态的物品数据
        /// </summary>
        /// <returns></returns>
        public PurchaseItemData GetPurchaseSta()
        {
            // Returns the first record with sta 1, the one SetPurchaseItemData adds, or null.
            foreach (PurchaseItemData item in clerkList.purchaseItemList)
            {
                if (item.sta == 1)//购买动作
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Buys one item of the active record per call, walking itemList from index people-1 down
        /// to 0. The discount in tenths is scaled by 10 to GetPurchase's percentage, so 8 becomes
        /// 80. It stops once people reaches 0 or no sta 1 record exists, and itemList needs at
        /// least people entries.
        /// </summary>
        public void SetPurchaseData()
        {
            PurchaseItemData item1 = GetPurchaseSta();
            if (item1 == null)
            {
                return;
            }
            if (item1.people <= 0)
            {
                return;
            }
            int itemId = item1.itemList[item1.people - 1];
            PurchaseData purchase = GetPurchase(1, itemId, item1.discoust * 10);

            clerkList.purchaseList.Add(purchase);

            Dictionary<string, JsonData> dataItemSet = GameDataConfig.getConfigData("data_market_random", purchase.itemId);
            Dictionary<string, JsonData> dataReward = GameDataConfig.getConfigData("data_reward", (int)dataItemSet["reward_list"]);
            Dictionary<string, JsonData> itemRewardItem = GameDataConfig.getConfigData("data_item", (int)dataReward["reward_list"][0]);


            if (purchase.discoust == 0)
            {
                EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
                    $"掌柜空手套白狼，获得了{(string)itemRewardItem["name"]}",
                    (int)0);
            }
            else
            {
                EventCenter.Send(EventType.UI_MAIN_TIP, (int)1,
                    $"掌柜亲自采买，以{Common.ColorText("green", item1.discoust.ToString())}折的价格带回了{(string)itemRewardItem["name"]}",
                    (int)0);
            }
            MarketCtrl.GetIntance().BuyPurchaseFood(itemId, purchase.savePrice);

            item1.people--;
        }
        /// <summary>
        /// 采买结算
        /// </summary>
        public void PurchaseReward()
        {
            // A sta 1 record must exist. The saving reported to tasks is ceil((1 - discoust/10) *
            // total cost): discoust 5 over a total cost of 500 gives 250.
            PurchaseItemData itemData = GetPurchaseSta();
            RewardData reward = new RewardData();
            if (itemData.discoust == 0)
            {
                reward.center = string.Format("掌柜空手套白狼，免费获得了以下商品！\n(商品将由负责采买的员工带回客栈)");
                TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.PURCHASE_FREE, 0, 1);

            }
            else
            {
                reward.center = string.Format("成功以" + itemData.discoust + "折的价格买到了以下商品！\n(商品将由负责采买的员工带回客栈)");
            }

            int sum = 0;
            for (int i = 0; i < itemData.itemList.Count; i++)
            {
                Dictionary<string, JsonData> dataItemSet = GameDataConfig.getConfigData("data_market_random", itemData.itemList[i]);
                sum += (int)dataItemSet["cost"];
            }

            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.PURCHASE_SAVE, 0, Mathf.CeilToInt((1 - itemData.discoust / 10f) * sum));

            reward.bagList = null;
            reward.forwardObj += null;
            reward.type = GameUI.RewardType.RESEARCH;
            UIMgr.PopupUI("UITipReward", reward);
        }



        //清空
        public void ClearPurchaseItemData()
        {
            // Drops all records, including the active sta 1 one.
            this.clerkList.purchaseItemList.Clear();
        }






        /// <summary>
        /// 获取采买物品
        /// </summary>
        /// <returns></returns>
        public List<int[]> GetPurchaseItemList()
        {
            // Transposes the records into three arrays, where array j holds each record's j-th
            // item: records [a,b,c] and [d,e,f] give [a,d], [b,e], [c,f]. Returns null when there
            // are no records; each record needs at least three items.
            List<int[]> list = new List<int[]>();

            int count = clerkList.purchaseItemList.Count;
            if (count <= 0)
            {
                return null;
            }

            for (int j = 0; j < 3; j++)
            {
                int[] tmpList = new int[count];
                for (int i = 0; i < count; i++)
                {
                    tmpList[i] = clerkList.purchaseItemList[i].itemList[j];
                }
                list.Add(tmpList);
            }


            return list;
        }

        /// <summary>
        /// 获取采买数量（采买物品）
        /// </summary>
        /// <returns></returns>
        public int GetPurchaseItemCount()
        {
            return clerkList.purchaseItemList.Count;
        }

        /// <summary>
        /// 获取采买次数
        /// </summary>
        /// <returns></returns>
        public int GetpurchaseCount()
        {
            return clerkList.purchaseCount;
        }


        /// <summary>
        /// 打烊，是否厨师大厅都在上班
        /// </summary>
        /// <returns></returns>
        public bool IsChefAndWaiter()
        {
            // Needs at least one filled chef slot and one filled waiter slot; purchase slots are
            // not checked, and the chef test runs first.
            if (OnWorkClerkCount(ClerkPostType.CHEF) <= 0)
            {
                EventCenter.Send(EventType.UI_TIP, "厨房不可没人");
                return false;
            }
            if (OnWorkClerkCount(ClerkPostType.WAITER) <= 0)
            {
                EventCenter.Send(EventType.UI_TIP, "大堂不可没人");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解雇界面锁定判断
        /// </summary>
        /// <returns></returns>
        private List<int> GetAllClerkOrFireIdList()
        {
            // Every roster id except the special clerk, fired clerks included, so a clerk once
            // hired stays marked in GetClerkShowList.
            List<int> list = new List<int>();
            foreach (ClerkData item in this.clerkList.list)
            {
                if (SpecialClerkCheck(item.id))
                {
                    continue;
                }
                list.Add(item.id);
            }
            return list;
        }

        /// <summary>
        /// One entry per configured clerk except id 1, with isLock 1 for clerks that have a roster
        /// record. The sort puts isLock 1 first, then state ascending, then star descending.
        /// </summary>
        public List<ShowData> GetClerkShowList()
        {
            List<ShowData> list = new List<ShowData>();
            List<int> idList = GetAllClerkOrFireIdList();
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in GameDataConfig.getConfig("data_clerk"))
            {
                int key = item.Key;
                if (SpecialClerkCheck(key))
                {
                    continue;
                }

                Dictionary<string, JsonData> detailData = item.Value;
                ShowData itemShow = new ShowData();
                itemShow.id = key;               
                if (idList.Contains(key))
                {
                    itemShow.isLock = 1;
                }
                else
                {
                    itemShow.isLock = 0;
                }

                itemShow.sta = (int)detailData["state"];
                itemShow.star = (int)detailData["star"];
                list.Add(itemShow);
            }


            //排序方式
            list.Sort(delegate (ShowData a, ShowData b)
            {
                if (a.isLock != b.isLock)
                {
                    return b.isLock - a.isLock;
                }
                else if (a.sta != b.sta)
                {
                    return a.sta - b.sta;
                }
                else
                {
                    return b.star - a.star;
                }
            }
            );
            return list;
        }
        /// <summary>
        /// Returns the live dictionary, or null for an unknown id.
        /// </summary>
        public Dictionary<string, string> GetClerkHandbookDic(int id)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == id)
                {
                    return item.dic;
                }
            }
            return null;
        }


        /// <summary>
        /// 伙计简常
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<int> GetHandbookList(int id)
        {
            // Keys are converted to ints. The writers in this class use "-1", "0", "1" and
            // post-level numbers, in dictionary enumeration order.
            List<int> list = new List<int>();
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == id)
                {
                    foreach (string keys in item.dic.Keys)
                    {
                        list.Add(Convert.ToInt32(keys));
                    }
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// 伙计简常
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ClerkHandbookData GetHandbookData(int id)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == id)
                {
                    return item;
                }
            }
            return null;
        }


        /// <summary>
        /// 伙计简常
        /// </summary>
        /// <returns></returns>
        public string GetStrTime()
        {
            // Year string followed by month string from TimeMgr's game time, stored as the
            // handbook value.
            GameTimeData timeData = TimeMgr.GetIntance().GetGameTime();
            return timeData.yearStr() + timeData.monStr();
        }

        /// <summary>
        /// 伙计简常
        /// </summary>
        /// <param name="id"></param>
        private void SetClerkHandbookFire(int id)
        {
            // Writes the leave entry that GetStrStaDic describes under key -1.
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == id)
                {
                    item.dic.Add("-1", GetStrTime());
                }
            }
        }
        /// <summary>
        /// 伙计简常
        /// </summary>
        /// <param name="id"></param>
        private void SetClerkHandbookSalary(int id, int addSalary)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == id)
                {
                    if (item.dic.ContainsKey("0"))
                    {
                        item.dic["0"] = GetStrTime();
                    }
                    else
                    {
                        item.dic.Add("0", GetStrTime());
                    }
                }
            }
        }
        /// <summary>
        /// Adds one guest and the cost to each handbook record with the id.
        /// </summary>
        public void SetCustomerCount(int clerkId, int cost)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == clerkId)
                {
                    item.customerCount++;
                    item.totalCost += cost;
                }
            }
        }
        /// <summary>
        /// count adds to the dishes cooked; any positive GoodType adds one to the quality-dish
        /// tally, however large count is.
        /// </summary>
        public void SetCookCount(int clerkId, int count, int GoodType)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == clerkId)
                {
                    item.cookCount += count;
                    if (GoodType > 0)
                    {
                        item.cookGoodType++;
                    }
                }
            }
        }
        /// <summary>
        /// Adds to purchase count and total saving for each matching handbook record.
        /// </summary>
        public void SetPurchaseCount(int clerkId, int count, int savePrice)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == clerkId)
                {
                    item.purchaseCount += count;
                    item.totalSave += savePrice;
                }
            }
        }
        public void SetTravelCount(int clerkId, int count)
        {
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                if (item.id == clerkId)
                {
                    item.travelCount += count;
                }
            }
        }
        /// <summary>
        /// 刷新员工的总薪资
        /// </summary>
        public void SetTotalSalary()
        {
            // Adds each current salary to the handbook total of clerks that are neither fired nor
            // special. Every such handbook id needs a roster record, and AddNewClerk adds and
            // removes the two together.
            foreach (ClerkHandbookData item in this.clerkList.handbookList)
            {
                ClerkData clerk = GetClerkInfo(item.id);
                if (!SpecialClerkCheck(item.id))
                {
                    if (clerk.sta == ClerkWorkStatus.FIRE)
                    {
                        continue;
                    }

                    item.totalSalary += (int)clerk.salary;
                }
            }
        }

        /// <summary>
        /// 返回显示的字符和色值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetStrStat(int id, int index)
        {
            // Indexes 1 to 5 pick the cooking, guest, purchasing, travel or salary totals; any
            // other index gives an empty text. The handbook record must exist.
            ClerkHandbookData item = ClerkCtrl.GetIntance().GetHandbookData(id);
            string s = "";
            switch (index)
            {
                case 1:
                    s = $"烹饪了{Common.ColorText("green", item.cookCount.ToString())}道菜品，其中有{Common.ColorText("green", item.cookGoodType.ToString())}道精品菜";
                    break;
                case 2:
                    s = $"招待了{Common.ColorText("green", item.customerCount.ToString())}名客人，获得了小费{Common.ColorText("green", item.totalCost.ToString())}元";
                    break;
                case 3:
                    s = $"采买了{Common.ColorText("green", item.purchaseCount.ToString())}件货物，为客栈节省了{Common.ColorText("green", item.totalSave.ToString())}元";
                    break;
                case 4:
                    s = $"游历了{Common.ColorText("green", item.travelCount.ToString())}次";
                    break;
                case 5:
                    s = $"拿到了薪水{Common.ColorText("green", item.totalSalary.ToString())}元";
                    break;
            }
            return s;
        }

        /// <summary>
        /// 伙计简常记录返回
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetStrStaDic(int id, int key)
        {
            // Keys follow the handbook writers: 1 join, 2 to 4 post levels, -1 leave, 0 raise. The
            // raise amount shown is the current addSalary, not the amount at the time of the
            // raise.
            Dictionary<string, JsonData> clerkConfig = GameDataConfig.getConfigData("data_clerk", id);
            string s = "";
            switch (key)
            {
                case 1:
                    s = (string)clerkConfig["name"] + "加入客栈";
                    break;
                case 2:
                    s = (string)clerkConfig["name"] + "努力工作，晋升为中级员工";
                    break;
                case 3:
                    s = (string)clerkConfig["name"] + "努力工作，晋升为高级员工";
                    break;
                case 4:
                    s = (string)clerkConfig["name"] + "努力工作，晋升为特级员工";
                    break;
                case -1:
                    s = (string)clerkConfig["name"] + "离开了客栈";
                    break;
                case 0:
                    int salary = GetClerkAddSalary(id);
                    s = (string)clerkConfig["name"] + "努力工作，加薪" + Common.ColorText("green", salary.ToString()) + "元";
                    break;
            }
            return s;
        }



        public List<ClerkShowDataList> GetClerkAttrList()
        {
            // Same rows as GetAllClerkDataList plus power; fired and special clerks are left out.
            List<ClerkShowDataList> list = new List<ClerkShowDataList>();

            foreach (ClerkData itemFind in this.clerkList.list)
            {
                if (IsSpecialOrFireClerk(itemFind))
                {
                    continue;
                }
                //初始属性
                Dictionary<string, JsonData> dataClerk = GetConfigData("data_clerk", itemFind.id);

                ClerkShowDataList itemShow = new ClerkShowDataList();

                itemShow.id = itemFind.id;
                itemShow.star = (int)dataClerk["star"];
                itemShow.state = (int)dataClerk["state"];

                if (itemFind.attrList == null || itemFind.attrList.Count == 0)
                {
                    ResetClerkAttr(itemFind.id);
                }

                itemShow.power = itemFind.power;
                itemShow.speed = GetAttrValue(itemFind.attrList, 8);
                itemShow.elo = GetAttrValue(itemFind.attrList, 9);
                itemShow.cook = GetAttrValue(itemFind.attrList, 10);
                itemShow.glam = GetAttrValue(itemFind.attrList, 11);//魅力属性

                list.Add(itemShow);
            }

            return list;
        }

        /// <summary>
        /// 技能重置
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool RefreshClerkFeatures(int clerkId, int pos)
        {
            // Re-rolls the skill in slot pos from the pool of post level pos + 2, so slot 0 draws
            // from level 2. pos must index an existing newSkill entry; the new id replaces the old
            // one and keeps its recorded level.
            foreach (ClerkData clerk in clerkList.list)
            {
                if (clerk.id == clerkId)
                {
                    if (IsSpecialOrFireClerk(clerk))
                    {
                        continue;
                    }

                    //刷新技能
                    int skillId = NewClerkSkill(clerk, pos + 2, true);//查看新技能
                    if (skillId == 0)
                    {
                        return false;
                    }

                    clerk.newSkill[pos].skillId = skillId;//替换新的技能

                    //重新计算属性列表
                    ResetClerkAttr(clerkId);

                    //解锁经验锁定员工
                    clerk.lockLv = false;


                    //消耗各种资源：在外部消耗

                    //发送技能
                    EventCenter.Send(EventType.CLERK_NEW_SKILL, clerk.id, skillId);

                    //触发事件检测引导
                    EventCenter.Send(EventType.CLERK_LV_UP);
                    //任务更新
                    TaskCtrl.GetIntance().ClerkPostLvUpUpdate();
                    TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.REFRESH_CLERK_FEATURE, 0, 1);

                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 考虑：员工库存不够材料做、员工是固定技能
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool FeaturesMaterial(int clerkId, int pos)
        {
            // A skill_list row at index pos with at most one candidate is treated as fixed. Each
            // [id, amount] pair of the clerk_features_refresh global value is then checked: id 101
            // against player money, the others against bag counts. Nothing is spent here.
            if (GameDataConfig.getConfigData("data_clerk", clerkId)["skill_list"][pos][1].Count <= 1)
            {
                EventCenter.Send(EventType.UI_TIP, "当前为固定技能，不可重置");
                return false;
            }


            JsonData need = GameDataConfig.GetIntance().getBehaviorConfigData(
                  "data_global",
                 "clerk_features_refresh"
                )["value_list"];
            for (int i = 0; i < need.Count; i++)
            {
                if ((int)need[i][0] == 101)
                {
                    if (PlayerCtrl.GetIntance().GetMoney() < (int)need[i][1])
                    {
                        EventCenter.Send(EventType.UI_TIP, "铜钱不足");
                        return false;
                    }
                }
                else
                {
                    if (BagCtrl.GetIntance().GetItemCount((int)need[i][0]) - (int)need[i][1] < 0)
                    {
                        EventCenter.Send(EventType.UI_TIP, "材料不足");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 属性
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="itemId"></param>
        /// <param name="count"></param>
        public void UseAddItemAttr(int clerkId, int itemId, int count)
        {
            // Adds count to an existing item entry or appends a new one, then rebuilds attributes;
            // NewAttrList adds each item's effect once, whatever its count.
            ClerkData clerk = GetClerkInfo(clerkId);
            ItemInfo itemNew = new ItemInfo();
            bool bExist = false;
            for (int i = 0; i < clerk.itemAttrList.Count; i++)
            {
                if (clerk.itemAttrList[i].id == itemId)
                {
                    clerk.itemAttrList[i].count += count;
                    bExist = true;
                    break;
                }
            }
            if (!bExist)
            {
                itemNew.id = itemId;
                itemNew.count = count;
                clerk.itemAttrList.Add(itemNew);
            }
            //属性更新
            ResetClerkAttr(clerkId);
        }
    }
}
