using System.Collections.Generic;
using System.IO;
using Control;
using GameMap;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The inn's day on a new game's map: serving, settlement, daily report and autosave.</summary>
    public class DayTests
    {
        const string Report = "2dCanvas/UILayer/UIDailyData(Clone)";
        const string Tips = "2dCanvas/ViewLayer/UIMainLayer(Clone)/tip1/";

        /// <summary>
        /// Lets the game run until the dialog opens, a tenth of a game second a step, and gives
        /// the change of the player's coins on each step; dialogs that pop up on the way (talks,
        /// fights, notes) are closed as a player would.
        /// </summary>
        static List<int> RunUntil(string dialog)
        {
            List<int> steps = new List<int>();
            Transform layer = Play.Find("2dCanvas/UILayer").transform;
            int coins = PlayerCtrl.GetIntance().GetBaseInfo().cion;
            for (int i = 0; i < 6000 && !Play.Shown(dialog); i++)
            {
                Play.Wait(0.1f);
                int now = PlayerCtrl.GetIntance().GetBaseInfo().cion;
                steps.Add(now - coins);
                coins = now;
                if (layer.childCount > 0 && !Play.Shown(dialog))
                    Play.CloseDialogs();
            }
            Assert.True(Play.Shown(dialog));
            Play.Wait(0.2f);
            return steps;
        }

        static List<int> RunToReport() => RunUntil(Report);

        /// <summary>
        /// Loads a record from the start screen's record list: the first cell that shows the
        /// given child (imgAuto: the autosave; txtMoney: a saved slot).
        /// </summary>
        static void LoadRecord(string persistent, string mark)
        {
            Play.Start(persistent);
            // The first call behind the continue button's health check.
            GameUI.UIMgr.PopupUI("UIRecord", null);
            Play.Wait(1);
            const string cells = "2dCanvas/UILayer/UIRecord(Clone)/listRecord/m_Content/cell";
            int i = 1;
            while (Play.Find(cells + i) != null && !Play.Shown(cells + i + "/" + mark))
                i++;
            Play.Click(cells + i);
            Play.Click("2dCanvas/UILayer/UIRecord(Clone)/PanelBtn/btnStart");
            Play.Load();
        }

        /// <summary>The indices, from first to last - 1, of the customers in the shop.</summary>
        static List<int> InShop(MapOptManager opt, int first, int last)
        {
            List<int> list = new List<int>();
            for (int i = first; i < last; i++)
                if (opt.GetCustomer(i) != null)
                    list.Add(i);
            return list;
        }

        static int Sum(List<GameNetCenter.LocalDataType.DailyData> list)
        {
            int sum = 0;
            foreach (var d in list)
                sum += d.cost;
            return sum;
        }

        [Fact]
        public void CustomersEnterOrderAreServedAndPay() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            List<int> steps = RunToReport();

            // The day just closed: its orders were paid at the counter, each with the customer's like.
            var day = DailyDataCtrl.GetIntance().GetPreDayData();
            Assert.NotEmpty(day.menuList);
            Assert.Equal(day.menuList.Count, day.likeList.Count);
            int paid = day.inTips, income = 0;
            foreach (var menu in day.menuList)
            {
                Assert.NotEmpty(menu.infoList);
                paid += menu.menuIncome + menu.seat_income;
                income += menu.menuIncome;
            }
            Assert.True(day.inMenu > 0);
            Assert.Equal(income, day.inMenu);
            // What the customers paid is all the player gained in the day, with the tips given
            // when ordering by those who then left without paying.
            foreach (var menu in MapOptManager.GetIntance().GetCustomerMenuDatas())
                if (menu.sta != GameBase.Type.MenuStatus.COMPLETE)
                    paid += menu.tips;
            int gained = 0;
            foreach (int step in steps)
                gained += System.Math.Max(0, step);
            Assert.Equal(paid, gained);
            // The main layer counted the customers who came in and the dishes they ordered.
            Assert.True(int.Parse(Play.Text(Tips + "customerCount/txt")) >= day.menuList.Count);
            int dishes = 0;
            foreach (var menu in day.menuList)
                foreach (var info in menu.infoList)
                    dishes += info.count;
            Assert.True(int.Parse(Play.Text(Tips + "foodCount/txt")) >= dishes);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void ClosingSettlesTheCostsOfTablesClerksAndPurchases() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            List<int> steps = RunToReport();

            var day = DailyDataCtrl.GetIntance().GetPreDayData();
            Assert.True(day.complete);
            Assert.Equal(Sum(TableCtrl.GetIntance().GetCostList()), day.outTable);
            Assert.Equal(Sum(ClerkCtrl.GetIntance().GetCostList()), day.outClerk);
            Assert.True(day.outClerk > 0);
            int purchases = 0;
            foreach (var purchase in GameNetCenter.Server.GetIntance().GetUserRecordData().clerkList.purchaseList)
                purchases += purchase.savePrice;
            Assert.Equal(purchases, day.outPurchase);
            // The costs are charged on the step the report opens.
            int costs = day.outTable + day.outClerk + day.outPurchase;
            Assert.Equal(-costs, steps[steps.Count - 1]);
            // The next day's ledger is open, and the clerks went off work.
            Assert.Same(day, DailyDataCtrl.GetIntance().GetPreDayData());
            Assert.False(DailyDataCtrl.GetIntance().GetToDayData().complete);
            foreach (var clerk in GameNetCenter.Server.GetIntance().GetUserRecordData().clerkList.list)
                Assert.NotEqual(GameBase.Type.ClerkWorkStatus.ON_WORK, clerk.sta);
        });

        [Fact]
        public void TheDailyReportShowsTheDayAndItsConfirmSavesToSlot1()
        {
            string persistent = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                RunToReport();

                var day = DailyDataCtrl.GetIntance().GetPreDayData();
                int dishes = 0;
                foreach (var menu in day.menuList)
                    dishes += menu.infoList.Count;
                int income = day.inMenu + day.inTips, costs = day.outClerk + day.outTable + day.outPurchase;
                Assert.Equal(day.menuList.Count.ToString(), Play.Text(Report + "/nodeSum/sum/nodeCustomer/txtValue"));
                Assert.Equal(dishes.ToString(), Play.Text(Report + "/nodeSum/sum/nodeMenu/txtValue"));
                Assert.Equal(income.ToString(), Play.Text(Report + "/nodeSum/sum/nodeIn/txtValue"));
                Assert.Equal(costs.ToString(), Play.Text(Report + "/nodeSum/sum/nodeOut/txtValue"));
                Assert.Equal((income - costs).ToString(), Play.Text(Report + "/nodeSum/sum/nodeIncome/txtValue"));

                string autoSave = Path.Combine(p, "resources/StreamingFile/auto_save.bin");
                Assert.False(File.Exists(autoSave));
                Play.Click(Report + "/btnSure1");
                Play.Wait(2);
                Assert.False(Play.Shown(Report));
                Assert.False(Play.Shown("2dCanvas/UILayer/UISave(Clone)"));
                Assert.True(File.Exists(autoSave));
                File.WriteAllText(Path.Combine(p, "saved.txt"), PlayerCtrl.GetIntance().GetBaseInfo().cion + " " + day.menuList.Count);
            }, persistent);

            // The autosave loads back, from the start screen, with the day settled.
            World.Run(p =>
            {
                string[] saved = File.ReadAllText(Path.Combine(p, "saved.txt")).Split(' ');
                LoadRecord(p, "imgAuto");

                Assert.Equal(int.Parse(saved[0]), PlayerCtrl.GetIntance().GetBaseInfo().cion);
                var day = DailyDataCtrl.GetIntance().GetPreDayData();
                Assert.True(day.complete);
                Assert.Equal(int.Parse(saved[1]), day.menuList.Count);
                // The settled day is not settled again.
                Play.Wait(5);
                Assert.False(Play.Shown(Report));
                Assert.Equal(int.Parse(saved[0]), PlayerCtrl.GetIntance().GetBaseInfo().cion);
            }, persistent);
        }

        [Fact]
        public void ANewDayBeginsAt4AndOpensAt6() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            RunToReport();
            Play.Click(Report + "/btnSure1");
            Play.Wait(2);

            // At 4:00 the day's customers and orders are cleared (read on the frame of the reset);
            // at 6:00 the clerks come to work and the day opens (and guests may walk in at once).
            GameTimeData time = TimeMgr.GetIntance().GetGameTime();
            for (int i = 0; i < 60000 && time.hour != 4; i++)
                Play.Wait(1f / 60);
            Assert.Equal(4, time.hour);
            Assert.Empty(Inn.Guests());
            Assert.Empty(MapOptManager.GetIntance().GetCustomerMenuDatas());
            RunUntil("2dCanvas/UILayer/UIDayOpen(Clone)");
            Assert.Equal(2, time.mon);
            Assert.Equal(6, time.hour);
            Assert.Equal(TimeMgr.GetDaySpeed(), GameTimeData.timeSpeed);
            Assert.Contains(GameNetCenter.Server.GetIntance().GetUserRecordData().clerkList.list, c => c.sta == GameBase.Type.ClerkWorkStatus.ON_WORK);

            // Customers come again, and the new day is settled in its turn.
            Play.Click("2dCanvas/UILayer/UIDayOpen(Clone)/btnStart");
            RunToReport();
            var day = DailyDataCtrl.GetIntance().GetPreDayData();
            Assert.Equal(2, day.mon);
            Assert.True(day.complete);
            Assert.NotEmpty(day.menuList);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void ADialogClosedByItsButtonResumesTheDayOnce() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            int done = 0;
            EventCenter.On(EventType.CLOSE_DLG_DONE, () => done++);
            Play.Click(Inn.Main + "btnBag");
            Play.Click(Inn.UI + "UIBag(Clone)/UIBg/btnClose");
            Play.Wait(0.5f);
            Assert.Null(Inn.Top());
            Assert.Equal(1, done);
        });

        [Fact]
        public void CustomersInTheShopWhenSavedWalkBackInWhenLoaded()
        {
            string persistent = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                MapOptManager opt = MapOptManager.GetIntance();
                for (int i = 0; i < 3000 && opt.GetCustomerMenuDatas().Count == 0; i++)
                    Play.Wait(0.1f);
                string count = Play.Text(Tips + "customerCount/txt");
                // The customers in the shop are noted with the record and come back as the next
                // roles, from the next customer index on.
                int first = opt.cIndex;
                List<int> noted = new List<int>();
                for (int i = 1; i < first; i++)
                    if (opt.GetCustomer(i) != null && opt.GetCustomer(i).isCustomer)
                        noted.Add(opt.GetCustomer(i).baseId);
                Assert.NotEmpty(noted);

                // Saved to the first slot through the system menu.
                Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnSystem");
                Play.Click("2dCanvas/UILayer/UISystem(Clone)/btnSave");
                Play.Click("2dCanvas/UILayer/UISaveRecord(Clone)/listRecord/m_Content/cell1");
                Play.Click("2dCanvas/UILayer/UISaveRecord(Clone)/PanelBtn/btnSave");
                Play.Wait(2);
                File.WriteAllText(Path.Combine(p, "saved.txt"), count + " " + first + " " + string.Join(" ", noted));
            }, persistent);

            World.Run(p =>
            {
                string[] saved = File.ReadAllText(Path.Combine(p, "saved.txt")).Split(' ');
                LoadRecord(p, "txtMoney");

                // The day's count is kept and the noted customers are on the map again, walking
                // back to the door.
                string count = Play.Text(Tips + "customerCount/txt");
                Assert.Equal(saved[0], count);
                MapOptManager opt = MapOptManager.GetIntance();
                int first = int.Parse(saved[1]), noted = saved.Length - 2;
                for (int i = 2; i < saved.Length; i++)
                    Assert.NotEqual(Vector3Int.zero, opt.GetCustomerPosInt(int.Parse(saved[i])));
                // One that finds a table comes in again without being counted again: on the step
                // it comes in, the count grows only by the new customers who come in with it.
                // (Like any customer, it walks past when customers may no longer enter or no
                // table has room for its group.)
                List<int> others = new List<int>();
                for (int i = 0; i < 6000 && InShop(opt, first, first + noted).Count == 0 && TimeMgr.GetIntance().GetGameTime().IsEnterTime(); i++)
                {
                    if (Play.Find("2dCanvas/UILayer").transform.childCount > 0)
                        Play.CloseDialogs();
                    count = Play.Text(Tips + "customerCount/txt");
                    others = InShop(opt, first + noted, opt.cIndex);
                    Play.Wait(0.1f);
                }
                if (InShop(opt, first, first + noted).Count > 0)
                {
                    int newcomers = InShop(opt, first + noted, opt.cIndex).FindAll(index => !others.Contains(index)).Count;
                    Assert.Equal(int.Parse(count) + newcomers, int.Parse(Play.Text(Tips + "customerCount/txt")));
                }
            }, persistent);
        }
    }
}
