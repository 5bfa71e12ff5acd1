/*
 * Shows the result of a finished run: the score counts up and the player's rank is reported. Start
 * fetches the newest record from PlayerCtrl. StartEnd asks the server for the clear-record list,
 * and OnGetList finds the rank by matching the record's time before starting the animation. After
 * the count-up the result and next button appear, and one second later UIRecordStory opens.
 * Destroying the dialog opens UIWishTalk with the RECORD_HISTORY talk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using DG.Tweening;
using LitJson;
using GameBase;


namespace GameUI
{
	public class UINewHistory : DlgBase
	{
		public Button btnNext;
		public Text txtCurScore;
		public Text txtMaxScore;
		public GameObject imgSay;
		public GameObject imgNew;
		ClearRecord record;
		int rank=0;
		protected override void Start()
		{
			imgNew.gameObject.SetActive(false);
			btnNext.gameObject.SetActive(false);
			this.btnNext.onClick.AddListener(OnBtnClose);
			base.Start();
			record=PlayerCtrl.GetIntance().GetNewRecord();
		}

		protected override void StartEnd()
		{
			base.StartEnd();
			// The one-shot handler is registered before the request is sent, so it is in place
			// when the reply arrives.
			NetEventCenter.Once<string>(MSG_PROTO.SERVER_CLEAR_RECORD_LIST, this.OnGetList);
			NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_GET_CLEAR_RECORD_LIST, "");
			
		}

		public override void OnBtnSide()
		{

		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			TalkData data=new TalkData();
            data.talkType=TalkType.NORMAL;
            data.talkId=Constant.RECORD_HISTORY;

            UIMgr.PopupUI("UIWishTalk",data);
		}

        void OnGetList(string data)
        {
			ClearRecordData cell =  LitJson.JsonMapper.ToObject<ClearRecordData>(data);
			int maxMoney=0;
			foreach (ClearRecord item in cell.list)
			{
				// Entries are matched on time. If none matches, rank stays 0 and the message
				// reports rank 0.
				if(item.time==record.time)
				{
					rank=item.rank;
				}
				if(item.rank==1)
				{
					maxMoney=item.score;
				}
			}
			ShowScore(maxMoney);
            
        }

		void ShowScore(int max)
		{
			Sequence seq = DOTween.Sequence();
			seq.SetAutoKill(true);
			// Counts txtCurScore up from 0 to record.score over 2.5 seconds, flooring each value
			// so that only whole amounts are formatted.
			seq.Append(DOTween.To((float v) =>
			{
				double a = Math.Floor(v);
				txtCurScore.text =Common.FormatMoney((int)a) ;
			},0, record.score, 2.5f));
			
			
			seq.AppendCallback(()=>
			{
				ShowResult();
			});
			seq.AppendInterval(1);
			seq.OnComplete(()=>
			{
				UIMgr.PopupUI("UIRecordStory",record);
			});
			
			txtMaxScore.text=Common.FormatMoney(record.maxMoney );
		}

		void ShowResult()
		{
			btnNext.gameObject.SetActive(true);
			// The new-record image appears only for first place.
			if(rank==1)
			{
				imgNew.gameObject.SetActive(true);
			}
			imgSay.gameObject.SetActive(true);
			FindComp<Text>(imgSay,"txtSay").text="根据资产统计，得到了"+rank+"名! 再接再励吧";
		}

		void OnBtnRecord()
		{
			UIMgr.PopupUI("UIHistoryRecord", null);
		}

		
	}
}
