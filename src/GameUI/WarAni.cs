/*
 * War-progress dialog. Each frame it adds the frame time to a slider. Once the slider passes 0.99,
 * about one second of game time, it closes and shows a notice. Separately, it cycles the status
 * text's dots once per wall-clock second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using GameBase.Type;
using GameUI;
using DG.Tweening;


namespace GameUI{
public class WarAni : DlgBase {
		public Slider sl;
		public Text txtWar;

		private int warIndex = 1;
		private float valueDel = 0;
		private DateTime pre = DateTime.Now;


		private bool isEnd = false;

		protected override void Awake(){
		}


		protected override void Update(){
			if(isEnd) {
				return;
			}
			ResearchTime();

			if((System.DateTime.Now-pre).TotalMilliseconds>1000){
				WarPool ();
				pre = System.DateTime.Now;
			}
		}

		/*
		 * 重计算战争时间
		 */
		private void ResearchTime(){
				valueDel += Time.deltaTime;
				sl.value = valueDel;
				// isEnd is set before closing so that Update stops before Destroy takes effect.
				if(valueDel > 0.99) {//优先重设倒计时显示
					isEnd = true;
					valueDel = 1;
					OnBtnClose();
                    TipData data = new TipData();
                    data.tipType = TipType.NORMAL;
                    data.content = "战争已经结束啦，待员工回到客栈，再验收他们的战果吧！";
                    data.btnType = TipBtnType.SURE;
                    UIMgr.PopupUI("UITip", data);

				}
		}


		/*
		 * 战争打斗ing
		 */
		private void WarPool(){
			switch(warIndex) {
			case 1:
				txtWar.text = "浴血奋战中.";
				break;
			case 2:
				txtWar.text = "浴血奋战中..";
				break;
			case 3:
				txtWar.text = "浴血奋战中...";
				break;
			default:
				txtWar.text = "浴血奋战中";
				break;
			}

			warIndex ++;

			// The index cycles 1, 2, 3, 0, and index 0 falls to the default case, which shows no
			// dots.
			if(warIndex > 3) {
				warIndex = 0;
			}
		}


		public override void OnBtnSide() {
		}

	}
}
