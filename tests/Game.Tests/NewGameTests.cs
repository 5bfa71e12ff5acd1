/*
 * Tests the new-game flow end to end on a fresh save folder: the intro and naming of the inn, the
 * first day's clock up to the next morning, the starting record, the rules for the inn's name, and
 * the speed button. Each test runs inside World.Run, which passes the folder used as persistent
 * storage. Play drives the scene by UI paths, and the assertions read the game's singleton
 * controllers. The rename tests call NewGame and then StartTalk, in that order, to reach the
 * rename dialog.
 */
using System.IO;
using Control;
using GameMap;
using GameNetCenter;
using Xunit;

namespace Game.Tests
{
    public class NewGameTests
    {
        /// <summary>
        /// Scene paths of the rename dialog and the main view. The tests append child names to
        /// them, so each keeps its trailing slash.
        /// </summary>
        const string Rename = "2dCanvas/UILayer/UIRename(Clone)/";
        const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";

        /// <summary>
        /// Reads the rename field straight from its InputField component, so it shows whatever a
        /// random pick or typing last put there.
        /// </summary>
        static string Input() => Play.Find(Rename + "inputText").GetComponent<UnityEngine.UI.InputField>().text;

        [Fact]
        public void NewGameRunsThroughTheIntroToTheNamedInnAndTheDayOpensAtSix() => World.Run(persistent =>
        {
            // Intro runs the whole start, naming included. The checks that follow read the state
            // it leaves: no logged errors, a name with the inn suffix, the map loaded, map
            // operations started and no dialog left on the UI layer.
            Play.Intro(persistent);
            Assert.Empty(Play.Errors);
            string name = PlayerCtrl.GetIntance().GetPlayerName();
            Assert.EndsWith("客栈", name);
            Assert.Equal(name, Play.Text(Main + "boxGameLv/txtName"));
            Assert.NotNull(MapMain.GetIntance().GetObjectMap());
            Assert.True(MapOptManager.GetIntance().optStart);
            Assert.Equal(0, Play.Find("2dCanvas/UILayer").transform.childCount);

            // The clock runs from 7:00; the day's report at 20:00 is confirmed as a player would.
            TimeMgr time = TimeMgr.GetIntance();
            Assert.Equal(7, time.GetGameTime().hour);
            // At the default 1.5x, an hour of ten game seconds takes under seven waited seconds,
            // so ten seconds move the clock past 8:00 but not to 9:00.
            Play.Wait(10);
            Assert.Equal(8, time.GetGameTime().hour);
            // Bounded to 100 rounds of two waited seconds, so a day that never opens fails at the
            // assertion below instead of hanging. Each round first clears whatever dialog sits on
            // top.
            for (int i = 0; i < 100 && !Play.Shown("2dCanvas/UILayer/UIDayOpen(Clone)"); i++)
            {
                if (Inn.Top() != null)
                    Inn.Settle();   // the day's report, and a guest's wish when one comes
                Play.Wait(2);
            }
            Assert.True(Play.Shown("2dCanvas/UILayer/UIDayOpen(Clone)"));
            // The next day opens at 6:00, an hour earlier than the first day's 7:00 start.
            Assert.Equal(6, time.GetGameTime().hour);
            Assert.Equal(2, time.GetGameTime().mon);  // a month of this calendar is one day
        });

        [Fact]
        public void ANewRecordStartsWith1200CoinsAndIsSavedBeforeTheIntro() => World.Run(persistent =>
        {
            // NewGame stops before the intro talk is read, so the new record, its save file and
            // the intro dialogs can be checked while the clock is stopped.
            Play.NewGame(persistent);
            Assert.Equal(1200, PlayerCtrl.GetIntance().GetBaseInfo().cion);
            Assert.Equal(1, PlayerCtrl.GetIntance().GetGameSpeed());
            Assert.NotEmpty(Server.GetIntance().GetUserRecordData().clerkList.list);
            Assert.True(File.Exists(Path.Combine(persistent, "resources/StreamingFile/jx_sanguo_7.bin")));
            // The intro: the start background and the first talk (task 101), the clock stopped
            Assert.True(Play.Shown("2dCanvas/UILayer/UIStartBg(Clone)"));
            Assert.True(Play.Shown("2dCanvas/UILayer/UIStartTalk(Clone)"));
            Assert.True(TimeMgr.GetIntance().isStop);
            // Reading the start talk to its end completes tasks 101 and 102 and leaves the rename
            // dialog open.
            Play.StartTalk();
            Assert.True(TaskCtrl.GetIntance().IsComplete(101));
            Assert.True(TaskCtrl.GetIntance().IsComplete(102));
            Assert.True(Play.Shown(Rename + "btnSure"));
        });

