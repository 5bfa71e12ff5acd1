using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using GameBase.Type;
using Xunit;

namespace Game.Tests
{
    /// <summary>The vote contest, the wealth rank and its fights, and the war at the top inn level.</summary>
    public class ContestTests
    {
        const string Start = Inn.UI + "UIStartContest(Clone)/";
        const string End = Inn.UI + "UIEndContest(Clone)/";
        const string Copy = Inn.UI + "UIStressCopy(Clone)/";
        const string Rank = Inn.UI + "UIWealthRank(Clone)/";
        const string RankTip = Inn.UI + "UIWealthRankTip(Clone)/";
        const string War = Inn.UI + "UIWar(Clone)/";
        const string Tip = Inn.UI + "UITip(Clone)/";
        const string Reward = Inn.UI + "UITipReward(Clone)/";
        const string FirstClerk = Inn.UI + "UIClerkChooseList(Clone)/clerkListView/m_Content/cell1";

        static GameMap.GameTimeData Time => GameMap.TimeMgr.GetIntance().GetGameTime();

        static int Gold => PlayerCtrl.GetIntance().GetGold();

        static int Money => PlayerCtrl.GetIntance().GetMoney();

        /// <summary>Lets frames run (the clock stopped by the dialog on top) until the condition holds, at most a minute.</summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Play.Wait(0.2f);
            Play.Wait(0.1f);   // a dialog opened on the last frame starts (and fills itself in) on the next
            Assert.True(done());
        }

        /// <summary>System menu → save → the first slot → save: a save, after which the wealth rank is worked out.</summary>
        static void Save()
        {
            Play.Click(Inn.Main + "btnSystem");
            Play.Wait(0.4f);
            Play.Click(Inn.UI + "UISystem(Clone)/btnSave");
            Play.Wait(0.4f);
            Play.Click(Inn.UI + "UISaveRecord(Clone)/listRecord/m_Content/cell1");
            Play.Click(Inn.UI + "UISaveRecord(Clone)/PanelBtn/btnSave");
        }

        /// <summary>A tap beside the system menu, left open under what the save brought, closes it.</summary>
        static void CloseMenu()
        {
            Inn.Talk();
            for (int i = 0; i < 5 && Inn.Top() == "UISystem(Clone)"; i++)
            {
                Play.Click("2dCanvas/UIMgr/uiMask");
                Play.Wait(0.3f);
            }
            Assert.Null(Inn.Top());
        }

        /// <summary>The fight copy from the rival's introduction: start, then "next" after each round, up to the result.</summary>
        static void Fight()
        {
            Inn.Tap(Copy + "nodeGame/nodeOther/btnStart");
            for (int i = 0; i < 600 && !Play.Shown(Copy + "nodeResult"); i++)
            {
                if (Play.Shown(Copy + "btnNext"))
                    Play.Click(Copy + "btnNext");
                else
                    Play.Wait(0.2f);
            }
            Assert.True(Play.Shown(Copy + "nodeResult"));
        }

        /// <summary>
        /// The inn at its top level (data_map_lv 3), as a save there holds it, with 阿福 and 小李 freed
        /// from their posts (the war takes free clerks only) and coins enough for a war.
        /// </summary>
        static void AtTheTopLevel()
        {
            ClerkCtrl.GetIntance().RemovePosCherk(ClerkPostType.WAITER, 1);
            ClerkCtrl.GetIntance().RemovePosCherk(ClerkPostType.PURCHASE, 1);
            PlayerCtrl.GetIntance().GetBaseInfo().gameLv = 3;
            PlayerCtrl.GetIntance().AddMoney(20000, false);
            Inn.Tap(Inn.Main + "boxGameLv/imgBuild");
        }

        /// <summary>A tap on a country's region of UIWar's map (img1 to img3): the map finds the country by the colour there.</summary>
        static void PickState(int state) => Play.Click(War + "PanelState/imgMap/img" + state);

        [Fact]
        public void AVoteContestIsPickedRunsOnGameTimeAndPaysItsReward() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            // A new game's first contest comes round at the start of the next year, at 8; the game
            // goes on from a save made late in the first year.
            ContestData contest = ContestCtrl.GetIntance().GetCurContest();
            Assert.Equal(0, contest.state);
            Assert.Equal(Time.yearTime(2, 1, 8), contest.startTime);
            Inn.SetTime(1, 12, 20);
            Inn.WaitFor(() => contest.state == 1);
            Assert.Contains("城里的评比开始了", Inn.TalkText());
            Inn.Talk();

