/*
 * Creates and tracks dialogs and views on the 2dCanvas. A name listed in localDic loads from
 * Resources under UI/, and any other name comes from the layout.ui asset bundle, which is loaded
 * asynchronously when the object is not yet available. Dialogs go under UILayer and are recorded
 * in dlgList in opening order, newest last. A shared mask sits at the position of the newest popup
 * and forwards clicks to it. A CLOSE_DLG event removes an entry that is flagged closed, and when
 * the list empties, opens that TalkUICheck deferred are replayed one at a time. Views go under
 * ViewLayer in a separate list with no mask, pause or queue.
 */
namespace GameUI {
	using System.Collections.Generic;
	using UnityEngine;

	public class UIMgr : MonoBehaviour 
	{
		private static string localPrefabPath = "UI";
		private static string defaultAssetName = "layout.ui";

		/// <summary>
		/// Set in Start, so the static OpenUI, PopupUI, CloseDlg and openView calls need Start to
		/// have run first.
		/// </summary>
		public static UIMgr _intance;
		/// <summary>
		/// Only the keys are read: a key sends the name to Resources, and the load path uses the
		/// requested name itself.
		/// </summary>
		private Dictionary<string,string> localDic;
		/// <summary>
		/// Maps a dialog name to a bundle that is loaded before the dialog. Start leaves it empty,
		/// so _loadBundle then calls back at once.
		/// </summary>
		private Dictionary<string,string>assetDic;

		public GameObject uiMask;

		/// <summary>
		/// isPop marks dialogs opened through PopupUI; only those count for the mask and for mask
		/// clicks.
		/// </summary>
		private class DlgUIData
		{
			public GameObject dlg;
			public bool isPop;
			public string name;
			public DlgBase script;
		}

		private class ViewUIData
		{
			public GameObject view;
			public string name;
			public UIBase script;
		}

		/// <summary>
		/// A deferred open that stays in nextDataList until OpenNextDlg replays it.
		/// </summary>
		private class NextOpenData
		{
			public string name;
			public object argv;
			public bool isPop;
		}

		private List<DlgUIData> dlgList;
		private List<ViewUIData> viewList;
		private List<NextOpenData> nextDataList;

		public static UIMgr GetIntance ()
		{
			return UIMgr._intance;		
		}

		void Start()
		{
			_intance = this;

			localDic = new Dictionary<string, string>();
			localDic.Add ("Tip","Tip");
			localDic.Add ("UILogin","UILogin");
			localDic.Add ("UILoad","UILoad");
			localDic.Add ("UIRecord","UIRecord");
			localDic.Add ("UISaveRecord","UISaveRecord");
			localDic.Add ("UISave","UISave");
			localDic.Add ("UIBuffTest","UISaveRecord");
			localDic.Add ("UIRename","UIRename");
			localDic.Add ("UIHistoryRecord","UIHistoryRecord");
			localDic.Add ("UIRecordStory","UIRecordStory");
			localDic.Add ("UIStartBg","UIStartBg");
			localDic.Add ("UIGameUpdate","UIGameUpdate");

			assetDic = new Dictionary<string, string>();

			dlgList = new List<DlgUIData>();
			viewList = new List<ViewUIData>();
			nextDataList = new List<NextOpenData> ();

			TouchEventListener.AddEventListenr(uiMask).onclick = onClickMask;

			EventCenter.On<string> (EventType.CLOSE_DLG, onCloseDlg);
			EventCenter.On (EventType.CLOSE_ALL_DLG, onCloseAllDlg);

			EventCenter.On<string> (EventType.CLOSE_VIEW, onCloseView);
			EventCenter.On (EventType.CLOSE_ALL_VIEW, onCloseAllView);
		}

		void OnDestroy()
		{
			EventCenter.Off<string> (EventType.CLOSE_DLG, onCloseDlg);
			EventCenter.Off (EventType.CLOSE_ALL_DLG, onCloseAllDlg);

			EventCenter.Off<string> (EventType.CLOSE_VIEW, onCloseView);
			EventCenter.Off (EventType.CLOSE_ALL_VIEW, onCloseAllView);
		}

		/// <summary>
		/// Returns the DlgBase already on the instance; name is not read and no component is added.
		/// </summary>
		MonoBehaviour addScript (GameObject dlg,string name)
		{
			DlgBase m =dlg.GetComponent<DlgBase>();
			return m;
		}

