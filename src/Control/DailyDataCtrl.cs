/*
 * Keeps an income ledger as a list of records keyed by year and month, and treats the last record
 * as the current period. Data arrives either from the user record or from a server message. Both
 * paths replace incomeList and then call RecordDataCtrl.OnMsgBack. During play, CompleteMenu,
 * AddLike, AddPurchaseCost and the other-cost methods add to the current record. SettlementToday
 * totals that record's costs, charges the player, marks it complete and appends the next month's
 * record. The reporting methods GetIncomeList, GetMonIncomeList and GetYearIncomeList read only
 * completed records.
 */
using GameBase;
using GameBase.Type;
using GameNetCenter;
using LitJson;
using System.Collections.Generic;
using GameUI;
using LocalDataType = GameNetCenter.LocalDataType;

namespace Control
{
    public class DailyDataCtrl : ControlBase<DailyDataCtrl>
    {
        /// <summary>
        /// Shared state for every method below. It is null until one of the two load paths runs,
        /// and null again after ClearFuncRecordData; calls in those windows throw
        /// NullReferenceException.
        /// </summary>
        LocalDataType.DailyIncomeList incomeList;

        public override void InitControl()
        {
            // The server reply is handled by onGetDaliData, which replaces the whole ledger rather
            // than merging into it.
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_DAILYDATA, onGetDaliData);
        }

