using System;
using System.Linq;
using Control;
using GameNetCenter.LocalDataType;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shared steps of the customer, wish, stress, letter, task and ending tests.</summary>
    static class Inn
    {
        public const string UI = "2dCanvas/UILayer/";
        public const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";

        /// <summary>A new game through the intro, its dishes chosen and every dialog and talk left closed.</summary>
        public static void Open(string persistent)
        {
            Play.Intro(persistent);
            Settle();
        }

        /// <summary>The dialog on top of the UI layer, or null.</summary>
        public static string Top()
        {
            Transform layer = Play.Find("2dCanvas/UILayer").transform;
            return layer.childCount == 0 ? null : layer.GetChild(layer.childCount - 1).name;
        }

        static bool IsTalk(string name) => name != null && (name.StartsWith("UITaskTalk") || name.StartsWith("UIStartTalk") || name.StartsWith("UIWishTalk"));

        /// <summary>
        /// Reads every talk on top to its end, choosing the first answer where one is asked; it
        /// stops once until holds, leaving what came with it.
        /// </summary>
        public static void Talk(Func<bool> until = null)
        {
            for (int i = 0; i < 100; i++)
            {
                Play.Real(i == 0 ? 0.3f : 0.1f);
                string top = Top();
                if (!IsTalk(top) || (until != null && until()))
                    return;
                foreach (string button in new[] { "btn1", "btnShow/btnMsg", "btnShow" })
                    if (Play.Shown(UI + top + "/" + button))
                    {
                        Play.Click(UI + top + "/" + button);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads the talks and closes the dialogs, top first, until none is left (a main dish is set
        /// first where none is) or until holds.
        /// </summary>
        public static void Settle(Func<bool> until = null)
        {
            for (int i = 0; i < 30 && Top() != null; i++)
            {
                Talk(until);
                string top = Top();
                if (top == null || (until != null && until()))
                    break;
                if (top.StartsWith("UIFoodMgr") && MenuCtrl.GetIntance().GetMainNum() == 0)
                    Play.Click(UI + top + "/listFood/m_Content/cell1");
                string button = null;
                for (int k = 0; k < 50 && button == null; k++)
                {
                    button = new[] { "UIBg/btnClose", "btnClose", "btnSure", "btnOk", "btnSure1", "btnStart", "nodeStart/nodeTip/btnJump" }.FirstOrDefault(b => Play.Shown(UI + top + "/" + b));
                    if (button == null)
                        Play.Real(0.2f);
                }
                if (button == null)
                    throw new InvalidOperationException("no way to close " + top);
                Play.Click(UI + top + "/" + button);
                Play.Real(0.1f);
                if (Top() == top && Play.Shown(UI + top + "/" + button))
                    throw new InvalidOperationException(top + " does not close");
            }
        }

        /// <summary>Clicks the object once it is shown (dialogs open on a later frame, after the talks before them).</summary>
        public static void Tap(string path)
        {
            Play.Until(() => Play.Shown(path), () =>
            {
                if (!path.StartsWith(UI) || !IsTalk(path.Substring(UI.Length)))
                    Talk();
            });
            Play.Click(path);
        }

        /// <summary>
        /// Plays the prayer game as a player does: a tap whenever the heart is below the lower part
        /// of the moving lamp (40 under its middle; a jump rises about 68), until the game ends.
        /// The lamp's speed is random, and this wins it every time, where tapping at the middle
        /// loses about one game in six.
        /// </summary>
        public static void Pray()
        {
            const string game = UI + "UIGame4(Clone)/";
            Transform heart = Play.Find(game + "objLove").transform;
            Transform lamp = Play.Find(game + "imgDeng").transform;
            for (int i = 0; i < 60 * 35 && !Play.Shown(game + "nodeEnd"); i++)
            {
                if (heart.localPosition.y < lamp.localPosition.y - 40)
                    UnityEngine.EventSystems.HostInput.Click(Play.Find(game + "btnSay"));
                EngineHost.Step();
            }
        }

        /// <summary>Lets game time run, closing the day's dialogs, until the condition holds (at most four game days).</summary>
        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 1200 && !done(); i++)
            {
                Play.Wait(1);
                if (!done() && Top() != null)
                    Settle(done);
            }
            Assert.True(done());
        }

        /// <summary>Puts the clock where a save made at that year, month (a game day) and hour holds it.</summary>
        public static void SetTime(int year, int mon, int hour)
        {
            GameMap.GameTimeData time = GameMap.TimeMgr.GetIntance().GetGameTime();
            time.dTick = time.proDTick = time.yearTime(year, mon, hour);
            time.tick = Math.Floor(time.dTick / 1000);
            time.year = year;
            time.mon = mon;
            time.day = 1;
            time.hour = hour;
        }

        /// <summary>Takes the clerk off whatever post he holds (UIClerkMgr's free button).</summary>
        public static void Free(int id)
        {
            ClerkList clerks = GameNetCenter.Server.GetIntance().GetUserRecordData().clerkList;
            var posts = new System.Collections.Generic.Dictionary<GameBase.Type.ClerkPostType, System.Collections.Generic.List<TypePosInfo>>
            {
                [GameBase.Type.ClerkPostType.CHEF] = clerks.chefPostList,
                [GameBase.Type.ClerkPostType.WAITER] = clerks.waiterPostList,
                [GameBase.Type.ClerkPostType.PURCHASE] = clerks.purchasePostList,
            };
            foreach (var post in posts)
            {
                TypePosInfo at = post.Value.Find(p => p.id == id);
                if (at != null)
                    ClerkCtrl.GetIntance().RemovePosCherk(post.Key, at.pos);
            }
        }

        /// <summary>The guests the map has let in or walking by.</summary>
        public static System.Collections.Generic.List<GameMap.RoleCustomer> Guests() =>
            (System.Collections.Generic.List<GameMap.RoleCustomer>)typeof(GameMap.MapOptManager)
                .GetField("roleList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(GameMap.MapOptManager.GetIntance());

        /// <summary>
        /// What the map does once the special guest's meal is rated (RoleCustomer.UpdateCustomerCis):
        /// hands the score to his stress event, then forgets the event.
        /// </summary>
        public static void RateSpecialGuest(int stressId, int score)
        {
            GameMap.RoleCustomer guest = Guests().First(g => g.stressId == stressId);
            StressCtrl.GetIntance().CompleteStressCheck(stressId, score, GameMap.TimeMgr.GetIntance().NowMilliseconds());
            guest.stressId = 0;
        }

        /// <summary>The line the talk on top shows once typed out.</summary>
        public static string TalkText()
        {
            Play.Real(0.3f);
            string top = Top();
            Assert.True(IsTalk(top), "no talk open: " + top);
            if (!Play.Shown(UI + top + "/btnNext"))
                Play.Click(UI + top + "/btnShow");
            return string.Join("|", Play.Find(UI + top).GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
        }

        /// <summary>
        /// Reads the talks on top (other talks of the day may come first: they play in turn) until
        /// the given line shows; then the talk is read to its end.
        /// </summary>
        public static void TalkTo(string line)
        {
            for (int i = 0; i < 50; i++)
            {
                if (TalkText().Contains(line))
                {
                    Talk();
                    return;
                }
                Play.Click(UI + Top() + "/btnShow");
            }
            Assert.Fail("no talk says " + line);
        }

        /// <summary>The game's saved task data (tasks, achievements, guide, random tasks).</summary>
        public static TaskListData Tasks() => (TaskListData)typeof(TaskCtrl)
            .GetField("taskData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(TaskCtrl.GetIntance());
    }

    public class CustomerTests
    {
        [Fact]
        public void SetATargetGuestAndReadALikesAndStory() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            BagCtrl.GetIntance().AddBagItem(GameBase.Constant.CUSTOMER_WISHBOX_ID, 3);
            Inn.Talk();
            Inn.Tap(Inn.Main + "btnMaster");
            Inn.Tap(Inn.UI + "UIMaster(Clone)/btnCustomer");
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/listCustomer/m_Content/cell1");
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/btnSetTarget");
            Inn.Tap(Inn.UI + "UITip(Clone)/btnOk");
            Assert.Equal(1, CustomerCtrl.GetIntance().GetTargetCustomerId());
            Assert.Equal(3, BagCtrl.GetIntance().GetItemCount(GameBase.Constant.CUSTOMER_WISHBOX_ID));
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/listCustomer/m_Content/cell1");
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/btnInfo");
            Inn.Talk();
            const string info = Inn.UI + "UICustomer(Clone)/";
            Assert.Equal("书生", Play.Text(info + "nodeShow/txtName"));
            Assert.Equal("1", Play.Text(info + "nodeExp/txtLv"));
            Assert.Equal("0/60", Play.Text(info + "nodeExp/txtExp"));
            Assert.Equal("已获得", Play.Text(info + "listOpenMenuView/m_Content/cell1/imgOpen/txtState"));
            Assert.Equal("3级解锁", Play.Text(info + "listOpenMenuView/m_Content/cell2/imgLock/txtLike"));
            Inn.Settle();

            // The guest's first story, as the map records it once his like reaches level 2.
            CustomerCtrl.GetIntance().GetCustomerInfo(1).like = 2;
            CustomerCtrl.GetIntance().AddStoryTalk(1, 1011, GameMap.TimeMgr.GetIntance().NowMilliseconds());
            Inn.Tap(Inn.Main + "btnMaster");
            Inn.Tap(Inn.UI + "UIMaster(Clone)/btnHandbook");
            Inn.Tap(Inn.UI + "UIHandbook(Clone)/TabBtn/3");
            Inn.Tap(Inn.UI + "UIHandbook(Clone)/listCustomerView/m_Content/cell1");
            const string hand = Inn.UI + "UIHandCustomer(Clone)/";
            Assert.Equal("2", Play.Text(hand + "nodeShow/nodeShow/txtLv"));
            Assert.Equal("书生说起了赶考路上的见闻。", Play.Text(hand + "txtContent/txtStory(Clone)"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AWishFromStartToRewardThroughThePrayerGame() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // The scholar's meals raise his like to level 2, where his wish opens.
            CustomerCtrl.GetIntance().UpdateCustomerCis(1, 60);
            Inn.Talk();
            Assert.Equal(WishState.NONE, WishCtrl.GetIntance().GetWishData(1).state);

            // The wish box lists his wish; helping costs 100 coins and runs for two hours.
            int money = PlayerCtrl.GetIntance().GetMoney();
            Inn.Tap(Inn.Main + "boxWish");
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
            Inn.Talk();
            Assert.Equal(money - 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(WishState.START, WishCtrl.GetIntance().GetWishData(1).state);
            Inn.Settle();
            Play.Wait(20);
            Play.Real(3);

            // Done: the closing talk, then the reward; with all his wishes done he asks for a prayer.
            Assert.Contains("寻找玉佩</color>的心愿已经完成了", Play.Text(Inn.UI + "UITip(Clone)/txtContent"));
            Inn.Tap(Inn.UI + "UITip(Clone)/btnOk");
            Inn.Talk();
            Assert.True(WishCtrl.GetIntance().IsComplete(1));
            Assert.True(BagCtrl.GetIntance().IsCollectExist(1));
            Assert.Equal("玉佩", Play.Text(Inn.UI + "UIWishReward(Clone)/rewardListView/rewardListView/m_Content/cell1/txtName"));
            Inn.Tap(Inn.UI + "UIWishReward(Clone)/btnSure");

            Inn.Tap(Inn.UI + "UICustomer(Clone)/nodeWish/wishPray/btnGame");
            Inn.Tap(Inn.UI + "UITip(Clone)/btnOk");
            Inn.Tap(Inn.UI + "UIGame4(Clone)/btnStart");
            Inn.Pray();
            Assert.Equal("恭喜，完成了挑战!", Play.Text(Inn.UI + "UIGame4(Clone)/nodeEnd/nodeSucess/txtTip"));
            money = PlayerCtrl.GetIntance().GetMoney();
            Inn.Tap(Inn.UI + "UIGame4(Clone)/nodeEnd/btnClose");
            Play.Real(0.5f);
            Assert.Equal(GameTaskStatus.COMPLETE, CustomerCtrl.GetIntance().GetCustomerInfo(1).wishTask.sta);
            Assert.Equal(money + 300, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal("300", Play.Text(Inn.UI + "UIWishReward(Clone)/rewardListView/rewardListView/m_Content/cell2/txtCount"));
            Assert.Empty(Play.Errors);
        });

        /// <summary>The scholar's like raised to level 2, where his wish opens, and the wish helped on.</summary>
        static void HelpTheScholar()
        {
            CustomerCtrl.GetIntance().UpdateCustomerCis(1, 60);
            Inn.Talk();
            Inn.Tap(Inn.Main + "boxWish");
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
            Inn.Talk();
            Assert.Equal(WishState.START, WishCtrl.GetIntance().GetWishData(1).state);
            Inn.Settle();
        }

        [Fact]
        public void APrayerWonForAWishWithoutRewardsStillEnds() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // the scholar's prayer, as a wish designed with no rewards
            GameMgr.GameDataConfig.getConfigData("data_wish_task", 4)["reward_list"].Clear();
            Assert.True(CustomerCtrl.GetIntance().StartPrayGame(1));
            Play.Real(0.5f);
            Inn.Tap(Inn.UI + "UIGame4(Clone)/btnStart");
            Inn.Pray();
            // The end panel shows the win with no item, and its button closes the game.
            Assert.True(Play.Shown(Inn.UI + "UIGame4(Clone)/nodeEnd"));
            Assert.Equal("恭喜，完成了挑战!", Play.Text(Inn.UI + "UIGame4(Clone)/nodeEnd/nodeSucess/txtTip"));
            Assert.False(Play.Shown(Inn.UI + "UIGame4(Clone)/nodeEnd/nodeSucess/wishItem"));
            Inn.Tap(Inn.UI + "UIGame4(Clone)/nodeEnd/btnClose");
            Play.Real(0.5f);
            Assert.False(Play.Shown(Inn.UI + "UIGame4(Clone)"));
            Assert.Equal(GameTaskStatus.COMPLETE, CustomerCtrl.GetIntance().GetCustomerInfo(1).wishTask.sta);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AMultipliedLikeGainFillsTheBarToTheNewTotal() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            GameMap.NodeChat chat = GameMap.UIMapLayer.GetIntance().GetChatNode();
            // 10 of 100 held, 20 gained, times 3: the gain counts up to "+60", the bar to (10 + 60) / 100
            chat.ExpUp(10, 20, 100, 3);
            Play.Wait(5);
            Assert.Equal("+60", chat.upArrow.transform.Find("txtValue").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(0.7f, chat.imgLike.transform.Find("Slider").GetComponent<UnityEngine.UI.Slider>().value, 3);
        });

        [Fact]
        public void AWishInProgressLeavesNoTimerBehindWhenTheGameIsQuit() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            HelpTheScholar();
            Inn.Tap(Inn.Main + "btnSystem");
            Inn.Tap(Inn.UI + "UISystem(Clone)/btnQuit");
            // a new game from the start screen, and the same wish there to its end
            Play.NewRecord();
            Play.TakeIntro();
            Inn.Settle();
            HelpTheScholar();
            Play.Wait(20);
            Play.Real(3);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AStressEventFromStartToEnd() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // A stress task's reward: the soldier asks to visit.
            TaskCtrl.GetIntance().AddTask(9001);
            Inn.Talk();
            Assert.Equal(StressState.NONE, StressCtrl.GetIntance().GetStressData(1).sta);

            // Invited from the wish box for 100 coins; he comes the next morning.
            int money = PlayerCtrl.GetIntance().GetMoney();
            Inn.Tap(Inn.Main + "boxWish");
            Assert.Equal("军士来访", Play.Text(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/txtName"));
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
            Inn.Tap(Inn.UI + "UITipWish(Clone)/btnStart");
            Assert.Equal(StressState.START, StressCtrl.GetIntance().GetStressData(1).sta);
            Assert.Equal(money - 100, PlayerCtrl.GetIntance().GetMoney());
            Inn.Settle();
            Inn.WaitFor(() => StressCtrl.GetIntance().GetStressData(1).sta == StressState.ENTER);
            Assert.Contains(Inn.Guests(), g => g.stressId == 1 && g.baseId == 6);

            // Served to his liking (the map rates his meal and hands the score on): his talk, then the reward.
            Inn.RateSpecialGuest(1, 30);
            Assert.Equal(StressState.COMPLETE, StressCtrl.GetIntance().GetStressData(1).sta);
            money = PlayerCtrl.GetIntance().GetMoney();
            Inn.TalkTo("这一顿，我记下了。");
            Assert.Equal(money + 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.True(CustomerCtrl.GetIntance().IsCustomer(6));
            Assert.False(StressCtrl.GetIntance().HasStress());
        });

        [Fact]
        public void OneWishAtATimeAndOnlyWithTheMoney() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            CustomerCtrl.GetIntance().UpdateCustomerCis(1, 60);
            CustomerCtrl.GetIntance().UpdateCustomerCis(2, 60);
            Inn.Talk();
            Assert.Equal(2, WishCtrl.GetIntance().UnCompleteCount());
            // Short of the 100 coins: refused, nothing spent.
            PlayerCtrl.GetIntance().UseMoney(PlayerCtrl.GetIntance().GetMoney() - 50, true);
            Inn.Tap(Inn.Main + "boxWish");
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
            Assert.Equal(WishState.NONE, WishCtrl.GetIntance().GetWishData(1).state);
            Assert.Equal(50, PlayerCtrl.GetIntance().GetMoney());
            // With the money the first starts; the second must wait until it is done.
            PlayerCtrl.GetIntance().AddMoney(500);
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
            Inn.Talk();
            Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell2/btnHelp");
            Assert.Equal(WishState.START, WishCtrl.GetIntance().GetWishData(1).state);
            Assert.Equal(WishState.NONE, WishCtrl.GetIntance().GetWishData(2).state);
            Assert.Equal(450, PlayerCtrl.GetIntance().GetMoney());
        });

        [Fact]
        public void AGuestServedBadlyComesBackAndGivesUpAfterHisLastTry() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            TaskCtrl.GetIntance().AddTask(9001);
            Inn.Talk();
            // One try already failed in this save; three are allowed.
            StressData stress = StressCtrl.GetIntance().GetStressData(1);
            stress.times = 1;
            for (int visit = 2; visit <= 3; visit++)
            {
                Inn.Tap(Inn.Main + "boxWish");
                Inn.Tap(Inn.UI + "UIWish(Clone)/wishListView/m_Content/cell1/btnHelp");
                Inn.Tap(Inn.UI + "UITipWish(Clone)/btnStart");
                Inn.Settle();
                Inn.WaitFor(() => stress.sta == StressState.ENTER);
                // His meal is rated 10, short of the 30 he asks for.
                Inn.RateSpecialGuest(1, 10);
                Assert.Equal(visit, stress.times);
                Inn.TalkTo(visit == 2 ? "这一顿，我记下了。" : "三番两次都不合口，不来了。");
                if (visit == 2)
                {
                    // He may be invited again from the next morning.
                    Assert.Equal(StressState.FAIL, stress.sta);
                    Inn.WaitFor(() => stress.sta == StressState.NONE);
                }
            }
            Assert.Equal(StressState.END, stress.sta);
            Assert.True(StressCtrl.GetIntance().IsComplete(1));
            Assert.False(CustomerCtrl.GetIntance().IsCustomer(6));
        });
    }
}
