/*
 * Runs the save-slot dialog. On Start it requests the record list from RecordDataCtrl and fills
 * the scroll list from the RECORD_LIST JSON. Start, name and delete requests are sent as
 * toSelectRecord calls with types 1, 2 and 3. rList holds the shown slots, and the 1-based
 * clickIndex marks the slot those requests act on. A RECORD_SELECT reply of type 1 or 2 closes the
 * dialog and starts login, while any other reply refreshes the list. The force toggle writes
 * Server.reLoadMode, and NameCheck rejects names that contain any entry of SentiWords, loaded from
 * the config/SentWords text resource.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using LitJson;

namespace GameUI
{
    using GameNetCenter;
    using GameNetCenter.LocalDataType;
    using Control;
    using GameUI.Comp;

    public class UIRecord : DlgBase
    {
        public CircularScrollView.UICircularScrollView listRecord;

        public Button btnNew;

        public Button btnStart;

        public Button btnDel;

        public Button btnClear;

        public GameObject PanelBtn;

        public GameObject txtTip;

        public GameObject panelName;

        public Button btnCancel;

        public Button btnSure;

        public InputField inputText;

        public TogNode togForce;

        /// <summary>
        /// Slots shown in the list, in reply order, without the record whose index is 7.
        /// </summary>
        List<Record> rList;

        /// <summary>
        /// 1-based list position of the last clicked slot; start, delete and naming all read
        /// rList[clickIndex - 1].
        /// </summary>
        int clickIndex;

        /// <summary>
        /// This list is static and shared by all instances. It is loaded by LoadWords, or by the
        /// first NameCheck when this dialog was never opened (UIRename on a new game).
        /// </summary>
        static string[] SentiWords = null;
        protected override void Awake()
        {
            listRecord.Init(OnRefreshCell, OnClickCell);
            btnDel.onClick.AddListener(OnBtnDel);
            btnStart.onClick.AddListener(OnBtnStart);
            btnCancel.onClick.AddListener(OnBtnCancelName);
            btnSure.onClick.AddListener(OnBtnSureName);
            panelName.SetActive(false);
            PanelBtn.SetActive(false);
            EventCenter.On<string>(EventType.RECORD_LIST, OnGetRecordList);
            EventCenter.On<string>(EventType.RECORD_SELECT, OnRecordSelect);
            rList = new List<Record>();
            btnClear.onClick.AddListener(OnBtnClear);


            // The toggle writes straight to the static Server.reLoadMode, and both are reset to
            // false here, so each opening starts with the toggle off.
            this.togForce.SetOnChanged(OnChangeTog);
            Server.reLoadMode = false;
            this.togForce.isOn = false;
        }

        protected override void Start()
        {
            listRecord.dragEnable(false);
            base.Start();
            // The reply arrives through the RECORD_LIST event and is handled by OnGetRecordList.
            RecordDataCtrl.GetIntance().toGetRecordList();

            InitSentiword();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listRecord.dragEnable(true);
        }

        protected override void OnDestroy()
        {
            EventCenter.Off<string>(EventType.RECORD_LIST, OnGetRecordList);
            EventCenter.Off<string>(EventType.RECORD_SELECT, OnRecordSelect);
            base.OnDestroy();
        }

        private void OnGetRecordList(string data)
        {
            RecordData mRecordData = JsonMapper.ToObject<RecordData>(data);
            rList.Clear();
            foreach(Record rd in mRecordData.rList)
            {
                // The record with index 7 is never listed.
                if(rd.index != 7)
                {
                    rList.Add(rd);
                }
            }
            listRecord.ShowList(rList.Count);
            // Reapplies the button panel for the current selection after new data arrives. A
            // SelectIndex below 1 leaves the panel unchanged.
            OnClickIndex(listRecord.SelectIndex);
        }

        private void OnRecordSelect(string data)
        {
            MSG_SELECT_RECORD mMSG_SELECT_RECORD = JsonMapper.ToObject<MSG_SELECT_RECORD>(data);
            // Types 1 and 2 end the dialog and start login; every other reply type only requests
            // the list again.
            if (mMSG_SELECT_RECORD.type == 2 || mMSG_SELECT_RECORD.type == 1)
            {
                OnBtnClose();
                EventCenter.Send(EventType.LOGIN_START);
            }
            else
                RecordDataCtrl.GetIntance().toGetRecordList();

        }


        private void OnRefreshCell(GameObject cell, int index)
        {
            Text name = FindComp<Text>(cell, "txtName");
            Text money = FindComp<Text>(cell, "txtMoney");
            Text time = FindComp<Text>(cell, "txtTime");
            Image autoIcon = FindComp<Image>(cell, "imgAuto");

            Record info = rList[index - 1];
            autoIcon.gameObject.SetActive(false);
            // Slot index 1 is the auto-save slot and gets the auto icon.
            if(info.index == 1)
            {
                autoIcon.gameObject.SetActive(true);
                name.text = "自动存档";
            }
            else if (info.saveTime == 0 && info.index > 1)
            {
                name.text = info.useName;
            }
            name.text = info.useName;
            money.text = GameBase.Common.FormatMoney(info.money);
            // A saveTime of 0 marks an empty slot, which shows no time text and no money.
            if(info.saveTime == 0)
            {
                time.text = "";
                money.gameObject.SetActive(false);
            }
            else
            {
                time.text = GameBase.Common.FormatTime(info.saveTime);
                money.gameObject.SetActive(true);
            }
            Image image = FindComp<Image>(cell, "imgSelect");
            // The highlight follows listRecord.SelectIndex, which uses the same 1-based numbering
            // as index.
            image.gameObject.SetActive(index == listRecord.SelectIndex);
        }

        private void OnClickCell(GameObject cell, int index)
        {
            clickIndex = index; 
            OnClickIndex(index);

            txtTip.SetActive(false); ;
        }


        private void OnClickIndex(int index)
        {
            // An index below 1 means nothing is selected, and the panel is left as it is.
            if (index < 1)
            {
                return;
            }
            Record info = rList[index - 1];
            // The auto-save slot can be started when it holds data but is never offered for
            // deletion. An empty one shows a tip and hides the panel.
            if (info.index == 1)
            {
                if (info.saveTime == 0)
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "自动存档数据为空");
                    PanelBtn.SetActive(false);
                    return;
                }
                PanelBtn.SetActive(true);
                btnDel.gameObject.SetActive(false);
                btnStart.gameObject.SetActive(true);
            }
            else if (info.saveTime == 0)
            {
                btnDel.gameObject.SetActive(false);
                btnStart.gameObject.SetActive(false);
                PanelBtn.SetActive(false);
            }
            else
            {
                btnDel.gameObject.SetActive(true);
                btnStart.gameObject.SetActive(true);
                PanelBtn.SetActive(true);
            }
        }

        private void OnBtnStart()
        {
            Record info = rList[clickIndex - 1];
            // Request type 1 selects the slot to play; the reply comes back through RECORD_SELECT.
            RecordDataCtrl.GetIntance().toSelectRecord(info.index, info.useName, 1);
        }

        private void OnBtnDel()
        {
            TipData data = new TipData();
            data.content = "是否删除当前存档？";
            data.title = "提示";
            data.cancelStr = "取消";
            data.sureStr = "确认";
            // Deletion runs only from the confirmation popup's sure button.
            data.sureAction = SureDel;
            UIMgr.PopupUI("Tip", data);
        }

        private void SureDel()
        {
            Record info = rList[clickIndex - 1];
            // Request type 3 deletes the slot; OnRecordSelect then refreshes the list unless the
            // reply type is 1 or 2.
            RecordDataCtrl.GetIntance().toSelectRecord(info.index, info.useName, 3);
        }

        private void OnBtnClosePanel()
        { }

        private void OnBtnSureName()
        {
            string useName = inputText.text;
            // Checks run in order: empty name, then NameCheck, then duplicates. A NameCheck
            // failure also clears the field after NameCheck has sent its own tip.
            if (useName.Equals(""))
            {
                EventCenter.Send<string>(EventType.UI_TIP, "不可为空");
                return;
            }
            if(!NameCheck(useName))
            {
                this.inputText.text = "";
                return;
            }
            Record info = rList[clickIndex - 1];
            // Scans entries from list position 1 on and skips the slot being named. A name held by
            // a saved slot (saveTime above 0) is refused, while empty slots with the same name do
            // not block it.
            for (int i = 1; i < rList.Count; ++i )
            {
                Record record = rList[i];
                if(record.useName != "" && info.index != record.index)
                {
                    if (record.saveTime > 0 && record.useName == useName)
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "名字已经被使用");
                        return;
                    }
                }
            }
            panelName.SetActive(false);
            // Request type 2 saves the slot under the entered name.
            RecordDataCtrl.GetIntance().toSelectRecord(info.index, useName, 2);
        }

        private void OnBtnCancelName()
        {
            panelName.SetActive(false);
        }

        private void OnBtnClear()
        {
            // Clears the records through Server, then requests the list again so the view matches.
            Server.GetIntance().ClearRecord();
            RecordDataCtrl.GetIntance().toGetRecordList();
        }

        private void OnChangeTog(bool b)
        {
            Server.reLoadMode = b;
        }

        void InitSentiword()
        {
            StartCoroutine(LoadWords());
        }

        IEnumerator LoadWords()
        {
            // Waits one frame before loading the text asset.
            yield return null;
            var filePath = "config/SentWords";
            var textData = UnityEngine.Resources.Load<TextAsset>(filePath).text;
            // Entries are split on the '、' character.
            SentiWords = textData.Split('、');
        }

        public static bool NameCheck(string t)
        {
            // Loads the list on first use when LoadWords has not run yet.
            if (SentiWords == null)
                SentiWords = UnityEngine.Resources.Load<TextAsset>("config/SentWords").text.Split('、');
            foreach (var item in SentiWords)
            {
                // Empty entries, such as one left by a trailing separator, are skipped because
                // every string contains the empty string. The first match sends a tip and rejects
                // the name.
                if (t.Contains(item) && !item.Equals(""))
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "包含非法字符，请重新输入");
                    return false;
                }
            }
            return true;
        }
    }
}
