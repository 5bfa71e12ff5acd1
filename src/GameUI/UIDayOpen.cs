/*
 * Runs the day-opening dialog, showing the day's popularity value, the current popular dish and
 * the targeted customer. From it the player can start, pick a customer, open the dish screen or
 * spend a refresh item on a new popular dish. Start reads the bool passed as initData, subscribes
 * SetTargetCustomer to the customer-target event and draws the first state. OnDestroy removes that
 * subscription and, when the flag was set, runs the player's level check. Swapping the popular
 * dish is animated, and the start and refresh buttons stay hidden until the animation chain ends.
 */
using System.Collections.Generic;
using Control;
using GameNetCenter.LocalDataType;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameBase;
using GameMap;

namespace GameUI
{
	public class UIDayOpen : DlgBase
	{
		public Button btnStart;
		public Button btnCustomer;
		public Button btnResetCustomer;
		public Button btnRefreshMenu;
		public Text txtPopular;
		public GameObject nodeMenu;
		public GameObject nodeCustomer;
		public Image imgMenuCur;
		public Image imgMenuNext;
		public GameObject nodeContent;
		public ScrollRect menuScrol;

		bool lvCheck = false;



		protected override void Start()
		{
			// initData must hold a boxed bool; any other value makes the cast fail.
			lvCheck = (bool)initData;
			menuScrol.enabled = false;
			base.Start();
			btnStart.onClick.AddListener(OnBtnStart);
			btnCustomer.onClick.AddListener(OnBtnCustomer);
			btnRefreshMenu.onClick.AddListener(OnBtnRefreshMenu);
			btnResetCustomer.onClick.AddListener(OnBtnCustomer);
			// Paired with the Off call in OnDestroy, so the handler of a destroyed dialog does not
			// stay registered.
			EventCenter.On(EventType.CUSTOMER_TARGET_CHANGE, SetTargetCustomer);

			SetPopular();
			SetTargetCustomer();

			SetPopularMenu(false);

			FindComp<Button>(nodeMenu, "btnOpenMenu").onClick.AddListener(OnBtnMenu);
		}

		/// <summary>
		/// Empty and without a base call, so the base side action does not run for this dialog.
		/// </summary>
		public override void OnBtnSide()
		{
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventCenter.Off(EventType.CUSTOMER_TARGET_CHANGE, SetTargetCustomer);
			if (lvCheck)
			{
				PlayerCtrl.GetIntance().GameLvUpdateCheck();
			}
		}

		void OnBtnStart()
		{
			OnBtnClose();
		}

		void SetPopular()
		{
			float popular = MapOptManager.GetIntance().GetDayPopular();
			txtPopular.text = popular.ToString();
		}

		/// <summary>
		/// 设置流行菜品
		/// </summary>
		void SetPopularMenu(bool force)
		{
			// Id 0 means there is no popular dish, so the node is hidden and nothing else is
			// drawn.
			int menuId = MenuCtrl.GetIntance().GetPopularMenu();
			if (menuId == 0)
			{
				nodeMenu.SetActive(false);
				return;
			}
			else
			{
				nodeMenu.SetActive(true);
			}
			Dictionary<string, JsonData> cfg = GetConfigData("data_menu", menuId);
			Text txtName = FindComp<Text>(nodeMenu, "txtName");
			txtName.text = ((string)cfg["name"]);
			imgMenuCur.sprite = GetUISpr("ItemIcon-" + (string)cfg["icon"]);
			imgMenuCur.SetNativeSize();

			// When ResetPopularMenu reports true, the popular dish has been replaced: the new id
			// is read and the old icon animates out before the new one appears. Otherwise only the
			// refresh button is shown.
			if (MenuCtrl.GetIntance().ResetPopularMenu(force))
			{
				btnRefreshMenu.gameObject.SetActive(false);
			
				int newId = MenuCtrl.GetIntance().GetPopularMenu();
				Dictionary<string, JsonData> newConfig = GetConfigData("data_menu", newId);
				imgMenuNext.sprite = GetUISpr("ItemIcon-" + (string)newConfig["icon"]);
				imgMenuNext.SetNativeSize();
				nodeContent.transform.localPosition = new Vector3(0, 0, 0);

				btnStart.gameObject.SetActive(false);
				Sequence seq = DOTween.Sequence();
				seq.SetAutoKill();
				// Four yoyo loops of 0.5 s fade the icon to 0.1 alpha and back twice, so it blinks
				// for 2 s and ends fully visible.
				seq.Append(imgMenuCur.DOFade(0.1f, 0.5f).SetLoops(4, LoopType.Yoyo));
				seq.OnComplete(() => {
					menuScrol.enabled = false;
					// Scrolls the content up 92 units in 0.5 s to bring the next icon into view;
					// only after that is the name swapped.
					nodeContent.transform.DOLocalMoveY(92, 0.5f, false).OnComplete(() => {
						//切换下一个菜单
						txtName.text = ((string)newConfig["name"]);
						Sequence seqNext = DOTween.Sequence();
						seqNext.SetAutoKill();
						seqNext.Append(imgMenuNext.DOFade(0.1f, 0.5f).SetLoops(4, LoopType.Yoyo));
						seqNext.OnComplete(() => {
							// The buttons return only after the last blink, so start or refresh
							// cannot be pressed mid-swap.
							btnStart.gameObject.SetActive(true);
							btnRefreshMenu.gameObject.SetActive(true);
						});
					});
				});
			}
			else
			{
				btnRefreshMenu.gameObject.SetActive(true);
			}

		}