        public override void InitFuncRecordData()
        {
            // OnMsgBack comes after the assignment, so whatever it triggers already sees the
            // loaded ledger.
            incomeList = Server.GetIntance().GetUserRecordData().dailyList;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {

        }

        public override void ClearFuncRecordData()
        {
            // Empties the record list before dropping the reference, so the list object is left
            // empty for anything else still holding it.
            incomeList.list.Clear();
            incomeList = null;
        }

        private void onGetDaliData(string data)
        {
            // LitJson builds a new ledger object from the JSON, and everything loaded before is
            // discarded.
            incomeList = JsonMapper.ToObject<LocalDataType.DailyIncomeList>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }
        /// <summary>
        /// 更新当前最大日营业
        /// </summary>
        /// <param name="income"></param>
        /// <returns></returns>
        public bool UpdateMaxDayIncome(int income)
        {
            // Returns true only for a strictly new maximum. With a stored maximum of 500, income
            // 800 stores 800 and returns true, while 300 or 500 leaves 500 and returns false.
            int old = incomeList.maxDayIncome;
            incomeList.maxDayIncome = System.Math.Max(income, incomeList.maxDayIncome);
            return incomeList.maxDayIncome > old;
        }
        public int GetMaxIncome()
        {
            return incomeList.maxDayIncome;
        }

        /// <summary>
        /// Rebuilds the ledger with generated records for years 1 to 3, months 1 to 12. Each month
        /// gets one menu entry with like 4 and an inMenu increase from 1 to 199, because Unity's
        /// integer Random.Range excludes the upper bound. Cost lists are copied from TableCtrl and
        /// ClerkCtrl and complete is set to true; costs are not scaled and no money is charged.
        /// </summary>
        public void InitTest()
        {
            incomeList.list.Clear();
            for (int year2 = 1; year2 <= 3; year2++)
            {
                for (int mon = 1; mon <= 12; mon++)
                {
                    LocalDataType.DailyIncomeData today = GetToDayData(year2, mon);
                    int[] list = new int[] { 101 };
                    foreach (int itemId in list)
                    {
                        ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(itemId);

                        LocalDataType.DailyMenu daliyMenu = new LocalDataType.DailyMenu();
                        daliyMenu.infoList = new List<LocalDataType.MenuInfo>();
                        daliyMenu.like = 4;
                        today.inMenu += UnityEngine.Random.Range(1, 200);
                        today.menuList.Add(daliyMenu);
                    }
                    today.tableList = ControlBase<TableCtrl>.GetIntance().GetCostList();
                    today.clerkList = ControlBase<ClerkCtrl>.GetIntance().GetCostList();
                    today.outTable = GetTotal(today.tableList);
                    today.outClerk = GetTotal(today.clerkList);
                    today.outOther = GetTotal(today.otherCost);
                    today.inOther = GetTotal(today.otherIncome);
                    today.complete = true;
                }
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public List<LocalDataType.DailyIncomeData> GetIncomeList(int year)
        {
            List<LocalDataType.DailyIncomeData> list = new List<LocalDataType.DailyIncomeData>();
            // Only completed records of the given year are returned, in ledger order. The open
            // current record is left out even when it belongs to that year.
            foreach (LocalDataType.DailyIncomeData data in incomeList.list)
            {
                if (data.year == year && data.complete)
                {
                    list.Add(data);
                }
            }
            return list;
        }

        public List<int[]> GetMonIncomeList(int year)
        {
            // Each element is a pair {month, net income from GetIncome}; for example, a completed
            // month-3 record with net 450 becomes {3, 450}.
            List<int[]> list = new List<int[]>();
            foreach (LocalDataType.DailyIncomeData data in incomeList.list)
            {
                if (data.year == year && data.complete)
                {
                    int m = GetIncome(data);
                    list.Add(new int[] { data.mon, m });
                }
            }
            return list;
        }

        public List<int[]> GetYearIncomeList()
        {
            // Totals are built per run of consecutive completed records with the same year, so the
            // result depends on records being appended in chronological order, as InitNextDayData
            // appends them.
            List<int[]> list = new List<int[]>();
            int curYear = 0;
            int incm = 0;
            foreach (LocalDataType.DailyIncomeData data in incomeList.list)
            {
                if (data.complete)
                {
                    if (data.year != curYear)
                    {
                        // curYear starts at 0, so the first year change pushes nothing; a pair is
                        // pushed only when a later year begins.
                        if (curYear > 0)
                        {
                            list.Add(new int[] { curYear, incm });
                        }
                        curYear = data.year;
                        incm = 0;
                    }
                    incm += GetIncome(data);
                }
            }
            // The last year's running total is pushed after the loop, because no later year change
            // triggers it. Example: year-1 nets 100 and 200 plus a year-2 net of 50 give {1, 300}
            // and {2, 50}.
            list.Add(new int[] { curYear, incm });
            return list;
        }

        public void InitDailyData(int year, int mon)
        {
            // Reuses the record for that year and month if one exists; otherwise it appends a new
            // incomplete record, which becomes the current one.
            GetToDayData(year, mon);
        }

        public void InitNextDayData()
        {
            // Requires a non-empty ledger, since index -1 throws ArgumentOutOfRangeException.
            // Month 12 rolls over, so year 2 month 12 leads to year 3 month 1, while year 2 month
            // 5 leads to year 2 month 6.
            var upData = incomeList.list[incomeList.list.Count - 1];
            if (upData.mon == 12)
            {
                GetToDayData(upData.year + 1, 1);
            }
            else
            {
                GetToDayData(upData.year, upData.mon + 1);
            }
        }
        /// <summary>
        /// 获取当天数据
        /// </summary>
        /// <returns></returns>
        public LocalDataType.DailyIncomeData GetToDayData()
        {
            // An empty ledger gets a first record for year 1, month 1, so callers always receive a
            // record.
            if (incomeList.list.Count == 0)
            {
                GetToDayData(1, 1);
            }
            return incomeList.list[incomeList.list.Count - 1];
        }

        /// <summary>
        /// 上个月
        /// </summary>
        /// <returns></returns>
        public LocalDataType.DailyIncomeData GetPreDayData()
        {
            // This is the record before the current one. It is null when there are fewer than two
            // records, and DayLike turns null into CUSTOMER_EVAL_BASE.
            if (incomeList.list.Count < 2)
            {
                return null;
            }
            return incomeList.list[incomeList.list.Count - 2];
        }
        
        /// <summary>
        /// 获取当天数据
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        LocalDataType.DailyIncomeData GetToDayData(int year, int mon)
        {
            // Linear lookup by year and month. The first match is returned unchanged, so an
            // existing record, complete or not, is not duplicated.
            foreach (var data in incomeList.list)
            {
                if (data.mon == mon && data.year == year)
                {
                    return data;
                }
            }
            // Only when nothing matches is a zeroed, incomplete record appended; being last, it
            // becomes what GetToDayData() returns.
            var td = new LocalDataType.DailyIncomeData();
            td.year = year;
            td.mon = mon;
            td.inMenu = 0;
            td.inOther = 0;
            td.inTips = 0;
            td.outClerk = 0;
            td.outOther = 0;
            td.outTable = 0;
            td.outPurchase = 0;
            td.complete = false;
            incomeList.list.Add(td);
            return incomeList.list[incomeList.list.Count - 1];
        }

        public bool IsDayDataExist(int year, int mon)
        {
            // Returns the complete flag of the first match, so an existing but unsettled record
            // reports false just like a missing one.
            foreach (var data in incomeList.list)
            {
                if (data.mon == mon && data.year == year)
                {
                    return data.complete;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        /// <param name="foodIndex"> 订单信息索引 </param>
        /// <returns></returns>
        public LocalDataType.DailyMenu GetOrderInfo(int foodIndex)
        {
            // Both loops run backwards from the newest record and newest menu. When several menus
            // share a foodIndex, the most recent one is returned; the result is null when none
            // matches.
            for (int j = incomeList.list.Count - 1; j >= 0; j--)
            {
                LocalDataType.DailyIncomeData dateData = incomeList.list[j];
                for (int i = dateData.menuList.Count - 1; i >= 0; i--)
                {
                    if (dateData.menuList[i].foodIndex == foodIndex)
                    {
                        return dateData.menuList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 完成一次餐饮
        /// </summary>
        public void CompleteMenu(CustomerMenuData data, int cis)
        {
            LocalDataType.DailyIncomeData today = GetToDayData();
            LocalDataType.DailyMenu menu = new LocalDataType.DailyMenu();
            menu.infoList = new List<LocalDataType.MenuInfo>();
            // Each food item is copied into a new ledger MenuInfo, and its id and count are
            // reported to TaskCtrl as SELL_FOOD progress.
            foreach (MenuInfo info in data.foodList)
            {
                LocalDataType.MenuInfo info2 = new LocalDataType.MenuInfo();
                info2.id = info.id;
                info2.sell = info.sell;
                info2.count = info.count;
                ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.SELL_FOOD, info.id, info.count);
                menu.infoList.Add(info2);
            }
            menu.foodIndex = data.foodIndex;
            menu.menuIncome = data.menuIncome;
            menu.seat_income = data.seat_income;
            menu.tips = data.tips;
            menu.like = data.flower;
            menu.cis = cis;
            menu.customerId = data.customerId;

            // Only tips and menuIncome are added to the record totals; seat_income is kept on the
            // menu entry alone.
            today.inTips += data.tips;
            today.inMenu += data.menuIncome;
            today.menuList.Add(menu);

            // The order is also registered with CustomerCtrl and TableCtrl under the same
            // foodIndex that GetOrderInfo searches by.
            ControlBase<CustomerCtrl>.GetIntance().AddCustomerOrder(data.customerId, data.foodIndex);
            ControlBase<TableCtrl>.GetIntance().AddTableOrder(data.tableId, data.foodIndex);
        }

        /// <summary>
        /// 结算当天
        /// </summary>
        /// <param name="costBuff"></param>
        /// <param name="incomeBuff"></param>
        public void SettlementToday(float costBuff, float incomeBuff)
        {
            LocalDataType.DailyIncomeData today = GetToDayData();
            today.tableList = ControlBase<TableCtrl>.GetIntance().GetCostList();
            today.clerkList = ControlBase<ClerkCtrl>.GetIntance().GetCostList();
            // Table and clerk costs are read fresh at settlement and scaled by costBuff.
            // Convert.ToInt32 rounds to nearest with ties to even, so a total of 105 with costBuff
            // 0.5 gives 52.
            today.outTable = System.Convert.ToInt32(GetTotal(today.tableList) * costBuff);
            today.outClerk = System.Convert.ToInt32(GetTotal(today.clerkList) * costBuff); 
            // Other costs and other income are summed without scaling.
            today.outOther = GetTotal(today.otherCost);
            today.inOther = GetTotal(today.otherIncome);

            // The charge combines the scaled table and clerk costs with outPurchase, and outOther
            // is not part of it; for example, 160 + 90 + 50 charges 300.
            int auotoOut = today.outTable + today.outClerk + today.outPurchase;
            ControlBase<PlayerCtrl>.GetIntance().UseMoney(auotoOut, false);
            ControlBase<PlayerCtrl>.GetIntance().UpdateMaxCion();

            EventCenter.Send(EventType.UI_MAIN_TIP, 2, "本月盘点，营业成本:" + GameBase.Common.ColorText("red2", "-" + auotoOut), (int)PL.UI_MAIN_MONEY);
            ControlBase<TaskCtrl>.GetIntance().CionMinTaskUpdate(ControlBase<PlayerCtrl>.GetIntance().GetMoney());
            // The popularity buff uses the average like of the record being settled. It must be
            // read before InitNextDayData makes a new, empty record current.
            float like = DayLike(today);

            ControlBase<PlayerCtrl>.GetIntance().UpdatePopularBuff(like);
            // complete must be set before advancing. Afterwards GetToDayData() returns the next
            // month's record, and the reports include only completed records.
            today.complete = true;
            InitNextDayData();
        }

        public void AddPurchaseCost(int cost)
        {
            GetToDayData().outPurchase += cost;
        }

        public void AddOtherCost(DailyOtherType type, int num)
        {
            LocalDataType.DailyIncomeData today = GetToDayData();
            // Entries are merged by type id: adding 30 and then 20 for one type leaves a single
            // entry with cost 50, and a new type appends an entry.
            foreach (LocalDataType.DailyData data in today.otherCost)
            {
                if (data.id == (int)type)
                {
                    data.cost += num;
                    return;
                }
            }
            today.otherCost.Add(new LocalDataType.DailyData((int)type, num));
        }

        public void AddOtherIn(DailyOtherType type, int num)
        {
            LocalDataType.DailyIncomeData today = GetToDayData();
            // Same merge as AddOtherCost; the amount is held in the cost field even though this is
            // income.
            foreach (LocalDataType.DailyData data in today.otherIncome)
            {
                if (data.id == (int)type)
                {
                    data.cost += num;
                    return;
                }
            }
            today.otherIncome.Add(new LocalDataType.DailyData((int)type, num));
        }

        public void AddLike(int like, int customerId, List<LocalDataType.FlowerData> flowerList)
        {
            LocalDataType.DailyIncomeData today = GetToDayData();
            LocalDataType.LikeData data = new LocalDataType.LikeData();
            data.like = like;
            data.customerId = customerId;
            data.flowerList = new List<LocalDataType.FlowerData>();
            foreach (LocalDataType.FlowerData f in flowerList)
            {
                LocalDataType.FlowerData f2 = new LocalDataType.FlowerData();
                f2.type = f.type;
                // Scores above 10 are clamped, so 15 becomes 10 and 7 stays 7. New FlowerData
                // objects are stored, so later changes to the caller's objects do not reach the
                // ledger.
                f2.score = f.score >= 10 ? 10 : f.score;
                f2.talkIndex = f.talkIndex;
                data.flowerList.Add(f2);
            }
            today.likeList.Add(data);
            EventCenter.Send(EventType.LIKE_UPDATE);
        }

        public float GetTodayLike()
        {
            var today = GetToDayData();
            return DayLike(today);
        }

        public float GetPredayLike()
        {
            var today = GetPreDayData();
            // With no previous record this still yields CUSTOMER_EVAL_BASE, because DayLike
            // handles null that way.
            return DayLike(today);
        }

        private float DayLike(LocalDataType.DailyIncomeData todayData)
        {
            if (todayData == null)
            {
                return Constant.CUSTOMER_EVAL_BASE;
            }
            // Averages the like values in likeList, so likes 4 and 6 give 5. A null record or an
            // empty likeList yields CUSTOMER_EVAL_BASE, and a zero sum is replaced by that base
            // before dividing.
            float like = 0;
            foreach (LocalDataType.LikeData data in todayData.likeList)
            {
                like += data.like;
            }
            if (like == 0)
            {
                like = Constant.CUSTOMER_EVAL_BASE;
            }
            if (todayData.likeList.Count == 0)
            {
                return like;
            }
            return (like) / (todayData.likeList.Count);
        }

        #region get orther data

        int GetTotal(List<LocalDataType.DailyData> listData)
        {
            int res = 0;
            foreach (LocalDataType.DailyData data in listData)
            {
                res += data.cost;
            }
            return res;
        }

        int GetIncome(LocalDataType.DailyIncomeData data)
        {
            // Net income weighs menu income and tips against clerk, table and purchase costs;
            // inOther and outOther are not included. Example: 1000 + 50 - 300 - 200 - 100 = 450.
            return (data.inMenu + data.inTips) - data.outClerk - data.outTable - data.outPurchase;
        }

        public int TotalCustomer()
        {
            // Counts like entries across every record, including the unsettled current one.
            int total = 0;
            foreach (LocalDataType.DailyIncomeData data in incomeList.list)
            {
                total += data.likeList.Count;
            }
            return total;
        }

        #endregion
    }
}
