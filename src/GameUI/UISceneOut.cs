/*
 * The outing menu with market, hero market, travel and chef-place buttons. Awake sets each
 * button's overlay from FuncCtrl. The market is unlocked if either CARP or FARMER is open. Travel
 * and chef place also show a cooldown until game time reaches their open time. Start sizes the
 * dialog to its parent and scales the panel in over 0.3 s, then NoticeSet adds an animation to
 * buttons with pending notices. Each click checks the function again with the flag set to true
 * before opening its popup and closing this menu.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.EventSystems;
using GameNetCenter;
using Control;
using GameBase;
using GameMap;
using DG.Tweening;

namespace GameUI
{
	public class UISceneOut : DlgBase
	{
		public GameObject panelBtn;
		public Button btnMarket;
		public Button btnHeroMarket;
		public Button btnTravel;
		public Button btnChefPlace;

		protected override void Awake ()
		{
			if (ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CARP, false) || ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.FARMER, false))
			{
				SetBtnLock (btnMarket, false);
			}
			else
			{
				SetBtnLock (btnMarket, true);
			}
			// The hero market has only a lock state, with no cooldown.
			SetBtnLock (btnHeroMarket, !ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.HERO_MARKET, false));

			GameTimeData timeD = GameMap.TimeMgr.GetIntance().GetGameTime();
			if (ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.TRAVEL, false))
			{
				SetBtnLock (btnTravel, false);
				double cdTick = ControlBase<FuncCtrl>.GetIntance ().GetFuncOpenTime (FuncType.TRAVEL);
				// Ready once the current game tick has reached the recorded open time; otherwise
				// the cooldown overlay shows.
				if (timeD.dTick >= cdTick)
					SetBtnCooldown (btnTravel, false);
				else
					SetBtnCooldown (btnTravel, true);
			}
			else
			{
				SetBtnLock (btnTravel, true);
			}

			if (ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CHEF_PLACE, false))
			{
				SetBtnLock (btnChefPlace, false);
				double cdTick = ControlBase<FuncCtrl>.GetIntance ().GetFuncOpenTime (FuncType.CHEF_PLACE);
				if (timeD.dTick >= cdTick)
					SetBtnCooldown (btnChefPlace, false);
				else
					SetBtnCooldown (btnChefPlace, true);
			}
			else
			{
				SetBtnLock (btnChefPlace, true);
			}

			btnMarket.onClick.AddListener (OnBtnMarket);
			btnHeroMarket.onClick.AddListener (OnBtnHeroMarket);
			btnTravel.onClick.AddListener (OnBtnTravel);
			btnChefPlace.onClick.AddListener (OnBtnChefPlace);
		}

		/// <summary>
		/// A locked button shows both the lock and close images, and its cooldown image is always
		/// hidden.
		/// </summary>
		void SetBtnLock(Button btn, bool lockFunc)
		{
			Image imgLock = FindComp<Image>(btn.gameObject, "imgLock");
			Image imgClose = FindComp<Image>(btn.gameObject, "imgClose");
			Image imgCool = FindComp<Image>(btn.gameObject, "imgCool");
			imgClose.gameObject.SetActive (lockFunc);
			imgLock.gameObject.SetActive (lockFunc);
			imgCool.gameObject.SetActive (false);
		}

		/// <summary>
		/// A cooling button shows the close and cooldown images without the lock. Because it runs
		/// after SetBtnLock, its overlay wins.
		/// </summary>
		void SetBtnCooldown(Button btn, bool cool)
		{
			Image imgLock = FindComp<Image>(btn.gameObject, "imgLock");
			Image imgClose = FindComp<Image>(btn.gameObject, "imgClose");
			Image imgCool = FindComp<Image>(btn.gameObject, "imgCool");
			imgClose.gameObject.SetActive (cool);
			imgLock.gameObject.SetActive (false);
			imgCool.gameObject.SetActive (cool);
		}

		protected override void Start ()
		{
			RectTransform imgBgRect = GetComponent<RectTransform>();
			RectTransform parentRect = transform.parent as RectTransform;
			// The dialog takes the full size of its parent rect.
			imgBgRect.sizeDelta = new Vector2 (parentRect.rect.width, parentRect.rect.height);

			// 动画处理
			panelBtn.transform.localScale = Vector3.zero;
			panelBtn.transform.DOScale (new Vector3(1, 1, 1), 0.3f).SetEase (Ease.OutQuart).OnComplete (delegate() 
			{
				NoticeSet();
			});
		}

		void NoticeSet()
		{
			if (ControlBase<FuncCtrl>.GetIntance().HasNotice(FuncType.CARP) || ControlBase<FuncCtrl>.GetIntance().HasNotice(FuncType.FARMER))
			{
				Common.AddBtnAni2 (btnMarket.gameObject);
			}
			if (ControlBase<FuncCtrl>.GetIntance().HasNotice(FuncType.HERO_MARKET))
			{
				Common.AddBtnAni2 (btnHeroMarket.gameObject);
			}
			if (ControlBase<FuncCtrl>.GetIntance().HasNotice(FuncType.TRAVEL))
			{
				Common.AddBtnAni2 (btnTravel.gameObject);
			}
		}

		void OnBtnMarket()
		{
			if (ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CARP, true) || ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.FARMER, true))
			{
				UIMgr.PopupUI("UIMarket", null);
				OnBtnClose ();
			}
		}

		void OnBtnTravel()
		{
			// A failed travel check ends the click with no tip from here.
			if (!ControlBase<TravelCtrl> .GetIntance().CheckTravel())
				return;
			WarOpen warD = ControlBase<ContestCtrl> .GetIntance().warOpenData();
			GameTimeData timeD = GameMap.TimeMgr.GetIntance().GetGameTime();
			int[] datas = Common.FormatTime3 (warD.backTime);
			// This is true if the war has ended in a different month or year,
			// or if the status is 0.
			if (warD.sta == TravelStatus.END && (datas[1] != timeD.mon || datas[0] != timeD.year) || (int)warD.sta == 0)
			{
				if (ControlBase<FuncCtrl>.GetIntance().IsFuncOpen(FuncType.TRAVEL, timeD.dTick, true))
				{
					UIMgr.PopupUI("UITravel", null);
					OnBtnClose ();
				}
				// The travel notice is cleared whenever the war check passes, even if the function
				// is not yet open.
				ControlBase<FuncCtrl>.GetIntance().DelNotice (FuncType.TRAVEL);
			}
			else
			{
				// While the war is still on, a confirm-only tip is shown and the notice is kept.
				TipData tipD = new TipData();
				tipD.tipType = TipType.NORMAL;
				tipD.btnType = TipBtnType.SURE;
				tipD.title = "提示";
				tipD.content = "外面正在战乱中，等平息了再出门游历吧！！";
				UIMgr.PopupUI ("UITip", tipD);
			}
		}

		void OnBtnHeroMarket()
		{
			if (ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.HERO_MARKET, true))
			{
				UIMgr.PopupUI("UIHeroMarket", null);
				OnBtnClose ();
			}
			// The hero-market notice is cleared on every click, whether or not the popup opened.
			ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.HERO_MARKET);
		}

		void OnBtnChefPlace()
		{
			GameTimeData timeD = GameMap.TimeMgr.GetIntance().GetGameTime();
			if(ControlBase<FuncCtrl>.GetIntance().IsFuncOpen(FuncType.CHEF_PLACE, timeD.dTick, true))
			{
				UIMgr.PopupUI("UIChefPlace", null);
				OnBtnClose ();
			}
		}
	}
}
