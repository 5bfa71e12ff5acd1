/*
 * Tests what the game shows at launch: the start screen with its buttons and version text, update
 * notes shown on a folder's first launch only, and the night-time health check that blocks Start
 * and Continue. UpdateNotesShowOncePerVersion passes one folder to two runs, so the second launch
 * sees the state saved by the first.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsToTheStartScreen() => World.Run(persistent =>
        {
            Play.Start(persistent);
            Assert.True(Play.Shown("2dCanvas/StartView/btnStart"));
            Assert.True(Play.Shown("2dCanvas/StartView/btnContinue"));
            Assert.True(Play.Shown("2dCanvas/StartView/btnRecord"));
            Assert.Equal("版本:1.0", Play.Text("2dCanvas/StartView/txtVersion"));
            Assert.Empty(Play.Errors);
        });

        [Fact]
        public void UpdateNotesShowOncePerVersion()
        {
            // Both runs share this folder, so the second start reads what the first one stored.
            string persistent = World.NewFolder();
            World.Run(p =>
            {
                Play.Start(p);
                string notes = File.ReadAllText(Path.Combine(Host.Scene.Root, "Assets/StreamingAssets/update.txt"));
                Assert.Contains("UIGameUpdate(Clone)", Play.Screen());
                // The dialog shows the first line of the project's update.txt.
                Assert.Contains(notes.Split('\n')[0], Play.Screen());
            }, persistent);
            World.Run(p =>
            {
                Play.Start(p);
                Assert.DoesNotContain("UIGameUpdate", Play.Screen());
            }, persistent);
        }

        [Fact]
        public void StartAndContinueAreBlockedAtNightByTheHealthCheck() => World.Run(persistent =>
        {
            // SdkManager.DayTimeCheck with the game's defaults: no play from 0:00 to 8:59
            bool night = DateTime.Now.Hour <= 8;
            Play.Start(persistent);
            Play.Click("2dCanvas/StartView/btnContinue");
            Assert.Equal(night, Play.Screen().Contains("健康提示"));
            Assert.Equal(!night, Play.Screen().Contains("UIRecord(Clone)"));
            Play.Click("2dCanvas/StartView/btnStart");
            // Gives the new record a moment to be written before the save file is checked.
            Play.Wait(1);
            Assert.Equal(!night, File.Exists(Path.Combine(persistent, "resources/StreamingFile/jx_sanguo_7.bin")));
        });
    }
}
