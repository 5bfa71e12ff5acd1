/*
 * Keeps the market's three stock lists (food, shop and mysterious), rolls new stock from the
 * config tables, and runs purchases that are paid with coins or gold. The market data arrives
 * either from the user record in InitFuncRecordData or from a server message in onGetMarket, and
 * both paths then signal RecordDataCtrl. UpdateFood and UpdateShop reroll a list when the season
 * changes. Each buy method checks the remaining stock, takes money through PlayerCtrl, logs the
 * cost in DailyDataCtrl, grants the reward through BagCtrl, lowers the stock and fires an event.
 * Every getter and buy method reads marketList, so init must run first; ClearFuncRecordData sets
 * it to null.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameNetCenter;
using LitJson;
using UnityEngine;
using GameNetCenter.LocalDataType;

namespace Control
{
    internal class MarketCtrl : ControlBase<MarketCtrl>
    {
        /// <summary>
        /// After InitFuncRecordData this is the same object as the user record's marketList, so
        /// edits here change that record. onGetMarket replaces it with a newly parsed object
        /// instead.
        /// </summary>
        GameNetCenter.LocalDataType.MarketListData marketList;

        int maxFood = 5;
        /// <summary>
        /// Number of distinct goods that UpdateShopList puts on the shop list.
        /// </summary>
        int maxShop = 5;

        public override void InitControl()
        {
            // Each SERVER_GET_MARKET payload string goes to onGetMarket, which replaces the whole
            // local market.
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_MARKET, onGetMarket);
        }

        public override void InitFuncRecordData()
        {
            marketList = Server.GetIntance().GetUserRecordData().marketList;

            // A section that is missing, or has no item list, becomes an empty season-0 section,
            // so later loops over itemList don't meet null.
            if (marketList.foodData == null || marketList.foodData.itemList == null)
            {
                marketList.foodData = NewMarketInfo();
            }
            if (marketList.shopData == null || marketList.shopData.itemList == null)
            {
                marketList.shopData = NewMarketInfo();
            }
            if (marketList.mysteriousData == null || marketList.mysteriousData.itemList == null)
            {
                marketList.mysteriousData = NewMarketInfo();
            }
            // Tells RecordDataCtrl this controller's data is ready; onGetMarket sends the same
            // signal.
            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData() { }
        public override void ClearFuncRecordData()
        {
            // Getters and buy methods need InitFuncRecordData or onGetMarket to run again before
            // they are used.
            marketList = null;
        }

        void onGetMarket(string data)
        {
            // LitJson builds a new MarketListData from the payload. Unlike InitFuncRecordData,
            // this method doesn't fill in null sections.
            marketList = JsonMapper.ToObject<MarketListData>(data);
            marketList.foodData = marketList.foodData;
            marketList.shopData = marketList.shopData;
            marketList.mysteriousData = marketList.mysteriousData;
            marketList.buyCount = marketList.buyCount;
            marketList.buyTableCount = marketList.buyTableCount;
            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();
        }

        /// <summary>
        /// A stored season of 0 differs from any nonzero season passed to UpdateFood or UpdateShop,
        /// so the first such call fills the empty list.
        /// </summary>
        MarketItemInfo NewMarketInfo()
        {
            MarketItemInfo data = new MarketItemInfo();
            data.season = 0;
            data.time = 0;
            data.itemList = new List<MarketDataInfo>();
            return data;
        }

        #region #food
        /// <summary>
        /// 更新贩卖
        /// season：玩家可见的季节（参考t_time表）
        /// time：更新的时间
        /// </summary>
        public void UpdateFood(int season, double time)
        {
            // There is no section yet, so one is built with the given season and time and stocked
            // right away.
            if (marketList.foodData == null || marketList.foodData.itemList == null)
            {
                marketList.foodData = new MarketItemInfo();
                marketList.foodData.season = season;
                marketList.foodData.time = time;
                marketList.foodData.itemList = new List<MarketDataInfo>();
                UpdateFoodList(season, marketList.foodData.itemList);
            }
            else if (marketList.foodData.season != season || marketList.foodData.season != season && time - marketList.foodData.time > 360000)
            {
                // This branch is reached only when the stored season differs from the given one,
                // because the elapsed-time test sits inside that same season test. Within one
                // season the stock stays as it is. The existing list is cleared and refilled in
                // place.
                marketList.foodData.season = season;
                marketList.foodData.time = time;
                marketList.foodData.itemList.Clear();
                UpdateFoodList(season, marketList.foodData.itemList);
            }
        }

        /// <summary>
        /// Paid reroll that ignores the season check. It updates only the stored time, so a later
        /// UpdateFood with a new season still rerolls. It then takes "refresh_cost" refresh items
        /// from the bag and tells the UI through FOOD_MARKET_UPDATE. It needs foodData to exist.
        /// </summary>
        public void UpdateFoodGold(int season, double time)
        {
            marketList.foodData.time = time;
            marketList.foodData.itemList.Clear();
            UpdateFoodList(season, marketList.foodData.itemList);
            ControlBase<BagCtrl>.GetIntance().UseBagItem(Constant.REFRESH_ITEM_ID, Common.GetGlobalValue("refresh_cost"));
            EventCenter.Send(EventType.FOOD_MARKET_UPDATE);
        }

        void UpdateFoodList(int season, List<MarketDataInfo> foodList)
        {
            // Each data_market_food row gives "num", the number of distinct goods to draw from it,
            // and "max", the starting stock of each drawn goods. Its "item_list" + season pool is
            // filtered to goods whose data_market open_lv is at most the player level, and each
            // goods carries its data_market "rate". Example: row num 2 with pool [101,102,103],
            // where 103 has open_lv 10 and the player is level 5, leaves [101,102] and adds both
            // with count max.
            Dictionary<int, List<int[]>> goodsMap = new Dictionary<int, List<int[]>>();
            Dictionary<int, int> maxMap = new Dictionary<int, int>();
            Dictionary<int, Dictionary<string, JsonData>> configs = GetConfig("data_market_food");
            List<int[]> num = new List<int[]>();
            var lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            foreach (var item in configs)
            {
                num.Add(new int[] { item.Key, (int)item.Value["num"] });
                if (!goodsMap.ContainsKey(item.Key))
                {
                    // For example, season 3 reads the column "item_list3".
                    JsonData goods = item.Value["item_list" + season];
                    List<int[]> goodsList = new List<int[]>();
                    for (int i = 0; i < goods.Count; i++)
                    {
                        Dictionary<string, JsonData> goodConfig = GetConfigData("data_market", (int)goods[i]);
                        if (lv >= (int)goodConfig["open_lv"])
                        {
                            goodsList.Add(new int[] { (int)goods[i], (int)goodConfig["rate"] });
                        }
                    }
                    goodsMap.Add(item.Key, goodsList);
                }
                maxMap.Add(item.Key, (int)item.Value["max"]);
            }
            bool isSame = false;
            for (int n = 0; n < num.Count; n++)
            {
                int count = 0;
                while (count < num[n][1])
                {
                    isSame = false;
                    int key = num[n][0];
                    List<int[]> goodsList = goodsMap[key];
                    // If the row has no unlocked goods, the row is skipped with fewer than num
                    // picks instead of drawing from an empty pool.
                    if (goodsList.Count == 0)
                        break;
                    // Common.RandomId gets pairs of [goods id, rate] and returns an index into
                    // goodsList.
                    int i = Common.RandomId(goodsList);
                    int goodsId = goodsList[i][0];

                    // An id that is already listed, from this row or an earlier one, is drawn
                    // again and does not add to count.
                    for (int j = 0; j < foodList.Count; j++)
                    {
                        if (foodList[j].id == goodsId)
                        {
                            isSame = true;
                            break;
                        }
                    }
                    if (!isSame)
                    {
                        foodList.Add(new MarketDataInfo(goodsId, maxMap[key]));
                        count++;
                    }

                }
            }
        }

        /// <summary>
        /// Sold-out entries (count 0) stay in itemList but are left out here.
        /// </summary>
        public List<int> GetFoodList()
        {
            List<int> foodList = new List<int>();
            foreach (var item in marketList.foodData.itemList)
            {
                if (item.count > 0)
                {
                    foodList.Add(item.id);
                }
            }
            return foodList;
        }

        public int GetFoodCount(int id)
        {
            // Returns the remaining stock of the first entry with this id, or 0 if the id isn't on
            // the list.
            foreach (var item in marketList.foodData.itemList)
            {
                if (item.id == id)
                {
                    return item.count;
                }
            }
            return 0;
        }

        public bool BuyFood(int id, int count)
        {
            // The purchase fails when the id isn't listed or has less stock than requested. Stock
            // drops only after BuyItem succeeds. buyCount goes up once per purchase, not per unit,
            // while the random task gets the unit count.
            foreach (var item in marketList.foodData.itemList)
            {
                if (item.id == id)
                {
                    if (item.count < count)
                    {
                        return false;
                    }
                    if (BuyItem(id, count))
                    {
                        item.count -= count;
                        EventCenter.Send(EventType.BUY_FOOD);
                        marketList.buyCount++;
                        ControlBase<TaskCtrl>.GetIntance().MarketBuyItemCountUpdate(marketList.buyCount);
                        ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.MARKET_BUY, 0, count);
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 购买铺子的特色食物获得随记事件
        /// </summary>
        public bool BuyPurchaseFood(int id, int price)
        {
            // Looks up the data_market_random row for id and does nothing when the row is missing.
            // Otherwise it spends price with UseMoney, logs it as purchase cost and grants the
            // row's reward once.
            Dictionary<string, JsonData> randomConfig = GetConfigData("data_market_random", id);
            if (randomConfig == null)
            {
                return false;
            }
            ControlBase<PlayerCtrl>.GetIntance().UseMoney(price, false);

            ControlBase<DailyDataCtrl>.GetIntance().AddPurchaseCost(price);

            JsonData rewardList = randomConfig["reward_list"];
            // reward_list is cast straight to int, so here it holds a single reward id.
            ControlBase<BagCtrl>.GetIntance().AddReward((int) rewardList, 1, false);
            EventCenter.Send(EventType.BUY_FOOD);

            return false;
        }

        public bool BuyItem(int itemId, int count)
        {
            // Shared coin purchase for data_market ids. The total is the config cost times count,
            // so cost 30 and count 4 gives 120. A missing config, or money below the total (with a
            // "铜钱不足" tip), returns false before anything changes. Otherwise money is taken, the
            // cost is logged and count units of the reward are added.
            Dictionary<string, JsonData> config = GetConfigData("data_market", itemId);
            if (config == null)
            {
                return false;
            }
            int cost = (int)config["cost"] * count;
            if (ControlBase<PlayerCtrl>.GetIntance().GetMoney() < cost)
            {
                EventCenter.Send(EventType.UI_TIP, "铜钱不足");
                return false;
            }
            ControlBase<PlayerCtrl>.GetIntance().UseMoney(cost, true);

            //更新财务记录
            ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(GameBase.Type.DailyOtherType.MARKET, cost);

            JsonData rewardList = config["reward_list"];
            ControlBase<BagCtrl>.GetIntance().AddReward((int)rewardList, count, true);
            return true;
        }
        #endregion
        #region shop
        /// <summary>
        /// 更新商店
        /// season：玩家可见的季节（参考t_time表）
        /// time：更新的时间
        /// </summary>
        public void UpdateShop(int season, double time)
        {
            // Folds four seasons into two: 1 and 2 become 1, and 3 and 4 become 2; other values
            // pass through. A move from season 1 to 2 therefore keeps the same shop stock.
            if (season == 1 || season == 2)
            {
                season = 1;
            }
            else if (season == 3 || season == 4)
            {
                season = 2;
            }
            if (marketList.shopData == null || marketList.shopData.itemList == null)
            {
                marketList.shopData = new MarketItemInfo();
                marketList.shopData.season = season;
                marketList.shopData.time = time;
                marketList.shopData.itemList = new List<MarketDataInfo>();
                UpdateShopList(season, marketList.shopData.itemList);
            }
            else if (marketList.shopData.season != season || marketList.shopData.season != season && time - marketList.shopData.time > 720000)
            {
                // Rerolls only when the folded season differs from the stored one, because the
                // time test is nested under that season test.
                marketList.shopData.season = season;
                marketList.shopData.time = time;
                marketList.shopData.itemList.Clear();
                UpdateShopList(season, marketList.shopData.itemList);
            }
        }

        void UpdateShopList(int season, List<MarketDataInfo> foodList)
        {
            // The config shape matches the food rolling, but here each row's "rate" weights which
            // row is drawn. Exactly maxShop distinct goods are picked in total, not a count per
            // row.
            Dictionary<int, List<int[]>> goodsMap = new Dictionary<int, List<int[]>>();
            Dictionary<int, int> maxMap = new Dictionary<int, int>();
            Dictionary<int, Dictionary<string, JsonData>> configs = GetConfig("data_market_shop");
            List<int[]> num = new List<int[]>();
            var lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            foreach (var item in configs)
            {
                num.Add(new int[] { item.Key, (int)item.Value["rate"] });
                if (!goodsMap.ContainsKey(item.Key))
                {
                    JsonData goods = item.Value["item_list" + season];
                    List<int[]> goodsList = new List<int[]>();
                    for (int i = 0; i < goods.Count; i++)
                    {
                        Dictionary<string, JsonData> goodConfig = GetConfigData("data_market", (int)goods[i]);
                        if (lv >= (int)goodConfig["open_lv"])
                        {
                            goodsList.Add(new int[] { (int)goods[i], (int)goodConfig["rate"] });
                        }
                    }
                    goodsMap.Add(item.Key, goodsList);
                }
                maxMap.Add(item.Key, (int)item.Value["max"]);
            }
            bool isSame = false;
            // Each pass picks a row by its rate and then a goods from that row's pool by goods
            // rate. A duplicate id is drawn again without counting, and the loop ends only after
            // maxShop new ids are added.
            for (int count = 0; count < maxShop;)
            {
                isSame = false;
                int j = Common.RandomId(num);
                int key = num[j][0];
                List<int[]> goodsList = goodsMap[key];
                j = Common.RandomId(goodsList);
                int goodsId = goodsList[j][0];
                for (int i = 0; i < foodList.Count; i++)
                {
                    if (foodList[i].id == goodsId)
                    {
                        isSame = true;
                        break;
                    }
                }
                if (!isSame)
                {
                    foodList.Add(new MarketDataInfo(goodsId, maxMap[key]));
                    count++;
                }
            }

        }

        public List<int> GetShopList(int season, double time)
        {
            // Reading the list can reroll the stock first, because UpdateShop runs before the ids
            // are gathered. Sold-out ids are included, unlike in GetFoodList.
            UpdateShop(season, time);
            List<int> foodList = new List<int>();
            foreach (var item in marketList.shopData.itemList)
            {
                foodList.Add(item.id);
            }
            return foodList;
        }

        public int GetShopCount(int id)
        {
            // Returns the remaining stock of this id on the shop list, or 0 if it isn't listed.
            foreach (var item in marketList.shopData.itemList)
            {
                if (item.id == id)
                {
                    return item.count;
                }
            }
            return 0;
        }
        public bool BuyShopItem(int id, int count)
        {
            // Same checks and order as BuyFood, but it keeps no buy counter, updates no tasks and
            // fires BUY_SHOP.
            foreach (var item in marketList.shopData.itemList)
            {
                if (item.id == id)
                {
                    if (item.count < count)
                    {
                        return false;
                    }
                    if (BuyItem(id, count))
                    {
                        item.count-=count;
                        EventCenter.Send(EventType.BUY_SHOP);
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        #endregion

        #region Table
        /// <summary>
        /// Collects the item_list ids of every data_market_table row whose game_lv is at most the
        /// player level, in config order, so all unlocked table items are listed.
        /// </summary>
        public List<int> GetTableList()
        {
            List<int> list = new List<int>();
            int lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            Dictionary<int, Dictionary<string, JsonData>> configs = GetConfig("data_market_table");
            foreach (var item in configs)
            {
                if (lv >= (int)item.Value["game_lv"])
                {
                    for (int i = 0; i < item.Value["item_list"].Count; i++)
                    {
                        list.Add((int)item.Value["item_list"][i]);
                    }
                }
            }
            return list;
        }

        public bool BuyTable(int id, int count)
        {
            bool isSuccess = BuyItem(id, count);
            if (isSuccess)
            {
                // buyTableCount grows by the number of units bought, while buyCount grows once per
                // food purchase.
                marketList.buyTableCount += count;
                ControlBase<TaskCtrl>.GetIntance().MarketBuyTableCountUpdate(marketList.buyTableCount);
                //刷新随机任务
                ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.MARKET_BUY, 0, count);
            }
            return isSuccess;
        }

        /// <summary>
        /// Keeps only rows whose game_lv equals the current level, which gives the table items
        /// unlocked exactly at this level.
        /// </summary>
        public List<int> GetShopLvList()
        {
            List<int> list = new List<int>();
            int lv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            Dictionary<int, Dictionary<string, JsonData>> configs = GetConfig("data_market_table");
            foreach (var item in configs)
            {
                if ((int)item.Value["game_lv"] == lv)
                {
                    for (int i = 0; i < item.Value["item_list"].Count; i++)
                    {
                        list.Add((int)item.Value["item_list"][i]);
                    }
                }
            }
            return list;
        }
        #endregion

        #region Mysterious
        /// <summary>
        /// When entries already exist, their stock is reset to 1 and idList is ignored. Otherwise
        /// each id becomes an entry with stock 1 and multiplier disc 1. Task 3004 is added on every
        /// call.
        /// </summary>
        public void SetMysterious(List<int> idList)
        {
            if(marketList.mysteriousData == null)
            {
                marketList.mysteriousData = NewMarketInfo();
            }
            if (marketList.mysteriousData.itemList == null)
            {
                marketList.mysteriousData.itemList = new List<MarketDataInfo>();
            }
            if (marketList.mysteriousData.itemList.Count > 0)
            {
                foreach (var item in marketList.mysteriousData.itemList)
                {
                    item.count = 1;
                }
            }
            else
            {
                for (int i = 0; i < idList.Count; i++)
                {
                    MarketDataInfo marketData = new MarketDataInfo();
                    marketData.id = idList[i];
                    marketData.count = 1;
                    marketData.disc = 1;
                    marketList.mysteriousData.itemList.Add(marketData);
                }
            }

            ControlBase<TaskCtrl>.GetIntance().AddTask(3004);
        }

        public List<int[]> GetMysteriousList()
        {
            // Returns [id, disc] pairs for entries that are still in stock.
            List<int[]> foodList = new List<int[]>();
            foreach (var item in marketList.mysteriousData.itemList)
            {
                if (item.count > 0)
                {
                    foodList.Add(new int[] { item.id, item.disc });
                }
            }
            return foodList;
        }

        public int GetMysteriousMult(int id)
        {
            // Returns the disc of the first entry with this id, or 1 if the id isn't listed.
            foreach (var item in marketList.mysteriousData.itemList)
            {
                if (item.id == id)
                {
                    return item.disc;
                }
            }
            return 1;
        }

        /// <summary>
        /// Doubles the multiplier of every entry with this id, so repeated calls go 1, 2, 4.
        /// </summary>
        public void SetMysteriousMult(int id)
        {
            foreach (var item in marketList.mysteriousData.itemList)
            {
                if (item.id == id)
                {
                    item.disc *= 2;
                }
            }

        }

        /// <summary>
        /// Returns 1 for an id that isn't listed, while GetShopCount returns 0 in that case.
        /// </summary>
        public int GetMysteriousItemCount(int id)
        {
            for (int i = 0; i < marketList.mysteriousData.itemList.Count; i++)
            {
                MarketDataInfo data = marketList.mysteriousData.itemList[i];
                if (data.id == id)
                {
                    return data.count;
                }
            }

            return 1;
        }

        public bool BuyMysterious(int id, int count, int price)
        {
            // The caller supplies the unit price. Stock must cover count, and stock drops only
            // after BuyMysteriousItem succeeds.
            foreach (var item in marketList.mysteriousData.itemList)
            {
                if (item.id == id)
                {
                    if (item.count < count)
                    {
                        return false;
                    }
                    if (BuyMysteriousItem(id, count, price))
                    {
                        item.count -= count;
                        EventCenter.Send(EventType.BUY_MYSTERIOUS_ITEM);
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        public bool BuyMysteriousItem(int marketId, int count, int price)
        {
            // An id of zero or less is rejected before any money moves. The total is price times
            // count, so 50 times 2 takes 100 coins, and the reward still comes from data_market
            // reward_list.
            if (marketId <= 0)
            {
                return false;
            }
            int cost = price * count;
            if (ControlBase<PlayerCtrl>.GetIntance().GetMoney() < cost)
            {
                EventCenter.Send(EventType.UI_TIP, "铜钱不足");
                return false;
            }
            ControlBase<PlayerCtrl>.GetIntance().UseMoney(cost, true);

            //更新财务记录
            ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(GameBase.Type.DailyOtherType.MARKET, cost);

            Dictionary<string, JsonData> config = GetConfigData("data_market", marketId);
            ControlBase<BagCtrl>.GetIntance().AddReward((int)config["reward_list"], count, true);
            return true;
        }
        #endregion

        public bool BuyGoldMarketItem(int itemId)
        {
            // Buys one unit with gold (元宝): the player's gold is compared with cost_gold before
            // UseGold runs, and no daily cost is logged.
            if (itemId < 0)
            {
                return false;
            }
            Dictionary<string, JsonData> config = GetConfigData("data_market", itemId);
            if (ControlBase<PlayerCtrl>.GetIntance().GetBaseInfo().gold < (int)config["cost_gold"])
            {
                EventCenter.Send(EventType.UI_TIP, "元宝不足");
                return false;
            }
            ControlBase<PlayerCtrl>.GetIntance().UseGold((int)config["cost_gold"]);

            ControlBase<BagCtrl>.GetIntance().AddReward((int)config["reward_list"], 1, true);
            return true;
        }
        public bool BuyMarketItem(int itemId)
        {
            // Buys one unit with coins, reading the balance from the base info field cion. Unlike
            // BuyItem it logs no daily cost.
            if (itemId < 0)
            {
                return false;
            }
            Dictionary<string, JsonData> config = GetConfigData("data_market", itemId);
            if (ControlBase<PlayerCtrl>.GetIntance().GetBaseInfo().cion < (int)config["cost"])
            {
                EventCenter.Send(EventType.UI_TIP, "铜钱不足");
                return false;
            }
            ControlBase<PlayerCtrl>.GetIntance().UseMoney((int)config["cost"], true);

            ControlBase<BagCtrl>.GetIntance().AddReward((int)config["reward_list"], 1, true);
            return true;
        }
    }
}