		MonoBehaviour addViewScript (GameObject dlg,string name)
		{
			UIBase m =dlg.GetComponent<UIBase>();
			return m;
		}

		void Update()
		{

		}

		public static void OpenUI(string name ,object argv = null)
		{
			_intance._openDlg (name, false, argv);
		}

		public static void PopupUI(string name ,object argv = null)
		{
			_intance._openDlg (name, true, argv);
		}

		public static void CloseOneDlg()
		{
			_intance.closeOne ();
		}

		/// <summary>
		/// Closes the newest dialog with this name that is not already closing, through its own
		/// ToClose; unknown names are ignored.
		/// </summary>
		public static void CloseDlg(string name)
		{
			DlgBase dlg = _intance.GetDlg (name);
			if (dlg == null) {
				return;
			}

			dlg.ToClose (DlgCloseType.BTN);
		}

		/// <summary>
		/// A view already open under this name is left as it is, so argv is not delivered again.
		/// </summary>
		public static void openView(string name ,object argv)
		{
			if (_intance._isOpenView (name)) {
				return;
			}

			if (_intance.localDic.ContainsKey (name)) {
				_intance._openLocalView (name, true, argv);
			} else {
				_intance._openAssetView (name, true, argv);
			}
		}

		/// <summary>
		/// The order is deferral check, then reuse, then load. A non-stacking dialog that is
		/// already open gets RefreshDlg with the new argv instead of a second instance, while
		/// IsStack dialogs get a new instance every time.
		/// </summary>
		public void _openDlg(string name ,bool isPop ,object argv)
		{
			//目前处于显示Talk界面，则缓存页面。
			if (TalkUICheck (name, isPop, argv)) {
				return;
			}

			if (_isOpened(name) && !GetDlg(name).IsStack) {
				GetDlg (name).RefreshDlg (argv);
				return;
			}

			if (localDic.ContainsKey (name)) {
				_openLocal (name, isPop, argv);
			} else {
				_openAsset (name, isPop, argv);
			}
		}
			
		private void _openLocal(string name ,bool isPop ,object argv) 
		{
			GameObject obj = Resources.Load (localPrefabPath + "/" + name) as GameObject;
			if (obj) { 
				_newDlgUI (obj, name, isPop, argv);
			}
		}

		private void _openAsset (string name, bool isPop, object argv)
		{
			_loadBundle (name, () => {
				_createDLgUI (name, isPop, argv);
			});
		}

		/// <summary>
		/// If the prefab is not yet available from the layout.ui bundle, the bundle is loaded
		/// asynchronously and the lookup is retried in its callback, so the dialog appears only
		/// after the load completes.
		/// </summary>
		private void _createDLgUI(string name, bool isPop, object argv)
		{
			string assetName = defaultAssetName;
			GameObject obj = (GameObject)GameMgr.TextrueManager.getInstance ().LoadBundleObject (assetName, name);

			if (obj == null) {
				GameMgr.AssertLoader.LoadAssetBundleAsync (assetName, (AssetBundle bundle) => {
					obj = (GameObject)GameMgr.TextrueManager.getInstance ().LoadBundleObject (assetName, name);
					_newDlgUI (obj, name, isPop, argv);
				});
			} else {
				_newDlgUI (obj, name, isPop, argv);
			}
		}

		private void _loadBundle(string name, System.Action actBack)
		{
			if (assetDic.ContainsKey (name)) {
				string abName = assetDic [name];
				GameMgr.AssertLoader.LoadAssetBundleAsync (abName, (AssetBundle bundle) => {
					if (actBack != null) {
						actBack ();
					}
				});
			} else {
				if (actBack != null) {
					actBack ();
				}
			}
		}

