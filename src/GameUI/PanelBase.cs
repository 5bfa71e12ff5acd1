/*
 * PanelBase gives UI panels empty virtual lifecycle hooks, helpers that fetch a child GameObject
 * or component one or two levels down by name, and static getters that pass sprite and prefab
 * requests to GameMgr.TextrueManager. StartView runs the first scene's start screen. Its Start
 * wires the buttons, listens for LOGIN_START and spawns a persistent UI/AudioMgr under 2dCanvas.
 * ShowBtn requests the save list, and the reply sets the button order and reveals the buttons.
 * Starting a new game listens once for RECORD_SELECT before asking for an empty record, and a
 * select of type 1 or 2 sends LOGIN_START, which hides this view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// 界面基类
    /// </summary>
    public class PanelBase : MonoBehaviour
    {
        /// <summary>
        /// Unity calls these by name, and each is public virtual so a panel can override it without
        /// hiding the base method.
        /// </summary>
        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Hook for a panel to redraw its contents; the base version does nothing.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// obj.gameObject is obj itself, so this reads the component on obj and not on a child.
        /// </summary>
        public T FindComp<T>(GameObject obj)
        {
            return obj.gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Transform.Find matches a direct child by name or a slash path, and returns null when
        /// nothing matches, so a missing child stops the call before GetComponent.
        /// </summary>
        public T FindComp<T>(GameObject obj, string name)
        {
            return obj.transform.Find(name).gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Searches two levels, name under obj and then name2 under that, which is the same as
        /// looking up the path "name/name2".
        /// </summary>
        public T FindComp<T>(GameObject obj, string name, string name2)
        {
            return obj.transform.Find(name).Find(name2).gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Same lookups as above, but relative to this panel's own transform.
        /// </summary>
        public T FindComp<T>(string name)
        {
            return transform.Find(name).gameObject.GetComponent<T>();
        }

        public T FindComp<T>(string name, string name2)
        {
            return transform.Find(name).Find(name2).gameObject.GetComponent<T>();
        }

        /// <summary>
        /// These overloads return the found GameObject rather than a component on it.
        /// </summary>
        public GameObject FindObj(GameObject obj, string name)
        {
            return obj.transform.Find(name).gameObject;
        }

        public GameObject FindObj(GameObject obj, string name, string name2)
        {
            return obj.transform.Find(name).Find(name2).gameObject;
        }

        public GameObject FindObj(string name)
        {
            return transform.Find(name).gameObject;
        }

        public GameObject FindObj(string name, string name2)
        {
            return transform.Find(name).Find(name2).gameObject;
        }

        /// <summary>
        /// Static, so these getters work without a panel instance; each only forwards the name to
        /// GameMgr.TextrueManager.
        /// </summary>
        public static Sprite GetUISpr(string name)
        {
            return GameMgr.TextrueManager.GetUISpr(name);
        }

        public static Sprite GetMapSpr(string name)
        {
            return GameMgr.TextrueManager.GetMapSpr(name);
        }

        public static GameObject GetUIObj(string name)
        {
            return GameMgr.TextrueManager.GetUIObj(name);
        }

        public static GameObject GetMapObj(string name)
        {
            return GameMgr.TextrueManager.GetMapObj(name);
        }
    }

    /// <summary>
    /// 首个场景的启始显示界面
    /// </summary>
    public class StartView : MonoBehaviour
    {
        /// <summary>
        /// These fields are never assigned in this class, so they must be linked on the object
        /// before Start runs.
        /// </summary>
        public Button btnRecord;
        public Button btnStart;
        public Button btnContinue;
        public Button btnExit;
        public Text txtLoginTip;
        public Text txtVersion;
        public Button btnGameInfo;
        /// <summary>
        /// Fallback version string, replaced by LoadVersion on success and compared with
        /// PlayerPrefs in _showBtn.
        /// </summary>
        private string curVersion = "1.0";

        void Start()
        {
            btnStart.onClick.AddListener(OnBtnStart);
            btnContinue.onClick.AddListener(OnBtnContinue);
            btnRecord.onClick.AddListener(OnBtnRecord);
            btnExit.onClick.AddListener(OnBtnExitGame);
            btnGameInfo.onClick.AddListener(OnBtnGameInfo);

            // The LOGIN_START listener stays registered until OnDestroy removes it.
            EventCenter.On(EventType.LOGIN_START, OnLogin);

            // The prefab at Resources path UI/AudioMgr is cloned under the object named 2dCanvas
            // and marked to survive scene loads.
            GameObject resBg = Resources.Load("UI/AudioMgr") as GameObject;
            GameObject rootUI = GameObject.Find("2dCanvas");
            GameObject obj = GameObject.Instantiate(resBg);
            obj.transform.SetParent(rootUI.transform);
            GameObject.DontDestroyOnLoad(obj);
        }

        /// <summary>
        /// RECORD_SELECT is removed here too, because a Once listener added by OnBtnStart is still
        /// pending if no select reply has come.
        /// </summary>
        private void OnDestroy()
        {
            EventCenter.Off(EventType.LOGIN_START, OnLogin);
            EventCenter.Off<string>(EventType.RECORD_SELECT, OnRecordSelect);
        }

        /// <summary>
        /// 向服务器登录成功
        /// </summary>
        void OnLogin()
        {
            // Hides the whole start view once login begins.
            gameObject.SetActive(false);
        }

        void OnReStart()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Nothing happens when DayTimeCheck returns false. The Once listener is added before the
        /// record request so that a reply sent during the request still reaches OnRecordSelect.
        /// </summary>
        void OnBtnStart()
        {
            if (!SdkManager.GetIntance().DayTimeCheck())
            {
                return;
            }
            EventCenter.Once<string>(EventType.RECORD_SELECT, OnRecordSelect);
            Control.RecordDataCtrl.GetIntance().CreateNewEmptyRecord();
        }
        void OnBtnContinue()
        {
            if (!SdkManager.GetIntance().DayTimeCheck())
            {
                return;
            }

            // Continue opens the UIRecord popup with no argument.
            UIMgr.PopupUI("UIRecord", null);
        }

        void OnBtnRecord()
        {
            // Opens the history popup with argument 1.
            UIMgr.PopupUI("UIHistoryRecord", 1);
        }

        void OnBtnExitGame()
        {
            Application.Quit();
        }

        // 加载服务器版本信息
        public void InitVersion()
        {
            // Runs as a coroutine because the web request is awaited across frames.
            StartCoroutine(LoadVersion());
        }

        /// <summary>
        /// Reads the text at GameConfig.packVersionPath as lines of "key:value". For example,
        /// "version:1.2" and "resVersion:5" show "版本:1.2.5" and set curVersion to "1.2.5". A
        /// missing key leaves its part empty. On a network or HTTP error only a log line is
        /// written, and curVersion keeps its old value.
        /// </summary>
        IEnumerator<object> LoadVersion()
        {
            string filePath = GameConfig.packVersionPath;
            var www = UnityEngine.Networking.UnityWebRequest.Get(filePath);
            // UnityWebRequest.timeout is in seconds, so the request gives up after 4 seconds.
            www.timeout = 4;
            using (www)
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    GameMgr.LogMgr.Log1("version.txt -- " + www.error);
                }
                else
                {
                    string[] versionMsg = www.downloadHandler.text.Split('\n');
                    string version = "";
                    string resVersion = "";
                    foreach (string msg in versionMsg)
                    {
                        // Splitting on every ':' means str[1] holds only the text between the
                        // first and second colons.
                        string[] str = msg.Split(':');
                        if (str[0] == "version")
                        {
                            version = str[1];
                        }
                        else if (str[0] == "resVersion")
                        {
                            resVersion = str[1];
                        }
                    }

                    txtVersion.text = "版本:" + version + "." + resVersion;
                    // If ShowBtn reaches _showBtn before this line runs, the version check uses
                    // the default "1.0".
                    curVersion = version + "." + resVersion;
                }
            }
        }

        /// <summary>
        /// 隐藏按钮
        /// </summary>
        public void HideBtn()
        {
            // Only the three save-related buttons are hidden; the exit and info buttons keep their
            // state.
            btnRecord.gameObject.SetActive(false);
            btnStart.gameObject.SetActive(false);
            btnContinue.gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示按钮
        /// </summary>
        public void ShowBtn()
        {
            // The buttons are not shown here. The record list is requested, and OnGetRecordList
            // shows them after setting their order.
            GetRecordList();
        }

        /// <summary>
        /// 真正显示按钮
        /// </summary>
        void _showBtn()
        {
            // The view itself is reactivated as well, and the login tip is hidden.
            gameObject.SetActive(true);
            txtLoginTip.gameObject.SetActive(false);
            btnRecord.gameObject.SetActive(true);
            btnStart.gameObject.SetActive(true);
            btnContinue.gameObject.SetActive(true);

            // On the first run the stored string is empty, and after any version change it
            // differs, so the update popup opens once and does not open again until curVersion
            // changes.
            if (PlayerPrefs.GetString("curVersion") != curVersion)
            {
                OnBtnGameInfo();
                PlayerPrefs.SetString("curVersion", curVersion);
            }
        }

        /// <summary>
        /// 请求存档信息
        /// </summary>
        void GetRecordList()
        {
            // The Once listener is registered before the request for the same reason as in
            // OnBtnStart.
            EventCenter.Once<string>(EventType.RECORD_LIST, OnGetRecordList);
            Control.RecordDataCtrl.GetIntance().toGetRecordList();
        }

        void OnGetRecordList(string data)
        {
            // A record with an index other than 7 and a positive saveTime counts as a save. For
            // example, a record with index 2 and saveTime 100 puts Continue first, then Start,
            // then Record. If no record qualifies, the order is Start, Continue, Record.
            GameNetCenter.LocalDataType.RecordData recordData = LitJson.JsonMapper.ToObject<GameNetCenter.LocalDataType.RecordData>(data);
            foreach (GameNetCenter.LocalDataType.Record item in recordData.rList)
            {
                if (item.index != 7 && item.saveTime > 0)
                {
                    // The sibling index sets each button's place among its parent's children.
                    btnContinue.transform.SetSiblingIndex(0);
                    btnStart.transform.SetSiblingIndex(1);
                    btnRecord.transform.SetSiblingIndex(2);
                    _showBtn();
                    return;
                }
            }
            btnStart.transform.SetSiblingIndex(0);
            btnContinue.transform.SetSiblingIndex(1);
            btnRecord.transform.SetSiblingIndex(2);
            _showBtn();
        }

        /// <summary>
        /// 选择存档处理
        /// </summary>
        void OnRecordSelect(string data)
        {
            // Only select types 1 and 2 send LOGIN_START; any other type is ignored.
            GameNetCenter.MSG_SELECT_RECORD msgInfo = LitJson.JsonMapper.ToObject<GameNetCenter.MSG_SELECT_RECORD>(data);
            if (msgInfo.type == 2 || msgInfo.type == 1)
            {
                EventCenter.Send(EventType.LOGIN_START);
            }
        }

        void OnBtnGameInfo()
        {
            // Also runs from _showBtn when the stored version differs.
            UIMgr.PopupUI("UIGameUpdate", null);
        }
    }
}
