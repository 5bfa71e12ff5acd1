/*
 * Runs the hero market: a fixed number of offer slots, each holding a clerk id and a time stamp,
 * plus the ad-watch counters and one-time watch rewards kept in the same record. The record comes
 * either from the local user record or from a server JSON message, and both paths clear the
 * claimed watch rewards when the day changes. A draw first picks a star tier by weight from
 * weightList and then a clerk by rate from that tier's pool. InitRamdomData builds the pools, and
 * resetPoolList prunes owned clerks before a draw. DayRefresh, RefreshHeroList and
 * RefreshHeroListGood reroll every slot, while GetHeroList only fills empty ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using GameNetCenter.LocalDataType;
using GameBase;
using GameNetCenter;
using GameMgr;

namespace Control
{
	class HeroMarketCtrl : ControlBase<HeroMarketCtrl>
	{
		/// <summary>
		/// Shared record for the slots, the refresh counters, the ad counters and the claimed watch
		/// rewards; onGetMarket replaces it whole and ClearFuncRecordData sets it to null.
		/// </summary>
		HeroMarketListData listHero;
		/// <summary>
		/// Number of offer slots CreateData keeps in the list; a list of any other length is
		/// rebuilt with empty slots.
		/// </summary>
		int HeroRefreshCount = 3;
        /// <summary>
        /// Per star key, the full [clerk id, rate] list from config; it is never pruned, so draws
        /// from it can return clerks the player already has.
        /// </summary>
        Dictionary<int, List<int[]>> itemPoolList;
        /// <summary>
        /// Holds the same pairs as itemPoolList but in separate lists, which resetPoolList shrinks
        /// by removing clerks the player already has.
        /// </summary>
        Dictionary<int, List<int[]>> randomPoolList;
        /// <summary>
        /// [star key, weight] pairs for choosing a tier, rebuilt for the current game level by
        /// InitStarWeightList.
        /// </summary>
        List<int[]> weightList;
        /// <summary>
        /// [star key, rate_good] pairs, holding only tiers with a positive rate_good, used by the
        /// guaranteed good draws.
        /// </summary>
        List<int[]> goodWeightList;

        public override void InitControl()
		{
			NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_HERO_MARKET, onGetMarket);
		}

		public override void InitFuncRecordData()
		{
			listHero = Server.GetIntance().GetUserRecordData().heroMarket;
            RecordDataCtrl.GetIntance().OnMsgBack();
            // A stamp below 1 means none was ever stored, so the current time becomes the start of
            // today's reward period.
            if (listHero.lastGetWatchRewardTime < 1)
            {
                listHero.lastGetWatchRewardTime = Common.GetNowSeconds();
            }
            else
            {
                // The stamp is seconds since 1970; when its day of month differs from today's, the
                // claimed watch rewards are cleared and the stamp moves to now.
                var start = new DateTime(1970, 1, 1, 0, 0, 0);
                var lastDate = start.AddSeconds(listHero.lastGetWatchRewardTime);
                if (DateTime.Now.Day != lastDate.Day)
                {
                    listHero.watchRewardList.Clear();
                    listHero.lastGetWatchRewardTime = Common.GetNowSeconds();
                }
            }
        }

        public override void SaveFuncRecordData()
		{

		}

		public override void ClearFuncRecordData()
		{
			// Empties the slot list before dropping the reference, so the old record object is
			// left with no slots.
			if(listHero!=null && listHero.list!=null)
				listHero.list.Clear();
			listHero = null;
            if (weightList != null)
            {
                weightList.Clear();
                goodWeightList.Clear();
                itemPoolList.Clear();
                randomPoolList.Clear();
            }
			weightList = null;
			goodWeightList = null;
            itemPoolList = null;
            randomPoolList = null;
        }

		void onGetMarket(string data)
		{
			// Replaces the whole record with the server copy, then applies the same daily
			// watch-reward reset as InitFuncRecordData.
			listHero = JsonMapper.ToObject<HeroMarketListData> (data);
            RecordDataCtrl.GetIntance().OnMsgBack();
            if (listHero.lastGetWatchRewardTime < 1)
            {
                listHero.lastGetWatchRewardTime = Common.GetNowSeconds();
            }
            else
            {
                var start = new DateTime(1970, 1, 1, 0, 0, 0);
                var lastDate = start.AddSeconds(listHero.lastGetWatchRewardTime);
                if (DateTime.Now.Day != lastDate.Day)
                {
                    listHero.watchRewardList.Clear();
                    listHero.lastGetWatchRewardTime = Common.GetNowSeconds();
                }
            }
        }

        /// <summary>
        /// Prepares for a draw: it makes sure the slot list has its fixed size and builds the clerk
        /// pools only while itemPoolList is null. It rebuilds the tier weights on every call, so
        /// they follow the current game level and buff.
        /// </summary>
        void InitRamdomData()
        {
            CreateData();

            if (itemPoolList == null)
                InitRoleWeightList();

            InitStarWeightList();
        }

		void CreateData()
		{
			if (listHero == null)
				listHero = new HeroMarketListData();
			
			if (listHero.list == null)
				listHero.list = new List<HeroMarketInfo>();

			// An empty list gets HeroRefreshCount slots with clerkId 0, which UpdateHero fills
			// later.
			if (listHero.list.Count == 0)
			{
				for (int i = 0; i < HeroRefreshCount; i++)
				{
					HeroMarketInfo data = new HeroMarketInfo();
					data.time = 0;
					data.clerkId = 0;
					listHero.list.Add (data);
				}
			}

			// A list of any other length, e.g. 2 slots from an older record, is discarded and
			// replaced by 3 empty slots, so slots already drawn are lost.
			if (listHero.list.Count != HeroRefreshCount)
			{
				listHero.list.Clear ();
				for (int i = 0; i < HeroRefreshCount; i++)
				{
					HeroMarketInfo data = new HeroMarketInfo();
					data.time = 0;
					data.clerkId = 0;
					listHero.list.Add (data);
				}
			}
		}

        /// <summary>
        /// Rebuilds both the tier weights and the clerk pools from config; unlike InitRamdomData it
        /// replaces existing pools, which restores clerks pruned by resetPoolList.
        /// </summary>
        void InitWeightList() {
            InitStarWeightList();
            InitRoleWeightList();
        }
        public void InitStarWeightList()
        {
            if (weightList == null)
            {
                weightList = new List<int[]>();
            }
            else
            {
                weightList.Clear();
            }

            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            var config = GetConfig("data_hero_market_rate");
            foreach (var item in config)
            {
                // The weight for each tier is read from its lv_rate list at the player's current
                // game level.
                int rate = GetLvRate(gameLv, item.Value["lv_rate"]);
                // Tiers 3 and up are scaled by the global hero market buff percentage and floored:
                // a rate of 200 with a buff of 25 gives floor(200 × 1.25) = 250.
                if(item.Key>=3)
                {
                    int heroRate = GameMap.MapOptManager.GetIntance().GetGlobalBuff().GetHeroMarketRate();
                    rate = Mathf.FloorToInt(rate * (1 + heroRate / 100f));
                }
                weightList.Add(new int[] { item.Key, rate });
            }
        }
        private void InitRoleWeightList() {
            itemPoolList = new Dictionary<int, List<int[]>>();
            randomPoolList = new Dictionary<int, List<int[]>>();

            var config = GetConfig("data_hero_market_rate");
            goodWeightList = new List<int[]>();
            int gameLv = PlayerCtrl.GetIntance().GetGameLv();
            foreach (var item in config)
            {
                // Only tiers with a positive rate_good take part in the good draws.
                if ((int)item.Value["rate_good"] > 0)
                {
                    goodWeightList.Add(new int[] { item.Key, (int)item.Value["rate_good"] });
                }

                if (!itemPoolList.ContainsKey(item.Key))
                {
                    // Each id in item_list is a clerk looked up in data_hero_market for its draw
                    // rate; the pair goes into two separate lists so that pruning randomPoolList
                    // leaves itemPoolList intact.
                    var tmp = item.Value["item_list"];
                    List<int[]> cfg = new List<int[]>();
                    List<int[]> pool = new List<int[]>();
                    for (int i = 0; i < tmp.Count; i++)
                    {
                        var itemCfg = GetConfigData("data_hero_market", (int)tmp[i]);
                        cfg.Add(new int[] { (int)tmp[i], (int)itemCfg["rate"]});
                        pool.Add(new int[] { (int)tmp[i], (int)itemCfg["rate"] });
                    }
                    itemPoolList.Add(item.Key, cfg);
                    randomPoolList.Add(item.Key, pool);
                }
            }
        }
        /// <summary>
        /// Returns the entry at index gameLv - 1, so level 1 reads the first entry; a level of 0 or
        /// below, or past the end of the list, gets 1000. For example, [500, 600] at level 3
        /// returns 1000.
        /// </summary>
        public int GetLvRate(int gameLv, JsonData listRate)
        {
            for(int i=0; i<listRate.Count; i++)
            {
                if(gameLv == i + 1)
                {
                    return (int)listRate[i];
                }
            }
            return 1000;
        }

        /// <summary>
        /// Builds the tier weights only on first use; later calls return the cached list even after
        /// the level changes.
        /// </summary>
        public List<int[]> GetWeight(){
			if (weightList == null) {
                InitStarWeightList();
            }
			return weightList;
        }

        /// <summary>
        /// Removes from randomPoolList every clerk that ClerkCtrl has a record for and returns how
        /// many clerks remain over all tiers. The list is walked backwards so that RemoveAt does
        /// not shift entries not yet visited. The pools must already exist, and a removed clerk
        /// stays out until the pools are rebuilt.
        /// </summary>
        int resetPoolList() {
            //判断能否雇佣
            int count = 0;
            foreach (var item in randomPoolList)
            {
                for (int i = item.Value.Count - 1; i >= 0; i--)
                {
                    int role = item.Value[i][0];
                    var clerk = ClerkCtrl.GetIntance().GetClerkInfo(role);
                    if (clerk != null)
                    {
                        item.Value.RemoveAt(i);
                    }
                    else
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts the clerks still left in the pruned pools of tiers with key 3 or higher.
        /// </summary>
        int GetPoolGoodCount() {
            int count = 0;
            foreach (var item in randomPoolList)
            {
                if (item.Key >= 3)
                    count += item.Value.Count;
            }
            return count;
        }
        /// <summary>
        /// 抽取随机摊位
        /// </summary>
        /// <returns></returns>
        int RandomId(int ensure)
        {
            // Picks a tier by weight, or the ensure tier when ensure > 0 and that tier still has
            // unowned clerks. It then draws from the tier's full itemPoolList list, so the result
            // may be a clerk the player already owns. Common.RandomId returns an index into the
            // weighted list it is given.
            int selectId = 0;
            int index = Common.RandomId(weightList);
            if (ensure > 0)
            {
                selectId = ensure;
                if (randomPoolList[selectId].Count == 0)
                    selectId = weightList[index][0];
            }
            else
            {
                selectId = weightList[index][0];
            }
            var roleItem = itemPoolList[selectId];
            index = Common.RandomId(roleItem);
            return roleItem[index][0];
        }

        /// <summary>
        /// Chooses the tier the same way as RandomId, but the clerk comes from the pruned
        /// randomPoolList. When the chosen tier has no clerks left, the whole draw repeats, so some
        /// tier reachable by weight must be non-empty for it to return.
        /// </summary>
        int RandomId2(int ensure)
        {
            int selectId = 0;
            while (true) {
                int index = Common.RandomId(weightList);
                if (ensure > 0)
                {
                    selectId = ensure;
                    if (randomPoolList[selectId].Count == 0)
                        selectId = weightList[index][0];
                }
                else
                {
                    selectId = weightList[index][0];
                }
                List<int[]> roleList = randomPoolList[selectId];
                //如果数量为0，则循环
                if (roleList.Count<=0)
                {
                    continue;
                }
                index = Common.RandomId(roleList);
                return roleList[index][0];
            }
            
        }

        /// <summary>
        /// Picks a tier from goodWeightList by rate_good, then a clerk by rate from that tier's
        /// full pool, owned or not.
        /// </summary>
        int RandomIdGood()
        {
            int index = Common.RandomId(goodWeightList);
            int itemtype = goodWeightList[index][0];
            var itemPool = itemPoolList[itemtype];
            index = Common.RandomId(itemPool);
            return itemPool[index][0];
        }

        /// <summary>
        /// Works like RandomIdGood but draws from the pruned pools, redrawing the tier while it
        /// lands on an empty one.
        /// </summary>
        int RandomIdGood2()
        {
            //随机到物品的时候，里面物品为空则循环
            while (true) {
                int index = Common.RandomId(goodWeightList);
                int itemtype = goodWeightList[index][0];
                List<int[]> itemPool = randomPoolList[itemtype];
                if (itemPool.Count<=0)
                {
                    continue;
                }
                index = Common.RandomId(itemPool);
                return itemPool[index][0];
            }
            
        }

        /// <summary>
        /// Draws until the clerk is in no slot. The slot being refilled still holds its old id at
        /// this point, so a reroll never gives a slot back its previous clerk. With max (the
        /// unowned count) at 4 or more the draw uses the pruned pools; below that it uses the full
        /// pools, so owned clerks can be offered.
        /// </summary>
        int RandomOne(int max, int ensure)
        {
            bool rand = true;
            int selectId = 0;
            while (rand)
            {
                rand = false;
                if (max >= 4)
                {
                    selectId = RandomId2(ensure);
                }else{
                    selectId = RandomId(ensure);
                }
                foreach (var info in listHero.list)
                {
                    if (info.clerkId == selectId)
                    {
                        rand = true;
                        break;
                    }
                }
                // After a duplicate, if every clerk in the ensured tier already sits in a slot,
                // the guarantee is dropped; otherwise the tier would keep being picked and the
                // loop could never end.
                if (rand && ensure > 0 && !HasUnlistedRole(max >= 4 ? randomPoolList[ensure] : itemPoolList[ensure]))
                    ensure = 0;
            }
            return selectId;
        }

        /// <summary>
        /// Returns true if at least one clerk id in the pool is in no slot; an empty pool returns
        /// false.
        /// </summary>
        private bool HasUnlistedRole(List<int[]> pool)
        {
            foreach (var role in pool)
            {
                bool listed = false;
                foreach (var info in listHero.list)
                {
                    if (info.clerkId == role[0])
                    {
                        listed = true;
                        break;
                    }
                }
                if (!listed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same duplicate-avoiding loop as RandomOne for good draws, using the pruned
        /// pools when max is at least 1.
        /// </summary>
        int RandomOneGood(int max)
        {
            bool rand = true;
            int selectId = 0;
            while (rand)
            {
                rand = false;
                if (max >= 1)
                {
                    selectId = RandomIdGood2();
                    
                }else{
                    selectId = RandomIdGood();
                }
                
                foreach (var info in listHero.list)
                {
                    if (info.clerkId == selectId)
                    {
                        rand = true;
                        break;
                    }
                }
            }
            return selectId;
        }

        /// <summary>
        /// Fills only empty slots (clerkId 0), such as those CreateData just made, with draws that
        /// have no guarantee; occupied slots keep their clerk and time.
        /// </summary>
        void UpdateHero(double time)
		{
            InitRamdomData();
            int count = resetPoolList();
            foreach (var info in listHero.list)
            {
                if (info.clerkId == 0)
                {
                    info.clerkId = RandomOne(count,0);
                    info.time = time;
                }
            }
		}

		/// <summary>
		/// Returns the slot clerk ids in slot order after filling empty slots, so the list has
		/// HeroRefreshCount entries.
		/// </summary>
		public List<int> GetHeroList(double time)
		{
			UpdateHero (time);

			List<int> idList = new List<int> ();

			foreach (var info in listHero.list) 
			{
				idList.Add (info.clerkId);
			}
			return idList;
		}

		/// <summary>
		/// Returns the time of the first slot holding id, or 0 when no slot does; BuyHero also sets
		/// a bought slot's time to 0.
		/// </summary>
		public double GetHeroTime(int id)
		{
			foreach (var info in listHero.list)
			{
				if (info.clerkId == id)
					return info.time;
			}
			return 0;
		}

		public bool BuyHero(int id,double time)
		{
            ClerkData data = ClerkCtrl.GetIntance().GetClerkInfo(id);
            // A clerk record with status FIRE does not block the purchase, so a fired clerk can be
            // hired again.
            if (data != null && data.sta != GameBase.Type.ClerkWorkStatus.FIRE)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "已经拥有了");
                return false;
            }

            int cost = (int)GetConfigData("data_hero_market", id)["cost"];
            // On enough money, the slot's time is zeroed but its clerk stays listed; then the
            // clerk is added, the cost is paid and logged as a daily clerk expense.
            if (PlayerCtrl.GetIntance().GetMoney() >= cost)
            {
                foreach (var info in listHero.list)
                {
                    if (info.clerkId == id)
                    {
                        info.time = 0;
                        break;
                    }
                }
                ClerkCtrl.GetIntance().AddNewClerk(id);
                PlayerCtrl.GetIntance().UseMoney(cost, true);
                DailyDataCtrl.GetIntance().AddOtherCost(GameBase.Type.DailyOtherType.CLERK, cost);
                return true;
            }

			EventCenter.Send<string> (EventType.UI_TIP, "铜钱不足");
			return false;
		}

        public void ResetWeightList()
        {
            InitWeightList();
        }
        //天刷新
        public void DayRefresh(double time)
		{
			// While the market function is closed the refresh is skipped entirely, so neither the
			// counter nor the slots change.
			if (!FuncCtrl.GetIntance ().IsFuncOpen (FuncType.HERO_MARKET, false))
				return;
            InitRamdomData();
            int count = resetPoolList();
            // times counts daily refreshes since a slot last showed the target star.
            listHero.times++;
            int level = PlayerCtrl.GetIntance().GetGameLv();

            // market_rate for the level is [refresh count, star]; an empty array turns the
            // guarantee off.
            JsonData heroInfo = GameMgr.GameDataConfig.getConfigData("data_map_lv", level)["market_rate"];
            int heroCount = heroInfo.Count;

            foreach (var info in listHero.list)
			{
                if (heroCount>0)
                {
                    // With [5, 4], the fifth refresh draws the first slot with tier 4 ensured and
                    // sets times to 0. The later slots in the same loop then no longer match and
                    // draw normally.
                    if(listHero.times == (int)heroInfo[0])
                    {
                        info.clerkId = RandomOne(count, (int)heroInfo[1]);
                        info.time = time;
                        listHero.times = 0;
                    }
                    else
                    {
                        info.clerkId = RandomOne(count, 0);
                        info.time = time;

                        // A normal draw that gives a clerk whose data_clerk star equals the target
                        // star also restarts the count.
                        var heroConfig = GameMgr.GameDataConfig.getConfigData("data_clerk", info.clerkId);
                        if((int)heroConfig["star"]==(int)heroInfo[1])
                        {
                            listHero.times = 0;
                        }
                    }
                    
                }
                else
                {
                    info.clerkId = RandomOne(count, 0);
                    info.time = time;
                }
                
			}

			EventCenter.Send (EventType.HERO_MARKET_UPDATE);
			// Paid manual refreshes start again at the first cost tier each day.
			listHero.refreshTimes = 0;
		}
            
		/// <summary>
		/// Entries with one value [a] match when refreshTimes &gt;= a, and entries with two values
		/// [a, b] match when a &lt;= refreshTimes &lt; b. The first match in config order wins; for
		/// example, refreshTimes 4 against [3, 6] returns that entry's cost. With no match, the
		/// global refresh_cost is used.
		/// </summary>
		public int GetRefreshCost()
		{
            var data = GetConfig("data_hero_refresh_cost");
            foreach (var item in data)
            {
                if (item.Value["times"].Count == 1 && listHero.refreshTimes >= (int)item.Value["times"][0])
                {
                    return (int)item.Value["cost"];
                }
                else if (item.Value["times"].Count == 2 && listHero.refreshTimes >= (int)item.Value["times"][0] && listHero.refreshTimes<(int)item.Value["times"][1])
                {
                    return (int)item.Value["cost"];
                }
            }
			return Common.GetGlobalValue ("refresh_cost");
		}

		public void RefreshHeroList(double time, int type)
		{
            // Rerolls every slot without rebuilding the pools, so the pools from an earlier
            // InitRamdomData must exist.
            int count = resetPoolList();
            foreach (var info in listHero.list)
			{
                info.clerkId = RandomOne(count, 0);
                info.time = time;
            }

            // Type 1 pays money at the current tier and then advances refreshTimes, so the next
            // paid refresh may cost more. Type 2 uses refresh items instead, and any other type is
            // free.
            if (type == 1)
			{
				PlayerCtrl.GetIntance ().UseMoney (GetRefreshCost (), true);
				listHero.refreshTimes++;
			}
			else if (type == 2)
			{
				BagCtrl.GetIntance ().UseBagItem (Constant.REFRESH_ITEM_ID, Common.GetGlobalValue ("refresh_cost"));
			}

			EventCenter.Send (EventType.HERO_MARKET_UPDATE);
			TaskCtrl.GetIntance ().RandomTaskUpdate (RankTaskSubType.REFERSH_HERO_MARKET, 0, 1);
		}

		//手动刷新
		public void RefreshHeroListGood(double time)
		{
            InitRamdomData();
            int count = resetPoolList();
            int poolCount = 0;
            foreach (var info in listHero.list)
            {
                info.clerkId = RandomOne(count, 0);
                info.time = time;
            }

            //判断是否有3星以上

            bool haveGood = false;
            // A slot counts as good when data_hero_market gives its clerk a star of 3 or more.
            foreach (var info in listHero.list)
            {
                var cfg = GetConfigData("data_hero_market", info.clerkId);
                if ((int)cfg["star"] >= 3){
                    haveGood = true;
                    break;
                }
            }

            //如果没有3星以上，则最后一个一定为3星以上的极品
            if (!haveGood)
            {
                // The last slot's replacement comes from the pruned good pools while any tier 3+
                // clerk is left unowned, and otherwise from the full pools.
                if (GetPoolGoodCount() >= 1)
                {
                    poolCount = RandomIdGood2();
                }
                else
                {
                    poolCount = RandomIdGood();
                }
                int index = listHero.list.Count - 1;
                listHero.list[index].clerkId = poolCount;
                listHero.list[index].time = time;
            }
            
            //direct refresh
            BagCtrl.GetIntance().UseBagItem(Constant.REFRESH_ITEM_ID, Common.GetGlobalValue("refresh_cost_good"));
            EventCenter.Send (EventType.HERO_MARKET_UPDATE);
		}

		/// <summary>
		/// Returns the current time in milliseconds from TimeMgr, the same clock ResetWatchTimes
		/// uses.
		/// </summary>
		public double GetRefreshTime()
		{
			return GameMap.TimeMgr.GetIntance ().NowMilliseconds ();
		}

        static double RefreshTime = Constant._yearUnit*1000;//1000年，功能屏蔽

        public void ResetWatchTimes()
		{
			double now = GameMap.TimeMgr.GetIntance ().NowMilliseconds();
			// A clearTime below 1 means the counter was never set up.
			if (listHero.clearTime < 1) 
			{
				//初始化玩家次数为配置的每年刷新次数
				listHero.watchTvTimes = Common.GetGlobalValue ("year_tv_times");
				listHero.clearTime = now;
			} 
			else 
			{
				// Once a full RefreshTime has passed, the yearly amount is added and capped, e.g.
				// 15 left plus 10 gives 20, and the period restarts from now.
				if (now - listHero.clearTime >= RefreshTime)
				{
					//玩家的次数加上每年的次数
					listHero.watchTvTimes += Common.GetGlobalValue ("year_tv_times");
					//玩家的总次数不能大于20
					if (listHero.watchTvTimes >= 20)
					{
						listHero.watchTvTimes = 20;
					}
					listHero.clearTime = now;
				}
			}


		}
		//显示广告
		public void ShowAds()
		{
			// The remaining count is only checked here; it is spent in OnAdsComplete after the ad
			// finishes.
			if (listHero.watchTvTimes <= 0)
			{
				EventCenter.Send<string> (EventType.UI_TIP, "观看广告过于频繁");
				return;
			}
			SdkManager.GetIntance().ShowAds(1);
		}
		//判断看广告的次数是否大于0
		public bool IsWatchTimesOk()
		{
			return listHero.watchTvTimes > 0;
		}
		//观看完成
		public void OnAdsComplete()
		{
			// Spends one remaining watch, raises the lifetime total and grants the configured
			// gold.
			listHero.watchTvTimes--;
            listHero.totalTvTimes++;
            int reward = Common.GetGlobalValue("watch_tv_reward");
			PlayerCtrl.GetIntance ().AddGold (reward);
			EventCenter.Send (EventType.ADS_UPDATE);
		}
        //重置招募计数
        public void resetTimes()
        {
            listHero.times = 0;
        }
        //返回剩余观看次数
		public int GetLeftWatchTimes()
		{
			return listHero.watchTvTimes;
		}

		public int GetTotalWatchTimes()
		{
			return listHero.totalTvTimes;
		}

        //领取过返回true，没有领取过返回false
        public bool IsTimesRewardGet(int id)
        {
            // Linear search over the ids claimed since the last daily reset.
            for (int i = 0; i < listHero.watchRewardList.Count; i++)
            {
                if (listHero.watchRewardList[i] == id)
                {
                    return true;
                }
            }
            return false;
        }
        //领取观看奖励
        public void GetTimesReward(int id)
        {
            //领取过的hi就不能再次领取了
            if (IsTimesRewardGet(id))
            {
                return;
            }
            // The id is recorded before the reward is given, so a repeated call returns early; the
            // list is cleared on the first load on a new day.
            listHero.watchRewardList.Add(id);
            var config = GetConfigData("data_watch_times_reward", id);
            BagCtrl.GetIntance().AddReward((int)config["reward"], 1, true);
            EventCenter.Send(EventType.ADS_UPDATE);
        }
    }
}