		/// <summary>
		/// Instantiate runs the prefab's Awake immediately, so dlgName and the init data are set
		/// after Awake but before Start, and code that reads initData belongs in Start.
		/// SetAsLastSibling puts the new dialog last under UILayer.
		/// </summary>
		private void _newDlgUI(GameObject obj ,string name ,bool isPop ,object argv)
		{
			Transform parent = GameObject.Find ("2dCanvas").transform.Find ("UILayer");
			GameObject dlg = Instantiate (obj) as GameObject;
			dlg.transform.SetParent (parent.transform);
			dlg.transform.localPosition = Vector3.zero;
			dlg.transform.localScale = Vector3.one;
			dlg.transform.localEulerAngles = Vector3.zero;
			dlg.transform.SetAsLastSibling ();

			DlgBase script = (DlgBase)addScript (dlg, name);
			if(script!=null)
			{
				script.dlgName = name;
				script.SetInitData (argv);
			}

			DlgUIData ui = new DlgUIData ();
			ui.dlg = dlg;
			ui.isPop = isPop;
			ui.name = name;
			ui.script = script;

			dlgList.Add (ui);
			updateMask ();

			// Opening any dialog while the game state is MAIN pauses game time.
			if (GameConfig.state == GameConfig.GameState.MAIN) {
				GameMap.TimeMgr.GetIntance ().pauseGame ();
			}
		}

