/*
 * Shows a confirmation popup for choosing a promotion target, built from the TipData passed in as
 * initData. Start fills the title, content and button captions, and shows one or both buttons by
 * btnType. It also adds a warning when a target already exists or the wish-box items do not cover
 * the cost. Confirming runs the supplied sureAction, or else checks the cost and sets the target
 * from tipData.id before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUI;
using DG.Tweening;
using GameBase;
using GameNetCenter;
using GameMgr;
using LitJson;
using Control;

namespace GameUI
{
	public class UICustomerTargetSet : DlgBase
	{
		public Button btnOk;
		public Button btnCancel;
		public Text txtContent;
		public Text txtTip;
		public Text txtTitle;
		private TipData tipData;

		protected override void Start()
		{
			base.Start();

			btnOk.onClick.AddListener(OnBtnOk);
			btnCancel.onClick.AddListener(OnBtnCancel);

			tipData = (TipData)initData;
			txtTitle.text = tipData.title;
			txtContent.text = tipData.content;

			// Null captions keep the text the prefab already has.
			if (tipData.sureStr != null)
			{
				btnOk.transform.GetChild(0).gameObject.GetComponent<Text>().text = tipData.sureStr;
			}
			if (tipData.cancelStr != null)
			{
				btnCancel.transform.GetChild(0).gameObject.GetComponent<Text>().text = tipData.cancelStr;
			}

			btnOk.gameObject.SetActive(tipData.btnType == TipBtnType.SURE || tipData.btnType == TipBtnType.NORMAL);
			btnCancel.gameObject.SetActive(tipData.btnType == TipBtnType.CANCEL || tipData.btnType == TipBtnType.NORMAL);

			// When only one button is shown, it is moved to (0, -115).
			if (tipData.btnType == TipBtnType.SURE)
			{
				btnOk.transform.localPosition = new Vector3(0, -115, 0);
			}
			else if (tipData.btnType == TipBtnType.CANCEL)
			{
				btnCancel.transform.localPosition = new Vector3(0, -115, 0);
			}
			if (CustomerCtrl.GetIntance ().GetTargetCustomerId () > 0) {
				txtTip.gameObject.SetActive (true);
				txtTip.text = "注意：当前仍有正在宣传的顾客，确定要更改吗？";
			} else {
				if (!countCheck ()) {
					txtTip.gameObject.SetActive (true);
					txtTip.text = "<心愿盒>可通过完成顾客心愿获取哦";
				} else {
					txtTip.gameObject.SetActive (false);
				}
			}

		}

		/// <summary>
		/// Reads the customer from tipData.id, so it depends on Start having set tipData first.
		/// </summary>
		private bool countCheck(){
			var id = (int)tipData.id;
			var data = GameDataConfig.getConfigData ("data_customer", id);
			var lv = (int)data ["lv_difficulty"];

			var itemName = (string)GameDataConfig.getConfigData ("data_item", Constant.CUSTOMER_WISHBOX_ID) ["name"];
			return BagCtrl.GetIntance ().GetItemCount (Constant.CUSTOMER_WISHBOX_ID) >= lv;
		}

		public void OnBtnOk()
		{
			// A supplied sureAction replaces the built-in path completely, so the caller does its
			// own cost check and spending.
			if (tipData.sureAction != null)
			{
				tipData.sureAction();
				OnBtnClose();
				return;
			}

			var id = (int)tipData.id;
			var data = GameDataConfig.getConfigData ("data_customer", id);
			var lv = (int)data ["lv_difficulty"];

			var itemName = (string)GameDataConfig.getConfigData ("data_item", Constant.CUSTOMER_WISHBOX_ID) ["name"];
			if (BagCtrl.GetIntance ().GetItemCount (Constant.CUSTOMER_WISHBOX_ID) < lv) {
				EventCenter.Send (EventType.UI_TIP, "<心愿盒>数量不足");
				return;
			}

			CustomerCtrl.GetIntance ().ResetTargetCustomer (id);
			BagCtrl.GetIntance ().UseBagItem (Constant.CUSTOMER_WISHBOX_ID, lv);

			OnBtnClose();
		}

		/// <summary>
		/// Closes the dialog before running cancleAction, which runs only when it is set.
		/// </summary>
		public void OnBtnCancel()
		{
			OnBtnClose();

			if (tipData.cancleAction != null)
			{
				tipData.cancleAction();
			}
		}

		public override void OnBtnSide()
		{
			base.OnBtnSide();
		}
	}
}
