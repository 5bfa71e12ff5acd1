/*
 * A slot picker for saving. Awake wires the buttons, hides the name and button panels, sets up the
 * circular list and subscribes to the record-list and record-select events. Start locks dragging
 * and asks RecordDataCtrl for the list, and StartEnd unlocks dragging. The list reply fills rList
 * and redraws the list. Clicking a row reveals a save button labelled by whether the slot is
 * empty. Saving closes this dialog and opens UISave for that slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using UnityEngine.EventSystems;
using CircularScrollView;
using GameNetCenter;
using Control;
using GameBase;
using GameMap;
using LocalDataType = GameNetCenter.LocalDataType;

namespace GameUI
{
	public class UISaveRecord : DlgBase
	{
		public UICircularScrollView listRecord;
		public Button btnNew;
		public Button btnSave;
		public GameObject PanelBtn;
		public GameObject txtTip;

		public GameObject panelName;
		public Button btnCancel;
		public Button btnSure;
		public InputField inputText;

		/// <summary>
		/// Slots shown in the list, in reply order, with slots 1 and 7 left out.
		/// </summary>
		List<LocalDataType.Record> rList;
		protected override void Awake ()
		{
			btnNew.onClick.AddListener (OnBtnNew);
			btnSave.onClick.AddListener (OnBtnSave);
			panelName.SetActive (false);
			PanelBtn.SetActive (false);
			listRecord.Init (OnRefreshCell, OnClickCell);
			EventCenter.On<string> (EventType.RECORD_LIST, OnGetRecordList);
			EventCenter.On<string> (EventType.RECORD_SELECT, OnRecordSelect);

			rList = new List<LocalDataType.Record> ();
		}

		protected override void Start ()
		{
			listRecord.dragEnable (false);
			base.Start ();
			ControlBase<RecordDataCtrl>.GetIntance ().toGetRecordList ();
		}

		protected override void StartEnd()
		{
			base.StartEnd ();
			listRecord.dragEnable (true);
		}

		protected override void OnDestroy ()
		{
			EventCenter.Off<string> (EventType.RECORD_LIST, OnGetRecordList);
			EventCenter.Off<string> (EventType.RECORD_SELECT, OnRecordSelect);
			base.OnDestroy ();
		}

		void OnGetRecordList(string data)
		{
			LocalDataType.RecordData recordD = JsonMapper.ToObject <LocalDataType.RecordData>(data);
			rList.Clear ();
			foreach (LocalDataType.Record item in recordD.rList) {
				// Slot 1 is the one UISave's daily save writes to; it and slot 7 are never offered
				// here.
				if (item.index == 1 || item.index == 7)
					continue;
				rList.Add (item);
			}
			listRecord.ShowList (rList.Count);
			// Selection is reset to 0, which OnClickIndex treats as no row, so the button panel
			// keeps its current state until a row is clicked.
			listRecord.SelectIndex = 0;
			OnClickIndex (listRecord.SelectIndex);
		}

		void OnRecordSelect(string data)
		{
			MSG_SELECT_RECORD selD = JsonMapper.ToObject <MSG_SELECT_RECORD>(data);
			// Select types 1 and 2 close the dialog and restart login; any other type just reloads
			// the list.
			if (selD.type == 2 || selD.type == 1) {
				OnBtnClose ();
				EventCenter.Send (EventType.LOGIN_START);
			}
			else
				ControlBase<RecordDataCtrl>.GetIntance().toGetRecordList();
		}

		void OnRefreshCell(GameObject cell, int index)
		{
			Text txtName = FindComp<Text>(cell, "txtName");
			Text txtMoney = FindComp<Text>(cell, "txtMoney");
			Text txtTime = FindComp<Text>(cell, "txtTime");
			// The list's cell indices start at 1, while rList starts at 0.
			LocalDataType.Record recordD = rList [index-1];
			txtName.text = recordD.useName;
			txtMoney.text = Common.FormatMoney (recordD.money);
			// A saveTime of 0 marks an empty slot, which shows no time and no money.
			if (recordD.saveTime == 0) {
				txtTime.text = "";
				txtMoney.gameObject.SetActive (false);
			} else {
				txtTime.text = Common.FormatTime (recordD.saveTime);
				txtMoney.gameObject.SetActive (true);
			}

			Image imgSelect = FindComp<Image>(cell, "imgSelect");
			imgSelect.gameObject.SetActive (index == listRecord.SelectIndex);
		}

		void OnClickCell(GameObject cell, int index)
		{
			OnClickIndex (index);
		}

		void OnClickIndex(int index)
		{
			// Index 0 means nothing is selected.
			if (index < 1)
				return;
			LocalDataType.Record recordD = rList [index-1];
			btnNew.gameObject.SetActive (false);
			btnSave.gameObject.SetActive (true);
			if (recordD.saveTime == 0) {
				btnSave.transform.GetChild(0).gameObject.GetComponent<Text>().text = "保存";
			} else {
				btnSave.transform.GetChild(0).gameObject.GetComponent<Text>().text = "覆盖保存";
			}
			PanelBtn.SetActive (true);
			txtTip.SetActive (false);
		}

		void OnBtnSave()
		{
			// Only reachable after a row click has shown btnSave, so SelectIndex is at least 1
			// here.
			LocalDataType.Record recordD = rList [listRecord.SelectIndex-1];
			OnBtnClose ();

			// [1, slot] makes UISave take its non-daily branch and save into this slot.
			List<int> datas = new List<int> ();
			datas.Add (1);
			datas.Add (recordD.index);
			UIMgr.OpenUI ("UISave", datas);
		}
			
		void OnBtnNew()
		{
			inputText.text = "";
			panelName.SetActive (true);
		}
	}
}