		/// <summary>
		/// Searches newest first and skips entries already flagged bClose, so a dialog that is
		/// closing does not block a new one with the same name; GetDlg searches the same way.
		/// </summary>
		private bool _isOpened(string name)
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].name == name && !dlgList[i].script.bClose) 
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Example: with dlgList [A, B (popup), C], the newest popup is B at position 1, so the
		/// mask is activated and given sibling index 1. With no popup in the list, the mask is
		/// hidden.
		/// </summary>
		private void updateMask()
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].isPop) 
				{
					uiMask.SetActive (true);
					uiMask.transform.SetSiblingIndex (i);

					return;
				}
			}

			uiMask.SetActive (false);
		}

		private DlgBase GetDlg(string name)
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].name == name && !dlgList[i].script.bClose) 
				{
					return dlgList[i].script;
				}
			}

			return null;
		}

		/// <summary>
		/// Removes at most one entry: the newest with this name whose script is already flagged
		/// bClose, so an entry not yet flagged stays. If the list is empty afterwards,
		/// CLOSE_DLG_DONE is sent and the next deferred open is tried, even when nothing was
		/// removed.
		/// </summary>
		private void onCloseDlg(string name)
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].name == name && dlgList[i].script.bClose) 
				{
					dlgList.RemoveAt (i);
					updateMask ();
					break;
				}
			}

			if (dlgList.Count == 0) {
				EventCenter.Send (EventType.CLOSE_DLG_DONE);
				OpenNextDlg ();
			}
		}

		/// <summary>
		/// Asks every dialog that has a script to close with type ALL and empties the list at once,
		/// without waiting for their CLOSE_DLG events.
		/// </summary>
		private void onCloseAllDlg()
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].script != null) {
					dlgList [i].script.ToClose (DlgCloseType.ALL);
				}
			}
			dlgList.Clear();
			updateMask ();

			EventCenter.Send (EventType.CLOSE_DLG_DONE);
			OpenNextDlg ();
		}

		/// <summary>
		/// A click on the mask goes only to the newest popup's OnBtnSide; non-popup dialogs above
		/// it are passed over.
		/// </summary>
		private void onClickMask()
		{
			for (int i = dlgList.Count - 1; i >= 0; i--) 
			{
				if (dlgList [i].isPop) 
				{
					if (dlgList [i].script != null) {
						dlgList [i].script.OnBtnSide ();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Closes the newest entry, popup or not; with an empty list it does nothing.
		/// </summary>
		private void closeOne()
		{
			if (dlgList.Count > 0) {
				dlgList [dlgList.Count - 1].script.ToClose (DlgCloseType.BTN);
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the open is deferred while a tip is showing,
		/// when a non-talk dialog is requested while a talk dialog is open, or while any open
		/// dialog has bOnly set, talk dialogs included. A name already queued is not queued twice,
		/// and the first argv is kept. Returns true when the caller must not open now.
		/// </summary>
		private bool TalkUICheck(string name, bool isPop, object argv)
		{
			if (UITipLayer.GetIntance ().tipCount > 0|| (!IsTalkName(name) && IsTalkOpen() || OnlyCheck())) {

				bool cache = false;
				for (int i = 0; i < nextDataList.Count; i++) {
					if (nextDataList [i].name == name) {
						cache = true;
						break;
					}
				}

				if (!cache) 
				{
					NextOpenData nData = new NextOpenData ();
					nData.name = name;
					nData.argv = argv;
					nData.isPop = isPop;

					nextDataList.Add (nData);
				}

				return true;
			}

			return false;
		}

		public void OpenNextDlg()
		{
			// Only pulls from the queue when no dialog is open. The entry leaves the queue before
			// it opens, so an open that TalkUICheck defers again is queued anew, not lost.
			if (GetDlgCount () > 0 || nextDataList.Count == 0) {
				return;
			}

			NextOpenData cData = nextDataList [0];
			nextDataList.RemoveAt (0);
			_openDlg (cData.name, cData.isPop, cData.argv);
		}

		public bool IsTalkOpen()
		{
			for (int i = 0; i < dlgList.Count; i++) {
				if (IsTalkName (dlgList [i].name)) {
					return true;
				}
			}

			return false;
		}

		private bool IsTalkName(string name)
		{
			return (name == "UIStartTalk" || name == "UITaskTalk" 
				|| name == "UIWishTalk" || name == "UIWishTalk");
		}

		/// <summary>
		/// True when any tracked dialog has bOnly set; while that holds, every new open is
		/// deferred.
		/// </summary>
		private bool OnlyCheck()
		{
			for (int i = 0; i < dlgList.Count; i++) {
				if (dlgList [i].script.bOnly) {
					return true;
				}
			}

			return false;
		}

		public int GetDlgCount()
		{
			return dlgList.Count;
		}

		private void _openLocalView(string name ,bool isPop ,object argv) 
		{
			GameObject obj = Resources.Load (localPrefabPath + "/" + name) as GameObject;
			if (obj) { 
				_openView (obj, name, isPop, argv);
			}
		}

		private void _openAssetView (string name, bool isPop, object argv)
		{
			_loadBundle (name, () => {
				_createViewUI (name, isPop, argv);
			});
		}

		private void _createViewUI(string name, bool isPop, object argv)
		{
			string assetName = defaultAssetName;
			GameObject obj = (GameObject)GameMgr.TextrueManager.getInstance ().LoadBundleObject (assetName, name);

			if (obj == null) {
				GameMgr.AssertLoader.LoadAssetBundleAsync (assetName, (AssetBundle bundle) => {
					obj = (GameObject)GameMgr.TextrueManager.getInstance ().LoadBundleObject (assetName, name);
					_openView (obj, name, isPop, argv);
				});
			} else {
				_openView (obj, name, isPop, argv);
			}
		}

		/// <summary>
		/// Views are placed last under ViewLayer and tracked with no mask, pause or init data;
		/// viewName is set on the component that addViewScript returns.
		/// </summary>
		private void _openView(GameObject obj, string name, bool isPop, object argv)
		{
			Transform parent = GameObject.Find ("2dCanvas").transform.Find ("ViewLayer");
			GameObject view = Instantiate (obj) as GameObject;
			view.transform.SetParent (parent.transform);
			view.transform.localPosition = Vector3.zero;
			view.transform.localScale = Vector3.one;
			view.transform.localEulerAngles = Vector3.zero;
			view.transform.SetAsLastSibling ();

			UIBase script = (UIBase)addViewScript (view, name);
			script.viewName = name;

			ViewUIData ui = new ViewUIData ();
			ui.view = view;
			ui.name = name;
			ui.script = script;

			viewList.Add (ui);
		}
			
		/// <summary>
		/// Removes the newest entry with this name from the list only; the view object itself is
		/// not touched here.
		/// </summary>
		private void onCloseView(string name)
		{
			print ("close view" + name);
			for (int i = viewList.Count - 1; i >= 0; i--) 
			{
				if (viewList [i].name == name) 
				{
					viewList.RemoveAt (i);
					return;
				}
			}
		}

		private void onCloseAllView()
		{
			for (int i = viewList.Count - 1; i >= 0; i--) 
			{
				if (viewList [i].script != null) {
					viewList [i].script.ToClose (DlgCloseType.ALL);
				}
			}
			viewList.Clear();
		}

		/// <summary>
		/// Matches by name only.
		/// </summary>
		private bool _isOpenView(string name)
		{
			for (int i = viewList.Count - 1; i >= 0; i--) 
			{
				if (viewList [i].name == name)
				{
					return true;
				}
			}

			return false;
		}
	}

}
