/*
 * Plays the clerk screens of a new game end to end. Each test runs inside World.Run, passes its
 * persistent argument to Intro, and then taps scene paths through Play. It checks both what the
 * screens show and what ClerkCtrl, BagCtrl, PlayerCtrl, HeroMarketCtrl and DailyDataCtrl hold. The
 * helpers must run in order: OpenClerkMgr clears the guide talk before anything else on
 * UIClerkMgr, OpenClerk needs UIClerkMgr open, and PromoteAfu and the reroll taps need the clerk
 * dialog open. Tips reach the static Tips list through an EventCenter handler, so AssertTip passes
 * if a text was sent at any point, whatever tips came after it.
 */
using System;
using Control;
using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Clerks from the main view: posts and team buffs, training, firing, hiring.</summary>
    public class ClerkTests
    {
        /// <summary>
        /// Scene paths of the screens under test. Each ends with a slash, so child names are
        /// appended straight on; Main is on the view layer and the rest are dialogs on the UI
        /// layer.
        /// </summary>
        const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";
        const string Mgr = "2dCanvas/UILayer/UIClerkMgr(Clone)/";
        const string Clerk = "2dCanvas/UILayer/UIClerk(Clone)/";
        const string Market = "2dCanvas/UILayer/UIHeroMarket(Clone)/";

        // The starting staff: 王厨 (102) cooks, 阿福 serves, 小李 buys.
        const int Afu = 101, Li = 103;

        /// <summary>
        /// UIClerkMgr from the master's menu. Its guide talk (task 13020) opens 100 ms later on the
        /// wall clock and holds back other dialogs until it is tapped through.
        /// </summary>
        static void OpenClerkMgr()
        {
            Play.Click(Main + "btnMaster");
            Play.Click("2dCanvas/UILayer/UIMaster(Clone)/btnClerk");
            // 0.3 s of real time covers the talk's 100 ms delay, so the loop below finds the talk
            // if one comes.
            Play.Real(0.3f);
            // Each tap moves the talk on one page, and the loop ends once btnShow is gone. Fifty
            // taps bound it if the talk never closes, and when no talk shows, nothing is tapped.
            for (int i = 0; i < 50 && Play.Shown("2dCanvas/UILayer/UITaskTalk(Clone)/btnShow"); i++)
                Play.Click("2dCanvas/UILayer/UITaskTalk(Clone)/btnShow");
        }

        /// <summary>The cell of a list whose texts include the given one.</summary>
        static string Cell(string content, string text)
        {
            // GetComponentsInChildren without arguments finds only active Texts, so a hidden label
            // never matches. The first active cell in child order with an exact match wins, and a
            // duplicate label in a later cell is never reached.
            foreach (Transform cell in Play.Find(content).transform)
                if (cell.gameObject.activeSelf)
                    foreach (Text t in cell.GetComponentsInChildren<Text>())
                        if (t.text == text)
                            return content + "/" + cell.name;
            // Throwing instead of returning null fails the test right here, with the missing text
            // and the list in the message.
            throw new InvalidOperationException("no cell " + text + " in " + content);
        }

        /// <summary>
        /// Returns the count as its shown string, so callers compare it with "2", not 2.
        /// </summary>
        static string BuffCount(string name) => Play.Text(Cell(Mgr + "listBuffView/m_Content", name) + "/txtCount");

        /// <summary>The clerk's dialog from a post slot of UIClerkMgr.</summary>
        static void OpenClerk(string slotList)
        {
            // cell1 is the first slot of the given post list. Selecting it brings up the nodeBtn
            // actions, from which btnInfo opens UIClerk.
            Play.Click(Mgr + slotList + "/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnInfo");
        }

        /// <summary>Three reading cards (80 exp each) from the bag's "other" tab, all on 阿福: level 4.</summary>
        static void ReadCardsToAfu()
        {
            Play.Click(Main + "btnBag");
            Play.Click("2dCanvas/UILayer/UIBag(Clone)/TabBtn/3");
            Play.Click(Cell("2dCanvas/UILayer/UIBag(Clone)/propListView/m_Content", "读书卡"));
            // Two btnAdd taps raise the amount to the three cards named above, and btnBuy spends
            // them by opening the clerk chooser.
            Play.Click("2dCanvas/UILayer/UITipItem(Clone)/btnAdd");
            Play.Click("2dCanvas/UILayer/UITipItem(Clone)/btnAdd");
            Play.Click("2dCanvas/UILayer/UITipItem(Clone)/btnBuy");
            Play.Click(Cell("2dCanvas/UILayer/UIClerkChooseList(Clone)/clerkListView/m_Content", "阿福"));
            Play.Click("2dCanvas/UILayer/UIBag(Clone)/UIBg/btnClose");
        }

        /// <summary>阿福's first promotion from his dialog's promotion tab; the new trait reel runs to its end.</summary>
        static void PromoteAfu()
        {
            // Tab 1 is the promotion tab; elsewhere the tests use tab 0 for level and skills and
            // tab 2 for pay.
            Play.Click(Clerk + "tabBtn/1");
            Play.Click(Clerk + "PanelPostUp/btnPostUp");
            // btnClose only exists to tap once the reel has finished.
            WaitReel();
            Play.Click("2dCanvas/UILayer/UINewClerkFeatures(Clone)/btnClose");
        }

        /// <summary>The trait reel of UINewClerkFeatures spins a few seconds before its close button shows.</summary>
        static void WaitReel()
        {
            // If the button never shows, the loop gives up after 30 calls of Play.Wait(1), and the
            // following tap or assert fails instead.
            for (int i = 0; i < 30 && !Play.Shown("2dCanvas/UILayer/UINewClerkFeatures(Clone)/btnClose"); i++)
                Play.Wait(1);
        }

        /// <summary>
        /// Filled only by the UI_TIP handler that Intro registers, and read by AssertTip.
        /// </summary>
        static readonly System.Collections.Generic.List<string> Tips = new System.Collections.Generic.List<string>();

        /// <summary>
        /// A new game through the intro, keeping the tips the game sends to UITipLayer (which shows
        /// them one by one, two a second on the wall clock, behind those already queued).
        /// </summary>
        static void Intro(string persistent)
        {
            Play.Intro(persistent);
            // Registered after Play.Intro returns, so tips sent during the intro itself are not
            // collected.
            EventCenter.On<string>(EventType.UI_TIP, s => Tips.Add(s));
        }

        static void AssertTip(string text) => Assert.Contains(text, Tips);

        /// <summary>
        /// Reads the clerk's first new skill, newSkill[0], which a reroll of skill1 in the dialog
        /// is expected to change.
        /// </summary>
        static int SkillOf(int clerkId) => ClerkCtrl.GetIntance().GetClerkInfo(clerkId).newSkill[0].skillId;

        [Fact]
        public void PostsAreAssignedAndFreedAndTheTeamBuffsFollow() => World.Run(persistent =>
        {
            Intro(persistent);
            OpenClerkMgr();
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            Assert.Equal("王厨", Play.Text(Mgr + "listChefView/m_Content/cell1/mainMenu/NodeClerk/txtName"));
            Assert.Equal("阿福", Play.Text(Mgr + "listWaiterView/m_Content/cell1/mainMenu/NodeClerk/txtName"));
            Assert.Equal("小李", Play.Text(Mgr + "listPurchageView/m_Content/cell1/mainMenu/NodeClerk/txtName"));
            Assert.Equal("2", BuffCount("同乡情谊"));   // 阿福 and 小李 both at work

            // The purchase post may be emptied at once, unlike the kitchen in the next test, which
            // is only refused when UIClerkMgr is closed.
            Play.Click(Mgr + "listPurchageView/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnFree");
            Assert.Equal(0, clerks.GetPosCherk(ClerkPostType.PURCHASE, 1));
            Assert.Equal(ClerkWorkStatus.FREE, clerks.GetClerkInfo(Li).sta);
            Assert.Equal("小李", Play.Text(Mgr + "listClerk/m_Content/cell1/NodeClerk/txtName"));
            Assert.Equal("1", BuffCount("同乡情谊"));

            // Waiter slot 1 already holds 阿福, so 小李 lands in slot 2, and that is the slot
            // GetPosCherk(WAITER, 2) checks.
            Play.Click(Mgr + "listClerk/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnToWaiter");
            Assert.Equal(Li, clerks.GetPosCherk(ClerkPostType.WAITER, 2));
            Assert.Equal(ClerkWorkStatus.ON_WORK, clerks.GetClerkInfo(Li).sta);
            Assert.False(Play.Shown(Mgr + "listClerk/m_Content/cell1"));
            Assert.Equal("2", BuffCount("同乡情谊"));

            // The info dialog lists the members in post order, and the "(2)" of the tier matches
            // the two members counted above.
            Play.Click(Cell(Mgr + "listBuffView/m_Content", "同乡情谊"));
            Assert.Equal("阿福,小李", Play.Text("2dCanvas/UILayer/UITeamBuffInfo(Clone)/txtClerk"));
            Assert.Equal("(2)全体伙计速度+3", Play.Text("2dCanvas/UILayer/UITeamBuffInfo(Clone)/buff1/txtDesc"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TheKitchenAndTheHallMayNotBeLeftEmptyAndFreeClerksSort() => World.Run(persistent =>
        {
            Intro(persistent);
            OpenClerkMgr();
            Play.Click(Mgr + "listChefView/m_Content/cell1");
            // btnFree on the only cook is accepted; the empty kitchen is caught only by the close,
            // which sends the tip and leaves UIClerkMgr open.
            Play.Click(Mgr + "nodeBtn/list/btnFree");
            Play.Click(Mgr + "UIBg/btnClose");
            AssertTip("厨房不可没人");
            Assert.True(Play.Shown(Mgr));

            // 王厨 (speed 8, cook 15) and 小李 (speed 10, cook 5) free; by stars 王厨 (2) leads
            Play.Click(Mgr + "listPurchageView/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnFree");
            Assert.Equal("王厨", Play.Text(Mgr + "listClerk/m_Content/cell1/NodeClerk/txtName"));
            // By 效率, 小李's speed 10 beats 王厨's 8. Choosing a sort also hides nodeSort.
            Play.Click(Mgr + "btnSort");
            Play.Click(Cell(Mgr + "listSortView/m_Content", "效率"));
            Assert.Equal("小李", Play.Text(Mgr + "listClerk/m_Content/cell1/NodeClerk/txtName"));
            Assert.False(Play.Shown(Mgr + "nodeSort"));
            Play.Click(Mgr + "btnSort");
            // By 厨艺, 王厨's cook 15 beats 小李's 5, so 王厨 leads again.
            Play.Click(Cell(Mgr + "listSortView/m_Content", "厨艺"));
            Assert.Equal("王厨", Play.Text(Mgr + "listClerk/m_Content/cell1/NodeClerk/txtName"));

            Play.Click(Mgr + "listClerk/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnToChef");
            // With 王厨 back on the chef post the close succeeds, even though 小李 stays free and the
            // purchase post stays empty.
            Play.Click(Mgr + "UIBg/btnClose");
            Assert.False(Play.Shown(Mgr));
        });

        [Fact]
        public void AClerkIsTrainedPromotedPaidAndRerolled() => World.Run(persistent =>
        {
            Intro(persistent);
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            PlayerCtrl player = PlayerCtrl.GetIntance();
            // Three cards at 80 exp each lift 阿福 to level 4, after which item 701's count must be
            // 0.
            ReadCardsToAfu();
            Assert.Equal(4, clerks.GetClerkInfo(Afu).lv);
            Assert.Equal(0, bag.GetItemCount(701));

            OpenClerkMgr();
            OpenClerk("listWaiterView");
            Assert.Equal("4", Play.Text(Clerk + "PanelLvUp/txtLv"));
            // Coins and item 304 are read right before the promotion, so the asserted costs (100
            // coins and one 304) are exact.
            int coins = player.GetMoney();
            int cakes = bag.GetItemCount(304);
            PromoteAfu();
            // postLv goes from 1, the value the next test asserts before any promotion, to 2,
            // which is shown as 伙计.
            Assert.Equal(2, clerks.GetClerkInfo(Afu).postLv);
            Assert.Equal("伙计", Play.Text(Clerk + "nodeTop/txtPostLv"));
            Assert.Equal(coins - 100, player.GetMoney());
            Assert.Equal(cakes - 1, bag.GetItemCount(304));

            Play.Click(Clerk + "tabBtn/2");
            int salary = clerks.GetClerkSalary(Afu);
            // Two adds and one sub leave the pay one step above where it started. If
            // GetClerkSalary gave 30, it reads 32, then 31, and the header shows "31".
            Play.Click(Clerk + "PanelSalary/btnAdd");
            Play.Click(Clerk + "PanelSalary/btnAdd");
            Assert.Equal(salary + 2, clerks.GetClerkSalary(Afu));
            Play.Click(Clerk + "PanelSalary/btnSub");
            Assert.Equal(salary + 1, clerks.GetClerkSalary(Afu));
            Assert.Equal((salary + 1).ToString(), Play.Text(Clerk + "nodeTop/txtSalary"));

            Play.Click(Clerk + "tabBtn/0");
            int skill = SkillOf(Afu);
            coins = player.GetMoney();
            int spice = bag.GetItemCount(207);
            // btnRefresh opens nodeRefresh. btnSure1 pays coins and item 207, here 200 and one,
            // while btnSure2 (used in the next test) needs a refresh ticket.
            Play.Click(Clerk + "PanelLvUp/nodeSkill/skill1/btnRefresh");
            Play.Click(Clerk + "nodeRefresh/btnSure1");
            WaitReel();
            // The test expects the rerolled skill to differ from the old one.
            Assert.NotEqual(skill, SkillOf(Afu));
            Assert.Equal(coins - 200, player.GetMoney());
            Assert.Equal(spice - 1, bag.GetItemCount(207));
            Assert.Contains("重置成功", Play.Text("2dCanvas/UILayer/UINewClerkFeatures(Clone)/txtNewSkill"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TrainingIsRefusedWhenCoinsOrItemsFallShort() => World.Run(persistent =>
        {
            Intro(persistent);
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            PlayerCtrl player = PlayerCtrl.GetIntance();
            ReadCardsToAfu();
            OpenClerkMgr();
            OpenClerk("listWaiterView");

            // the pay may not fall below its base
            Play.Click(Clerk + "tabBtn/2");
            Play.Click(Clerk + "PanelSalary/btnSub");
            AssertTip("不能低于最低薪水");
            Assert.Equal(0, clerks.GetClerkInfo(Afu).addSalary);

            // a promotion without its coins: the button is grey and does nothing
            int coins = player.GetMoney();
            // UseMoney(coins - 99) leaves exactly 99 coins, one short of the 100 a promotion
            // costs.
            player.UseMoney(coins - 99, false);
            Play.Click(Clerk + "tabBtn/1");
            Assert.False(Play.Find(Clerk + "PanelPostUp/btnPostUp").GetComponent<Button>().interactable);
            // The grey button is tapped anyway to prove it does nothing, not only that it looks
            // disabled.
            Play.Click(Clerk + "PanelPostUp/btnPostUp");
            Assert.Equal(1, clerks.GetClerkInfo(Afu).postLv);
            // Gives back what was taken, so PromoteAfu below can pay.
            player.AddMoney(coins - 99, false);
            Play.Click(Clerk + "tabBtn/0");
            PromoteAfu();

            // a reroll without the spice, without the coins, or without a ticket
            Play.Click(Clerk + "tabBtn/0");
            int skill = SkillOf(Afu);
            // All of item 207 is used up, so the first try fails on materials while coins are
            // still plentiful.
            bag.UseBagItem(207, bag.GetItemCount(207));
            Play.Click(Clerk + "PanelLvUp/nodeSkill/skill1/btnRefresh");
            Play.Click(Clerk + "nodeRefresh/btnSure1");
            AssertTip("材料不足");
            bag.AddBagItem(207, 1, false);
            coins = player.GetMoney();
            // With one 207 back and the coins cut to 199, one short of 200, the same btnSure1 now
            // fails on coins. The 207 is not spent, as the count of 1 shows.
            player.UseMoney(coins - 199, false);
            Play.Click(Clerk + "nodeRefresh/btnSure1");
            AssertTip("铜钱不足");
            Assert.Equal(1, bag.GetItemCount(207));
            // Emptying the tickets makes btnSure2 fail as well. After all three refusals the skill
            // is unchanged and no reel was opened.
            bag.UseBagItem(GameBase.Constant.REFRESH_ITEM_ID, bag.GetItemCount(GameBase.Constant.REFRESH_ITEM_ID));
            Play.Click(Clerk + "nodeRefresh/btnSure2");
            AssertTip("刷新券不足");
            Assert.Equal(skill, SkillOf(Afu));
            Assert.False(Play.Shown("2dCanvas/UILayer/UINewClerkFeatures(Clone)"));
        });

        [Fact]
        public void AFreedClerkIsFired() => World.Run(persistent =>
        {
            Intro(persistent);
            OpenClerkMgr();
            // 小李 must be freed first, because a clerk at work is refused, as a later test shows.
            Play.Click(Mgr + "listPurchageView/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnFree");
            Play.Click(Mgr + "listClerk/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnInfo");
            Assert.Equal("小李", Play.Text(Clerk + "nodeShow/NodeClerk/txtName"));
            Play.Click(Clerk + "nodeShow/btnRight");   // he is the last free clerk: nothing follows
            Assert.Equal("小李", Play.Text(Clerk + "nodeShow/NodeClerk/txtName"));
            Play.Click(Clerk + "btnFire");
            // The confirmation names the clerk in parentheses, so this check pins down who is
            // about to go.
            Assert.Equal("您确定要解雇(小李)吗", Play.Text("2dCanvas/UILayer/UITip(Clone)/txtContent"));
            Play.Click("2dCanvas/UILayer/UITip(Clone)/btnOk");

            // A fired clerk keeps his record in ClerkCtrl, marked FIRE, since GetClerkInfo(Li)
            // still answers.
            Assert.Equal(ClerkWorkStatus.FIRE, ClerkCtrl.GetIntance().GetClerkInfo(Li).sta);
            Assert.False(Play.Shown(Clerk));
            Assert.Contains("已经被解雇", Play.Text("2dCanvas/UILayer/UITipClerk(Clone)/txtTip"));
            Assert.False(Play.Shown(Mgr + "listClerk/m_Content/cell1"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void AFiredClerkTakesHisTeamBuffAlongAndTurnsNoneOn() => World.Run(persistent =>
        {
            Intro(persistent);
            ClerkCtrl clerks = ClerkCtrl.GetIntance();
            // 小李 freed, fired and hired again (as the hero market does): with 阿福 he makes 同乡情谊
            Inn.Free(Li);
            // Each FireClerk is preceded by Inn.Free, so only a clerk off work is fired, which is
            // the same rule the dialog enforces.
            clerks.FireClerk(Li);
            clerks.AddNewClerk(Li);
            Assert.Equal(2001, clerks.GetGameBuff().GetMainTypeBuff(201).buffId);
            Inn.Free(Li);   // hired, he was put on a post
            clerks.FireClerk(Li);
            Assert.Null(clerks.GetGameBuff().GetMainTypeBuff(201));
            Assert.Empty(clerks.GetTeamBuffList());
            // 王厨 fired with 翠花 hired: 厨房双璧, off until now, stays off
            clerks.AddNewClerk(104);
            Inn.Free(102);
            clerks.FireClerk(102);
            // Firing recomputes the buffs without switching on one that was off before.
            Assert.Null(clerks.GetGameBuff().GetMainTypeBuff(202));
            Assert.Empty(clerks.GetTeamBuffList());
        });

        [Fact]
        public void AClerkAtWorkOrOneOfTheLastTwoIsNotFired() => World.Run(persistent =>
        {
            Intro(persistent);
            OpenClerkMgr();
            OpenClerk("listPurchageView");
            // The refusal tip comes only after btnOk, so the at-work check is made on confirming,
            // not on tapping btnFire.
            Play.Click(Clerk + "btnFire");
            Play.Click("2dCanvas/UILayer/UITip(Clone)/btnOk");
            AssertTip("工作状态员工不可解雇!!!");
            Assert.Equal(ClerkWorkStatus.ON_WORK, ClerkCtrl.GetIntance().GetClerkInfo(Li).sta);

            Play.Click("2dCanvas/UIMgr/uiMask");   // a tap beside the dialog closes it
            Play.Click(Mgr + "listPurchageView/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnFree");
            Play.Click(Mgr + "listClerk/m_Content/cell1");
            Play.Click(Mgr + "nodeBtn/list/btnInfo");
            Play.Click(Clerk + "btnFire");
            Play.Click("2dCanvas/UILayer/UITip(Clone)/btnOk");
            Play.Click("2dCanvas/UILayer/UITipClerk(Clone)/btnClose");

            // 王厨 and 阿福 are the last two
            OpenClerk("listChefView");
            // With two clerks left, fireTip shows and btnFire is grey before any tap, unlike the
            // at-work case, which is refused only after confirming.
            Assert.Equal("至少留下两名员工在客栈!!!", Play.Text(Clerk + "fireTip"));
            Assert.False(Play.Find(Clerk + "btnFire").GetComponent<Button>().interactable);
        });

        [Fact]
        public void AClerkIsHiredFromTheHeroMarketAfterAPaidAndAFreeRefresh() => World.Run(persistent =>
        {
            Intro(persistent);
            PlayerCtrl player = PlayerCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            player.AddMoney(2000, false);   // enough for any hero the market may show
            Play.Click(Main + "btnOut");
            Play.Click("2dCanvas/UILayer/UISceneOut(Clone)/btnHeroMarket");
            int coins = player.GetMoney();
            int tickets = bag.GetItemCount(GameBase.Constant.REFRESH_ITEM_ID);
            // The first paid refresh of the day costs 50.
            Assert.Equal("50", Play.Text(Market + "txtRefreshCion"));

            Play.Click(Market + "btnRefreshCion");
            Assert.Equal(coins - 50, player.GetMoney());
            Assert.Equal((coins - 50).ToString(), Play.Text(Market + "txtCion"));
            Play.Click(Market + "btnFree");
            Assert.Equal(tickets - 1, bag.GetItemCount(GameBase.Constant.REFRESH_ITEM_ID));
            Assert.Equal(coins - 50, player.GetMoney());

            string name = Play.Text(Market + "hero1/NodeClerk/txtName");
            // The price is read from hero1's label before buying, then matched with the day's
            // CLERK entry among DailyDataCtrl's other costs.
            int cost = int.Parse(Play.Text(Market + "hero1/nodePrice/txtValue"));
            int count = ClerkCtrl.GetIntance().ClerkCount;
            Play.Click(Market + "hero1");
            Assert.Equal(name, Play.Text("2dCanvas/UILayer/UIClerkInfo(Clone)/nodeShow/NodeClerk/txtName"));
            Play.Click("2dCanvas/UILayer/UIClerkInfo(Clone)/btnBuy");

            Assert.Equal(count + 1, ClerkCtrl.GetIntance().ClerkCount);
            Assert.Equal(cost, DailyDataCtrl.GetIntance().GetToDayData().otherCost.Find(d => d.id == (int)DailyOtherType.CLERK).cost);
            Assert.True(player.GetMoney() < coins - 50);
            Assert.False(Play.Shown("2dCanvas/UILayer/UIClerkInfo(Clone)"));
            // hero1 stays in the market marked with txtHave; the next test relies on this when a
            // second hire is refused.
            Assert.True(Play.Shown(Market + "hero1/txtHave"));
            const string popup = "2dCanvas/UITipLayer/tipNode1/NewClerkNode";
            Play.Until(() => Play.Find(popup) != null);   // UITipLayer shows its popups on the wall clock
            Assert.Equal(name, Play.Text(popup + "/txtName"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void TheHeroMarketRefusesShortPaymentAndOwnedHeroesAndResetsItsCostsAtDawn() => World.Run(persistent =>
        {
            Intro(persistent);
            PlayerCtrl player = PlayerCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            Play.Click(Main + "btnOut");
            Play.Click("2dCanvas/UILayer/UISceneOut(Clone)/btnHeroMarket");

            // the fourth paid refresh of a day costs 100
            for (int i = 0; i < 3; i++)
                Play.Click(Market + "btnRefreshCion");
            Assert.Equal("100", Play.Text(Market + "txtRefreshCion"));

            int coins = player.GetMoney();
            // 99 coins is one short of the 100 that the next paid refresh now costs.
            player.UseMoney(coins - 99, false);
            Play.Click(Market + "btnRefreshCion");
            AssertTip("铜钱不足");
            // The refused refresh spent nothing, so the money is still 99.
            Assert.Equal(99, player.GetMoney());
            bag.UseBagItem(GameBase.Constant.REFRESH_ITEM_ID, bag.GetItemCount(GameBase.Constant.REFRESH_ITEM_ID));
            Play.Click(Market + "btnFree");
            AssertTip("刷新券不足");

            int count = ClerkCtrl.GetIntance().ClerkCount;
            Play.Click(Market + "hero1");
            Play.Click("2dCanvas/UILayer/UIClerkInfo(Clone)/btnBuy");
            // With 99 coins hero1 cannot be bought, so UIClerkInfo stays open and the clerk count
            // is unchanged.
            Assert.True(Play.Shown("2dCanvas/UILayer/UIClerkInfo(Clone)"));
            Assert.Equal(count, ClerkCtrl.GetIntance().ClerkCount);

            player.AddMoney(2000, false);
            // After 2000 more coins the purchase goes through on the dialog that is still open. A
            // second tap on hero1 then gives the owned tip and does not open UIClerkInfo.
            Play.Click("2dCanvas/UILayer/UIClerkInfo(Clone)/btnBuy");
            Play.Click(Market + "hero1");
            AssertTip("已招揽，不可再次招募");
            Assert.False(Play.Shown("2dCanvas/UILayer/UIClerkInfo(Clone)"));

            // at 6:00 (MapMain's hour check) the market draws anew and the paid refreshes cost 50 again
            Play.Click(Market + "UIBg/btnClose");
            // before is taken on TimeMgr's clock and one Play.Wait moves past it. Each hero from
            // GetHeroList(before) must then have a GetHeroTime later than before, which shows the
            // list was drawn anew.
            double before = GameMap.TimeMgr.GetIntance().NowMilliseconds();
            Play.Wait(1);
            // DayRefresh is called directly with the current time, so the test does not wait for
            // 6:00.
            HeroMarketCtrl.GetIntance().DayRefresh(GameMap.TimeMgr.GetIntance().NowMilliseconds());
            foreach (int hero in HeroMarketCtrl.GetIntance().GetHeroList(before))
                Assert.True(HeroMarketCtrl.GetIntance().GetHeroTime(hero) > before);
            Play.Click(Main + "btnOut");
            Play.Click("2dCanvas/UILayer/UISceneOut(Clone)/btnHeroMarket");
            // Reopening the market shows the paid refresh back at 50.
            Assert.Equal("50", Play.Text(Market + "txtRefreshCion"));
        });
    }
}
