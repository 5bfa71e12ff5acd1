using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using GameMap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The market, the clerks' purchasing, the bag, the tables, the inn's level-up, the ledger and
    /// the tea house, each from the main view as a player reaches it.
    /// </summary>
    public class MarketTests
    {
        const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";
        const string Dlg = "2dCanvas/UILayer/";
        const string Map = "MapMain/mainMap/RoleScene(Clone)/layerObj/";

        [Fact]
        public void BuysIngredientsAnItemAndATableInTheMarketAndRefreshesIt() => World.Run(persistent =>
        {
            Ready(persistent);
            PlayerCtrl player = PlayerCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            OpenMarket();
            const string food = Dlg + "UIMarket(Clone)/panelFood/foodListView";
            const string tables = Dlg + "UIMarket(Clone)/panelTable/tableListView";
            int coins = player.GetMoney(), rice = bag.GetItemCount(201), spice = bag.GetItemCount(207), tickets = bag.GetItemCount(700);

            // two bags of rice (5 each) and the spice (40)
            Play.Click(Cell(food, "大米"));
            Play.Click(Dlg + "UITipItem(Clone)/btnAdd");
            Play.Click(Dlg + "UITipItem(Clone)/btnBuy");
            Play.Click(Cell(food, "秘制香料"));
            Play.Click(Dlg + "UITipItem(Clone)/btnBuy");
            Assert.Equal(rice + 2, bag.GetItemCount(201));
            Assert.Equal(spice + 1, bag.GetItemCount(207));
            Assert.Equal("8", Play.Text(Cell(food, "大米") + "/txtCount"));

            // a long table (500) from the table tab
            Play.Click(Dlg + "UIMarket(Clone)/tabBtn/1");
            Assert.False(Play.Shown(food));
            Play.Click(Cell(tables, "长条桌"));
            Play.Click(Dlg + "UITipTable(Clone)/btnBuy");
            Assert.Equal(1, TableCtrl.GetIntance().GetTableBagCount(112));
            Assert.Equal(coins - 10 - 40 - 500, player.GetMoney());
            Assert.Equal(10 + 40 + 500, DailyDataCtrl.GetIntance().GetToDayData().otherCost.Single(c => c.id == (int)GameBase.Type.DailyOtherType.MARKET).cost);

            // three more cost more than the coins left: refused, nothing changes
            coins = player.GetMoney();
            Play.Click(Cell(tables, "长条桌"));
            Play.Click(Dlg + "UITipTable(Clone)/btnAdd");
            Play.Click(Dlg + "UITipTable(Clone)/btnAdd");
            Play.Click(Dlg + "UITipTable(Clone)/btnBuy");
            Assert.True(Tip("铜钱不足"));
            Assert.True(Play.Shown(Dlg + "UITipTable(Clone)"));
            Assert.Equal(coins, player.GetMoney());
            Assert.Equal(1, TableCtrl.GetIntance().GetTableBagCount(112));
            Close("UITipTable(Clone)");

            // a refresh takes a ticket and restocks the stall
            Play.Click(Dlg + "UIMarket(Clone)/tabBtn/0");
            Play.Click(Dlg + "UIMarket(Clone)/panelFood/btnRefesh");
            Assert.Equal(tickets - 1, bag.GetItemCount(700));
            Assert.Equal("10", Play.Text(Cell(food, "大米") + "/txtCount"));
        });

        [Fact]
        public void RefreshWithoutTicketsAndStockRunsOut() => World.Run(persistent =>
        {
            Ready(persistent);
            BagCtrl bag = BagCtrl.GetIntance();
            OpenMarket();
            const string food = Dlg + "UIMarket(Clone)/panelFood/foodListView";
            for (int i = 0; i < 10 && bag.GetItemCount(700) > 0; i++)
                Play.Click(Dlg + "UIMarket(Clone)/panelFood/btnRefesh");
            Play.Click(Dlg + "UIMarket(Clone)/panelFood/btnRefesh");
            Assert.True(Tip("刷新券不足"));
            Assert.Equal(0, bag.GetItemCount(700));

            // the whole stock of eggs (8): the slider's + goes up to the stock
            Play.Click(Cell(food, "鸡蛋"));
            for (int i = 0; i < 9; i++)
                Play.Click(Dlg + "UITipItem(Clone)/btnAdd");
            Assert.Equal("8", Play.Text(Dlg + "UITipItem(Clone)/txtSliderCount"));
            int eggs = bag.GetItemCount(204);
            Play.Click(Dlg + "UITipItem(Clone)/btnBuy");
            Assert.Equal(eggs + 8, bag.GetItemCount(204));
            Assert.Null(Cell(food, "鸡蛋"));
            Assert.Equal(0, MarketCtrl.GetIntance().GetFoodCount(4));
        });

        [Fact]
        public void ThePurchasingClerksTripBringsItsGoodsToTheBag() => World.Run(persistent =>
        {
            Ready(persistent);
            BagCtrl bag = BagCtrl.GetIntance();
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            Dictionary<int, int> before = bag.GetBagList().list.ToDictionary(i => i.id, i => i.count);
            Assert.False(Play.Shown(Main + "boxBottom/btnPurchase"));

            // 8:00 the purchasing clerk goes out; the player may not haggle on the first trip
            ToHour(8);
            Until(() => clerks.GetPurchaseItemCount() > 0, 12);
            Assert.Equal(1, clerks.GetPurchaseItemCount());
            Assert.False(Play.Shown(Main + "boxBottom/btnPurchase"));
            Until(() => clerks.GetPurchaseList().Count > 0, 22);
            List<int[]> bought = clerks.GetPurchaseList();
            Assert.Single(bought);
            Assert.Equal(1, clerks.GetpurchaseCount());

            // each purchase [clerk, data_market_random id, discount, paid, price] is its reward in the bag
            int[] p = bought[0];
            var reward = GameMgr.GameDataConfig.getConfigData("data_reward", (int)GameMgr.GameDataConfig.getConfigData("data_market_random", p[1])["reward_list"]);
            int item = (int)reward["reward_list"][0];
            Assert.Equal(before.GetValueOrDefault(item) + (int)reward["reward_list"][1], bag.GetItemCount(item));
            Assert.Equal(p[3], DailyDataCtrl.GetIntance().GetToDayData().outPurchase);

            // the ledger's purchase page lists it
            Play.Click(Main + "btnBook");
            Play.Click(Dlg + "UIBook(Clone)/btnPurchase");
            const string page = Dlg + "UIBook(Clone)/UIPurchase/";
            Assert.Equal((string)GameMgr.GameDataConfig.getConfigData("data_clerk", p[0])["name"], Play.Text(page + "listPurchaseView/m_Content/cell1/clerkName"));
            Assert.Equal((string)reward["name"], Play.Text(page + "listPurchaseView/m_Content/cell1/itemName"));
            Assert.Equal(p[3].ToString(), Play.Text(page + "lower/txtTotal/txt"));
        });

        [Fact]
        public void TheOwnerHaggledGoodsComeBackWithTheClerk() => World.Run(persistent =>
        {
            Ready(persistent);
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            // after the first trip, on a morning the clerk goes out the purchase buttons are there
            Func<bool> outNow = () => Play.Shown(Main + "boxBottom/btnPurchase") && clerks.GetPurchaseItemCount() > 0;
            ToHour(9);
            for (int day = 1; day < 4 && !outNow(); day++)
            {
                ToHour(8);
                Until(outNow, 12);
            }
            // the purchase button on the map, over the inn's flag, opens the haggling as well
            const string flag = "2dCanvas/UIMapLayer/UINodeTouch(Clone)/nodePurchase/btnBuy";
            Play.Click(flag);
            const string self = Dlg + "UIPurchaseSelf(Clone)/";
            // a talk open just then goes first; the haggling opens after it
            Play.Until(() => Play.Shown(self + "listPurchaseView/m_Content/cell1/btnBuy"), () => { if (!Play.Shown(self)) Settle(); });
            Play.Click(self + "listPurchaseView/m_Content/cell1/btnBuy");
            // guesses from 1 up: every miss rules out the lower numbers, the hidden one is hit at last
            for (int n = 1; n <= 9 && clerks.GetPurchaseSta() == null; n++)
            {
                Play.Click(self + "nodeDiscoust/changeDis/btn" + n);
                TalkThrough();
            }
            Assert.NotNull(clerks.GetPurchaseSta());
            TalkThrough();
            Assert.True(Play.Shown(Dlg + "UITipReward(Clone)"));
            Assert.False(Play.Shown(self));
            Play.Click(Dlg + "UITipReward(Clone)/btnSure");

            // the clerk brings the first of the chosen goods at the haggled price
            int item = clerks.GetPurchaseSta().itemList[0];
            var reward = GameMgr.GameDataConfig.getConfigData("data_reward", (int)GameMgr.GameDataConfig.getConfigData("data_market_random", item)["reward_list"]);
            int goods = (int)reward["reward_list"][0], count = BagCtrl.GetIntance().GetItemCount(goods);
            Until(() => clerks.GetPurchaseList().Any(b => b[0] == 1), 22);
            int[] mine = clerks.GetPurchaseList().Last();
            Assert.Equal(1, mine[0]);
            Assert.Equal(item, mine[1]);
            Assert.Equal(count + (int)reward["reward_list"][1], BagCtrl.GetIntance().GetItemCount(goods));
            Assert.False(Play.Shown(flag));
            Assert.False(Play.Shown(Main + "boxBottom/btnPurchase"));
            Play.Click(Main + "btnBook");
            Play.Click(Dlg + "UIBook(Clone)/btnPurchase");
            Assert.Equal("掌柜", Play.Text(Dlg + "UIBook(Clone)/UIPurchase/listPurchaseView/m_Content/cell1/clerkName"));
        });

        [Fact]
        public void TheMapsPurchaseButtonComesWithEachTrip() => World.Run(persistent =>
        {
            Ready(persistent);
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            const string flag = "2dCanvas/UIMapLayer/UINodeTouch(Clone)/nodePurchase/btnBuy";
            ToHour(9);
            int trips = 0;
            for (int day = 1; day < 5 && trips < 2; day++)
            {
                ToHour(8);
                Until(() => clerks.GetPurchaseItemCount() > 0, 12);
                if (clerks.GetPurchaseItemCount() == 0)
                    continue;
                Assert.True(Play.Shown(flag));
                trips++;
                // back with the goods: the button goes
                Until(() => !Play.Shown(flag), 22);
                Assert.False(Play.Shown(flag));
            }
            Assert.Equal(2, trips);
        });

        [Fact]
        public void UsesAnItemOnAClerkAndOpensABoxFromTheBag() => World.Run(persistent =>
        {
            Ready(persistent);
            BagCtrl bag = BagCtrl.GetIntance();
            List<GameNetCenter.LocalDataType.ClerkData> clerks = GameNetCenter.Server.GetIntance().GetUserRecordData().clerkList.list;
            Dictionary<int, (int, int)> grown = clerks.ToDictionary(c => c.id, c => (c.lv, c.exp));
            Play.Click(Main + "btnBag");
            Play.Click(Dlg + "UIBag(Clone)/TabBtn/3");
            const string list = Dlg + "UIBag(Clone)/propListView";

            // a reading card for a clerk: the tip offers it for use, the clerk list takes it
            int cards = bag.GetItemCount(701);
            Play.Click(Cell(list, "读书卡"));
            Assert.Equal("使用", Play.Text(Dlg + "UITipItem(Clone)/btnBuy/Text"));
            Play.Click(Dlg + "UITipItem(Clone)/btnBuy");
            Play.Click(Dlg + "UIClerkChooseList(Clone)/clerkListView/m_Content/cell1");
            Assert.False(Play.Shown(Dlg + "UIClerkChooseList(Clone)"));
            Assert.Equal(cards - 1, bag.GetItemCount(701));
            Assert.Single(clerks, c => (c.lv, c.exp) != grown[c.id]);
            Assert.Contains(clerks, c => c.lv > grown[c.id].Item1 || c.exp >= grown[c.id].Item2 + 80);

            // the food box from the intro's reward: opened, gone, its draw shown and in the bag
            Dictionary<int, int> before = bag.GetBagList().list.ToDictionary(i => i.id, i => i.count);
            Play.Click(Cell(list, "食材箱"));
            Play.Click(Dlg + "UITipItem(Clone)/btnBuy");
            Assert.Equal(0, bag.GetItemCount(502));
            Assert.Null(Cell(list, "食材箱"));
            const string shown = Dlg + "UIWishReward(Clone)/rewardListView/rewardListView/m_Content/cell1/";
            int count = int.Parse(Play.Text(shown + "txtCount"));
            var got = bag.GetBagList().list.Single(i => i.count != before.GetValueOrDefault(i.id) && i.id != 502);
            Assert.Equal(before.GetValueOrDefault(got.id) + count, got.count);
            Assert.Equal((string)GameMgr.GameDataConfig.getConfigData("data_item", got.id)["name"], Play.Text(shown + "txtName"));
        });

        [Fact]
        public void PutsAnItemOnATableBuildsOneAndSwapsAStyle() => World.Run(persistent =>
        {
            Ready(persistent);
            TableCtrl tables = TableCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();

            // a tablecloth on table 1: seat fee +2
            int price = tables.GetTableSeatPrice(1), cloths = bag.GetItemCount(401);
            Tap(Map + "table_1");
            Play.Click(Dlg + "UITable(Clone)/btnUseItem");
            Play.Click(Cell(Dlg + "UIItemUse(Clone)/listItem", "新桌布"));
            Assert.Equal(price + 2, tables.GetTableSeatPrice(1));
            Assert.Equal(cloths - 1, bag.GetItemCount(401));
            Assert.Equal("+2", Play.Text(Dlg + "UITable(Clone)/nodeSeatIncome/txtValueAdd"));
            Close("UIItemUse(Clone)");
            Close("UITable(Clone)");

            // the empty place 3 gets a square table from the store; it is built on the map
            int squares = tables.GetTableBagCount(111);
            Tap(Map + "table_3");
            Assert.Equal("空地", Play.Text(Dlg + "UITableChange(Clone)/nodeCur/txtName"));
            Play.Click(Dlg + "UITableChange(Clone)/btnUse");
            Assert.Equal(111, tables.GetTableInfo(3).res_id);
            Assert.Equal(squares - 1, tables.GetTableBagCount(111));
            MapTables place = Play.Find(Map + "table_3").GetComponent<MapTables>();
            Assert.True(place.IsInBuild());
            Play.Wait(4);
            Assert.False(place.IsInBuild());

            // a long table bought at the market takes table 1's place, the square one goes back to the store
            OpenMarket();
            Play.Click(Dlg + "UIMarket(Clone)/tabBtn/1");
            Play.Click(Cell(Dlg + "UIMarket(Clone)/panelTable/tableListView", "长条桌"));
            Play.Click(Dlg + "UITipTable(Clone)/btnBuy");
            Close("UIMarket(Clone)");
            squares = tables.GetTableBagCount(111);
            Tap(Map + "table_1");
            Play.Click(Dlg + "UITable(Clone)/btnChange");
            Play.Click(Cell(Dlg + "UITableChange(Clone)/listItem", "长条桌"));
            Play.Click(Dlg + "UITableChange(Clone)/btnUse");
            Assert.Equal(112, tables.GetTableInfo(1).res_id);
            Assert.Equal(0, tables.GetTableBagCount(112));
            Assert.Equal(squares + 1, tables.GetTableBagCount(111));
            Assert.Equal("长条桌", Play.Text(Dlg + "UITable(Clone)/nodeShow/txtName"));
            Assert.Equal(price + 2, tables.GetTableSeatPrice(1));
        });

        [Fact]
        public void LevelsUpTheInnAndTheMapGrows() => World.Run(persistent =>
        {
            Ready(persistent);
            PlayerCtrl player = PlayerCtrl.GetIntance();
            Assert.Null(Play.Find(Map + "table_4"));
            // the first level asks for four clerks (and four dishes, which a new inn has)
            HireAClerk();
            Play.Click(Main + "boxGameLv/imgBuild");
            int coins = player.GetMoney();
            Play.Click(Dlg + "UIGameLvUp(Clone)/btnUp");
            Assert.Equal(coins - 1000, player.GetMoney());
            Assert.Equal(1, player.GetLvUpSta());
            Assert.Contains("工匠大哥", Play.Screen());
            Assert.True(Play.Shown(Main + "boxGameLv/boxBuild"));
            Assert.False(Play.Shown(Main + "boxGameLv/imgBuild"));

            // the builders take until 6:00 two days on: the build effect, the new level, the day
            for (int i = 0; i < 20000 && player.GetGameLv() == 1; i++)
            {
                Settle();
                Play.Wait(0.25f);
            }
            Assert.True(player.GetGameLv() == 2, Play.Screen());
            Assert.Equal(3, TimeMgr.GetIntance().GetGameTime().mon);
            Play.Until(() => Play.Shown(Dlg + "UIGameLvUpEnd(Clone)"), () => Settle());
            Play.Wait(0.2f);
            Assert.True(Play.Shown(Dlg + "UIGameLvUpEnd(Clone)"), Play.Screen());
            Assert.Equal("2级", Play.Text(Dlg + "UIGameLvUpEnd(Clone)/txtLv"));
            Play.Click(Dlg + "UIGameLvUpEnd(Clone)/btnSure");
            Assert.True(Play.Shown(Dlg + "UIDayOpen(Clone)"));
            Assert.True(Play.Shown(Map + "table_4"));
            Assert.Equal(4, TableCtrl.GetIntance().GetTableIdList().Count);
            Assert.True(Play.Shown(Main + "boxGameLv/imgBuild"));
        });

        [Fact]
        public void LevelUpIsRefusedWithoutTheConditionsOrTheCoins() => World.Run(persistent =>
        {
            Ready(persistent);
            PlayerCtrl player = PlayerCtrl.GetIntance();
            int coins = player.GetMoney();
            // three clerks of the four the first level asks for
            Play.Click(Main + "boxGameLv/imgBuild");
            Assert.Equal("3/4", Play.Text(Dlg + "UIGameLvUp(Clone)/listConditionView/m_Content/cell1/txtPro"));
            Play.Click(Dlg + "UIGameLvUp(Clone)/btnUp");
            Assert.True(Tip("升级条件不足"));
            Assert.Equal(coins, player.GetMoney());
            Assert.Equal(0, player.GetLvUpSta());
            Close("UIGameLvUp(Clone)");

            // a fourth clerk, then a long table (500) leaves less than the 1000 the builders ask
            HireAClerk();
            OpenMarket();
            Play.Click(Dlg + "UIMarket(Clone)/tabBtn/1");
            Play.Click(Cell(Dlg + "UIMarket(Clone)/panelTable/tableListView", "长条桌"));
            Play.Click(Dlg + "UITipTable(Clone)/btnBuy");
            Close("UIMarket(Clone)");
            coins = player.GetMoney();
            Assert.True(coins < 1000);
            Play.Click(Main + "boxGameLv/imgBuild");
            Play.Click(Dlg + "UIGameLvUp(Clone)/btnUp");
            Assert.True(Tip("铜钱不足"));
            Assert.Equal(coins, player.GetMoney());
            Assert.Equal(0, player.GetLvUpSta());
            Assert.True(Play.Shown(Dlg + "UIGameLvUp(Clone)"));
        });

        [Fact]
        public void ReadsTheLedgerAndTheEvaluations() => World.Run(persistent =>
        {
            Ready(persistent);
            // an evening after a day on which customers ate and paid
            DailyDataCtrl daily = DailyDataCtrl.GetIntance();
            ToHour(21);
            for (int day = 1; day < 3 && daily.GetToDayData().inMenu == 0; day++)
            {
                ToHour(9);
                ToHour(21);
            }
            var today = daily.GetToDayData();
            Assert.True(today.inMenu > 0, "no customer paid");

            // the day's page of the ledger
            const string book = Dlg + "UIBook(Clone)/";
            Play.Click(Main + "btnBook");
            Assert.Equal("营业收入", Play.Text(book + "dayListView/m_Content/cell1/nodeTitle/txtTitle"));
            Assert.Equal((today.inMenu + today.inTips).ToString(), Play.Text(book + "dayListView/m_Content/cell1/nodeTitle/txtValue"));
            Close("UIBook(Clone)");

            // the customers' evaluations of the day, one line for each kind
            const string tea = Dlg + "UITea(Clone)/";
            Play.Click(Main + "btnFlower");
            Assert.False(Play.Shown(tea + "txtNone"));
            List<int> kinds = Kinds(today);
            Assert.NotEmpty(kinds);
            Assert.Equal(kinds.Count, Rows(tea + "listEvalView"));
            List<string> tips = kinds.SelectMany(k => new[] { "tip_1", "tip_2" }.Select(c => (string)GameMgr.GameDataConfig.getConfigData("data_eval", k)[c])).ToList();
            for (int i = 1; i <= kinds.Count; i++)
                Assert.Contains(Play.Text(tea + "listEvalView/m_Content/cell" + i + "/txtTip"), tips);
            Close("UITea(Clone)");

            // next morning: the first month (day) in the month and year charts, its evaluations as yesterday's
            ToHour(9);
            List<int[]> months = daily.GetMonIncomeList(1).OrderBy(m => m[0]).ToList();
            Play.Click(Main + "btnBook");
            Assert.Equal("一月", Play.Text(book + "panelChart/node0/txtTime"));
            Assert.Equal(months[0][1].ToString(), Play.Text(book + "panelChart/node0/txtValue"));
            Play.Click(book + "dataTabBtn/1");
            Assert.Equal("第一年", Play.Text(book + "panelChart/node0/txtTime"));
            Assert.Equal(months.Sum(m => m[1]).ToString(), Play.Text(book + "panelChart/node0/txtValue"));
            Close("UIBook(Clone)");
            Play.Click(Main + "btnFlower");
            Play.Click(tea + "btnYesToday");
            Assert.Equal(Kinds(daily.GetPreDayData()).Count, Rows(tea + "listEvalView"));
        });

        /// <summary>The kinds of evaluation the day's customers left with a word (what UITea lists).</summary>
        static List<int> Kinds(GameNetCenter.LocalDataType.DailyIncomeData day) =>
            day.likeList.SelectMany(l => l.flowerList).Where(f => f.talkIndex >= 0).Select(f => f.type).Distinct().ToList();

        /// <summary>A new game through the intro, then every talk and dialog that follows answered until the main view is free.</summary>
        static void Ready(string persistent)
        {
            Play.Intro(persistent);
            for (int i = 0, idle = 0; i < 100 && idle < 3; i++)
            {
                Play.Real(0.2f);
                idle = Settle() ? 0 : idle + 1;
            }
        }

        /// <summary>Answers the top dialog as a player in a hurry would; false when none is open.</summary>
        static bool Settle()
        {
            Transform layer = Play.Find("2dCanvas/UILayer").transform;
            if (layer.childCount == 0)
                return false;
            string top = Dlg + layer.GetChild(layer.childCount - 1).name + "/";
            string[] buttons = top.Contains("Talk(Clone)") ? new[] { "btn1", "btnShow/btnMsg", "btnShow" }
                : new[] { "btnStart", "UIBg/btnClose", "btnClose", "btnSure", "btnOk", "btnSure1", "nodeStart/nodeTip/btnJump" };
            string button = buttons.FirstOrDefault(b => Play.Shown(top + b));
            if (button != null)
                Play.Click(top + button);
            return true;
        }

        /// <summary>Lets the clock run to the given hour, answering the dialogs on the way (the day's opening, the report).</summary>
        static void ToHour(int hour)
        {
            for (int i = 0; i < 4000 && TimeMgr.GetIntance().GetGameTime().hour != hour; i++)
            {
                Settle();
                Play.Wait(0.25f);
            }
            Assert.True(hour == TimeMgr.GetIntance().GetGameTime().hour, "the clock stopped at " + TimeMgr.GetIntance().GetGameTime().hour + ":\n" + Play.Screen());
        }

        /// <summary>Whether the tip shows within a few seconds (tips are paced on the wall clock).</summary>
        static bool Tip(string text) => Play.Tipped("txtTip: " + text);

        /// <summary>Lets the clock run until done, or until the given hour, answering the dialogs on the way.</summary>
        static void Until(Func<bool> done, int hour)
        {
            for (int i = 0; i < 4000 && !done() && TimeMgr.GetIntance().GetGameTime().hour != hour; i++)
            {
                Settle();
                Play.Wait(0.25f);
            }
        }

        static void TalkThrough()
        {
            for (int i = 0; i < 50 && Play.Shown(Dlg + "UITaskTalk(Clone)/btnShow"); i++)
                Play.Click(Dlg + "UITaskTalk(Clone)/btnShow");
            Play.Wait(0.3f);
        }

        /// <summary>Hires the cheapest clerk the hero market offers, refreshing it (with a ticket) while it asks too much to level up the inn after.</summary>
        static void HireAClerk()
        {
            const string market = Dlg + "UIHeroMarket(Clone)/";
            Play.Click(Main + "btnOut");
            Play.Click(Dlg + "UISceneOut(Clone)/btnHeroMarket");
            string hero = null;
            for (int i = 0; i < 5 && hero == null; i++)
            {
                hero = new[] { "hero1", "hero2", "hero3" }.Where(h => Play.Shown(market + h + "/nodePrice/txtValue"))
                    .FirstOrDefault(h => int.Parse(Play.Text(market + h + "/nodePrice/txtValue")) <= PlayerCtrl.GetIntance().GetMoney() - 900);
                if (hero == null)
                    Play.Click(market + "btnFree");
            }
            int clerks = ClerkCtrl.GetIntance().GetClerkStarCount(1);
            Play.Click(market + hero);
            Play.Click(Dlg + "UIClerkInfo(Clone)/btnBuy");
            Play.Real(0.5f);
            Assert.Equal(clerks + 1, ClerkCtrl.GetIntance().GetClerkStarCount(1));
            for (int i = 0; i < 10 && Settle(); i++)
                Play.Real(0.2f);
        }

        static void OpenMarket()
        {
            Play.Click(Main + "btnOut");
            Play.Click(Dlg + "UISceneOut(Clone)/btnMarket");
        }

        /// <summary>A click on a map object, as the host's `click` does it: a tap on the map there.</summary>
        static void Tap(string path)
        {
            Assert.True(Host.Program.TapMap(Play.Find(path)));
            Play.Wait(0.2f);
        }

        /// <summary>Closes a dialog by its close button, or by a tap beside it.</summary>
        static void Close(string dialog)
        {
            string button = new[] { "UIBg/btnClose", "uiBg/btnClose", "btnClose" }.FirstOrDefault(b => Play.Shown(Dlg + dialog + "/" + b));
            Play.Click(button != null ? Dlg + dialog + "/" + button : "2dCanvas/UIMgr/uiMask");
            Play.Wait(0.3f);
            Assert.Null(Play.Find(Dlg + dialog));
        }

        /// <summary>The cells a list shows.</summary>
        static int Rows(string list)
        {
            Transform content = Play.Find(list + "/m_Content").transform;
            return Enumerable.Range(0, content.childCount).Count(i => content.GetChild(i).gameObject.activeSelf);
        }

        /// <summary>The path of the list's cell that shows the name, or null.</summary>
        static string Cell(string list, string name)
        {
            Transform content = Play.Find(list + "/m_Content").transform;
            for (int i = 0; i < content.childCount; i++)
            {
                Transform cell = content.GetChild(i);
                if (cell.gameObject.activeSelf && cell.GetComponentsInChildren<Text>().Any(t => t.name == "txtName" && t.text == name))
                    return list + "/m_Content/" + cell.name;
            }
            return null;
        }
    }
}