		/// <summary>
		/// 点击刷新食谱
		/// </summary>
		void OnBtnRefreshMenu()
		{
			TipData data = new TipData();
			// The item count is read once when the prompt is built, and the confirm action uses
			// that captured value.
			int cardCount = BagCtrl.GetIntance().GetItemCount(Constant.REFRESH_ITEM_ID);
			int cost = 1; //消耗一个刷新券
			string costStr = Common.ColorText("green", cost.ToString());
			data.content = string.Format("是否消耗{0}个刷新券，刷新当前季节流行菜品？", costStr);
			if (cardCount <= 0)
			{
				data.content += "\n" + Common.ColorText("red2", "(刷新券可通过元宝商城获得)");
			}
			data.btnType = TipBtnType.NORMAL;
			// With no items, confirming only shows a tip. Otherwise one item is used and a forced
			// reset runs, which animates if the popular dish changes.
			data.sureAction = () => {
				if (cardCount <= 0)
				{
					EventCenter.Send(EventType.UI_TIP, "刷新券数量不足，可通过元宝商城获得");
				}
				else
				{
					BagCtrl.GetIntance().UseBagItem(Constant.REFRESH_ITEM_ID, 1);
					SetPopularMenu(true);
				}
			};

			UIMgr.PopupUI("UITip", data);



		}

		#region 顾客
		/// <summary>
		/// Id 0 means there is no target customer, so the detail node is hidden and the pick button
		/// shown instead. This also reruns on every target-change event.
		/// </summary>
		void SetTargetCustomer()
		{
			int customerId = CustomerCtrl.GetIntance().GetTargetCustomerId();
			if (customerId == 0)
			{
				nodeCustomer.SetActive(false);
				btnCustomer.gameObject.SetActive(true);
				return;
			}
			else
			{
				nodeCustomer.SetActive(true);
				btnCustomer.gameObject.SetActive(false);
			}
			Dictionary<string, JsonData> cfg = GetConfigData("data_customer", customerId);
			string res_name = (string)cfg["res_name"];
			Image imgHead = FindComp<Image>(nodeCustomer, "imgHead");
			Text txtName = FindComp<Text>(nodeCustomer, "txtName");
			txtName.text = ((string)cfg["name"]);
			imgHead.sprite = Common.GetCustomerRoleSpr(res_name);
			imgHead.SetNativeSize();
		}

		/// <summary>
		/// Both the customer button and the reset-customer button open the same customer manager.
		/// </summary>
		void OnBtnCustomer()
		{
			UIMgr.PopupUI("UICustomerMgr");
		}
		#endregion

		void OnBtnMenu()
		{
			UIMgr.PopupUI("UIFoodMgr");
		}

	}
}
