/*
 * Tests the handbook, settings and help, the gold shop and its ad rewards, the test panel, Lua
 * behaviours and the hot update, again by tapping scene paths and reading controllers. The update
 * tests start a local UpdateServer serving a folder built by NewerFiles and add UpdateScene before
 * the game starts. WaitForUpdate then blocks until the update has written its version file. Tests
 * that run World.Run twice on one persistent folder act as two launches of the game. The second
 * launch sees what the first one saved or downloaded.
 */
using System;
using System.IO;
using System.Reflection;
using Control;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The handbook, settings and help, gold for ads, the test panel, Lua behaviours and the hot update.
    /// </summary>
    public class ExtrasTests
    {
        const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";
        const string Dlg = "2dCanvas/UILayer/";
        /// <summary>
        /// A tap on this mask, beside the open panel, closes the top dialog.
        /// </summary>
        const string Mask = "2dCanvas/UIMgr/uiMask";

        /// <summary>The path of the first cell of a list whose text at label reads text.</summary>
        static string Cell(string list, string label, string text)
        {
            // Same scan as in the dish tests, but the label path below the cell is chosen by the
            // caller, so lists of clerks, items and dishes all fit.
            for (int i = 1; Play.Find(list + "/m_Content/cell" + i) != null; i++)
                if (Play.Text(list + "/m_Content/cell" + i + "/" + label) == text)
                    return list + "/m_Content/cell" + i;
            throw new InvalidOperationException("no cell " + text + " in " + list);
        }

        /// <summary>
        /// The scene the update tests add before starting: it carries the update check and
        /// MainController.
        /// </summary>
        static readonly string UpdateScene = Path.Combine(Host.Scene.Root, "host", "UpdateScene.prefab");

        /// <summary>
        /// A folder of newer files as the update server offers them (version 1.1): the layout bundle
        /// with the intro talk's prefab carrying a LuaBehaviour, and the README's example script.
        /// </summary>
        static string NewerFiles()
        {
            // Starts from a copy of every shipped layout file so the served bundle is complete.
            // Only UIStartTalk.prefab is then overwritten with a prefab whose child "lua" has a
            // LuaBehaviour running script "main".
            string newer = World.NewFolder();
            string layout = Directory.CreateDirectory(Path.Combine(newer, "assetbundle", "layout.ui")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(Host.Scene.Root, "Assets/StreamingAssets/assetbundle/layout.ui")))
                File.Copy(file, Path.Combine(layout, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(layout, "UIStartTalk.prefab"),
                "{\"name\":\"UIStartTalk\",\"components\":[{\"type\":\"GameUI.UIStartTalk\"},{\"type\":\"UnityEngine.RectTransform\"}],\"children\":[\n" +
                " {\"name\":\"lua\",\"components\":[{\"type\":\"GameMgr.LuaBehaviour\",\"fields\":{\"scriptName\":\"main\"}}]}]}\n");
            string readme = File.ReadAllText(Path.Combine(Host.Scene.Root, "README.md"));
            // Takes the first fenced Lua block of the README. It starts after the 7 characters of
            // "```lua\n" and ends at the next fence.
            int start = readme.IndexOf("```lua\n") + 7;
            Directory.CreateDirectory(Path.Combine(newer, "assetbundle", "lua"));
            File.WriteAllText(Path.Combine(newer, "assetbundle", "lua", "main.lua.txt"), readme.Substring(start, readme.IndexOf("```", start) - start));
            // Version 1.1 is the one the update check must find newer and download.
            File.WriteAllText(Path.Combine(newer, "version.txt"), "version:1.1\nresVersion:1\n");
            return newer;
        }

        /// <summary>Lets frames and real time run until the hot update has written its version file.</summary>
        static void WaitForUpdate(string persistent)
        {
            // The version file is written at the end of the update, so its presence marks the end.
            // The short wait after it lets the check finish its own steps.
            Play.Until(() => File.Exists(Path.Combine(persistent, "resources", "version.txt")));
            Play.Wait(0.1f);
        }

        [Fact]
        public void BrowsesTheHandbookAndOpensItsEntries() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            // a clerk hired at the hero market (one the coins cover, refreshing the offers if none) has a record book
            Play.Click(Main + "btnOut");
            Play.Click(Dlg + "UISceneOut(Clone)/btnHeroMarket");
            const string market = Dlg + "UIHeroMarket(Clone)/";
            string hero = null;
            // Up to three passes over the offers. Within a pass the last slot the money covers
            // wins. A pass with none affordable taps the free refresh.
            for (int refresh = 0; refresh < 3 && hero == null; refresh++)
            {
                foreach (string slot in new[] { "hero1", "hero2", "hero3" })
                    if (int.Parse(Play.Text(market + slot + "/nodePrice/txtValue")) <= PlayerCtrl.GetIntance().GetMoney())
                        hero = market + slot;
                if (hero == null)
                    Play.Click(market + "btnFree");
            }
            // The name is read before hiring because the slot may change once the clerk is bought.
            string hired = Play.Text(hero + "/NodeClerk/txtName");
            Play.Click(hero);
            Play.Click(Dlg + "UIClerkInfo(Clone)/btnBuy");
            Play.CloseDialogs();

            Play.Click(Main + "btnMaster");
            Play.Click(Dlg + "UIMaster(Clone)/btnHandbook");
            const string book = Dlg + "UIHandbook(Clone)/";
            Play.Click(Cell(book + "listClerkView", "NodeClerk/txtName", hired));
            Assert.Equal(hired, Play.Text(Dlg + "UIHandbookInfo(Clone)/nodeShow/NodeClerk/txtName"));
            // A newly hired clerk's record starts with the line telling it joined the inn.
            Assert.Equal(hired + "加入客栈", Play.Text(Dlg + "UIHandbookInfo(Clone)/listClerkInfoView/m_Content/cell1/txtInfo"));
            Play.Click(Mask);
            // so has each of the inn's first clerks
            Play.Click(Cell(book + "listClerkView", "NodeClerk/txtName", "王厨"));
            Assert.Equal("王厨", Play.Text(Dlg + "UIHandbookInfo(Clone)/nodeShow/NodeClerk/txtName"));
            Play.Click(Mask);

            Play.Click(book + "TabBtn/1");
            string dish = Play.Text(book + "listMenuView/m_Content/cell1/NodeFood/txtName");
            Play.Click(book + "listMenuView/m_Content/cell1");
            Assert.True(Play.Shown(Dlg + "UIFood(Clone)"));
            // The whole screen is dumped, and only the part from the UIFood dialog on is searched,
            // so the name must appear in the dish page, not in the list behind it.
            Assert.Contains(dish, Play.Screen().Substring(Play.Screen().IndexOf("UIFood(Clone)")));
            Play.Click(Mask);

            Play.Click(book + "TabBtn/2");
            Assert.Equal("玉佩", Play.Text(book + "listCollectionView/m_Content/cell1/txtName"));

            // The guest tab opens the guest's own info dialog, which must show the same name as
            // the list cell.
            Play.Click(book + "TabBtn/3");
            string guest = Play.Text(book + "listCustomerView/m_Content/cell1/nodeShow/txtName");
            Play.Click(book + "listCustomerView/m_Content/cell1");
            Assert.Equal(guest, Play.Text(Dlg + "UIHandCustomer(Clone)/nodeShow/nodeShow/txtName"));
            Play.Wait(1);
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void LockedHandbookEntriesOnlyTellHowToGetThem() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            Play.Click(Main + "btnMaster");
            Play.Click(Dlg + "UIMaster(Clone)/btnHandbook");
            const string book = Dlg + "UIHandbook(Clone)/";
            // The first clerk with isLock 0 is found in the show list, and its index + 1 is its
            // cell, so index 2 means cell3.
            int locked = ClerkCtrl.GetIntance().GetClerkShowList().FindIndex(c => c.isLock == 0) + 1;
            Play.Click(book + "listClerkView/m_Content/cell" + locked);
            Assert.Equal("未获得", Play.Text(book + "imgDesc/txtDesc"));
            Play.Click(book + "imgDesc/btnDesc");
            Assert.False(Play.Shown(book + "imgDesc"));

            Play.Click(book + "TabBtn/2");
            Play.Click(book + "listCollectionView/m_Content/cell1");
            // A locked collection item only explains how to get it and opens neither info dialog.
            Assert.StartsWith("完成祈愿：", Play.Text(book + "imgDesc/txtDesc"));
            Assert.False(Play.Shown(Dlg + "UIHandbookInfo(Clone)"));
            Assert.False(Play.Shown(Dlg + "UICollection(Clone)"));
        });

        [Fact]
        public void MusicSoundAndVolumeSurviveASaveAndLoad()
        {
            // Both runs share this folder, so the second launch loads the save written by the
            // first.
            string persistent = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                Play.Click(Main + "btnSystem");
                const string sys = Dlg + "UISystem(Clone)/";
                Play.Click(sys + "PanelSet/togMusic/btnOn");
                Play.Click(sys + "PanelSet/togSound/btnOn");
                // Volume is entered as text in the slider's field and must come back as 0.8 within
                // 3 decimals.
                Play.Type(sys + "PanelSet/proSound", "0.8");
                Assert.True(Play.Shown(sys + "PanelSet/togMusic/btnOff"));
                Play.Click(sys + "btnSave");
                Play.Click(Dlg + "UISaveRecord(Clone)/listRecord/m_Content/cell1");
                Play.Click(Dlg + "UISaveRecord(Clone)/PanelBtn/btnSave");
                Assert.True(Play.Tipped("保存成功!"));
            }, persistent);
            World.Run(p =>
            {
                Play.Start(p);
                // The record dialog is opened directly through UIMgr rather than from the start
                // screen's continue button.
                GameUI.UIMgr.PopupUI("UIRecord", null);   // behind the health check of btnContinue
                Play.Wait(0.5f);
                Play.Click(Dlg + "UIRecord(Clone)/listRecord/m_Content/cell2");
                Play.Click(Dlg + "UIRecord(Clone)/PanelBtn/btnStart");
                Play.Load();
                var set = PlayerCtrl.GetIntance().GetSetting();
                Assert.False(set.bgSound);
                Assert.False(set.effSound);
                Assert.Equal(0.8, set.soundValue, 3);
                // applied on load: the map's music is muted at the saved volume
                AudioSource music = GameMgr.AudioMgr.GetIntance().bgAudioList[(int)GameMgr.AudioBgType.WORLD];
                Assert.True(music.mute);
                Assert.Equal(0.8f, music.volume, 3);
                Play.Click(Main + "btnSystem");
                Assert.True(Play.Shown(Dlg + "UISystem(Clone)/PanelSet/togMusic/btnOff"));
                Assert.True(Play.Shown(Dlg + "UISystem(Clone)/PanelSet/togSound/btnOff"));
            }, persistent);
        }

        [Fact]
        public void ATabShowsItsPageAlone() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            Play.Click(Main + "btnSystem");
            const string sys = Dlg + "UISystem(Clone)/";
            Assert.True(Play.Shown(sys + "PanelSet"));
            // Only the settings page is active at first, and each tab shows its page while hiding
            // the other two.
            Assert.False(Play.Shown(sys + "PanelRecord") || Play.Shown(sys + "PanelHelp"));
            Play.Click(sys + "tabBtn/1");
            Assert.True(Play.Shown(sys + "PanelRecord"));
            Assert.False(Play.Shown(sys + "PanelSet") || Play.Shown(sys + "PanelHelp"));
        });

        [Fact]
        public void HelpPagesTurnRoundInBothDirections() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            Play.Click(Main + "btnSystem");
            const string sys = Dlg + "UISystem(Clone)/PanelHelp/";
            Play.Click(Dlg + "UISystem(Clone)/tabBtn/2");
            // The help pages wrap round both ways. From the first page, next goes to the second,
            // back twice goes past the first to the last, and next from the last returns to the
            // first.
            string first = Play.Text(sys + "txtRule");
            Assert.Contains("厨师", first);
            Play.Click(sys + "btnNext");
            Assert.Equal("伙计升级后可以晋升岗位，获得新的特长。", Play.Text(sys + "txtRule"));
            Play.Click(sys + "btnPre");
            Play.Click(sys + "btnPre");
            Assert.Equal("游历可以赚取盘缠，带回稀有物品。", Play.Text(sys + "txtRule"));
            Play.Click(sys + "btnNext");
            Assert.Equal(first, Play.Text(sys + "txtRule"));
        });

        [Fact]
        public void WatchesAdsForGoldUpToTheLimitTakesABoxAndSpendsTheGold() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            var info = PlayerCtrl.GetIntance().GetBaseInfo();
            Play.Click(Main + "btnGold");
            const string shop = Dlg + "UIGoldMarket(Clone)/";
            // Five watches are allowed. Each is answered a frame later and gives 10 gold, so 5 ×
            // 10 = 50.
            Assert.Equal("5", Play.Text(shop + "txtTimes"));
            for (int i = 0; i < 5; i++)
                Play.Click(shop + "btnTv");   // the SDK answers a frame later: watched
            Assert.Equal(50, info.gold);
            Assert.Equal("0", Play.Text(shop + "txtTimes"));
            // A sixth watch gives nothing and tips that ads are watched too often.
            Play.Click(shop + "btnTv");
            Assert.Equal(50, info.gold);
            Assert.True(Play.Tipped("观看广告过于频繁"));

            int coins = info.cion;
            // Box 1 is reached after the watches. Taking it gives 100 coins and marks it taken.
            Play.Click(shop + "nodeReward/box1");
            Play.Click(Dlg + "UIBoxReward(Clone)/btnSure");
            Assert.Equal(coins + 100, info.cion);
            Assert.True(HeroMarketCtrl.GetIntance().IsTimesRewardGet(1));

            int tickets = BagCtrl.GetIntance().GetItemCount(700);
            Play.Click(shop + "nodeMarket1/item1/btnShow");
            // The exchange costs 5 gold, so 50 − 5 = 45, both in the player info and on the shop
            // label.
            Play.Click(Dlg + "UIItemExchange(Clone)/btnSure");
            Assert.Equal(45, info.gold);
            Assert.Equal(tickets + 1, BagCtrl.GetIntance().GetItemCount(700));
            Assert.Equal("45", Play.Text(shop + "txtGold"));
        });

        [Fact]
        public void GoldIsOnlyGivenForWatchedAdsReachedBoxesAndWhatItCovers() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            var info = PlayerCtrl.GetIntance().GetBaseInfo();
            // an ad closed early (result 2) gives nothing and keeps the watch
            SdkManager.GetIntance().OnJavaBack("{\"funcId\":\"99\",\"dicData\":{\"type\":\"1\",\"result\":\"2\"}}");
            Assert.Equal(0, info.gold);
            Assert.Equal(5, HeroMarketCtrl.GetIntance().GetLeftWatchTimes());

            Play.Click(Main + "btnGold");
            const string shop = Dlg + "UIGoldMarket(Clone)/";
            // a box not yet reached is only shown
            int coins = info.cion;
            // With no watch yet, box 1 is not reached. Confirming only shows it, with no coins and
            // no taken mark.
            Play.Click(shop + "nodeReward/box1");
            Play.Click(Dlg + "UIBoxReward(Clone)/btnSure");
            Assert.Equal(coins, info.cion);
            Assert.False(HeroMarketCtrl.GetIntance().IsTimesRewardGet(1));

            // a box is given once
            Play.Click(shop + "btnTv");
            Play.Click(shop + "nodeReward/box1");
            Play.Click(Dlg + "UIBoxReward(Clone)/btnSure");
            Play.Click(shop + "nodeReward/box1");
            Play.Click(Dlg + "UIBoxReward(Clone)/btnSure");
            Assert.Equal(coins + 100, info.cion);

            // 10 gold does not buy the 20-gold dice
            int dice = BagCtrl.GetIntance().GetItemCount(500);
            Play.Click(shop + "nodeMarket2/item3/btnShow");
            Play.Click(Dlg + "UIItemExchange(Clone)/btnSure");
            // The dice cost more than the 10 gold held, so the gold, the item count and the tip
            // show the purchase was refused.
            Assert.Equal(10, info.gold);
            Assert.Equal(dice, BagCtrl.GetIntance().GetItemCount(500));
            Assert.True(Play.Tipped("元宝不足"));
        });

        [Fact]
        public void TheTestPanelAddsAnItemAndAClerk() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            Assert.False(Play.Shown(Main + "boxDebug/btnTest"));   // MainLayer hides boxDebug
            // boxDebug is hidden on the main layer, so it is turned on by hand before its button
            // can be tapped.
            Play.Find(Main + "boxDebug").SetActive(true);          // as a developer shows it
            Play.Click(Main + "boxDebug/btnTest");
            const string panel = Dlg + "UIAddTest(Clone)/";
            Dropdown type = Play.Find(panel + "dropType").GetComponent<Dropdown>();

            // The dropdown value picks the list the panel shows. 1 lists clerks, and 翠花 added that
            // way must then exist as clerk 104.
            type.value = 1;   // clerks
            Play.Click(Cell(panel + "listItem", "txtName", "翠花"));
            Play.Click(panel + "btnAdd");
            Assert.NotNull(ClerkCtrl.GetIntance().GetClerkInfo(104));

            type.value = 0;   // items
            int tickets = BagCtrl.GetIntance().GetItemCount(700);
            Play.Click(Cell(panel + "listItem", "txtName", "刷新券"));
            // The count field sets how many are added, so the count of item 700 rises by exactly
            // 3.
            Play.Type(panel + "inputCount", "3");
            Play.Click(panel + "btnAdd");
            Assert.Equal(tickets + 3, BagCtrl.GetIntance().GetItemCount(700));

            // the buff button beside it opens "UIBuffTest", which UIMgr maps to Resources/UI
            Play.Click(Mask);
            Play.Click(Main + "boxDebug/btnBuff");
            Assert.True(Play.Shown(Dlg + "UIBuffTest(Clone)"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void LuaBehaviourAndMainControllerRunTheUpdatedScript()
        {
            string persistent = World.NewFolder();
            // Disposing the server ends both runs' access to the update. Each run sets AddScene
            // before starting so the update scene is part of it.
            using (UpdateServer.Start(NewerFiles()))
            {
                World.Run(p =>
                {
                    Play.AddScene = UpdateScene;
                    Play.Start(p);
                    WaitForUpdate(p);
                    // once the update check completes, MainController runs main.lua.txt
                    var main = Play.Find("MainController").GetComponent<MainController>();
                    // The README script sets a global "loaded" to its file name, which shows
                    // MainController ran the downloaded file after the check.
                    Assert.Equal("main.lua.txt", main.LuaEnv.Global.Get<string>("loaded"));
                }, persistent);
                World.Run(p =>
                {
                    Play.AddScene = UpdateScene;
                    Play.NewGame(p);
                    // the updated intro talk carries a LuaBehaviour named "main": its start and update run,
                    // in the behaviour's own table rather than the shared globals
                    Assert.True(Play.Shown(Dlg + "UIStartTalk(Clone)/lua"));
                    var behaviour = Play.Find(Dlg + "UIStartTalk(Clone)/lua").GetComponent<GameMgr.LuaBehaviour>();
                    // scriptEnv is private, so reflection reaches the behaviour's own Lua table.
                    // "started" must be set there and not in the shared globals.
                    var lua = (XLua.LuaTable)typeof(GameMgr.LuaBehaviour)
                        .GetField("scriptEnv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(behaviour);
                    Assert.True(lua.Get<bool>("started"));
                    Assert.False(GameMgr.LuaBehaviour.luaEnv.Global.Get<bool>("started"));
                    double updates = lua.Get<double>("updates");
                    Play.Wait(1);
                    // The update count after one waited second must lie between 55 and 65, that is
                    // about 60 calls, a few either way.
                    Assert.InRange(lua.Get<double>("updates") - updates, 55, 65);
                    Assert.Empty(Play.Errors);
                }, persistent);
            }
        }

        [Fact]
        public void AHotUpdateDownloadsAChangedBundleThatTheGameThenLoads()
        {
            string persistent = World.NewFolder();
            using (UpdateServer.Start(NewerFiles()))
            {
                World.Run(p =>
                {
                    Play.AddScene = UpdateScene;
                    Play.Start(p);
                    WaitForUpdate(p);
                    string res = Path.Combine(p, "resources");
                    // After the first launch the version file holds the served version, and the
                    // bundle folder holds as many files as the shipped one.
                    Assert.Equal("version:1.1\nresVersion:1", File.ReadAllText(Path.Combine(res, "version.txt")));
                    Assert.Equal(Directory.GetFiles(Path.Combine(Host.Scene.Root, "Assets/StreamingAssets/assetbundle/layout.ui")).Length,
                        Directory.GetFiles(Path.Combine(res, "assetbundle", "layout.ui")).Length);
                    Assert.Contains("LuaBehaviour", File.ReadAllText(Path.Combine(res, "assetbundle", "layout.ui", "UIStartTalk.prefab")));
                }, persistent);
                World.Run(p =>
                {
                    // up to date now: the server answers "0", nothing is downloaded again
                    string version = Path.Combine(p, "resources", "version.txt");
                    // The second launch must not rewrite the version file. An unchanged write time
                    // shows nothing was downloaded again.
                    DateTime written = File.GetLastWriteTimeUtc(version);
                    Play.AddScene = UpdateScene;
                    Play.NewGame(p);
                    Assert.Equal("main.lua.txt", Play.Find("MainController").GetComponent<MainController>().LuaEnv.Global.Get<string>("loaded"));
                    Assert.Equal(written, File.GetLastWriteTimeUtc(version));
                    // and the game loads the downloaded layout bundle: its intro talk
                    Assert.True(Play.Shown(Dlg + "UIStartTalk(Clone)/lua"));
                }, persistent);
            }
        }

        [Fact]
        public void WithoutAnUpdateServerTheCheckCompletesOnTheShippedFiles() => World.Run(persistent =>
        {
            // No UpdateServer runs here, so the request fails and the check still has to complete
            // on the shipped files.
            Play.AddScene = UpdateScene;
            Play.NewGame(persistent);
            // the failed request still completes the check: main.lua.txt (not there) runs empty
            XLua.LuaTable global = Play.Find("MainController").GetComponent<MainController>().LuaEnv.Global;
            // An entry for main.lua.txt in package.loaded shows the script was required. A nil
            // "loaded" global shows it ran empty.
            global.Get<XLua.LuaTable>("package").Get<XLua.LuaTable>("loaded").Get("main.lua.txt", out bool required);
            Assert.True(required);
            Assert.Null(global.Get<string>("loaded"));
            // Nothing is downloaded, and the shipped intro talk shows without the "lua" child.
            Assert.False(Directory.Exists(Path.Combine(persistent, "resources", "assetbundle")));
            Assert.True(Play.Shown(Dlg + "UIStartTalk(Clone)"));
            Assert.False(Play.Shown(Dlg + "UIStartTalk(Clone)/lua"));
        });
    }
}
