// Stand-in for the game's native Android SDK helper (sign-in and ads): answers the static calls
// that SdkAndroid makes through AndroidJavaClass, as the native side would, with a message to the
// SdkManager object's OnJavaBack on a later frame.
using System.Collections.Generic;
using UnityEngine;

namespace Sdk
{
    public class NativeSdk
    {
        // funcIds of UnityFunc on the game's side
        const int ON_INIT = 1, ON_LOGIN = 2, ON_SHOW_ADS = 99;

        readonly string target;
        readonly Queue<string> answers = new Queue<string>();

        /// <summary>Registers the stand-in for the Java class; answers go to the object named target.</summary>
        public static NativeSdk Register(string javaClass, string target)
        {
            var sdk = new NativeSdk(target);
            AndroidJavaClass.Register(javaClass, sdk.CallStatic);
            return sdk;
        }

        NativeSdk(string target)
        {
            this.target = target;
            var pump = new GameObject("NativeSdk");
            Object.DontDestroyOnLoad(pump);
            pump.AddComponent<Pump>().sdk = this;
        }

        object CallStatic(string method, object[] args)
        {
            switch (method)
            {
                case "SdkInit":
                    Answer(ON_INIT, "platformId", "1");
                    Answer(ON_LOGIN, "username", "player", "uid", "1", "token", "local");
                    break;
                case "SdkLogin":
                    Answer(ON_LOGIN, "username", "player", "uid", "1", "token", "local");
                    break;
                case "ShowAds":
                    // the ad is watched to its end (result 4)
                    Answer(ON_SHOW_ADS, "type", args[0].ToString(), "result", "4");
                    break;
                // RealNameCheck and the reports get no answer: the game's own defaults stand.
            }
            return null;
        }

        void Answer(int funcId, params string[] pairs)
        {
            var data = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2)
                data.Add("\"" + pairs[i] + "\":\"" + pairs[i + 1] + "\"");
            answers.Enqueue("{\"funcId\":\"" + funcId + "\",\"dicData\":{" + string.Join(",", data) + "}}");
        }

        /// <summary>Hands one queued answer a frame to the target, as UnitySendMessage does.</summary>
        class Pump : MonoBehaviour
        {
            public NativeSdk sdk;

            void Update()
            {
                if (sdk.answers.Count == 0)
                    return;
                GameObject go = GameObject.Find(sdk.target);
                if (go != null)
                    go.SendMessage("OnJavaBack", sdk.answers.Dequeue());
            }
        }
    }
}
