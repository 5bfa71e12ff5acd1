using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>Starts the game as the host does and drives it as a player would; runs inside World.Run.</summary>
    public static class Play
    {
        /// <summary>Errors and exceptions the game logged since the start.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>A scene file that Start loads beside the host's first scene (e.g. host/UpdateScene.prefab).</summary>
        public static string AddScene;

        public static void Start(string persistent, float seconds = 2)
        {
            Application.logMessageReceived += (message, trace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Errors.Add(message);
            };
            Host.Scene.Build(persistent);
            if (AddScene != null)
                EngineHost.LoadScene(AddScene);
            Wait(seconds);
        }

        /// <summary>
        /// A new game from the first call behind the start button's health check
        /// (StartView.OnBtnStart), then the load until the clock can run.
        /// </summary>
        public static void NewGame(string persistent)
        {
            Start(persistent);
            NewRecord();
        }

        /// <summary>A new game from the start screen, behind its health check, then the load.</summary>
        public static void NewRecord()
        {
            var view = Find("2dCanvas/StartView").GetComponent<GameUI.StartView>();
            EventCenter.Once(EventType.RECORD_SELECT, (EventCallBack<string>)Delegate.CreateDelegate(typeof(EventCallBack<string>), view, "OnRecordSelect"));
            Control.RecordDataCtrl.GetIntance().CreateNewEmptyRecord();
            Load();
        }

        /// <summary>
        /// A new game through the intro as a player takes it: the talk clicked through, the inn named
        /// with the name UIRename offers, the first dish set as signature dish (as the guide asks),
        /// its talk tapped through and the dialogs left open closed, so the clock runs.
        /// </summary>
        public static void Intro(string persistent)
        {
            NewGame(persistent);
            TakeIntro();
        }

        /// <summary>The intro of a new game, once loaded, as Intro takes it.</summary>
        public static void TakeIntro()
        {
            StartTalk();
            Click("2dCanvas/UILayer/UIRename(Clone)/btnSure");
            Real(0.5f);
            // The guide opens UIFoodMgr, which keeps itself open until a signature dish is set:
            // a click on a dish puts it in the first free slot.
            const string dish = "2dCanvas/UILayer/UIFoodMgr(Clone)/listFood/m_Content/cell1";
            if (Shown(dish))
                Click(dish);
            Real(0.3f);
            // That is a step of the guide: its talk (UITaskTalk) is tapped through.
            const string guide = "2dCanvas/UILayer/UITaskTalk(Clone)/btnShow";
            for (int i = 0; i < 100 && Shown(guide); i++)
                Click(guide);
            CloseDialogs();
        }

        /// <summary>Clicks the intro talk (UIStartTalk, tasks 101 to 103) through, up to UIRename.</summary>
        public static void StartTalk()
        {
            const string talk = "2dCanvas/UILayer/UIStartTalk(Clone)";
            for (int i = 0; i < 100 && Find(talk) != null; i++)
            {
                if (Shown(talk + "/btnShow/btnMsg"))
                    Click(talk + "/btnShow/btnMsg");
                else if (Shown(talk + "/btnShow"))
                    Click(talk + "/btnShow");
                Real(0.2f);
            }
        }

        /// <summary>
        /// Closes every open dialog by its close (or OK) button, top first; a talk is tapped
        /// through (btnShow) and a fight that pops up is skipped (btnJump).
        /// </summary>
        public static void CloseDialogs()
        {
            Transform layer = Find("2dCanvas/UILayer").transform;
            for (int i = 0; i < 20 && layer.childCount > 0; i++)
            {
                string dlg = "2dCanvas/UILayer/" + layer.GetChild(layer.childCount - 1).name + "/";
                foreach (string button in new[] { "UIBg/btnClose", "btnClose", "btnSure", "btnShow", "nodeStart/nodeTip/btnJump" })
                    if (Shown(dlg + button))
                    {
                        Click(dlg + button);
                        break;
                    }
                Real(0.1f);
            }
        }

        /// <summary>UILoad fills its bar on the wall clock: lets real time pass while frames run.</summary>
        public static void Load()
        {
            for (int i = 0; i < 30 && Find("2dCanvas/UILayer/UILoad(Clone)") == null; i++)
                Wait(0.1f);
            Until(() => Find("2dCanvas/UILayer/UILoad(Clone)") == null);
            Real(0.3f);
        }

        /// <summary>Frames with real time passing, for what runs on the wall clock (GTimer, UILoad).</summary>
        public static void Real(float seconds)
        {
            for (int i = 0; i < seconds * 20; i++)
            {
                Wait(0.05f);
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Frames with real time passing until done holds, each step first answering what is open
        /// on the way; false after two minutes of wall clock, as CI's machine may be busy.
        /// </summary>
        public static bool Until(Func<bool> done, Action step = null)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            if (done())
                return true;
            do
            {
                if (clock.Elapsed.TotalSeconds > 120)
                    return false;
                step?.Invoke();
                Real(0.1f);
            } while (!done());
            Wait(0.05f);   // what opened on the last frame starts (and fills itself in) on the next
            return true;
        }

        public static void Wait(float seconds) => EngineHost.RunFor(seconds);

        public static GameObject Find(string path) => EngineHost.FindByPath(path);

        public static bool Shown(string path)
        {
            GameObject go = Find(path);
            return go != null && go.activeInHierarchy;
        }

        /// <summary>Clicks the object once it is shown (a dialog opens on a later frame).</summary>
        public static void Click(string path)
        {
            Until(() => Shown(path));
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
                throw new InvalidOperationException("no active object " + path);
            HostInput.Click(go);
            Wait(0.2f);
        }

        /// <summary>Types into the InputField at path through the host's `type` (no text empties it).</summary>
        public static void Type(string path, string text)
        {
            Until(() => Shown(path));
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
                throw new InvalidOperationException("no active object " + path);
            Host.Program.Command("type " + path + " " + text);
            Wait(0.2f);
        }

        public static string Text(string path)
        {
            Until(() => Find(path) != null);
            return Find(path).GetComponent<Text>().text;
        }

        public static string Screen() => Host.Program.Screen();

        /// <summary>Whether the screen shows the text: tips queue and are paced on the wall clock.</summary>
        public static bool Tipped(string text) => Until(() => Screen().Contains(text));
    }
}
