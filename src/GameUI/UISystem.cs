/*
 * Drives the settings dialog: sound toggles and a volume slider, quit and save buttons, a list of
 * clear records loaded from the server, and paged help text from data_game_help. Awake registers
 * the record-list reply handler before StartEnd sends the request, so the reply has a handler
 * waiting. OnGetList then stores the parsed records, which RefreshList and OnBtnStory read by
 * 1-based index. Help pages are keyed by the config entry keys that InitHelp gathers, and the next
 * and previous buttons wrap around them.
 */
using System;
using System.Collections.Generic;
using CircularScrollView;
using GameBase;
using GameMgr;
using GameNetCenter;
using UnityEngine;
using UnityEngine.UI;
using GameUI.Comp;
using Control;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class UISystem : DlgBase
    {
        public TogNode togMusic;
        public TogNode togSound;

        public Slider proSound;
        
        //Quit
        public Button btnQuit;
        
        
        //Save
        public Button btnSave;
        
        //LoadHistory
        public Button btnClear;
        public TabBtn tabBtn;
        public UICircularScrollView listRecordView;
        public GameObject imgEmpty;

        /// <summary>
        /// Holds the last record list received from the server or reset locally; the list cells and
        /// story buttons index into it.
        /// </summary>
        private ClearRecordData clearRecord;

        //help
        public Button btnPre;
        public Button btnNext;
        /// <summary>
        /// Current help page, 1-based, which the paging buttons keep between 1 and maxPage.
        /// </summary>
        private int page = 1;
        private int maxPage = 1;
        public Text txtRule;
        public Text txtName;
        /// <summary>
        /// Config keys of data_game_help in enumeration order; page n shows the entry at strList[n
        /// - 1].
        /// </summary>
        private List<int> strList;



        protected override void Awake()
        {
            tabBtn.Init(OnClickTab);
            listRecordView.Init(RefreshList);

            btnQuit.onClick.AddListener(OnBtnQuit);
            btnSave.onClick.AddListener(OnBtnSave);
            btnNext.onClick.AddListener(OnBtnNext);
            btnPre.onClick.AddListener(OnBtnPre);
            btnClear.onClick.AddListener(OnBtnClear);

            // Registered here, before StartEnd sends the request, so that the reply is caught.
            NetEventCenter.Once<string>(MSG_PROTO.SERVER_CLEAR_RECORD_LIST, OnGetList);
        }

        protected override void Start()
        {
            base.Start();
            InitSetting();
            InitHelp();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_GET_CLEAR_RECORD_LIST, "");
        }

       /// <summary>
       /// Parses the JSON reply into ClearRecordData, sizes the list to its entries, and shows the
       /// empty image when there are none.
       /// </summary>
       private void OnGetList(string data)
       {
           clearRecord =  LitJson.JsonMapper.ToObject<ClearRecordData>(data);
           listRecordView.ShowList(clearRecord.list.Count);
           imgEmpty.gameObject.SetActive(clearRecord.list.Count == 0);

       }

        private void OnClickTab(int index)
        {
        }

        private void OnBtnSave()
        {
            UIMgr.PopupUI("UISaveRecord", null);
        }

        /// <summary>
        /// RecordDataCtrl handles the quit first; then this dialog closes and QUIT_GAME is
        /// broadcast.
        /// </summary>
        private void OnBtnQuit()
        {
            RecordDataCtrl.GetIntance().QuitGame();
            OnBtnClose();
            EventCenter.Send(EventType.QUIT_GAME);
        }
        
        
        /// <summary>
        /// Values are applied before the listeners are attached, so loading the saved state does
        /// not call back into AudioMgr; the slider always opens at 0.5 rather than at a saved
        /// level.
        /// </summary>
        public void InitSetting()
        {
            var gameSetting = PlayerCtrl.GetIntance().GetSetting();
            
            togMusic.SetTog(gameSetting.bgSound);
            togSound.SetTog(gameSetting.effSound);
            proSound.value = 0.5f;
            
            togMusic.SetOnChanged(OnClickMusic);
            togSound.SetOnChanged(OnClickSound);
            proSound.onValueChanged.AddListener(OnSoundChange);
        }


        /// <summary>
        /// A toggle that is on means audible, hence the negation in the mute call.
        /// </summary>
        private void OnClickMusic(bool v)
        {
           AudioMgr.GetIntance().MuteMusic(!v);
        }
    
        private void OnClickSound(bool v)
        {
            AudioMgr.GetIntance().MuteSound(!v);
        }

       private void OnSoundChange(float v)
        {
          AudioMgr.GetIntance().UpdateMusicValue(v);
        }


        # region 初始展示
        /// <summary>
        /// Index is 1-based. Old listeners are removed first so that a cell refreshed again does
        /// not open several stories from one click.
        /// </summary>
        private void RefreshList(GameObject cell, int index)
        {
            var txtRank = FindComp<Text>(cell, "txtRank");
            var txtScore = FindComp<Text>(cell, "txtScore");
            var txtName =FindComp<Text>(cell, "txtName");
            var data = clearRecord.list[index - 1];
            txtRank.text = data.rank.ToString();
            txtName.text = data.name;
            txtScore.text = data.score.ToString();

            var btnStory = FindComp<Button>(cell, "btnStory");
            btnStory.onClick.RemoveAllListeners();
            btnStory.onClick.AddListener(() => OnBtnStory(index));

        }

        private void OnBtnStory(int index)
        {
            var data = clearRecord.list[index - 1];
            UIMgr.PopupUI("UIRecordStory", data);
            
        }

        private void OnBtnClear()
        {
            TipData tipData = new TipData();
            tipData.content = "是否清空所有记录？";
            tipData.title = "提示";
            tipData.cancelStr = "取消";
            tipData.sureStr = "确认";
            tipData.sureAction = SureDel;
            UIMgr.PopupUI("Tip", tipData);
        }

        /// <summary>
        /// Sends the delete request and resets the local list at once, so the view redraws without
        /// waiting for a server reply.
        /// </summary>
        private void SureDel()
        {
            NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_DEL_CLEAR_RECORD_LIST, "");
            clearRecord = new ClearRecordData();
            listRecordView.ShowList(clearRecord.list.Count);
            
            imgEmpty.gameObject.SetActive(clearRecord.list.Count == 0);
        }

        # endregion

        #region 帮助

        /// <summary>
        /// Every help entry becomes one page, so maxPage equals the number of entries.
        /// </summary>
        private void InitHelp()
        {
            var datas = GameDataConfig.getConfig("data_game_help");
            strList=new List<int>();
            foreach (var data in datas)
            {
                strList.Add(data.Key);
            }
            maxPage = strList.Count;
            RefreshPage();

        }

        private void ShowRuleInfo()
        {
            var data = GameDataConfig.getConfigData("data_game_help", strList[page-1]);
            var desc = Common.convHtml((string) data["desc"]);
            txtRule.text = desc;
            txtName.text = (string) data["name"];

        }

        /// <summary>
        /// Wraps past the last page to the first; for example, with 4 pages, next on page 4 shows
        /// page 1.
        /// </summary>
        private void OnBtnNext()
        {
            page++;
            if (page > maxPage)
            {
                page = 1;
            }
            RefreshPage();
        }

        /// <summary>
        /// Wraps below the first page to the last; with 4 pages, previous on page 1 shows page 4.
        /// </summary>
        private void OnBtnPre()
        {
            page--;
            if (page < 1)
            {
                page = maxPage;
            }
            RefreshPage();
        }

        private void RefreshPage()
        {
            ShowRuleInfo();
        }

        #endregion
        
    }
}
