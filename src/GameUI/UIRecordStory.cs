/*
 * Shows an end-of-run story built from a cleared-run record. Start takes the record from initData,
 * loads the template text from entry 1 of "data_record_story", expands its bracketed tokens
 * through convHtml, then hands the result to ShowNote. ShowNote fades the note panel in and types
 * the text out with a DOTween tween kept in txtTweener. OnBtnShow lets the player skip to the end
 * of that tween. GetConditionDesc turns a numeric stat into a config description by finding the
 * first condition range that holds the value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;
using GameBase;
using GameNetCenter;
using GameMap;
using DG.Tweening;
using LocalDataType = GameNetCenter.LocalDataType;

namespace GameUI
{
	public class UIRecordStory : DlgBase
	{
		public Button btnShow;
		public Button btnNext;
		/// <summary>
		/// The running typewriter tween, or null when no typing is in progress; OnBtnShow completes
		/// it early and its own OnComplete clears it.
		/// </summary>
		public Tweener txtTweener;
		public Text txtScore;
		public Text txtScoreMax;

		protected override void Start () 
		{
			btnShow.onClick.AddListener (OnBtnShow);
			// initData must be a ClearRecord; any other type makes this cast throw before anything
			// is shown.
			LocalDataType.ClearRecord data = (LocalDataType.ClearRecord)initData;
			string descStr = "";
			Dictionary<string, JsonData> tipData = GetConfigData("data_record_story", 1);
			descStr = (string)tipData["desc"];
			// An empty template skips the whole story: both buttons appear at once and the method
			// returns, so the score texts are never filled.
			if (descStr == "")
			{
				btnShow.gameObject.SetActive(true);
				btnNext.gameObject.SetActive(true);
				return;
			}
			else
			{
				// Both buttons stay hidden while the note fades in; the callbacks in ShowNote turn
				// them back on.
				btnShow.gameObject.SetActive(false);
				btnNext.gameObject.SetActive(false);
			}
			string newStr = convHtml (descStr, data);
			ShowNote (newStr);
			txtScore.text = Common.FormatMoney (data.money);
			txtScoreMax.text = Common.FormatMoney (data.maxMoney);
		}

		public override void OnBtnSide(){
			
		}

		private void OnBtnShow(){
			// A visible btnNext means typing has already finished, so a second tap does nothing.
			if (btnNext.gameObject.activeInHierarchy)
			{
				return;
			}
			if (txtTweener != null)
			{
				// Complete jumps the typewriter straight to the full text instead of waiting out
				// its duration.
				txtTweener.Complete();
			}
			btnNext.gameObject.SetActive(true);
		}

		/// <summary>
		/// Fades the note's CanvasGroup from 0 to 1 over 1.5 s, and only then starts typing.
		/// </summary>
		private void ShowNote(string newStr)
		{
			GameObject nodeNote = FindObj ("nodeNote");
			nodeNote.SetActive (true);
			Image imgMain = FindComp<Image>(nodeNote);
			// btnShow stays hidden during the fade, so it cannot be tapped before txtTweener
			// exists.
			btnShow.gameObject.SetActive(false);
			Text txt = FindComp<Text>(nodeNote, "txtDesc");
			int i = 0;
			CanvasGroup nodeCanGroup = nodeNote.GetComponent<CanvasGroup>();
			nodeCanGroup.alpha = 0.0f;
			nodeCanGroup.DOFade (1, 1.5f).OnComplete (delegate() {
				// Duration grows with text length at 0.05 s per character; for example, 40
				// characters take 2 s. The count includes the colour markup added by convHtml.
				float fTimeL = newStr.Length*0.05f;
				// The third argument enables rich text, so the colour tags from Common.ColorText
				// are applied rather than typed out as raw characters.
				txtTweener = txt.DOText(newStr,fTimeL,true,ScrambleMode.None,null);
				txtTweener.OnComplete(delegate() {
					btnShow.gameObject.SetActive(true);
					txtTweener = null;
					btnNext.gameObject.SetActive(true);
				});
				// Linear easing makes characters appear at a steady rate.
				txtTweener.SetEase(Ease.Linear);
				i++;
				// btnShow comes back as soon as typing starts, so the player can tap it to skip
				// through OnBtnShow.
				btnShow.gameObject.SetActive(true);

			});
		}

		/// <summary>
		/// 从简要信息转换成可以显示的信息
		/// ctype:name:desc
		/// 类型:颜色:真实显示
		/// </summary>
		public string convHtml(string str,LocalDataType.ClearRecord data)
		{
			// Tokens have the form [type:colour:text]. Each recognised type is swapped for
			// coloured text taken from the record or from config. Unknown types, and tokens that
			// split into anything but three parts, are left untouched. For example, "[1:red:x]
			// wins" becomes ColorText("red", data.name) + " wins".
			if (str.Length == 0) {
				return str;
			}
			// Each part may hold any character except square brackets, so a colon inside the third
			// part gives more than three pieces after Split, and that token is skipped.
			MatchCollection mc = Regex.Matches (str, @"\[([^\[\]]*?):([^\[\]]*?):([^\[\]]*?)\]");
			// Matches are taken from str, while replacements go into desStr by text rather than by
			// position. Earlier replacements therefore cannot shift later matches.
			string desStr = string.Copy (str);
			foreach (Match item in mc) 
			{
				string val = item.ToString ();
				// Strips the surrounding brackets; for example, "[2:ff0:x]" becomes "2:ff0:x".
				val = val.Substring(1,val.Length-2);
				string[] vals = val.Split(':');
				if (vals.Length == 3)
				{
					// int.Parse throws on a non-numeric type field, which aborts the whole
					// conversion.
					int type = int.Parse(vals[0]);
					string color = vals[1];
					if (type == 0) 
					{
						string p = vals [2];
						// Type 0 shows the token's own third part. Replace swaps every identical
						// token at once, so a repeated token is handled on its first match.
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, p));
					}
					else if (type == 1) 
					{
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, data.name));
					}
					else if (type == 2) 
					{
						string desc = GetConditionDesc(2, data.wealthRank);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 3) 
					{
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color,data.customerCount.ToString()));
					}
					else if (type == 4) 
					{
						string desc = GetConditionDesc(4, data.popular);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 5) 
					{
						string desc = GetConditionDesc(5, data.customerCount);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 6) 
					{
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color,data.clerkTotalCount.ToString()));
					}
					else if (type == 7) 
					{
						string desc = GetConditionDesc(7, data.clerkStarCount);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 8) 
					{
						string desc = GetConditionDesc(8, data.teamBuffCount);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 9) 
					{
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color,data.menuCount.ToString()));
					}
					else if (type == 10) 
					{
						string desc = GetConditionDesc(10, data.menuStarCount);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
					else if (type == 11) 
					{
						Dictionary<string, JsonData> clerkData = GetConfigData("data_clerk", data.bestClerkId);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, (string)clerkData["name"]));
					}
					else if (type == 12) 
					{
						string teamName = Common.GetRoleStateName (data.bestTeam);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, teamName));
					}
					else if (type == 20) 
					{
						// Type 20 uses the money bracket only when selectResult is 0. Any other
						// result uses the fixed "desc4" text of config entry 20.
						if (data.selectResult == 0)
						{
							string desc = GetConditionDesc(20, data.money);
							desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));
						}
						else
						{
							Dictionary<string, JsonData> tipData = GetConfigData("data_record_story_desc", type);
							string descF = (string)tipData["desc"+4];
							desStr = desStr.Replace (item.ToString (), Common.ColorText (color, descF));
						}
					}
					else if (type == 21) 
					{
						string desc = GetConditionDesc(21, data.warCount);
						desStr = desStr.Replace (item.ToString (), Common.ColorText (color, desc));	
					}
				}
			}
			return desStr;
		}

		/// <summary>
		/// Scans the "condition" array of config entry type. A one-element entry [n] matches value
		/// == n. A two-element entry [min, -1] matches value &gt;= min, and [min, max] matches
		/// min..max inclusive. Entries of any other length are skipped. The first match at index i
		/// selects key "desc" + (i+1); with no match the result is "desc1". For example, conditions
		/// [[0],[1,5],[6,-1]] and value 3 give "desc2".
		/// </summary>
		string GetConditionDesc(int type,int value)
		{
			Dictionary<string, JsonData> tipData = GetConfigData("data_record_story_desc", type);
			JsonData condition = tipData["condition"];
			int val = 1;
			for (int i = 0; i < condition.Count; i++) 
			{
				if (condition [i].Count == 1 && value == (int)condition [i] [0])
				{
					val = i+1;
					break;
				}
				else if (condition [i].Count == 2)
				{
					if ((int)condition [i] [1] == -1 && value >= (int)condition [i] [0])
					{
						val = i+1;
						break;
					}
					else if (value >= (int)condition [i] [0] && value <= (int)condition [i] [1])
					{
						val = i+1;
						break;
					}
				}
			}
			string desc = (string)tipData["desc"+val];
			return desc;
		}
	}
}
