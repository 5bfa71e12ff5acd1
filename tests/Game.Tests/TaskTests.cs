/*
 * End-to-end tests of the inn's task features. Each test runs inside World.Run, which supplies a
 * persistent-data folder to Inn.Open. The test then drives the UI by tapping scene paths and reads
 * state back from the controller singletons (TaskCtrl, PlayerCtrl, BagCtrl, LetterCtrl, ClerkCtrl,
 * FuncCtrl). The tests cover a task talk with a paid or free choice that leads to a mini game,
 * guide-task rewards and achievements, random tasks with their flower counter and chest, letters
 * settling on expiry, both answers at the year-ten ending, and a function unlock notice. Money is
 * read before an action and asserted as a change afterwards, so no test depends on the starting
 * purse.
 */
using System;
using System.IO;
using System.Linq;
using Control;
using GameNetCenter.LocalDataType;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TaskTests
    {
        [Fact]
        public void ATaskTalkWithAChoiceLeadsToAMiniGameTask() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // Read before the task is added, so the later checks see only the 20-coin tip and the
            // 100-coin reward: a purse of 500 should end at 480 + 100 = 580.
            int money = PlayerCtrl.GetIntance().GetMoney();
            TaskCtrl.GetIntance().AddTask(5001);
            // The talk needs two taps on btnShow before its choice node shows the question and
            // both answers.
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            Assert.Equal("要打赏卖艺人吗？", Play.Text(Inn.UI + "UITaskTalk(Clone)/nodeSelect/txtChat"));
            Assert.Equal("打赏二十文", Play.Text(Inn.UI + "UITaskTalk(Clone)/btn1/Text"));
            Assert.Equal("不理会", Play.Text(Inn.UI + "UITaskTalk(Clone)/btn2/Text"));

            // The first answer costs 20 coins and leads on to the picking game.
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btn1");
            // The tip is paid at the tap, and task 5001 already counts as complete, before the
            // mini game has run.
            Assert.Equal(money - 20, PlayerCtrl.GetIntance().GetMoney());
            Assert.True(TaskCtrl.GetIntance().IsComplete(5001));
            // The round waits for its start, however long the tip is read.
            Play.Wait(47);
            // No reward tip after Play.Wait(47) shows that the round did not start or finish on
            // its own.
            Assert.False(Play.Shown(Inn.UI + "UITipFightReward(Clone)"));
            Inn.Tap(Inn.UI + "UIPick(Clone)/btnStart");
            // The wait gives the started round time to end and show its reward tip, which btnSure
            // then closes.
            Play.Wait(50);
            Inn.Tap(Inn.UI + "UITipFightReward(Clone)/btnSure");
            // Half a second of real time lets the handling after btnSure run before task 5002 and
            // the money are checked.
            Play.Real(0.5f);
            Assert.True(TaskCtrl.GetIntance().IsComplete(5002));
            Assert.Equal(money - 20 + 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal("获得任务奖励：", Play.Text(Inn.UI + "UIWishReward(Clone)/txtTip"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AGuideTasksRewardAndAnAchievementReached() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // The four dishes of a new inn meet the first dish achievement as soon as the map starts.
            Assert.Contains(Inn.Tasks().completeAchiveList, d => d.id == 2);
            // The first guide step: open the inn (done in the intro) and look at the clerks.
            Assert.Equal(1, TaskCtrl.GetIntance().GetCurGuideTask().guideId);
            // sta 0 means the step's condition is not yet met; seeing the clerk screen and
            // settling turns it to 1.
            Assert.Equal(0, TaskCtrl.GetIntance().GetCurGuideTask().sta);
            Inn.Tap(Inn.Main + "btnMaster");
            Inn.Tap(Inn.UI + "UIMaster(Clone)/btnClerk");
            Inn.Talk();
            // Settle lets open dialogs close and the guide check run before sta is read again.
            Inn.Settle();
            Assert.Equal(1, TaskCtrl.GetIntance().GetCurGuideTask().sta);
            int money = PlayerCtrl.GetIntance().GetMoney();
            // Collecting pays 100 coins and moves the guide to step 2, whose title then shows on
            // the main-layer button.
            Inn.Tap(Inn.Main + "btnGuideTask");
            Assert.Equal("领取", Play.Text(Inn.UI + "UIGuideTask(Clone)/btnGetReward/Text"));
            Inn.Tap(Inn.UI + "UIGuideTask(Clone)/btnGetReward");
            Assert.Equal(money + 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(2, TaskCtrl.GetIntance().GetCurGuideTask().guideId);
            Assert.Equal("渐入佳境", Play.Text(Inn.Main + "btnGuideTask/txtTitle"));
            Inn.Settle();

            // A fourth clerk hired from the market reaches the first clerk achievement (reward 100 coins).
            Assert.Equal(3, ClerkCtrl.GetIntance().GetClerkStarCount(1));
            Assert.DoesNotContain(Inn.Tasks().completeAchiveList, d => d.id == 1);
            Inn.Tap(Inn.Main + "btnOut");
            Inn.Tap(Inn.UI + "UISceneOut(Clone)/btnHeroMarket");
            // Read after the market opens, so the expected total is money - cost + 100: 1000 with
            // a 300-coin hero would end at 800.
            money = PlayerCtrl.GetIntance().GetMoney();
            // The cheapest of the three offered.
            string hero = new[] { "hero1", "hero2", "hero3" }.OrderBy(h => int.Parse(Play.Text(Inn.UI + "UIHeroMarket(Clone)/" + h + "/nodePrice/txtValue"))).First();
            Inn.Tap(Inn.UI + "UIHeroMarket(Clone)/" + hero);
            int cost = int.Parse(Play.Text(Inn.UI + "UIClerkInfo(Clone)/nodePrice/txtValue"));
            Inn.Tap(Inn.UI + "UIClerkInfo(Clone)/btnBuy");
            Play.Real(0.5f);
            Assert.Equal(4, ClerkCtrl.GetIntance().GetClerkStarCount(1));
            Assert.Contains(Inn.Tasks().completeAchiveList, d => d.id == 1);
            Assert.Contains(Inn.Tasks().achieveList, d => d.id == 3 && d.pro == 4);
            Assert.Equal(money - cost + 100, PlayerCtrl.GetIntance().GetMoney());
        });

        [Fact]
        public void RandomTasksTakeFinishCollectAndGiveUp() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            const string node = Inn.Main + "nodeRandomTask/";
            const string dlg = Inn.UI + "UIRandomTask(Clone)/";
            // The strip shows flowers toward the chest while no task is taken.
            Assert.Equal("0/100", Play.Text(node + "txtPro"));
            // A day whose offers include promoting a guest, with 92 flowers gathered on earlier days.
            while (!TaskCtrl.GetIntance().GetRandomTaskList().Any(t => t.subType == RankTaskSubType.SET_TARGET_CUSTOMER))
                TaskCtrl.GetIntance().RefreshRandomTaskList(GameMap.TimeMgr.GetIntance().NowMilliseconds(), true);
            TaskCtrl.GetIntance().AddRandomTaskFlower(92);
            // FindIndex is zero-based but the list cells are named from cell1, so a match at index
            // 2 is cell3.
            int cell = TaskCtrl.GetIntance().GetRandomTaskList().FindIndex(t => t.subType == RankTaskSubType.SET_TARGET_CUSTOMER) + 1;

            Inn.Tap(node + "btnTask");
            Assert.Equal("宣传顾客", Play.Text(dlg + "taskListView/m_Content/cell" + cell + "/txtDesc"));
            Inn.Tap(dlg + "taskListView/m_Content/cell" + cell + "/btnStart");
            // Taking the task moves it out of the offers, leaving two, and the strip switches to
            // the task's own progress, 0/1.
            Assert.Equal(3, TaskCtrl.GetIntance().GetCurRandomTask().taskId);
            Assert.Equal(2, TaskCtrl.GetIntance().GetRandomTaskList().Count);
            Assert.Equal("0/1", Play.Text(node + "txtPro"));
            Inn.Settle();

            // Promote a guest (job 1's way), then collect the task's flowers and open the chest.
            BagCtrl.GetIntance().AddBagItem(GameBase.Constant.CUSTOMER_WISHBOX_ID, 2);
            Inn.Talk();
            Inn.Tap(Inn.Main + "btnMaster");
            Inn.Tap(Inn.UI + "UIMaster(Clone)/btnCustomer");
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/listCustomer/m_Content/cell1");
            Inn.Tap(Inn.UI + "UICustomerMgr(Clone)/btnSetTarget");
            Inn.Tap(Inn.UI + "UITip(Clone)/btnOk");
            Assert.Equal(GameTaskStatus.COMPLETE, TaskCtrl.GetIntance().GetCurRandomTask().sta);
            Assert.Equal("1/1", Play.Text(node + "txtPro"));
            Inn.Settle();
            Inn.Tap(node + "btnTask");
            // Collecting clears the current task and adds its flowers: 92 + 8 = 100, which fills
            // the chest bar.
            Inn.Tap(dlg + "taskListView/m_Content/cell1/btnGet");
            Assert.Null(TaskCtrl.GetIntance().GetCurRandomTask());
            Assert.Equal(100, TaskCtrl.GetIntance().GetRandomTaskFlower());
            Assert.Equal("100/100", Play.Text(dlg + "boxCell/txtPro"));
            Inn.Tap(dlg + "boxCell/btnGet");
            Inn.Tap(Inn.UI + "UIOpenGift(Clone)/giftList/Cell1/imgBg");
            // Opening the chest and picking the first gift spends all 100 flowers.
            Assert.Equal(0, TaskCtrl.GetIntance().GetRandomTaskFlower());
            Assert.Equal("恭喜获得以下奖励：", Play.Text(Inn.UI + "UIWishReward(Clone)/txtTip"));
            Inn.Settle();

            // Another task taken and left undone: after its three days it can only be given up.
            int other = TaskCtrl.GetIntance().GetRandomTaskList()[0].taskId;
            Inn.Tap(node + "btnTask");
            Inn.Tap(dlg + "taskListView/m_Content/cell1/btnStart");
            Assert.Equal(other, TaskCtrl.GetIntance().GetCurRandomTask().taskId);
            // Give-up stays hidden while the task still has time left.
            Assert.False(Play.Shown(dlg + "taskListView/m_Content/cell1/btnGiveUp"));
            Inn.Settle();
            double end = TaskCtrl.GetIntance().GetCurRandomTask().endTime;
            // Game time runs until the task's end time is reached; only then is give-up offered.
            Inn.WaitFor(() => GameMap.TimeMgr.GetIntance().NowMilliseconds() >= end);
            Inn.Tap(node + "btnTask");
            Inn.Tap(dlg + "taskListView/m_Content/cell1/btnGiveUp");
            Assert.Null(TaskCtrl.GetIntance().GetCurRandomTask());
            // Giving up earns nothing, so the count stays at the 0 left after the chest.
            Assert.Equal(0, TaskCtrl.GetIntance().GetRandomTaskFlower());
        });

        [Fact]
        public void ALetterArrivesAndSettlesOnExpiry() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            int money = PlayerCtrl.GetIntance().GetMoney();
            // The refresh-item count is kept so the letter's reward can be checked as exactly one
            // more.
            int tickets = BagCtrl.GetIntance().GetItemCount(GameBase.Constant.REFRESH_ITEM_ID);
            // A letter task's talk read to its end brings letter 1.
            TaskCtrl.GetIntance().AddTask(8001);
            Inn.Talk();
            // Single fails unless exactly one letter is held, so this test needs an empty letter
            // list beforehand.
            LetterData letter = LetterCtrl.GetIntance().GetLetterList().list.Single();
            Assert.Equal(1, letter.id);
            // It keeps for its end time, an hour of game time.
            Play.Wait(2);
            // The same LetterData object is polled, so its sta must change in place from 0 to 2
            // when the letter settles.
            Assert.Equal(0, letter.sta);
            Assert.Equal(money, PlayerCtrl.GetIntance().GetMoney());
            Inn.WaitFor(() => letter.sta == 2);
            // Settled once its time is up: its reward is granted, and the letter box stays hidden.
            Assert.Equal(2, letter.sta);
            Assert.Equal(money + 100, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(tickets + 1, BagCtrl.GetIntance().GetItemCount(GameBase.Constant.REFRESH_ITEM_ID));
            Assert.False(Play.Shown(Inn.Main + "boxLetter"));

            // Letter 6 is not kept: it is read at once.
            TaskCtrl.GetIntance().AddTask(8002);
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            Assert.Contains("多谢这些年的照顾。", Inn.TalkText());
            Inn.Talk();
            // No dialog is left on top, and letter 6 never enters the letter list.
            Assert.Null(Inn.Top());
            Assert.DoesNotContain(LetterCtrl.GetIntance().GetLetterList().list, l => l.id == 6);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TheEndingAtYearTenStoresTheFinishedRun() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // A save at year 10, month 1, 6:00: at 7:00 the ten years are up.
            Inn.SetTime(10, 1, 6);
            // Game time runs until the end talk is the top dialog.
            Inn.WaitFor(() => Inn.Top() == "UIEndTalk(Clone)");
            const string end = Inn.UI + "UIEndTalk(Clone)/";
            Inn.Tap(end + "btnShow");
            Assert.Equal("掌柜，十年之期已经到了，您还记得最初的承诺吗？", Play.Text(end + "nodePlayer/txtChat"));
            Inn.Tap(end + "btnShow");
            Inn.Tap(end + "btnShow");
            Assert.Equal("是否对汉室倾囊相助？", Play.Text(end + "nodeSelect/txtChat"));

            // Yes: with under 10000 coins the first ending; the run is scored and stored, the money given away.
            int money = PlayerCtrl.GetIntance().GetMoney();
            Inn.Tap(end + "btnYes");
            Inn.Tap(end + "btnShow");
            Assert.Equal("十年过去，客栈名满天下。", Play.Text(end + "nodeMaster/txtChat"));
            Inn.Tap(end + "btnShow");
            Play.Real(0.3f);
            Assert.Equal(0, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(money, PlayerCtrl.GetIntance().GetNewRecord().score);
            // The finished run is written under the persistent folder, so the test checks for the
            // file there.
            Assert.True(File.Exists(Path.Combine(persistent, "resources/StreamingFile/LocalClearRecordData.bin")));
            // The history text appears over time, so Until polls it rather than reading it once.
            Assert.True(Play.Until(() => Play.Text(Inn.UI + "UINewHistory(Clone)/imgSay/txtSay").Contains("得到了1名")));
            Inn.Tap(Inn.UI + "UIRecordStory(Clone)/UIBg/btnClose");
            Inn.Tap(Inn.UI + "UINewHistory(Clone)/btnNext");
            Assert.Contains("往事如烟，一幕幕浮现眼前。", Inn.TalkText());
            Inn.Talk();
            Assert.Null(Inn.Top());
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AChoiceThatCannotBePaidIsRefusedAndAFreeOneLeadsToItsOwnGame() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // Spends the purse down to exactly 10 coins, whatever the starting amount.
            PlayerCtrl.GetIntance().UseMoney(PlayerCtrl.GetIntance().GetMoney() - 10, true);
            var tips = new System.Collections.Generic.List<string>();
            // Collects every UI_TIP message so the refusal can be read as the last tip shown.
            EventCenter.On<string>(EventType.UI_TIP, tips.Add);
            TaskCtrl.GetIntance().AddTask(5001);
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btnShow");
            // 20 coins asked, 10 held: the answer is refused and the question stays.
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btn1");
            Assert.Equal(10, PlayerCtrl.GetIntance().GetMoney());
            Assert.True(Play.Shown(Inn.UI + "UITaskTalk(Clone)/nodeSelect"));
            Assert.Equal("铜钱不足", tips.Last());
            // The free answer ends the talk on branch B: the dice game, left at once for want of coins.
            Inn.Tap(Inn.UI + "UITaskTalk(Clone)/btn2");
            Assert.True(TaskCtrl.GetIntance().IsComplete(5001));
            Inn.Tap(Inn.UI + "UIGame3(Clone)/btnStart");
            Assert.Equal("没钱，不玩了", Play.Text(Inn.UI + "UIGame3(Clone)/nodeMoneySelect/Panel/btn4/Text"));
            // The way out of the dice game ends task 5003 without spending, so the purse stays at
            // 10.
            Inn.Tap(Inn.UI + "UIGame3(Clone)/nodeMoneySelect/Panel/btn4");
            Play.Real(0.3f);
            Assert.True(TaskCtrl.GetIntance().IsComplete(5003));
            // Branch B never adds task 5002, which only the paid answer reaches.
            Assert.DoesNotContain(Inn.Tasks().list, t => t.taskId == 5002);
            Assert.False(TaskCtrl.GetIntance().IsComplete(5002));
            Assert.Null(Inn.Top());
            Assert.Equal(10, PlayerCtrl.GetIntance().GetMoney());
        });

        [Fact]
        public void SayingNoAtTheEndingKeepsTheMoney() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            Inn.SetTime(10, 1, 6);
            Inn.WaitFor(() => Inn.Top() == "UIEndTalk(Clone)");
            const string end = Inn.UI + "UIEndTalk(Clone)/";
            Inn.Tap(end + "btnShow");
            Inn.Tap(end + "btnShow");
            Inn.Tap(end + "btnShow");
            // Read once the question shows; after no, both the purse and the record's score equal
            // this amount.
            int money = PlayerCtrl.GetIntance().GetMoney();
            Inn.Tap(end + "btnNo");
            Play.Real(0.5f);
            Assert.Equal(money, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(money, PlayerCtrl.GetIntance().GetNewRecord().score);
            // After half a second, the new-history screen is the top dialog.
            Assert.Equal("UINewHistory(Clone)", Inn.Top());
        });

        [Fact]
        public void TheIntroUnlocksTheMenuManagerWithANoticeUntilItIsOpened() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // Task 103 (the intro) opens the menu manager and the wealth rank.
            Assert.True(FuncCtrl.GetIntance().IsFuncOpen(FuncType.FOOD_MGR));
            Assert.True(Play.Shown(Inn.Main + "boxRank"));
            // The notice stays on until the menu button is opened; btnAni on the master screen
            // shows it.
            Assert.True(FuncCtrl.GetIntance().HasNotice(FuncType.FOOD_MGR));
            Inn.Tap(Inn.Main + "btnMaster");
            Assert.True(Play.Shown(Inn.UI + "UIMaster(Clone)/btnMenu/btnAni"));
            Inn.Tap(Inn.UI + "UIMaster(Clone)/btnMenu");
            // Opening the menu clears the notice, so after settling and reopening the master
            // screen btnAni is hidden.
            Assert.False(FuncCtrl.GetIntance().HasNotice(FuncType.FOOD_MGR));
            Inn.Settle();
            Inn.Tap(Inn.Main + "btnMaster");
            Assert.False(Play.Shown(Inn.UI + "UIMaster(Clone)/btnMenu/btnAni"));
        });
    }
}
