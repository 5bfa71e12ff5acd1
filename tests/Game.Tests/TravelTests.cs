using Control;
using GameBase.Type;
using GameMap;
using GameNetCenter.LocalDataType;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TravelTests
    {
        const string Out = "2dCanvas/UILayer/UISceneOut(Clone)/";
        const string Travel = "2dCanvas/UILayer/UITravel(Clone)/";
        const string Info = Travel + "panelTeamInfo/panelInfo/";
        const string View = "2dCanvas/UILayer/UITravelView(Clone)/";
        const string Talk = "2dCanvas/UILayer/UITaskTalk(Clone)/";

        static TravelData Trip => TravelCtrl.GetIntance().CreateTravel();

        /// <summary>
        /// Clerks 104 and 105 hired (HeroMarketCtrl's call) and taken off the posts they were put
        /// on (UIClerkMgr's free button), so they wait in the rest room, free to travel.
        /// </summary>
        static void FreeTwoClerks()
        {
            foreach (int id in new[] { 104, 105 })
            {
                ClerkCtrl.GetIntance().AddNewClerk(id);
                Inn.Free(id);
            }
            Play.Real(0.3f);
        }

        static void OpenTravel()
        {
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnOut");
            Play.Real(0.5f);
            Play.Click(Out + "btnTravel");
            Play.Real(0.5f);
        }

        /// <summary>A click on a country's region of the map (imgWei, imgShu): UITravel reads the country from the map's colour there.</summary>
        static void PickCountry(string region) => Play.Click(Travel + "panelState/imgMap/" + region);

        static void PickClerk(string slot)
        {
            Play.Click(Travel + slot);
            Play.Real(0.3f);
            Play.Click("2dCanvas/UILayer/UIClerkChooseList(Clone)/clerkListView/m_Content/cell1");
            Play.Real(0.3f);
        }

        /// <summary>Taps a task talk through, taking the first choice where it asks.</summary>
        static void TalkThrough()
        {
            for (int i = 0; i < 100 && Play.Find("2dCanvas/UILayer/UITaskTalk(Clone)") != null; i++)
            {
                if (Play.Shown(Talk + "btnShow"))
                    Play.Click(Talk + "btnShow");
                else if (Play.Shown(Talk + "btn1"))
                    Play.Click(Talk + "btn1");
                else
                    Play.Real(0.1f);
            }
        }

        /// <summary>
        /// Closes the top dialog as a player passing by would: a talk is tapped on (its first
        /// choice taken), a fight that pops up skipped, the day's report confirmed, the next day
        /// opened, anything else closed by its close button or a tap beside it (UIMgr's mask), and
        /// only then by its OK button. False when nothing is open over the board.
        /// </summary>
        static bool CloseTop()
        {
            Transform layer = Play.Find("2dCanvas/UILayer").transform;
            if (layer.childCount == 0)
                return false;
            string top = "2dCanvas/UILayer/" + layer.GetChild(layer.childCount - 1).name + "/";
            if (top == View)
                return false;
            foreach (string button in new[] { "btnSure1", "btnStart", "btnShow", "nodeStart/nodeTip/btnJump", "btn1", "btnCancel", "UIBg/btnClose", "btnClose", "mask", "btnSure", "btnOk" })
            {
                string path = button == "mask" ? "2dCanvas/UIMgr/uiMask" : top + button;
                if (Play.Shown(path))
                {
                    Play.Click(path);
                    return true;
                }
            }
            return true;
        }

        static void CloseDialogs()
        {
            for (int i = 0; i < 20 && CloseTop(); i++)
                Play.Real(0.1f);
        }

        /// <summary>After a move: the step's event is played through (talks, market closed) until the team stands done on the board.</summary>
        static void Settle()
        {
            for (int i = 0; i < 100; i++)
            {
                if (!CloseTop() && Trip.posDone)
                    return;
                Play.Real(0.1f);
            }
        }

        /// <summary>
        /// Lets the days pass until path shows: the day's report confirmed, the next day opened,
        /// talks tapped through and other dialogs closed as they come.
        /// </summary>
        static void PassTime(string path)
        {
            for (int i = 0; i < 500 && !Play.Shown(path); i++)
            {
                CloseTop();
                Play.Wait(2);
            }
        }

        /// <summary>A new game; two free clerks sent to Wei, by default with the second budget ("寻常": 200 coins, 14 steps, 100 a clerk).</summary>
        static void Depart(string persistent, int budget = 2)
        {
            Play.Intro(persistent);
            FreeTwoClerks();
            OpenTravel();
            PickCountry("imgWei");
            PickClerk("mem1");
            PickClerk("mem2");
            Play.Click(Info + "listBudget/nodeBudget" + budget);
            Play.Click(Info + "btnGo");
            Play.Real(0.3f);
            TalkThrough();
        }

        /// <summary>Departs, waits for the arrival (UITravelTip) and goes onto the board.</summary>
        static void Board(string persistent, int budget = 2)
        {
            Depart(persistent, budget);
            PassTime("2dCanvas/UILayer/UITravelTip(Clone)/btnGo");
            Play.Click("2dCanvas/UILayer/UITravelTip(Clone)/btnGo");
            Play.Real(0.5f);
            TalkThrough();
        }

        /// <summary>The gold dice with the points typed in, then the move (the dice shows for 0.8 s, each node takes 0.5 s).</summary>
        static void GoldDice(int points)
        {
            Play.Click(View + "btnLuck");
            Play.Real(0.3f);
            Play.Type("2dCanvas/UILayer/UILuckDice(Clone)/inputText", points.ToString());
            Play.Click("2dCanvas/UILayer/UILuckDice(Clone)/btnSure");
            Play.Real(1);
            Play.Wait(0.5f * points + 0.5f);
        }

        /// <summary>In the trade dialog: the cheapest goods on offer, as many as the money buys.</summary>
        static void BuyCheapestGoods()
        {
            const string cells = "2dCanvas/UILayer/UITravelCommerce(Clone)/listMarketView/m_Content";
            string cheapest = null;
            int least = int.MaxValue;
            foreach (Transform cell in Play.Find(cells).transform)
            {
                if (!cell.gameObject.activeSelf)
                    continue;
                int price = int.Parse(cell.Find("txtPrice").GetComponent<Text>().text);
                if (price < least)
                {
                    least = price;
                    cheapest = cells + "/" + cell.name;
                }
            }
            Play.Click(cheapest);
            Play.Click("2dCanvas/UILayer/UITipGoods(Clone)/btnBuy");
        }

        [Fact]
        public void ATeamOfTwoSetsOutWithABudgetAndASecondTripIsRefused() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            FreeTwoClerks();
            int money = PlayerCtrl.GetIntance().GetMoney();
            OpenTravel();
            PickCountry("imgWei");
            Assert.Equal("魏国", Play.Text(Info + "imgTitle/txtTitle"));
            PickClerk("mem1");
            PickClerk("mem2");
            Assert.Equal("翠花", Play.Text(Travel + "mem1/txtName"));
            Assert.Equal("老张", Play.Text(Travel + "mem2/txtName"));
            Play.Click(Info + "listBudget/nodeBudget2");
            Assert.Equal("200", Play.Text(Info + "txtCost"));
            Play.Click(Info + "btnGo");

            Assert.Equal(money - 200 - 2 * 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(TravelStatus.PRE_GO, Trip.sta);
            Assert.Equal(new[] { 104, 105, 0 }, Trip.clerkList.ConvertAll(c => c.clerkId));
            Assert.Equal(200, Trip.cion);
            Assert.Equal(14, Trip.power);
            // each slot holds its own clerk's power, and the bag five times their sum
            Assert.Equal(5 * (Trip.clerkList[0].power + Trip.clerkList[1].power), Trip.maxBag);
            Assert.Equal(ClerkWorkStatus.TRAVEL, ClerkCtrl.GetIntance().GetClerkInfo(104).sta);
            Assert.Equal("派遣中", Play.Text("2dCanvas/ViewLayer/UIMainLayer(Clone)/boxTravelSta/txtSta"));
            TalkThrough();
            Assert.Null(Play.Find("2dCanvas/UILayer/UITravel(Clone)"));

            // While the team is out, the travel button refuses another trip.
            OpenTravel();
            Assert.True(Play.Tipped("有队伍正在游历呢，请耐心等待！"));
            Assert.Null(Play.Find("2dCanvas/UILayer/UITravel(Clone)"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TheRulesShowAndNoTripStartsInALockedCountryWithoutALeaderOrWithoutTheMoney() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            FreeTwoClerks();
            OpenTravel();
            Play.Click(Travel + "btnRuleState");
            Assert.Equal("游历规则", Play.Text("2dCanvas/UILayer/UITipRule(Clone)/UIBg/txtTitle"));
            CloseTop();
            // Shu opens after one trip to Wei (data_travel condition [1, 1]).
            Assert.Equal("0/1", Play.Text(Travel + "panelState/nodeLockShu/txtPro"));
            PickCountry("imgShu");
            Assert.True(Play.Tipped("地图未开启"));
            Assert.True(Play.Shown(Travel + "panelState"));
            PickCountry("imgWei");
            Play.Click(Info + "btnGo");
            Assert.True(Play.Tipped("未选择队长"));

            PickClerk("mem1");
            PickClerk("mem2");
            Play.Click(Info + "listBudget/nodeBudget2");
            // The purse spent down to 399 coins, one short of this trip's 200 + 2 * 100.
            PlayerCtrl.GetIntance().UseMoney(PlayerCtrl.GetIntance().GetMoney() - 399);
            Play.Click(Info + "btnGo");
            Assert.True(Play.Tipped("资金不足"));
            Assert.Equal(TravelStatus.NONE, Trip.sta);
            Assert.Equal(399, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(ClerkWorkStatus.FREE, ClerkCtrl.GetIntance().GetClerkInfo(104).sta);

            // Nor while a war team is away, on a war that ends in the next year.
            CloseDialogs();
            WarOpen war = ContestCtrl.GetIntance().warOpenData();
            war.sta = TravelStatus.GOING;
            war.backTime = TimeMgr.GetIntance().NowMilliseconds() + GameBase.Constant._yearUnit * 1000.0;
            OpenTravel();
            Assert.True(Play.Tipped("外面正在战乱中"));
            Assert.Null(Play.Find("2dCanvas/UILayer/UITravel(Clone)"));
        });

        [Fact]
        public void OnTheBoardTheDiceMoveTheTeamAndTheStepsEventRuns() => World.Run(persistent =>
        {
            Board(persistent);
            Assert.Equal(TravelStatus.DO, Trip.sta);
            Assert.Equal("14", Play.Text(View + "Top/txtStep"));
            Assert.Equal("*1", Play.Text(View + "btnLuck/txtCount"));

            // The gold dice takes 1 to 6 points; 3 moves from node 1 to node 4, an event (type 3):
            // the first of its tasks, robbers (task 4003), who take 20 to 50 of the travel money.
            Play.Click(View + "btnLuck");
            Play.Real(0.3f);
            Play.Type("2dCanvas/UILayer/UILuckDice(Clone)/inputText", "7");
            Play.Click("2dCanvas/UILayer/UILuckDice(Clone)/btnSure");
            Assert.True(Play.Tipped("超出范围，请重新输入"));
            CloseDialogs();
            GoldDice(3);
            Assert.Equal(0, BagCtrl.GetIntance().GetItemCount(500));
            Assert.Equal(4, Trip.pos);
            Assert.Equal(13, Trip.power);
            Assert.Equal(4003, Trip.taskId);
            Assert.True(Play.Until(() => Play.Shown("2dCanvas/UILayer/UITaskTalk(Clone)")));
            TalkThrough();
            Assert.True(Trip.posDone);
            Assert.True(TaskCtrl.GetIntance().IsComplete(4003));
            Assert.InRange(Trip.cion, 150, 180);
            CloseDialogs();
            Assert.False(Play.Shown(View + "btnLuck"));

            // The plain dice: 1 to 6 nodes on, one step less.
            Play.Click(View + "btnGo");
            Play.Real(1);
            Play.Wait(3.5f);
            Assert.InRange(Trip.pos, 5, 10);
            Assert.Equal(12, Trip.power);
            Settle();
            Assert.True(Trip.posDone);
            Assert.True(Play.Shown(View + "btnGo"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void GoodsAreBoughtAndSoldAndTheTravelMarketSellsItems() => World.Run(persistent =>
        {
            Board(persistent);
            // Node 2 of Wei is a market (type 1): its goods come from data_travel_item.
            GoldDice(1);
            const string market = "2dCanvas/UILayer/UITravelMarket(Clone)/";
            Assert.Equal("集市", Play.Text(market + "txtTitle"));
            string name = Play.Text(market + "itemListView/m_Content/cell1/txtName");
            int price = int.Parse(Play.Text(market + "itemListView/m_Content/cell1/txtPrice"));
            Play.Click(market + "itemListView/m_Content/cell1");
            Assert.Equal(name, Play.Text("2dCanvas/UILayer/UITipItem(Clone)/nodeShow/txtName"));
            Play.Click("2dCanvas/UILayer/UITipItem(Clone)/btnBuy");
            Assert.Equal(200 - price, Trip.cion);
            Assert.Single(Trip.bagList);
            Play.Click(market + "btnClose");
            Play.Real(0.5f);
            Assert.True(Trip.posDone);

            // The item bag (UITravelBag opened with TravelType.TRAVEL_BAG) lists what was bought.
            Play.Click(View + "btnBag");
            Play.Real(0.3f);
            Assert.Equal("背包", Play.Text("2dCanvas/UILayer/UITravelBag(Clone)/UIBg/txtTitle"));
            Assert.Equal(name, Play.Text("2dCanvas/UILayer/UITravelBag(Clone)/listBagView/m_Content/cell1/txtName"));
            CloseDialogs();

            // Trade: the most goods the money buys, then all sold back at the same price.
            Play.Click(View + "btnCommerce");
            Play.Real(0.3f);
            const string trade = "2dCanvas/UILayer/UITravelCommerce(Clone)/";
            // once the dialog has opened, the market list scrolls too
            Assert.True(Play.Until(() => Play.Find(trade + "listMarketView").GetComponent<ScrollRect>().enabled));
            int cion = Trip.cion;
            BuyCheapestGoods();
            StoreData goods = Assert.Single(Trip.storeList);
            Assert.Equal(cion / goods.price, goods.count);
            Assert.Equal(cion - goods.count * goods.price, Trip.cion);
            Assert.Equal(goods.count + "/" + Trip.maxBag, Play.Text(trade + "nodeBg/txtBagCount"));
            Play.Click(trade + "listBagView/m_Content/cell1");
            Assert.Equal("0", Play.Text("2dCanvas/UILayer/UITipGoods(Clone)/nodeSell/txtIncome"));
            Play.Click("2dCanvas/UILayer/UITipGoods(Clone)/btnBuy");
            Assert.Empty(Trip.storeList);
            Assert.Equal(cion, Trip.cion);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TheTripEndsAndBringsCoinsItemsAndExperienceHomeThenRestsADay() => World.Run(persistent =>
        {
            Board(persistent);
            GoldDice(1);
            Play.Click("2dCanvas/UILayer/UITravelMarket(Clone)/itemListView/m_Content/cell1");
            Play.Click("2dCanvas/UILayer/UITipItem(Clone)/btnBuy");
            TravelBagData item = Assert.Single(Trip.bagList);
            CloseDialogs();
            int cion = Trip.cion;

            // Back with steps left: asked first, then the team returns.
            Play.Click(View + "btnBack");
            Play.Click("2dCanvas/UILayer/UITip(Clone)/btnOk");
            Play.Real(0.5f);
            Assert.Null(Play.Find("2dCanvas/UILayer/UITravelView(Clone)"));
            Assert.Equal(TravelStatus.RETURN, Trip.sta);
            Assert.Equal(1, TravelCtrl.GetIntance().GetTravelTimes());

            PassTime("2dCanvas/UILayer/UITipReward(Clone)");
            Assert.Equal(TravelStatus.END, Trip.sta);
            Assert.Contains("员工游历回来了", Play.Screen());
            int money = PlayerCtrl.GetIntance().GetMoney();
            int itemsAtHome = BagCtrl.GetIntance().GetItemCount(item.id);
            Play.Click("2dCanvas/UILayer/UITipReward(Clone)/btnSure");
            Assert.Equal(money + cion, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(itemsAtHome + item.count, BagCtrl.GetIntance().GetItemCount(item.id));
            Assert.Empty(Trip.bagList);
            foreach (int id in new[] { 104, 105 })
            {
                Assert.Equal(ClerkWorkStatus.FREE, ClerkCtrl.GetIntance().GetClerkInfo(id).sta);
                Assert.Equal(20, ClerkCtrl.GetIntance().GetClerkInfo(id).exp);  // data_global travel_exp
                Assert.Equal(1, ClerkCtrl.GetIntance().GetHandbookData(id).travelCount);
            }
            CloseDialogs();

            // The team rests for the rest of the day: the button cools down and refuses.
            OpenTravel();
            Assert.True(Play.Tipped("需要休整一下才能再次出发"));
            Assert.Null(Play.Find("2dCanvas/UILayer/UITravel(Clone)"));
            CloseDialogs();
            // The next day travel opens again, and Shu with it.
            PassTime("2dCanvas/UILayer/UIDayOpen(Clone)/btnStart");
            Play.Click("2dCanvas/UILayer/UIDayOpen(Clone)/btnStart");
            Play.Real(0.5f);
            CloseDialogs();
            OpenTravel();
            Assert.True(Play.Shown(Travel + "panelState"));
            Assert.False(Play.Shown(Travel + "panelState/nodeLockShu"));
        });

        [Fact]
        public void WhenTheStepsRunOutTheGoodsLeftAreSoldAndTheEndTipShows() => World.Run(persistent =>
        {
            Board(persistent, 1);  // "轻装": 10 steps
            Play.Click(View + "btnCommerce");
            Play.Real(0.3f);
            BuyCheapestGoods();
            Assert.Single(Trip.storeList);
            CloseDialogs();
            for (int i = 0; i < 40 && Trip.power > 0; i++)
            {
                Play.Click(View + "btnGo");
                Play.Real(1);
                Play.Wait(3.5f);
                Settle();
            }
            Play.Real(1.5f);
            Assert.True(Play.Shown(View + "tip"));
            Assert.False(Play.Shown(View + "btnGo"));
            Assert.Empty(Trip.storeList);
            Assert.Contains("货物已经全部卖出", Play.Screen());
            CloseDialogs();
            Play.Click(View + "tip/btnSure");
            Play.Real(0.5f);
            Assert.Equal(TravelStatus.RETURN, Trip.sta);
        });
    }
}
