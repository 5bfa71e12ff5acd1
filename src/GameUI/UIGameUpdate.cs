/*
 * When the dialog starts, downloads the update notes text from GameConfig.updateFilePath, shows it
 * in txtRule and then resizes the scroll content to fit. The coroutine and the deferred resize
 * share txtRule and txtContent, and the resize has to run after the text is set.
 */
using GameBase;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIGameUpdate : DlgBase
    {
        string str = "";
        public Text txtRule;
        public GameObject txtContent;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();


            StartCoroutine(LoadUpdate());

         
        }

        void resetContentSize()
        {
            RectTransform rect2 = txtRule.GetComponent<RectTransform>();

            RectTransform rect = txtContent.GetComponent<RectTransform>();

            // Width is fixed at 530 and height is the rule text's height plus 20, so a 400-high
            // text gives 530 x 420.
            rect.sizeDelta = new Vector2(530, rect2.sizeDelta.y + 20f);
        }

        IEnumerator LoadUpdate()
        {
            string path = GameConfig.updateFilePath;
            UnityWebRequest www = UnityWebRequest.Get(path);
            // UnityWebRequest.timeout is in seconds. On a timeout, HTTP error or network error the
            // text is left unchanged and only a log line is written.
            www.timeout = 4;

            using (www)
            {
                yield return www.SendWebRequest();

                if (www.isHttpError || www.isNetworkError)
                {
                    GameMgr.LogMgr.Log1("version.txt -- " + www.error);
                }
                else
                {
                    txtRule.text = www.downloadHandler.text;

                    // The resize runs as a frame task rather than right after the text assignment,
                    // so txtRule's height is read some frames later.
                    GTimer.GetIntance().AddFrameTask(() =>
                    {
                        resetContentSize();
                    }, 5, 1);
                }
            }
        }

    }
}
