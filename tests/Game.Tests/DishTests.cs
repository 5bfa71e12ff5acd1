/*
 * Drives the dish screens through simulated taps on scene paths and checks the controllers behind
 * them: today's signature menu, cooking with ingredients, feature rerolls, research and the chef's
 * place. Each test runs in its own world given a persistent folder, and Play.Intro must come
 * first, since the controllers read afterwards are the ones the intro set up. The path constants
 * are joined with child names to reach widgets. OpenFoodMgr, Talk and RunUntil move the game along
 * between steps. The tests read controller state directly and compare it with what the screen
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Control;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>Dishes: today's menu, cooking and features, research, the chef's place.</summary>
    public class DishTests
    {
        /// <summary>
        /// Dialogs are opened as clones of their prefabs, so every dialog path ends in "(Clone)"
        /// under this layer.
        /// </summary>
        const string UI = "2dCanvas/UILayer/";
        const string Mgr = UI + "UIFoodMgr(Clone)/";
        const string Food = UI + "UIFood(Clone)/";

        /// <summary>MainLayer master → UIMaster → UIFoodMgr.</summary>
        static void OpenFoodMgr()
        {
            // Talk runs after the menu opens because a guide talk may cover the manager, and taps
            // on Mgr paths would then reach the wrong widget.
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnMaster");
            Play.Click(UI + "UIMaster(Clone)/btnMenu");
            Talk();
        }

        /// <summary>Taps a guide talk (UITaskTalk) through; it may open a few frames late.</summary>
        static void Talk()
        {
            // The wait comes first because the talk can appear a few frames after the tap that
            // caused it. The loop stops after 50 taps so a talk that never closes cannot hang the
            // test; the assertions that follow then fail instead.
            Play.Wait(0.5f);
            for (int i = 0; i < 50 && Play.Shown(UI + "UITaskTalk(Clone)/btnShow"); i++)
            {
                Play.Click(UI + "UITaskTalk(Clone)/btnShow");
                Play.Wait(0.3f);
            }
        }

        /// <summary>
        /// Reports whether any direct child of UILayer is active. Only the dialogs themselves are
        /// looked at, not their children, and an inactive dialog counts as closed.
        /// </summary>
        static bool Dialogs()
        {
            foreach (UnityEngine.Transform dlg in Play.Find("2dCanvas/UILayer").transform)
                if (dlg.gameObject.activeSelf)
                    return true;
            return false;
        }

        /// <summary>
        /// Lets the clock run until done() or the game seconds pass: the daily report is confirmed
        /// (its autosave runs), the day opened at 6:00, talks tapped through, other dialogs closed.
        /// </summary>
        static void RunUntil(Func<bool> done, float seconds)
        {
            // done() is asked before each step, so what is waited for is not closed on the way
            for (float t = 0; t < seconds && !done(); t += 5)
            {
                // The daily report comes first. The 1.5 seconds of real time let its save finish
                // before the next day's dialog is tapped.
                if (Play.Shown(UI + "UIDailyData(Clone)/btnSure2"))
                {
                    Play.Click(UI + "UIDailyData(Clone)/btnSure2");
                    Play.Real(1.5f);
                }
                // Each later step asks done() again, so a dialog that appears in the same pass and
                // is the one waited for is not closed or tapped away.
                if (!done() && Play.Shown(UI + "UIDayOpen(Clone)/btnStart"))
                    Play.Click(UI + "UIDayOpen(Clone)/btnStart");   // open for the day
                if (!done())
                    Talk();
                if (!done() && Dialogs())
                    Play.CloseDialogs();
                if (!done())
                    Play.Wait(5);
            }
            // Each pass waits 5 game seconds, so 600 seconds allows up to 120 passes. If done() is
            // still false when they run out, the test fails here.
            Assert.True(done());
        }

        /// <summary>The list cell showing a dish's name.</summary>
        static string Cell(string list, string name)
        {
            // Cells are numbered from 1 with no gaps, so the scan stops at the first missing
            // index. The first cell whose name matches wins, and a list without the dish throws
            // rather than returning a path that cannot be found.
            for (int i = 1; Play.Find(list + "/m_Content/cell" + i) != null; i++)
                if (Play.Text(list + "/m_Content/cell" + i + "/NodeFood/txtName") == name)
                    return list + "/m_Content/cell" + i;
            throw new InvalidOperationException("no " + name + " in " + list);
        }

        /// <summary>
        /// Play.Tipped matches the tip as its text widget shows it, so the widget name is put in
        /// front of the expected text.
        /// </summary>
        static bool Tip(string text) => Play.Tipped("txtTip: " + text);

        [Fact]
        public void SetAndRemoveTodaysDishesUpToTheLevelsLimit() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            // After the intro dish 3 is already set, and the player's level allows two signature
            // dishes.
            Assert.True(menu.IsMain(3));                     // the guide's first signature dish: 红烧肉
            Assert.Equal(2, PlayerCtrl.GetIntance().GetMainNum());
            OpenFoodMgr();

            // A tap on a dish that is not set puts it in the first free slot, so 阳春面 (dish 1)
            // lands in slot 2.
            Play.Click(Cell(Mgr + "listFood", "阳春面"));
            Assert.True(menu.IsMain(1));
            // The expected name keeps its trailing space because the slot's label is compared
            // exactly.
            Assert.Equal("阳春面 ", Play.Text(Mgr + "listMainView/m_Content/cell2/mainMenu/txtName"));

            // both slots of level 1 are taken: a third dish opens its page instead
            Play.Click(Cell(Mgr + "listFood", "白米饭"));
            Assert.False(menu.IsMain(2));
            Assert.Equal(2, menu.GetMainCount());
            Assert.Equal("白米饭", Play.Text(Food + "NodeFood/txtName"));
            Play.Click(Food + "UIBg/btnClose");

            // Pressing slot 1's button takes dish 3 off, which frees a slot, and the next tap puts
            // 白米饭 (dish 2) into slot 1.
            Play.Click(Mgr + "listMainView/m_Content/cell1/mainMenu/btnMain");
            Assert.False(menu.IsMain(3));
            Play.Click(Cell(Mgr + "listFood", "白米饭"));
            Assert.Equal(2, menu.GetMainMenuId(1));

            // sort by price, highest first
            Play.Click(Mgr + "menuBg/btnSort");
            // The second entry of the sort list is the price sort. Its label then replaces the
            // sort button's text.
            Play.Click(Mgr + "listSortView/m_Content/cell2");
            Assert.Equal("售价", Play.Text(Mgr + "menuBg/btnSort/Text"));
            var prices = new List<int>();
            // The prices are read in list order over MenuCount cells. Sorting a copy with b - a
            // gives descending order, and the two lists are equal only if the screen was already
            // highest first; for example [60, 10, 10] stays as it is.
            for (int i = 1; i <= menu.MenuCount; i++)
                prices.Add(int.Parse(Play.Text(Mgr + "listFood/m_Content/cell" + i + "/NodeFood/txtPrice")));
            var sorted = new List<int>(prices);
            sorted.Sort((a, b) => b - a);
            Assert.Equal(sorted, prices);

            // Closing takes a moment, so the test waits a second before checking that the manager
            // is gone and that both slots kept their dishes.
            Play.Click(Mgr + "UIBg/btnClose");
            Play.Wait(1);
            Assert.Null(Play.Find(Mgr));
            Assert.Equal(new List<int> { 2, 1 }, new List<int> { menu.GetMainMenuId(1), menu.GetMainMenuId(2) });
        });

        [Fact]
        public void APressOnASignatureSlotTakesOnlyItsOwnDish() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            OpenFoodMgr();
            // slot 1 is redrawn with 红烧肉, then 阳春面, while 红烧肉 moves to slot 2
            Play.Click(Mgr + "listMainView/m_Content/cell1/mainMenu/btnMain");
            Play.Click(Cell(Mgr + "listFood", "阳春面"));
            Play.Click(Cell(Mgr + "listFood", "红烧肉"));
            Assert.Equal(new List<int> { 1, 3 }, new List<int> { menu.GetMainMenuId(1), menu.GetMainMenuId(2) });
            // Slot 1 has been redrawn twice by now. The press must remove the dish it shows now
            // (1), not dish 3, which it held when first drawn.
            Play.Click(Mgr + "listMainView/m_Content/cell1/mainMenu/btnMain");
            Assert.False(menu.IsMain(1));
            Assert.True(menu.IsMain(3));
        });

        [Fact]
        public void TheMenuStaysOpenWithoutASignatureDishAndLockedSlotsRefuse() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            OpenFoodMgr();
            // At level 1 the third slot is locked. A tap only shows the tip, and the slot's label
            // names the level that unlocks it.
            Play.Click(Mgr + "listMainView/m_Content/cell3");
            Assert.True(Tip("未解锁"));
            Assert.Equal("客栈2级解锁", Play.Text(Mgr + "listMainView/m_Content/cell3/imgOff/Text"));

            // With the only signature dish removed, the close button keeps the manager open and
            // tips the player instead.
            Play.Click(Mgr + "listMainView/m_Content/cell1/mainMenu/btnMain");
            Assert.Equal(0, MenuCtrl.GetIntance().GetMainCount());
            Play.Click(Mgr + "UIBg/btnClose");
            Play.Wait(1);
            Assert.True(Play.Shown(Mgr + "listFood"));
            Assert.True(Tip("未设置招牌菜"));
        });

        [Fact]
        public void CookWithIngredientsThenRerollAFeature() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            OpenFoodMgr();

            // 红烧肉 from its signature slot: one spice (+30 exp) passes level 1 (20 exp)
            Play.Click(Mgr + "listMainView/m_Content/cell1");
            Assert.Equal("秘制香料", Play.Text(Food + "listItemView/content/cell1/txtName"));
            Play.Click(Food + "listItemView/content/cell1");
            Play.Wait(1);
            Assert.Equal(2, menu.GetMenuInfo(3).lv);
            // The numbers trace as 0 + 30 = 30 exp. Level 1 needs 20, so the dish reaches level 2
            // with 30 - 20 = 10 left.
            Assert.Equal(10, menu.GetMenuInfo(3).exp);
            Assert.Equal(65, menu.GetMenuInfo(3).price);      // 60 + 5 a level for a 2-star dish
            Assert.Equal("等级：2", Play.Text(Food + "nodeLv/txtLv"));
            // One spice is left of the two the intro gave. The next dish uses it up.
            Assert.Equal(1, bag.GetItemCount(207));
            Play.Click(Food + "UIBg/btnClose");

            // 白米饭: a click sets it in the free slot, and the slot opens its page with the feeding tab
            Play.Click(Cell(Mgr + "listFood", "白米饭"));
            Play.Click(Mgr + "listMainView/m_Content/cell2");
            Play.Click(Food + "listItemView/content/cell1");
            Play.Wait(1);
            Assert.Equal(2, menu.GetMenuInfo(2).lv);
            Assert.Equal(12, menu.GetMenuInfo(2).price);      // 10 + 2 a level for a 1-star dish
            Assert.Equal(0, bag.GetItemCount(207));

            // reroll its first feature: its fit_high ingredient (大米) and 10 times its price
            int feature = menu.GetMenuInfo(2).featuresList[0].id;
            int money = PlayerCtrl.GetIntance().GetMoney();
            int rice = bag.GetItemCount(201);
            Play.Click(Food + "nodeLv/nodeFeatures/feature1/btnRefresh");
            // The reroll price is 10 times the dish's new price of 12, so 120.
            Assert.Equal("120", Play.Text(Food + "nodeRefresh/txtPrice"));
            Play.Click(Food + "nodeRefresh/btnSure");
            // A confirmed reroll must change the feature and spend the money and one item 201
            // together.
            Assert.NotEqual(feature, menu.GetMenuInfo(2).featuresList[0].id);
            Assert.Equal(money - 120, PlayerCtrl.GetIntance().GetMoney());
            Assert.Equal(rice - 1, bag.GetItemCount(201));
            Play.Wait(1);
            Assert.True(Play.Shown(UI + "UINewFeatures(Clone)"));
            // Waits up to 40 × 0.5 = 20 game seconds for the new-features dialog to show its close
            // button.
            for (int i = 0; i < 40 && !Play.Shown(UI + "UINewFeatures(Clone)/btnClose"); i++)
                Play.Wait(0.5f);
            Play.Click(UI + "UINewFeatures(Clone)/btnClose");
            Play.Wait(1);
            // The feature's name is read from the config data by its new id. The page must show
            // that name after the dialog closes.
            string name = (string)GameMgr.GameDataConfig.getConfigData("data_menu_features", menu.GetMenuInfo(2).featuresList[0].id)["name"];
            Assert.Equal(name, Play.Text(Food + "nodeLv/nodeFeatures/feature1/txtName"));
            // Play.Errors gathers the errors logged during the run, so an empty list means none
            // came up on the way.
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void CookingStopsWithoutItemsOrAtTheTopLevelAndRerollNeedsMaterials() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            BagCtrl bag = BagCtrl.GetIntance();
            OpenFoodMgr();
            // Three taps on the spice cell trace as: 30 exp gives level 2 with 10 left, another 30
            // gives 40, which is exactly level 2's need, so level 3 with 0. The third tap finds no
            // spice.
            Play.Click(Mgr + "listMainView/m_Content/cell1");
            Play.Click(Food + "listItemView/content/cell1");
            Play.Click(Food + "listItemView/content/cell1");
            Play.Click(Food + "listItemView/content/cell1");   // none left: nothing happens
            Assert.Equal(0, bag.GetItemCount(207));
            Assert.Equal(3, menu.GetMenuInfo(3).lv);
            Assert.Equal(0, menu.GetMenuInfo(3).exp);

            // at the top level the spice is kept
            bag.AddBagItem(207, 1);
            // The level is set straight on the controller, and UseItem is called directly with the
            // arguments as they stand, so the top-level rule is tested without the page.
            menu.GetMenuInfo(3).lv = menu.GetMaxLv(3);
            menu.UseItem(3, 207, 1, 0, 0);
            Assert.Equal(1, bag.GetItemCount(207));

            // 红烧肉 needs two 猪肉 and 酱油 to reroll
            bag.UseBagItem(203, bag.GetItemCount(203) - 1);
            int feature = menu.GetMenuInfo(3).featuresList[0].id;
            Play.Click(Food + "nodeLv/nodeFeatures/feature1/btnRefresh");
            Play.Click(Food + "nodeRefresh/btnSure");
            Assert.True(Tip("材料不足"));
            // A refused reroll must change nothing: the feature stays and no item 203 is spent.
            Assert.Equal(feature, menu.GetMenuInfo(3).featuresList[0].id);
            Assert.Equal(1, bag.GetItemCount(203));
        });

        [Fact]
        public void ResearchADishToANewRecipe() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            // Dish 5 is a known recipe but has no dish info yet, because it is not on sale.
            Assert.NotNull(menu.GetRecipeMenu(5));               // 青菜汤: a recipe, not yet on sale
            Assert.Null(menu.GetMenuInfo(5));
            // The count is taken before research so the cost of one item 206 can be checked.
            int greens = BagCtrl.GetIntance().GetItemCount(206);
            OpenFoodMgr();
            Play.Click(Mgr + "btnResearch");
            Talk();
            string cell = Cell(UI + "UIFoodResearch(Clone)/listMenuView", "青菜汤");
            Play.Click(cell + "/rightBg/btnResearch");
            Talk();
            const string info = UI + "UIFoodResearchInfo(Clone)/";
            Play.Click(info + "panelChef/btnChef");
            Assert.Equal("请选择负责本次研发的厨师！", Play.Text(UI + "UIClerkChooseList(Clone)/tip1"));
            Play.Click(UI + "UIClerkChooseList(Clone)/clerkListView/m_Content/cell1");
            // With the first chef in the list, the success rate shown is full.
            Assert.Equal("100%", Play.Text(info + "testRate"));
            Play.Click(info + "btnResearch");
            // The second tap goes through HostInput straight to the button. Only one item 206 may
            // be taken, so the check below proves the double tap did not start two researches.
            HostInput.Click(Play.Find(info + "btnResearch"));   // a second tap before the dialog closes
            Assert.Equal(5, menu.ResearchMenuData().id);
            Assert.Equal(greens - 1, BagCtrl.GetIntance().GetItemCount(206));
            Assert.NotNull(Play.Find("2dCanvas/UITipLayer/CookAni"));

            // the work goes on at night, from the day after the daily report
            RunUntil(() => Play.Find(UI + "UITipResearch(Clone)") != null, 600);
            Assert.NotNull(menu.GetMenuInfo(5));
            Play.Wait(2);
            Assert.Equal("青菜汤", Play.Text(UI + "UITipResearch(Clone)/sucess/info/NodeFood/txtName"));
            Play.Click(UI + "UITipResearch(Clone)/btnSure");
            Talk();
            // Confirming the result clears the running research, and the list then marks the dish
            // as done.
            Assert.Null(menu.ResearchMenuData());
            Assert.Equal("研发成功", Play.Text(Cell(UI + "UIFoodResearch(Clone)/listMenuView", "青菜汤") + "/rightBg/txt"));
        });

        [Fact]
        public void ResearchNeedsAChefAndRunsOneDishAtATime() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            OpenFoodMgr();
            Play.Click(Mgr + "btnResearch");
            Talk();
            const string list = UI + "UIFoodResearch(Clone)/listMenuView";
            // A dish whose recipe is unknown shows this hint instead of a research button.
            Assert.Equal("研究或名厨指点", Play.Text(Cell(list, "八宝鸭") + "/rightBg/txt"));   // recipe not known
            Play.Click(Cell(list, "青菜汤") + "/rightBg/btnResearch");
            Talk();
            // Pressing research without a chef only tips and starts nothing.
            Play.Click(UI + "UIFoodResearchInfo(Clone)/btnResearch");
            Assert.True(Tip("请先选择负责研发的厨师"));
            Assert.Null(MenuCtrl.GetIntance().ResearchMenuData());

            Play.Click(UI + "UIFoodResearchInfo(Clone)/panelChef/btnChef");
            Play.Click(UI + "UIClerkChooseList(Clone)/clerkListView/m_Content/cell1");
            Play.Click(UI + "UIFoodResearchInfo(Clone)/btnResearch");
            Talk();
            Play.Wait(1);
            Assert.Equal("正在研发", Play.Text(Cell(list, "青菜汤") + "/rightBg/txt"));
            // While dish 5 is being researched, a second dish is refused and the running one
            // stays.
            Play.Click(Cell(list, "桂花酒") + "/rightBg/btnResearch");
            Assert.True(Tip("当前已有菜品正在研发"));
            Assert.Equal(5, MenuCtrl.GetIntance().ResearchMenuData().id);

            // the page of a dish not owned yet tells nothing of its features
            Play.Click(Cell(list, "八宝鸭"));
            Play.Click(Food + "features1");
            Assert.Empty(Play.Errors);
        });

        /// <summary>Plays the ingredient game: the menu's ingredients, in order, twice.</summary>
        static void PlayGame1()
        {
            const string game = UI + "UIChefPlaceGame1(Clone)/";
            Play.Click(game + "btnStart");
            // The countdown runs on the wall clock, so Play.Until waits on real time rather than
            // game seconds.
            Play.Until(() => !Play.Shown(game + "nodeStart"));  // the 3-2-1 countdown runs on the wall clock
            Talk();
            var dlg = Play.Find(game).GetComponent<GameUI.UIChefPlaceGame1>();
            // what the player sees as icons: the grid and the menu's ingredients
            var grid = typeof(GameUI.UIChefPlaceGame1).GetField("itemList", BindingFlags.NonPublic | BindingFlags.Instance);
            var wanted = typeof(GameUI.UIChefPlaceGame1).GetField("foodItemList", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int round = 0; round < 2; round++)
            {
                // The grid is read again each round because it may be refilled between rounds. The
                // wanted list is copied before tapping so changes made by the taps do not break
                // the loop.
                var items = (List<int>)grid.GetValue(dlg);
                foreach (int[] item in ((List<int[]>)wanted.GetValue(dlg)).ToArray())
                    Play.Click(game + "itemListView/m_Content/cell" + (items.IndexOf(item[0]) + 1));
            }
            // The result panel shows after a short delay. Only after it do the success image and
            // the continue button exist.
            Play.Wait(1.5f);
            Assert.True(Play.Shown(game + "nodeResult/imgSucess"));
            Play.Click(game + "btnGo");
        }

        [Fact]
        public void LearnADishAtTheChefsPlaceThenItWaitsForItsCooldown() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            MenuCtrl menu = MenuCtrl.GetIntance();
            const string outside = UI + "UISceneOut(Clone)/";
            const string place = UI + "UIChefPlace(Clone)/";
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnOut");
            Play.Click(outside + "btnChefPlace");
            Talk();
            Assert.Equal("汤大厨", Play.Text(place + "nodeChef/txtMasterName"));
            // Dish 7 has no recipe before the game, so the check after the reward proves it was
            // taught.
            Assert.Null(menu.GetRecipeMenu(7));
            Play.Click(place + "btnStart");
            Assert.Equal("不错，教你一道。", Play.Text(place + "nodeTalk/nodeContent/txtChat"));
            Play.Click(place + "btnNext");
            PlayGame1();

            // the master teaches the dish of his the player lacks: 八宝鸭
            const string end = UI + "UIChefPlaceGameEnd(Clone)/menuListView/m_Content/cell1/";
            Assert.Equal("八宝鸭", Play.Text(end + "txtName"));
            Play.Click(end + "rightBg/btnResearch");
            Assert.NotNull(menu.GetRecipeMenu(7));
            // Play.Tipped matches the tip as a dump of its node tree, so the name is written with
            // the newline and indentation of that dump.
            Assert.True(Play.Tipped("NewMenuNode\n        txtName: 八宝鸭"));

            // closed for a day
            Talk();
            Play.CloseDialogs();
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnOut");
            // After a game the chef's place shows its cooldown icon, and a tap only tips, with no
            // dialog opened.
            Assert.True(Play.Shown(outside + "btnChefPlace/imgCool"));
            Play.Click(outside + "btnChefPlace");
            Assert.True(Tip("功能冷却中"));
            Assert.Null(Play.Find(place));
            // The open time is read while cooling down. The clock is then run until the game
            // time's dTick reaches it.
            double open = FuncCtrl.GetIntance().GetFuncOpenTime(FuncType.CHEF_PLACE);
            Play.Click("2dCanvas/UIMgr/uiMask");                // a tap beside the panel closes it
            RunUntil(() => GameMap.TimeMgr.GetIntance().GetGameTime().dTick >= open, 600);
            Play.CloseDialogs();
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnOut");
            // Once the open time has passed, the icon is gone and the place opens again.
            Assert.False(Play.Shown(outside + "btnChefPlace/imgCool"));
            Play.Click(outside + "btnChefPlace");
            Assert.NotNull(Play.Find(place));
        });

        [Fact]
        public void TheChefsPlaceAsksForCookingSkill() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            const string place = UI + "UIChefPlace(Clone)/";
            Play.Click("2dCanvas/ViewLayer/UIMainLayer(Clone)/btnOut");
            Play.Click(UI + "UISceneOut(Clone)/btnChefPlace");
            Talk();
            Play.Click(place + "nodeChefList/Cell2");
            Assert.Equal("白师傅", Play.Text(place + "nodeChef/txtMasterName"));
            // The current chefs' score is below the 30 this master asks for, so the start is
            // refused.
            Assert.True(ClerkCtrl.GetIntance().GetCookerScore() < 30);
            Play.Click(place + "btnStart");
            Assert.True(Tip("你还不够资格进行挑战，请努力提升厨师的厨艺吧！"));
            Assert.False(Play.Shown(place + "nodeTalk"));
            // A refused start sets no open time, so the place does not go into cooldown.
            Assert.Equal(0d, FuncCtrl.GetIntance().GetFuncOpenTime(FuncType.CHEF_PLACE));
        });
    }
}