            // The player picks one of the contests of the reached level.
            Assert.Equal("美食大会", Play.Text(Start + "listView/m_Content/cell1/txtName"));
            Assert.Equal("汤品评比", Play.Text(Start + "listView/m_Content/cell2/txtName"));
            Play.Click(Start + "listView/m_Content/cell1");
            Assert.Equal("书生", Play.Text(Start + "nodeContent/txtRange"));
            Play.Click(Start + "btnSure");
            Assert.Equal(2, contest.state);
            Assert.Equal(1, contest.id);
            Assert.Equal("努力经营店铺，拿到第一名", Play.Text(Start + "txtContent"));
            Play.Click(Start + "btnClose");

            // The guests vote as they eat; the count goes hidden half-way, and the vote closes later.
            Inn.WaitFor(() => contest.state == 3);
            Inn.WaitFor(() => contest.state == 4);
            Assert.True(contest.votes > 0);
            Assert.Contains("评比结束了", Inn.TalkText());
            Inn.Talk();
            Until(() => Play.Shown(End + "btnNext"));
            Assert.Equal(contest.votes.ToString(), Play.Text(End + "imgResult/txtMyCount"));
            Assert.Equal("未上榜", Play.Text(End + "imgResult/txtMyRank"));
            Inn.Talk();

            // Closing the result ends the contest with its reward (300 coins, 5 元宝).
            int gold = Gold;
            Play.Click(End + "btnNext");
            Assert.Equal(gold + 5, Gold);
            ContestData done = ContestCtrl.GetIntance().GetContestList().Single();
            Assert.Equal(1, done.id);
            Assert.Equal(5, done.state);
            Assert.Equal(0, done.result);
            // The next one comes round a year on.
            ContestData next = ContestCtrl.GetIntance().GetCurContest();
            Assert.Equal(0, next.state);
            Assert.Equal(Time.yearTime(3, 1, 8), next.startTime);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void VotesCountOnlyWhileTheContestRunsAndItsOwnGuestsCountDouble() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            ContestCtrl ctrl = ContestCtrl.GetIntance();
            ContestData contest = ctrl.GetCurContest();
            ctrl.AddVote(4, 10);
            Assert.Equal(0, ctrl.GetVotes());

            // Contest 1 (time 24): the count shows for 12 game hours, then stays hidden for 24.
            ctrl.StartVote(1);
            Assert.Equal(contest.startTime + 12 * 10 * 1000, contest.hideTime);
            Assert.Equal(contest.hideTime + 24 * 10 * 1000, contest.endTime);
            Assert.True(ctrl.ShowVote());
            ctrl.AddVote(4, 10);    // a guest not on its list: 1
            ctrl.AddVote(1, 10);    // one of its own guests: 2
            ctrl.AddVote(2, 1);     // liked below its like_value 2: none
            Assert.Equal(3, ctrl.GetVotes());

            ctrl.Update(contest.hideTime);
            Assert.Equal(3, contest.state);
            Assert.False(ctrl.ShowVote());
            ctrl.AddVote(2, 10);    // hidden, but still counted
            Assert.Equal(5, ctrl.GetVotes());

