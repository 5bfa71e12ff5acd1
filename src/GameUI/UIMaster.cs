/*
 * Hub dialog whose four buttons each open another dialog as a popup. Start shows the clerk, menu
 * and customer buttons only when their functions are open, and marks pending notices with a button
 * animation. The handbook button is always shown and carries no notice.
 */
namespace GameUI
{
	using UnityEngine.UI;
	using Control;

	public class UIMaster : DlgBase 
	{
		public Button btnClerk;
		public Button btnMenu;
		public Button btnCustomer;
		public Button btnHandbook;

		protected override void Awake()
		{
			base.Awake ();

			btnClerk.onClick.AddListener (OnBtnClerk);
			btnMenu.onClick.AddListener (OnBtnMenu);
			btnCustomer.onClick.AddListener (OnBtnCustomer);
			btnHandbook.onClick.AddListener (OnBtnHandbook);
		}

		protected override void Start()
		{
			base.Start ();

			var index = (int)initData;

			if (!ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CLERK_MGR, false)) 
			{
				btnClerk.gameObject.SetActive (false);
			}
			else
			{
				btnClerk.gameObject.SetActive (true);
			}

			if (!ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.FOOD_MGR, false)) 
			{
				btnMenu.gameObject.SetActive (false);
			}
			else
			{
				btnMenu.gameObject.SetActive (true);
			}

			if (!ControlBase<FuncCtrl>.GetIntance ().IsFuncOpen (FuncType.CUSTOMER_MGR, false)) 
			{
				btnCustomer.gameObject.SetActive (false);
			}
			else
			{
				btnCustomer.gameObject.SetActive (true);
			}

			NoticeSet ();
		}

		private void NoticeSet()
		{
			if (ControlBase<FuncCtrl>.GetIntance ().HasNotice (FuncType.CLERK_MGR)) 
			{
				GameBase.Common.AddBtnAni2 (btnClerk.gameObject);
			}

			if (ControlBase<FuncCtrl>.GetIntance ().HasNotice (FuncType.FOOD_MGR)) 
			{
				GameBase.Common.AddBtnAni2 (btnMenu.gameObject);
			}

			if (ControlBase<FuncCtrl>.GetIntance ().HasNotice (FuncType.CUSTOMER_MGR)) 
			{
				GameBase.Common.AddBtnAni2 (btnCustomer.gameObject);
			}
		}

		/// <summary>
		/// Each notice handler stops its button animation and deletes the notice before opening the
		/// dialog, so the next NoticeSet does not animate the button again.
		/// </summary>
		private void OnBtnClerk()
		{
			GameBase.Common.StopAni (btnClerk.gameObject);
			ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.CLERK_MGR);
			UIMgr.PopupUI ("UIClerkMgr", null);
		}

		private void OnBtnCustomer()
		{
			GameBase.Common.StopAni (btnCustomer.gameObject);
			ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.CUSTOMER_MGR);
			UIMgr.PopupUI ("UICustomerMgr", null);
		}

		private void OnBtnMenu()
		{
			GameBase.Common.StopAni (btnMenu.gameObject);
			ControlBase<FuncCtrl>.GetIntance ().DelNotice (FuncType.FOOD_MGR);
			UIMgr.PopupUI ("UIFoodMgr", null);
		}

		/// <summary>
		/// No function or notice check applies here; the handbook opens with no arguments.
		/// </summary>
		private void OnBtnHandbook()
		{
			UIMgr.PopupUI ("UIHandbook", null);
		}
	}

}
