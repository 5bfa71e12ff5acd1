/*
 * A rename dialog that starts with a random name from PlayerCtrl, which the random button can
 * replace. On confirm it rejects an empty name and any name that fails UIRecord.NameCheck. It
 * strips one trailing 客栈 and rejects the name if nothing is left. It then renames the player with
 * 客栈 appended, closes itself and the start background, and opens the main layer and main map.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using UnityEngine.EventSystems;
using GameNetCenter;
using Control;
using GameBase;
using GameMap;

namespace GameUI
{
	public class UIRename : DlgBase
	{
		public InputField inputText;
		public Button btnSure;
		public Button btnRandom;

		protected override void Start ()
		{
			base.Start ();

			btnSure.onClick.AddListener (OnBtnSure);
			btnRandom.onClick.AddListener (OnBtnRandom);

			string cName = ControlBase<PlayerCtrl>.GetIntance ().RandomName ();
			inputText.text = cName;
		}

		public override void OnBtnSide(){
		}
			
		public void OnBtnRandom()
		{
			string cName = ControlBase<PlayerCtrl>.GetIntance ().RandomName ();
			inputText.text = cName;
		}

		void OnBtnSure()
		{
			string str = inputText.text;
			if (str.Equals(""))
			{
				EventCenter.Send(EventType.UI_TIP, "不可为空");
				return;
			}
			else if (UIRecord.NameCheck(str) == false)
			{
				// A failed name check clears the field without sending a tip from here.
				inputText.text = "";
				return;
			}
			// This removes a trailing "客栈" so it is not doubled.
			if (str.EndsWith ("客栈"))
			{
				str = str.Substring (0, str.Length - 2);
			}
			// For example, an input of exactly 客栈 is empty after stripping and is refused as too
			// simple.
			if (str.Equals("")) {
				EventCenter.Send(EventType.UI_TIP, "太简单");
				inputText.text = "";
				return;
			}
			// 林家 and 林家客栈 both end up as 林家客栈. The move into the main game only happens after this
			// rename succeeds.
			ControlBase<PlayerCtrl>.GetIntance ().Rename (str+"客栈");
			OnBtnClose ();

			// 关闭开头界面
			UIMgr.CloseDlg ("UIStartBg");
			UIMgr.openView("UIMainLayer", "打开 main");
			MapMain.GetIntance().OpenMainMap();
		}
	}
}