            ctrl.Update(contest.endTime);
            Assert.Equal(4, contest.state);
            ctrl.AddVote(1, 10);
            Assert.Equal(5, ctrl.GetVotes());
        });

        [Fact]
        public void AWealthRivalIsPickedFoughtAndItsRewardTaken() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            ContestCtrl ctrl = ContestCtrl.GetIntance();
            Assert.Equal(999, ctrl.GetWealthRank());
            // The best day's income passes the first rival's 500: the next save ranks the inn and he challenges it.
            DailyDataCtrl.GetIntance().UpdateMaxDayIncome(600);
            Save();
            // Put off for now: the challenge waits on the rank list.
            Inn.Tap(Copy + "nodeStart/nodeTip/btnJump");
            Assert.Equal(1, ctrl.GetFightSta(1));

            Inn.Tap(Inn.Main + "boxRank");
            Assert.Equal("城东酒楼", Play.Text(Rank + "nodeRank/nodeRank9/txtName"));
            Inn.Tap(Rank + "nodeRank/nodeRank9");
            Assert.Equal("可挑战", Play.Text(RankTip + "nodeOther/txtSta"));
            Assert.Equal("500", Play.Text(RankTip + "nodeOther/txtIncome"));
            Inn.Tap(RankTip + "btnFight");
            Inn.Tap(Tip + "btnOk");
            Assert.Equal("城东酒楼向你发起挑战！", Play.Text(Copy + "nodeGame/nodeOther/txtChat"));
            Fight();

            // Won: the reward (5 元宝) shows, and is paid once his closing words are read.
            Assert.True(Play.Shown(Copy + "nodeResult/imgSucess"));
            Assert.Equal("元宝", Play.Text(Copy + "listRewardView/m_Content/cell1/txtName"));
            int gold = Gold;
            Inn.Tap(Copy + "nodeResult/btnClose");
            Assert.Contains("后会有期", Inn.TalkText());
            Inn.Talk();
            Assert.Equal(gold + 5, Gold);
            Assert.Equal(9, ctrl.GetWealthRank());
            Assert.Equal(2, ctrl.GetFightSta(1));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void RivalsOpenByIncomeAYieldingOneNeedsNoFightALostFightKeepsTheRank() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            ContestCtrl ctrl = ContestCtrl.GetIntance();
            // Below the first rival's 500 a save opens no challenge.
            DailyDataCtrl.GetIntance().UpdateMaxDayIncome(400);
            Save();
            Play.Real(1.5f);
            Assert.Null(Play.Find(Copy));
            Assert.Equal(0, ctrl.FightSta(1));
            CloseMenu();

            // Past it, the challenge opens at its first words; won, its reward is paid once.
            DailyDataCtrl.GetIntance().UpdateMaxDayIncome(600);
            Save();
            Inn.Tap(Copy + "nodeStart/nodeTip/btnStart");
            Fight();
            Inn.Tap(Copy + "nodeResult/btnClose");
            CloseMenu();
            int gold = Gold;
            ctrl.FightReward(1);
            Assert.Equal(gold, Gold);
            Assert.Equal(9, ctrl.GetWealthRank());

            // The second (2000) yields his place without a fight: his words, then his reward.
            DailyDataCtrl.GetIntance().UpdateMaxDayIncome(2500);
            Save();
            Play.Until(() => Play.Find(Inn.UI + "UIWishTalk(Clone)") != null);   // UISave saves half a second (wall clock) after it opens
            Assert.Contains("甘拜下风", Inn.TalkText());
            Inn.Talk();
            Assert.Equal(gold + 5, Gold);
            Assert.Equal(8, ctrl.GetWealthRank());
            Assert.Equal(2, ctrl.GetFightSta(2));
            CloseMenu();

            // The third (3000) outscores the inn: lost, the rank stays, no words, and the rank list offers a retry.
            DailyDataCtrl.GetIntance().UpdateMaxDayIncome(3500);
            Save();
            Inn.Tap(Copy + "nodeStart/nodeTip/btnStart");
            Fight();
            Assert.True(Play.Shown(Copy + "nodeResult/imgFail"));
            Inn.Tap(Copy + "nodeResult/btnClose");
            Play.Real(0.3f);
            Assert.Null(Play.Find(Inn.UI + "UIWishTalk(Clone)"));
            Assert.Equal(8, ctrl.GetWealthRank());
            Assert.Equal(1, ctrl.GetFightSta(3));
            CloseMenu();
            Inn.Tap(Inn.Main + "boxRank");
            Inn.Tap(Rank + "nodeRank/nodeRank7");
            Assert.Equal("可挑战", Play.Text(RankTip + "nodeOther/txtSta"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AWarWithASchemeAndClerksIsFoughtAndItsSpoilsTaken() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            AtTheTopLevel();
            int money = Money;
            // The first country: 1000 coins to attack.
            PickState(1);
            Assert.Contains("1000", Play.Text(Tip + "txtContent"));
            Inn.Tap(Tip + "btnOk");

            // 阿福 leads; a member's slot is bought (5000) for 小李.
            Inn.Tap(War + "nodeHead");
            Inn.Tap(FirstClerk);
            Assert.Equal("阿福", Play.Text(War + "nodeHead/txtName"));
            Inn.Tap(War + "listMemberView/m_Content/cell1/Bg");
            Inn.Tap(Tip + "btnOk");
            Inn.Tap(FirstClerk);
            Assert.Equal("小李", Play.Text(War + "listMemberView/m_Content/cell1/txtName"));
            // Both there raise the 同乡情谊 team buff: 10 more power each (leader 80 x 2, member 80, x 100).
            Assert.Equal("24020（未含计谋）", Play.Text(War + "txtWar"));
            Inn.Tap(War + "listBuffView/m_Content/cell1");
            Assert.Equal("阿福,小李", Play.Text(Inn.UI + "UITeamBuffInfo(Clone)/txtClerk"));
            Inn.Tap(Inn.UI + "UITeamBuffInfo(Clone)/UIBg/btnClose");
            // A scheme (2000), drawn at random.
            Inn.Tap(War + "PanelTeam/panelScheme/imgScheme");
            Inn.Tap(Tip + "btnOk");
            WarOpen war = ContestCtrl.GetIntance().warOpenData();
            Assert.True(war.schemeId > 0);
            Assert.Equal(money - 8000, Money);

            Inn.Tap(War + "btnGo");
            Assert.Equal(TravelStatus.PRE_GO, war.sta);
            Assert.Equal(ClerkWorkStatus.TRAVEL, ClerkCtrl.GetIntance().GetClerkInfo(101).sta);
            Assert.True(war.totalWar > war.foeTotalWar);
            // Off the next morning, the battle in the afternoon (its tip), back the morning after.
            Inn.WaitFor(() => war.sta == TravelStatus.GOING);
            Inn.WaitFor(() => war.sta == TravelStatus.RETURN);
            Assert.NotNull(Play.Find(Inn.UI + "UIWarTip(Clone)"));
            Until(() => Play.Shown(Tip + "btnOk"));
            Assert.Contains("战争已经结束啦", Play.Text(Tip + "txtContent"));
            Inn.Tap(Tip + "btnOk");
            Inn.WaitFor(() => war.sta == TravelStatus.END);

            // Won: a purse, and the stage's cost back with half the margin of power.
            Until(() => Play.Shown(Reward + "btnSure"));
            int payout = 1000 + (war.totalWar - war.foeTotalWar) * 50 / 100;
            Assert.Equal("攻占成功了！并获得了以下战利品！！", Play.Text(Reward + "center/txtCenter"));
            Assert.True(Play.Shown(Reward + "nodeSucess"));
            Assert.Equal("钱袋", Play.Text(Reward + "listRewardView/m_Content/cell1/Text"));
            Assert.Equal(payout.ToString(), Play.Text(Reward + "listRewardView/m_Content/cell2/txtCount"));
            money = Money;
            Inn.Tap(Reward + "btnSure");
            Assert.True(Money >= money + payout);
            Assert.Equal(1, BagCtrl.GetIntance().GetItemCount(501));
            Assert.Equal(1, war.warCount);
            Assert.Equal(2, war.stateCount);
            Assert.Equal(ClerkWorkStatus.FREE, ClerkCtrl.GetIntance().GetClerkInfo(101).sta);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void CountriesGoInTurnOneTeamAtATimeAndALostWarReturnsHalfItsCost() => World.Run(persistent =>
        {
            Inn.Open(persistent);
            List<string> tips = new List<string>();
            EventCenter.On<string>(EventType.UI_TIP, s => tips.Add(s));
            AtTheTopLevel();
            PickState(3);
            Assert.Contains("先解锁上一等级", tips);
            PickState(2);
            Assert.Contains("请先占领上一个国家", tips);

            // 阿福 alone (16000) against the first country (20000), with no scheme.
            PickState(1);
            Inn.Tap(Tip + "btnOk");
            Inn.Tap(War + "nodeHead");
            Inn.Tap(FirstClerk);
            Inn.Tap(War + "btnGo");
            WarOpen war = ContestCtrl.GetIntance().warOpenData();
            Assert.Equal(16000, war.totalWar);

            // While it is out the war screen only shows the team.
            Inn.Tap(Inn.Main + "boxGameLv/imgBuild");
            Assert.Contains("已经有队伍出去攻占了", tips);
            Assert.Equal("派遣中", Play.Text(War + "txtSta"));
            Assert.False(Play.Shown(War + "btnGo"));
            Play.Click("2dCanvas/UIMgr/uiMask");

            Inn.WaitFor(() => war.sta == TravelStatus.RETURN);
            Until(() => Play.Shown(Tip + "btnOk"));
            Inn.Tap(Tip + "btnOk");
            Inn.WaitFor(() => war.sta == TravelStatus.END);
            Until(() => Play.Shown(Reward + "btnSure"));
            Assert.StartsWith("很遗憾，攻占失败了", Play.Text(Reward + "center/txtCenter"));
            Assert.True(Play.Shown(Reward + "nodeFail"));
            Assert.Equal("500", Play.Text(Reward + "listRewardView/m_Content/cell1/txtCount"));
            Inn.Tap(Reward + "btnSure");
            Assert.Equal(0, war.warCount);
            Assert.Equal(1, war.stateCount);

            // Back the same month, the team rests before it can set out again.
            Inn.Tap(Inn.Main + "boxGameLv/imgBuild");
            Assert.Contains("需要休整一下才能再次出发", tips);
            Assert.Equal("需要休整一下，明天就可以再次集结了", Play.Text(War + "txtSta"));

            // Nor while a travel team is away, on a trip that ends in the next year.
            Play.Click("2dCanvas/UIMgr/uiMask");
            var trip = TravelCtrl.GetIntance().CreateTravel();
            trip.sta = TravelStatus.RETURN;
            trip.backTime = Time.yearTime(Time.year + 1, 1, 8);
            Inn.Tap(Inn.Main + "boxGameLv/imgBuild");
            Assert.False(Play.Shown(Inn.UI + "UIWar(Clone)"));
            Assert.Contains("正在游历中", Play.Text(Tip + "txtContent"));
            Assert.Empty(Play.Errors);
        });
    }
}
