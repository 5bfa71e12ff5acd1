/*
 * Plays the end-of-contest results. Counters for first, second, third and the player's own votes
 * count up in turn, then the player's rank text and the next button appear and a contest dialogue
 * opens. Awake reads the current contest and stores its id and rank, and StartEnd begins the
 * chain, where each tween's OnComplete starts the next step. OnDestroy hands the stored rank to
 * the contest controller, so closing the dialog through the next button finishes the contest.
 */
using System;
using System.Collections.Generic;
using Control;
using GameNetCenter.LocalDataType;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameBase;

namespace GameUI
{
	public class UIEndContest : DlgBase
	{
		public Button btnNext;

		int contestId;

		int rank;

		protected override void Awake() {
			base.Awake();
			// Hidden until the count-up chain ends, so the dialog cannot be closed through it
			// early.
			btnNext.gameObject.SetActive(false);
			btnNext.onClick.AddListener(OnBtnClose);
			ContestData data = ContestCtrl.GetIntance().GetCurContest();
			contestId = data.id;
			rank = GetRank(data.votes);
		}

		protected override void StartEnd() {
			ShowFirst();
		}

		public override void OnBtnSide()
		{
		}

		protected override void OnDestroy()
		{
			// EndContest runs with the rank stored in Awake whenever the dialog is destroyed.
			base.OnDestroy();
			ContestCtrl.GetIntance().EndContest(rank);
		}

		void ShowFirst() {
			Dictionary<string, JsonData> cfg = GetConfigData("data_contest", contestId);
			GameObject result = FindObj("imgResult");
			Text txt1 = FindComp<Text>(result, "txtFirst");
			Text txt1Count = FindComp<Text>(result, "txtFirstCount");
			txt1.gameObject.SetActive(true);
			txt1Count.gameObject.SetActive(true);
			int count = 1000;
			Sequence mySequence = DOTween.Sequence();
			// With auto-kill off, DOTween keeps the finished sequence instead of disposing of it
			// on completion.
			mySequence.SetAutoKill(false);
			// Tweens a float from 0 to count over 1.5 s, and Math.Floor shows it as whole numbers,
			// e.g. 412.7 displays as 412. Completion starts the next counter.
			mySequence.Append(DOTween.To((v) => {
				var vInt = Math.Floor(v);
				txt1Count.text = vInt.ToString();
			}, 0, count, 1.5f).OnComplete(() => {
				ShowSecond();
			}));
		
		}
		void ShowSecond() {
			GameObject result = FindObj("imgResult");
			Text txt1 = FindComp<Text>(result, "txtSecond");
			Text txt1Count = FindComp<Text>(result, "txtSecondCount");
			txt1.gameObject.SetActive(true);
			txt1Count.gameObject.SetActive(true);
			int count = 1000;
			Sequence mySequence = DOTween.Sequence();
			mySequence.SetAutoKill(false);
			mySequence.Append(DOTween.To((v) => {
				var vInt = Math.Floor(v);
				txt1Count.text = vInt.ToString();
			}, 0, count, 1.5f).OnComplete(() => {
				ShowThird();
			}));
		}
		void ShowThird() {
			GameObject result = FindObj("imgResult");
			Text txt1 = FindComp<Text>(result, "txtThird");
			Text txt1Count = FindComp<Text>(result, "txtThirdCount");
			txt1.gameObject.SetActive(true);
			txt1Count.gameObject.SetActive(true);
			int count = 1000;
			Sequence mySequence = DOTween.Sequence();
			mySequence.SetAutoKill(false);
			mySequence.Append(DOTween.To((v) => {
				var vInt = Math.Floor(v);
				txt1Count.text = vInt.ToString();
			}, 0, count, 1.5f).OnComplete(() => {
				ShowSelf();
			}));
		}
		void ShowSelf() {
			// Rank is recomputed from the latest votes into a local that shadows the field; a rank
			// above 0 shows the place, otherwise the not-ranked text.
			int count = ContestCtrl.GetIntance().GetCurContest().votes;
			int rank = GetRank(count);
			GameObject result = FindObj("imgResult");
			Text txt1 = FindComp<Text>(result, "txtMy");
			Text txt1Count = FindComp<Text>(result, "txtMyCount");
			Text txtRank = FindComp<Text>(result, "txtMyRank");
			txt1.gameObject.SetActive(true);
			txt1Count.gameObject.SetActive(true);
			if (rank > 0) {
				txtRank.text = "第" + rank + "名";
			} else {
				txtRank.text = "未上榜";
			}

			int fcount = count;
			Sequence mySequence = DOTween.Sequence();
			mySequence.SetAutoKill(false);
			mySequence.Append(DOTween.To((v) => {
				var vInt = Math.Floor(v);
				txt1Count.text = vInt.ToString();
			}, 0, fcount, 1.5f).OnComplete(() => {
				// The rank text and next button appear only after the player's own count finishes.
				txtRank.gameObject.SetActive(true);
				btnNext.gameObject.SetActive(true);
				//弹出对话
				OnBtnEnd();
			}));
		}

		/// <summary>
		/// Opens the wish-talk dialog with a contest-type talk entry.
		/// </summary>
		void OnBtnEnd() {
			TalkData data = new TalkData();
			data.talkType = TalkType.CONTEST;
			Dictionary<string, JsonData> cfg = GetConfigData("data_contest", contestId);
			data.talkId = 1002;
			UIMgr.PopupUI("UIWishTalk", data);
		}

		int GetRank(int votes) {
			return 0;
		}
	}
}
