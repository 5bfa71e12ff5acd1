/*
 * A save-progress dialog. initData is a list whose first value picks the mode: 0 is a silent daily
 * save into slot 1, and anything else saves into the slot given by the second value. After 0.5 s
 * every data controller writes its record data and the map operations are saved, then a
 * CLIENT_SAVE message carries the slot and player name. The SERVER_SAVE reply only sets saveOk.
 * Update notices the flag and runs SaveEnd, which closes the dialog, reports the save to the SDK
 * and shows a tip unless the save was automatic. OnDestroy unsubscribes and refreshes contest
 * wealth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.EventSystems;
using GameNetCenter;
using GameMap;
using Control;
using GameBase;

namespace GameUI
{
	public class UISave : DlgBase
	{
		/// <summary>
		/// Target slot sent in the save message; it stays -1 until a save is scheduled.
		/// </summary>
		int recordIndex = -1;
		int frame;
		/// <summary>
		/// Cycles 0 to 5, advancing once every 10 frames in Update.
		/// </summary>
		int strIndex;
		bool isAutoSave = false;

		/// <summary>
		/// Set by the network callback and acted on in the next Update, so SaveEnd always runs from
		/// Update.
		/// </summary>
		bool saveOk = false;

		protected override void Awake()
		{
			base.Awake ();
			NetEventCenter.On<string> (MSG_PROTO.SERVER_SAVE,onSaveOk);
		}

		protected override void Start ()
		{
			RectTransform parentRect = transform.parent as RectTransform;
			RectTransform imgBgRect = GetComponent<RectTransform>();
			imgBgRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, parentRect.rect.height);
			imgBgRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, parentRect.rect.width);
			// initData must be a List<int> with at least one value, and with a second value when
			// the first is not 0.
			List<int> initList = (List<int>)initData;
			if (initList[0] == 0)
			{
				toSaveDaily ();
				isAutoSave = true;
			}
			else
			{
				toSaveRecord (initList [1]);
			}
		}

		public override void OnBtnSide(){
			
		}

		protected override void Update ()
		{
			base.Update ();
			frame++;
			if (frame == 10)
			{
				strIndex ++;
				// Wraps after 5, so the cycle is 0,1,2,3,4,5,0…
				if (strIndex == 6)
				{
					strIndex = 0;
				}
				frame = 0;
			}

			if (saveOk) {
				SaveEnd ();
			}
		}

		protected override void OnDestroy ()
		{
			NetEventCenter.Off<string> (MSG_PROTO.SERVER_SAVE,onSaveOk);
			base.OnDestroy ();
			ControlBase<ContestCtrl>.GetIntance ().UpdateWealth ();
		}

		void onSaveOk(string data)
		{
			saveOk = true;
		}

		void SaveEnd()
		{
			OnBtnClose ();
			GameNetCenter.LocalDataType.BaseUserInfo baseData = ControlBase<PlayerCtrl>.GetIntance ().GetBaseInfo ();
			GameTimeData timeD = TimeMgr.GetIntance ().GetGameTime ();
			// Months elapsed since the start; for example, year 2, month 3 gives 12 + 3 = 15.
			string timeMon = ((timeD.year-1)*12+timeD.mon).ToString ();
			SdkManager.GetIntance().GameAutoSave (baseData.playerName,baseData.gameLv.ToString(),baseData.cion.ToString(),timeMon);
			if (!isAutoSave) {
				EventCenter.Send(EventType.UI_TIP, "保存成功!");
			}
			return;
		}

		// 从指定地方开始保存
		void toSaveRecord(int index)
		{
			// With no current record nothing is scheduled, so this dialog never sends a save
			// request and saveOk is never set by it.
			if (ControlBase<RecordDataCtrl> .GetIntance().GetCurRecordIndex () < 0)
				return;
			recordIndex = index;
			// Invoke looks the method up by its string name, so renaming StartSaveTread silently
			// stops the save.
			Invoke ("StartSaveTread", 0.5f);
		}

		void toSaveDaily()
		{
			if (ControlBase<RecordDataCtrl> .GetIntance().GetCurRecordIndex () < 0)
				return;
			// The daily save always writes to slot 1, whatever slot is current.
			recordIndex = 1;
			Invoke ("StartSaveTread", 0.5f);
		}

		void SendSaveMsg()
		{
			MSG_SAVE_RECORD sendSave = new MSG_SAVE_RECORD ();
			sendSave.index = recordIndex;
			sendSave.name = ControlBase<PlayerCtrl>.GetIntance ().GetPlayerName();
			string jsonStr = JsonMapper.ToJson (sendSave);
			NetMgr.GetIntance ().sendMsg (MSG_PROTO.CLIENT_SAVE, jsonStr);
		}

		void StartSaveTread()
		{
			// Local controller data is written before the save message goes out.
			SaveSceneDataThread ();
			SendSaveMsg ();
		}

		/// <summary>
		/// Runs inside the Invoke call. It calls SaveFuncRecordData on each controller in a fixed
		/// order, then saves the map's pending operations through Server.
		/// </summary>
		void SaveSceneDataThread()
		{
			DataCtrl playerCtrl = ControlBase<PlayerCtrl>.GetIntance();
			playerCtrl.SaveFuncRecordData ();
			DataCtrl bagCtrl = ControlBase<BagCtrl>.GetIntance();
			bagCtrl.SaveFuncRecordData ();
			DataCtrl clerkCtrl = ControlBase<ClerkCtrl>.GetIntance();
			clerkCtrl.SaveFuncRecordData ();
			DataCtrl customCtrl = ControlBase<CustomerCtrl>.GetIntance();
			customCtrl.SaveFuncRecordData ();
			DataCtrl dataCtrl = ControlBase<DailyDataCtrl>.GetIntance();
			dataCtrl.SaveFuncRecordData ();
			DataCtrl menuCtrl = ControlBase<MenuCtrl>.GetIntance();
			menuCtrl.SaveFuncRecordData ();
			DataCtrl tableCtrl = ControlBase<TableCtrl>.GetIntance();
			tableCtrl.SaveFuncRecordData ();
			DataCtrl marketCtrl = ControlBase<MarketCtrl>.GetIntance();
			marketCtrl.SaveFuncRecordData ();
			DataCtrl heroCtrl = ControlBase<HeroMarketCtrl>.GetIntance();
			heroCtrl.SaveFuncRecordData ();
			DataCtrl travalCtrl = ControlBase<TravelCtrl>.GetIntance();
			travalCtrl.SaveFuncRecordData ();
			DataCtrl taskCtrl = ControlBase<TaskCtrl>.GetIntance();
			taskCtrl.SaveFuncRecordData ();
			DataCtrl wishCtrl = ControlBase<WishCtrl>.GetIntance();
			wishCtrl.SaveFuncRecordData ();
			DataCtrl contestCtrl = ControlBase<ContestCtrl>.GetIntance();
			contestCtrl.SaveFuncRecordData ();
			DataCtrl letterCtrl = ControlBase<LetterCtrl>.GetIntance();
			letterCtrl.SaveFuncRecordData ();
			DataCtrl stressCtrl = ControlBase<StressCtrl>.GetIntance();
			stressCtrl.SaveFuncRecordData ();
			FuncCtrl funcCtrl = ControlBase<FuncCtrl>.GetIntance();
			funcCtrl.SaveFuncRecordData ();

			// mapctrl
			Server.GetIntance ().SaveMapOpt ();

		}
	}
}
