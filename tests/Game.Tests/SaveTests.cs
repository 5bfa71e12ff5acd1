using System;
using System.Collections.Generic;
using System.IO;
using Control;
using GameMap;
using GameNetCenter;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The save jobs: continue, delete, clear, save to a slot, quit to the title, finished runs.
    /// Saves are the game's own files under persistent/resources/StreamingFile.
    /// </summary>
    public class SaveTests
    {
        const string Main = "2dCanvas/ViewLayer/UIMainLayer(Clone)/";
        const string Sys = "2dCanvas/UILayer/UISystem(Clone)/";
        const string SaveList = "2dCanvas/UILayer/UISaveRecord(Clone)/";
        const string Records = "2dCanvas/UILayer/UIRecord(Clone)/";
        const string Tip = "2dCanvas/UILayer/Tip(Clone)/";
        const string Files = "resources/StreamingFile/";

        /// <summary>
        /// One new game through the intro, saved from the system menu to slot 2, then 500 coins
        /// and a few game hours later to slot 3. expect.txt holds "coins tick clerks" of each save.
        /// Tests play on copies of the folder.
        /// </summary>
        static readonly Lazy<string> TwoSaves = new Lazy<string>(() =>
        {
            string folder = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                Play.Wait(5);
                SaveToSlot(1);
                Expect(p);
                CloseMenu();
                PlayerCtrl.GetIntance().AddMoney(500, false);
                Play.Wait(10);
                SaveToSlot(2);
                Expect(p);
            }, folder);
            return folder;
        });

        static string CopyOf(string folder)
        {
            string copy = World.NewFolder();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(copy, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return copy;
        }

        static void Expect(string p)
        {
            var info = PlayerCtrl.GetIntance().GetBaseInfo();
            File.AppendAllText(Path.Combine(p, "expect.txt"),
                info.cion + " " + info.recordTime.tick + " " + string.Join(",", ClerkCtrl.GetIntance().GetClerkIdList()) + "\n");
        }

        /// <summary>coins, tick, clerk ids of the n-th save (0 = slot 2, 1 = slot 3).</summary>
        static string[] Expected(string p, int n) => File.ReadAllLines(Path.Combine(p, "expect.txt"))[n].Split(' ');

        /// <summary>MainLayer system → save → the n-th listed slot (slot n+1) → save; true if "保存成功!" showed.</summary>
        static bool SaveToSlot(int cell)
        {
            Play.Click(Main + "btnSystem");
            Play.Wait(0.4f);
            Play.Click(Sys + "btnSave");
            Play.Wait(0.4f);
            Play.Click(SaveList + "listRecord/m_Content/cell" + cell);
            Play.Click(SaveList + "PanelBtn/btnSave");
            return SavedTip();
        }

        /// <summary>A tap beside the system menu closes it (UIMgr's mask → OnBtnSide).</summary>
        static void CloseMenu()
        {
            Play.Click("2dCanvas/UIMgr/uiMask");
            Play.Wait(0.3f);
            Assert.Null(Play.Find(Sys));
        }

        /// <summary>UISave saves 0.5 s after it opens; its tip then waits its turn on the tip layer.</summary>
        static bool SavedTip()
        {
            for (int i = 0, closed = 0; i < 40 && closed < 10; i++)
            {
                Play.Real(0.1f);
                if (Play.Screen().Contains("保存成功!"))
                    return true;
                // The tip follows UISave's close within a tick of the tip layer (500 ms).
                if (Play.Find("2dCanvas/UILayer/UISave(Clone)") == null)
                    closed++;
            }
            return false;
        }

        /// <summary>StartView's Continue opens UIRecord behind the health check; this is that call.</summary>
        static void OpenRecords()
        {
            GameUI.UIMgr.PopupUI("UIRecord", null);
            Play.Wait(0.4f);
        }

        /// <summary>LocalRecordData.bin as the game reads it.</summary>
        static GameNetCenter.LocalDataType.RecordData RecordList()
        {
            var sql = new LocalUserData();
            sql.initLocal();
            return sql.ReadRecordList("");
        }

        static string Cell(int n) => Records + "listRecord/m_Content/cell" + n;

        static void ContinueCell(int n)
        {
            Play.Click(Cell(n));
            Play.Click(Records + "PanelBtn/btnStart");
            Play.Load();
        }

        static void AssertInn(string[] saved)
        {
            Assert.True(Play.Shown(Main));
            Assert.Equal(saved[0], PlayerCtrl.GetIntance().GetBaseInfo().cion.ToString());
            Assert.Equal(saved[0], Play.Text(Main + "txtMoney"));
            Assert.Equal(saved[2], string.Join(",", ClerkCtrl.GetIntance().GetClerkIdList()));
            double tick = TimeMgr.GetIntance().GetGameTime().tick;
            Assert.InRange(tick, double.Parse(saved[1]), double.Parse(saved[1]) + 2);
        }

        [Fact]
        public void ContinuePicksOneOfTwoSavesIntoItsInn() => World.Run(p =>
        {
            Play.Start(p);
            // With a save on disk, Continue leads the start screen.
            Assert.Equal(0, Play.Find("2dCanvas/StartView/btnContinue").transform.GetSiblingIndex());
            OpenRecords();
            string[] first = Expected(p, 0), second = Expected(p, 1);
            // Slot 1 (autosave) to 6 are listed, slot 7 (the new-game slot) is not.
            Assert.True(Play.Shown(Cell(6)));
            Assert.Null(Play.Find(Cell(7)));
            Assert.Equal("自动存档", Play.Text(Cell(1) + "/txtName"));
            Assert.Equal(GameBase.Common.FormatMoney(int.Parse(first[0])), Play.Text(Cell(2) + "/txtMoney"));
            Assert.Equal(GameBase.Common.FormatMoney(int.Parse(second[0])), Play.Text(Cell(3) + "/txtMoney"));
            Assert.Equal(GameBase.Common.FormatTime(double.Parse(second[1])), Play.Text(Cell(3) + "/txtTime"));

            ContinueCell(3);

            Assert.Equal(3, RecordDataCtrl.GetIntance().GetCurRecordIndex());
            AssertInn(second);
            Assert.Empty(Play.Errors);
        }, CopyOf(TwoSaves.Value));

        [Fact]
        public void DeleteOneSlotThenClearTheList() => World.Run(p =>
        {
            Play.Start(p);
            OpenRecords();
            Play.Click(Cell(2));
            Play.Click(Records + "PanelBtn/btnDel");
            Assert.Contains("是否删除当前存档？", Play.Screen());
            Play.Click(Tip + "btnOk");
            Play.Wait(0.3f);
            // Slot 2 is empty again under its first name; slot 3 keeps its save.
            Assert.Equal("存档1", Play.Text(Cell(2) + "/txtName"));
            Assert.Equal("", Play.Text(Cell(2) + "/txtTime"));
            Assert.False(Play.Shown(Cell(2) + "/txtMoney"));
            Assert.False(File.Exists(Path.Combine(p, Files + "jx_sanguo_2.bin")));
            Assert.True(Play.Shown(Cell(3) + "/txtMoney"));

            Play.Click(Records + "btnClear");
            Play.Wait(0.3f);
            for (int n = 2; n <= 6; n++)
            {
                Assert.Equal("存档" + (n - 1), Play.Text(Cell(n) + "/txtName"));
                Assert.False(Play.Shown(Cell(n) + "/txtMoney"));
            }
            // An empty slot offers neither start nor delete.
            Play.Click(Cell(3));
            Assert.False(Play.Shown(Records + "PanelBtn/btnStart"));
            Assert.False(Play.Shown(Records + "PanelBtn/btnDel"));
            // The file is the cleared list too, as the next start reads it.
            Assert.All(RecordList().rList, r => Assert.Equal(0, r.saveTime));
            Assert.Empty(Play.Errors);
        }, CopyOf(TwoSaves.Value));

        [Fact]
        public void SaveToASlotThenLoadItBack()
        {
            string folder = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                Play.Wait(5);
                Play.Click(Main + "btnSystem");
                Play.Wait(0.4f);
                Play.Click(Sys + "btnSave");
                Play.Wait(0.4f);
                // Slots 2 to 6 are offered; an empty one is saved, a used one overwritten.
                Assert.Equal("存档1", Play.Text(SaveList + "listRecord/m_Content/cell1/txtName"));
                Assert.Null(Play.Find(SaveList + "listRecord/m_Content/cell6"));
                Play.Click(SaveList + "listRecord/m_Content/cell1");
                Assert.Equal("保存", Play.Text(SaveList + "PanelBtn/btnSave/Text"));
                Play.Click(SaveList + "PanelBtn/btnSave");
                Assert.True(SavedTip());
                Expect(p);
                Assert.True(File.Exists(Path.Combine(p, Files + "LocalRecordData.bin")));
                Assert.True(File.Exists(Path.Combine(p, Files + "jx_sanguo_2.bin")));
                // The slot now lists its coins and time.
                string[] saved = Expected(p, 0);
                Play.Click(Sys + "btnSave");
                Play.Wait(0.4f);
                Assert.Equal(GameBase.Common.FormatMoney(int.Parse(saved[0])), Play.Text(SaveList + "listRecord/m_Content/cell1/txtMoney"));
                Assert.Equal(GameBase.Common.FormatTime(double.Parse(saved[1])), Play.Text(SaveList + "listRecord/m_Content/cell1/txtTime"));
                Play.Click(SaveList + "listRecord/m_Content/cell1");
                Assert.Equal("覆盖保存", Play.Text(SaveList + "PanelBtn/btnSave/Text"));
                Assert.Empty(Play.Errors);
            }, folder);
            World.Run(p =>
            {
                Play.Start(p);
                OpenRecords();
                ContinueCell(2);
                AssertInn(Expected(p, 0));
                Assert.Empty(Play.Errors);
            }, folder);
        }

        [Fact]
        public void QuitToTheTitleAndStartAgain() => World.Run(p =>
        {
            Play.Start(p);
            OpenRecords();
            ContinueCell(2);
            Play.Wait(10);
            Play.Click(Main + "btnSystem");
            Play.Wait(0.4f);
            Play.Click(Sys + "btnQuit");
            Play.Wait(0.5f);
            // The start screen again, the inn and its dialogs gone.
            Assert.True(Play.Shown("2dCanvas/StartView/btnStart"));
            Assert.True(Play.Shown("2dCanvas/StartView/btnContinue"));
            Assert.True(Play.Shown("2dCanvas/StartView/btnRecord"));
            Assert.Null(Play.Find(Main));
            Assert.Equal(0, Play.Find("2dCanvas/UILayer").transform.childCount);

            // Nothing was saved on the way out: slot 2 comes back as it was saved.
            OpenRecords();
            ContinueCell(2);
            AssertInn(Expected(p, 0));
            Assert.Empty(Play.Errors);
        }, CopyOf(TwoSaves.Value));

        [Fact]
        public void ReloadModeLeavesTheSavedDayBehind() => World.Run(p =>
        {
            // Off (as UIRecord opens): the inn takes back the operation saved with the record.
            Play.Start(p);
            OpenRecords();
            Assert.False(Server.reLoadMode);
            ContinueCell(3);
            MapOptManager saved = Server.GetIntance().GetUserRecordData().optMgr;
            Assert.NotNull(saved);
            Assert.Same(saved, MapOptManager.GetIntance());
            Play.Click(Main + "btnSystem");
            Play.Wait(0.4f);
            Play.Click(Sys + "btnQuit");
            Play.Wait(0.5f);

            // On: the same record loads with a new day's operation.
            OpenRecords();
            Play.Click(Records + "togForce/btnOff");
            Assert.True(Server.reLoadMode);
            ContinueCell(3);
            saved = Server.GetIntance().GetUserRecordData().optMgr;
            Assert.NotNull(saved);
            Assert.NotSame(saved, MapOptManager.GetIntance());
            Assert.True(MapOptManager.GetIntance().optStart);
            AssertInn(Expected(p, 1));
            Assert.Empty(Play.Errors);
        }, CopyOf(TwoSaves.Value));

        [Fact]
        public void TheAutosaveSlotLoadsOnlyOnceWritten() => World.Run(p =>
        {
            Play.Start(p);
            OpenRecords();
            Play.Click(Cell(1));
            Assert.True(Play.Tipped("自动存档数据为空"));
            Assert.False(Play.Shown(Records + "PanelBtn/btnStart"));
            ContinueCell(2);

            // UIDailyData's confirm opens UISave([0,1]): slot 1, auto_save.bin, no tip.
            int coins = PlayerCtrl.GetIntance().GetBaseInfo().cion;
            GameUI.UIMgr.OpenUI("UISave", new List<int> { 0, 1 });
            Assert.False(SavedTip());
            Assert.True(File.Exists(Path.Combine(p, Files + "auto_save.bin")));
            Play.Click(Main + "btnSystem");
            Play.Wait(0.4f);
            Play.Click(Sys + "btnQuit");
            Play.Wait(0.5f);

            OpenRecords();
            Assert.Equal(GameBase.Common.FormatMoney(coins), Play.Text(Cell(1) + "/txtMoney"));
            // The autosave starts but cannot be deleted.
            Play.Click(Cell(1));
            Assert.True(Play.Shown(Records + "PanelBtn/btnStart"));
            Assert.False(Play.Shown(Records + "PanelBtn/btnDel"));
            Play.Click(Records + "PanelBtn/btnStart");
            Play.Load();
            Assert.Equal(1, RecordDataCtrl.GetIntance().GetCurRecordIndex());
            Assert.Equal(coins, PlayerCtrl.GetIntance().GetBaseInfo().cion);
            Assert.Empty(Play.Errors);
        }, CopyOf(TwoSaves.Value));

        [Fact]
        public void FinishedRunsAndTheirStory()
        {
            string folder = World.NewFolder();
            World.Run(p =>
            {
                Play.Intro(p);
                // A save of the first year, for the third part.
                Assert.True(SaveToSlot(1));
                CloseMenu();
                // Ten years on: the clock is set forward to 6:54 of year 10, month 1 (the hour 6
                // brings UIDayOpen); at 7:00 MapMain opens the ending talk.
                GameTimeData time = TimeMgr.GetIntance().GetGameTime();
                time.syncTime((time.yearTime(10, 1, 6) + 9000 - time.dTick) / GameTimeData.timeSpeed);
                const string end = "2dCanvas/UILayer/UIEndTalk(Clone)/";
                for (int i = 0; i < 30 && Play.Find(end) == null; i++)
                {
                    if (Play.Shown("2dCanvas/UILayer/UIDayOpen(Clone)/btnStart"))
                        Play.Click("2dCanvas/UILayer/UIDayOpen(Clone)/btnStart");
                    // the year's contest is announced on the way: its talk, then its list is closed
                    Inn.Talk();
                    if (Play.Shown("2dCanvas/UILayer/UIStartContest(Clone)/btnClose"))
                        Play.Click("2dCanvas/UILayer/UIStartContest(Clone)/btnClose");
                    Play.Wait(0.2f);
                }
                for (int i = 0; i < 40 && !Play.Shown(end + "btnNo"); i++)
                {
                    if (Play.Shown(end + "btnNext"))
                        Play.Click(end + "btnNext");
                    else if (Play.Shown(end + "btnShow"))
                        Play.Click(end + "btnShow");
                    Play.Wait(0.2f);
                }
                // "No": the run is scored with its coins kept.
                int coins = PlayerCtrl.GetIntance().GetMoney();
                string name = PlayerCtrl.GetIntance().GetPlayerName();
                File.WriteAllText(Path.Combine(p, "run.txt"), coins + " " + name);
                Play.Click(end + "btnNo");
                Play.Wait(3.5f);
                const string news = "2dCanvas/UILayer/UINewHistory(Clone)/";
                Assert.Equal(GameBase.Common.FormatMoney(coins), Play.Text(news + "txtCurScore"));
                Assert.Contains("得到了1名", Play.Text(news + "imgSay/txtSay"));
                Assert.True(File.Exists(Path.Combine(p, Files + "LocalClearRecordData.bin")));
                // UIRecordStory follows on its own and types out the run's story.
                const string story = "2dCanvas/UILayer/UIRecordStory(Clone)/";
                for (int i = 0; i < 20 && !Play.Shown(story + "btnShow"); i++)
                    Play.Wait(0.2f);
                Play.Click(story + "btnShow");
                Assert.Contains(name, Play.Text(story + "nodeNote/txtDesc"));
                Assert.Contains("最终归隐田园。", Play.Text(story + "nodeNote/txtDesc"));
                Assert.Equal(GameBase.Common.FormatMoney(coins), Play.Text(story + "txtScore"));
                Play.Click(story + "UIBg/btnClose");
                // Closing the result opens the talk that looks back on the run; it is tapped through.
                Play.Click(news + "btnNext");
                const string talk = "2dCanvas/UILayer/UIWishTalk(Clone)/";
                for (int i = 0; i < 50 && Play.Find(talk) != null; i++)
                {
                    Play.Click(talk + "btnShow");
                    Play.Wait(0.2f);
                }
                Play.CloseDialogs();

                // The system menu lists the finished run.
                Play.Click(Main + "btnSystem");
                Play.Click(Sys + "tabBtn/1");
                Play.Wait(0.4f);
                Assert.Equal("1", Play.Text(Sys + "PanelRecord/listRecordView/m_Content/cell1/txtRank"));
                Assert.Equal(name, Play.Text(Sys + "PanelRecord/listRecordView/m_Content/cell1/txtName"));
                Assert.Equal(coins.ToString(), Play.Text(Sys + "PanelRecord/listRecordView/m_Content/cell1/txtScore"));
                Assert.False(Play.Shown(Sys + "PanelRecord/imgEmpty"));
                Assert.Empty(Play.Errors);
            }, folder);
            World.Run(p =>
            {
                string[] run = File.ReadAllText(Path.Combine(p, "run.txt")).Split(' ', 2);
                Play.Start(p);
                Play.Click("2dCanvas/StartView/btnRecord");
                Play.Wait(0.4f);
                const string history = "2dCanvas/UILayer/UIHistoryRecord(Clone)/listRecordView/m_Content/cell1/";
                Assert.Equal("1", Play.Text(history + "txtRank"));
                Assert.Equal(run[1], Play.Text(history + "txtName"));
                Assert.Equal(run[0], Play.Text(history + "txtScore"));
                Play.Click(history + "btnStory");
                const string story = "2dCanvas/UILayer/UIRecordStory(Clone)/";
                for (int i = 0; i < 20 && !Play.Shown(story + "btnShow"); i++)
                    Play.Wait(0.2f);
                Play.Click(story + "btnShow");
                Assert.Contains(run[1], Play.Text(story + "nodeNote/txtDesc"));
                Assert.Empty(Play.Errors);
            }, folder);
            World.Run(p =>
            {
                // In the first year's save, the system menu's clear empties the list the start
                // screen reads.
                Play.Start(p);
                OpenRecords();
                ContinueCell(2);
                Play.Click(Main + "btnSystem");
                Play.Click(Sys + "tabBtn/1");
                Play.Wait(0.4f);
                Assert.True(Play.Shown(Sys + "PanelRecord/listRecordView/m_Content/cell1"));
                Play.Click(Sys + "PanelRecord/btnClear");
                Assert.Contains("是否清空所有记录？", Play.Screen());
                Play.Click(Tip + "btnOk");
                Play.Wait(0.2f);
                Assert.False(Play.Shown(Sys + "PanelRecord/listRecordView/m_Content/cell1"));
                Assert.True(Play.Shown(Sys + "PanelRecord/imgEmpty"));
                Assert.False(File.Exists(Path.Combine(p, Files + "LocalClearRecordData.bin")));
                Play.Click(Sys + "btnQuit");
                Play.Wait(0.5f);
                Play.Click("2dCanvas/StartView/btnRecord");
                Play.Wait(0.4f);
                Assert.True(Play.Shown("2dCanvas/UILayer/UIHistoryRecord(Clone)/imgEmpty"));
                Assert.False(Play.Shown("2dCanvas/UILayer/UIHistoryRecord(Clone)/listRecordView/m_Content/cell1"));
                Assert.Empty(Play.Errors);
            }, folder);
        }
    }
}