        [Fact]
        public void TheInnTakesARandomOrATypedName() => World.Run(persistent =>
        {
            Play.NewGame(persistent);
            Play.StartTalk();
            // the offered names come from data_random_name, another one at each btnRandom
            string[] names = { "悦来", "同福", "福满", "迎客", "四海", "聚贤" };
            // The field is already filled with one of the offered names before btnRandom is
            // clicked.
            Assert.Contains(Input(), names);
            Play.Click(Rename + "btnRandom");
            Assert.Contains(Input(), names);
            Play.Type(Rename + "inputText", "平安");
            Play.Click(Rename + "btnSure");
            Assert.Equal("平安客栈", PlayerCtrl.GetIntance().GetPlayerName());
            // A name that is accepted closes the rename dialog and shows up in the main view's
            // title.
            Assert.Null(Play.Find("2dCanvas/UILayer/UIRename(Clone)"));
            Assert.Equal("平安客栈", Play.Text(Main + "boxGameLv/txtName"));
        });

        [Fact]
        public void TheInnsNameIsRefusedWhenEmptyBannedOrOnlyTheSuffix() => World.Run(persistent =>
        {
            Play.NewGame(persistent);
            Play.StartTalk();
            // Each refused name leaves the dialog open with a tip. A banned name also clears the
            // field, while an empty name or the bare suffix does not.
            Play.Type(Rename + "inputText", "");
            Play.Click(Rename + "btnSure");
            Assert.True(Play.Tipped("不可为空"));
            Assert.True(Play.Shown(Rename + "btnSure"));
            Play.Type(Rename + "inputText", "系统公告");
            Play.Click(Rename + "btnSure");
            Assert.True(Play.Tipped("包含非法字符"));
            Assert.Equal("", Input());
            Play.Type(Rename + "inputText", "客栈");
            Play.Click(Rename + "btnSure");
            Assert.True(Play.Tipped("太简单"));
            Assert.True(Play.Shown(Rename + "btnSure"));
            // a single character is a name too
            Play.Type(Rename + "inputText", "福");
            Play.Click(Rename + "btnSure");
            // The suffix is appended to whatever was typed, so one character gives a
            // three-character name.
            Assert.Equal("福客栈", PlayerCtrl.GetIntance().GetPlayerName());
        });

        [Fact]
        public void TheSpeedButtonCyclesTheAllowedSpeedsAndKeepsTheChoice() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            TimeMgr time = TimeMgr.GetIntance();
            // After the intro the speed is 1.5x. Each click moves to the next allowed speed and
            // stores its index in the record's settings, 2 for 3x and 1 for 1.5x. Without the 6x
            // unlock the cycle has only these two.
            Assert.Equal(1.5f, time.gameSpeed);
            Play.Click(Main + "btnSpeed");
            Assert.Equal(3f, time.gameSpeed);
            Assert.Equal(2, Server.GetIntance().GetUserRecordData().gameSet.speedType);
            Play.Click(Main + "btnSpeed");
            Assert.Equal(1.5f, time.gameSpeed);
            Assert.Equal(1, Server.GetIntance().GetUserRecordData().gameSet.speedType);
        });

        [Fact]
        public void TheFastestSpeedComesWithTheInnsSecondLevelTask() => World.Run(persistent =>
        {
            Play.Intro(persistent);
            // Completing task 13050 adds 6x to the cycle. The dialogs it opens are closed first so
            // that the speed button can be clicked.
            TaskCtrl.GetIntance().CompleteTask(13050);
            Play.CloseDialogs();
            TimeMgr time = TimeMgr.GetIntance();
            float[] speeds = new float[3];
            for (int i = 0; i < 3; i++)
            {
                Play.Click(Main + "btnSpeed");
                speeds[i] = time.gameSpeed;
            }
            Assert.Equal(new[] { 3f, 6f, 1.5f }, speeds);
            // at 6x, 2 s of frames are 12 s of game time (an hour is 10 s)
            Play.Click(Main + "btnSpeed");
            Play.Click(Main + "btnSpeed");
            double tick = time.GetTick();
            Play.Wait(2);
            // Two waited seconds at 6x give 12 ticks, and the range allows one tick either way.
            Assert.InRange(time.GetTick() - tick, 11, 13);
        });
    }
}
