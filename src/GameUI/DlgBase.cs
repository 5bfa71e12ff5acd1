/*
 * Base dialog behaviour that subclasses extend. On Start it scales the dialog from zero to full
 * size with a 0.25 second OutBack tween, then calls StartEnd. On the second Update it calls
 * SencondUpdate. The close paths destroy the GameObject and send CLOSE_DLG with dlgName through
 * EventCenter. bClose and closeType are shared with OnDestroy so that a dialog closed through
 * those paths does not send the event a second time. Static helpers pass sprite, object and config
 * lookups through to GameMgr.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;
using GameBase.Type;

/// <summary>
/// 对话框基类，任何对话框都要继承此类
/// 如：商城，背包等
/// </summary>
namespace GameUI{
public class DlgBase : MonoBehaviour {
	
	// 区别界面的唯一名称，可用于从管理类读取数据
	private string _dlgName;
	
	// 界面传递数据
	protected object initData = null;

	// 关闭类型分两种，1.直接插数据调用关闭。2.通过点击按钮播放关闭动画关闭。
	// 直接插数据关闭调用close,隐藏窗体。
	// 按钮关闭调用onBtnClose
	public DlgCloseType closeType = DlgCloseType.ALL;
	
	// 窗体是否存储在堆栈里
	public bool IsStack = false;

	/// <summary>
	/// Counts Update calls. It is 0 on the first Update and 1 on the second, which is when
	/// SencondUpdate runs.
	/// </summary>
	private int frame = 0;

	/// <summary>
	/// SetInitData resets this to false. OnBtnClose and ToClose set it to true so that OnDestroy
	/// skips its own CLOSE_DLG send.
	/// </summary>
	public bool bClose =false;
	public bool bOnly = false;


    public string dlgName
    {
		get{ 
			return _dlgName; 
		}
		set{ 
			_dlgName = value;
		}	
	}

	/// <summary>
	/// Feeding new data clears bClose, so a reused dialog can again send CLOSE_DLG from OnDestroy.
	/// Each call also plays the click sound.
	/// </summary>
	public void SetInitData(object data) {
		bClose = false;
		initData = data;
		GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.CLICK);
	}

	// 如果不关闭直接插数据，使用刷新来使用数据
	public virtual void RefreshDlg(object data) {
		SetInitData(data);
	}

	protected virtual void Awake()
    {
        transform.localScale = Vector3.one;
    }

	protected virtual void Start()
    {
		// Awake has already set the scale to one. The tween starts again from zero so the dialog
		// pops in, and StartEnd runs only after the tween completes.
		transform.localScale = Vector3.zero;
		transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).OnComplete(
			()=>{
				StartEnd();
			}).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// 开始动画计划完成
	/// </summary>
	protected virtual void StartEnd(){
    }

	protected virtual void OnDestroy(){
		// With closeType ALL nothing is sent here; OnBtnClose and ToClose switch the type before
		// Destroy and send CLOSE_DLG themselves, so nothing is sent here once bClose is set.
		if(closeType == DlgCloseType.ALL || bClose) {
			return;
		}
        EventCenter.Send<string>(EventType.CLOSE_DLG, dlgName);
    }
	
	protected virtual void SencondUpdate(){

	}
	protected virtual void Update(){
		// 第一帧此存在，需要在第二帧做初始化处理
		if(frame == 1) {
			SencondUpdate();
		}
		frame ++;
	}

	protected virtual void Tip(string s) {
        EventCenter.Send<string>(EventType.UI_TIP, s);
    }

    public virtual void OnBtnRule(int index)
    {
        UIMgr.PopupUI("UITipRule", index);
    }

	public void OnBtnClose()
    {
		closeType = DlgCloseType.BTN;
		bClose = true;
		// Unity defers Destroy to the end of the frame, so the send below still runs. When
		// OnDestroy fires later, bClose is true and it returns without sending.
		Destroy(this.gameObject);

        EventCenter.Send<string>(EventType.CLOSE_DLG, dlgName);
    }

	public void ToClose(DlgCloseType type) {
		closeType = type;
		bClose = true;
		Destroy(this.gameObject);
		
		EventCenter.Send<string>(EventType.CLOSE_DLG, dlgName);
	}

	/// <summary>
	/// Side taps close the dialog with the SIDE close type. Subclasses can override this to ignore
	/// them.
	/// </summary>
	public virtual void OnBtnSide() {
		ToClose(DlgCloseType.SIDE);
	}
	// 寻找组件
	public T FindComp<T>(GameObject obj){
		return obj.gameObject.GetComponent<T>();
	}
	public T FindComp<T>(GameObject obj, string name){
		// Transform.Find returns null for a missing child, so an unmatched name throws a
		// NullReferenceException on .gameObject rather than returning null.
		return obj.transform.Find(name).gameObject.GetComponent<T>();
	}
	public T FindComp<T>(GameObject obj, string name, string name2){
		return obj.transform.Find(name).Find(name2).gameObject.GetComponent<T>();
	}

	public T FindComp<T>(string name){
		return transform.Find(name).gameObject.GetComponent<T>();
	}
	public T FindComp<T>(string name, string name2){
		return transform.Find(name).Find(name2).gameObject.GetComponent<T>();
	}

	// 寻找obj
	public GameObject FindObj(GameObject obj, string name){
		return obj.transform.Find(name).gameObject;
	}
	public GameObject FindObj(GameObject obj, string name, string name2){
		return obj.transform.Find(name).Find(name2).gameObject;
	}

	public GameObject FindObj(string name){
        return transform.Find(name).gameObject;
    }
	public GameObject FindObj(string name, string name2){
		return transform.Find(name).Find(name2).gameObject;
	}

	/// <summary>
	/// 获取UI图片
	/// </summary>
	/// <returns>The sp.</returns>
	/// <param name="name">Name.</param>
	public static Sprite GetUISpr(string name){
        return GameMgr.TextrueManager.GetUISpr(name);
    }

	public static Sprite GetMapSpr(string name){
		return GameMgr.TextrueManager.GetMapSpr(name);
	}

	public static GameObject GetUIObj(string name){
		return GameMgr.TextrueManager.GetUIObj(name);
	}

	public static GameObject GetMapObj(string name){
		return GameMgr.TextrueManager.GetMapObj(name);
	}

    /// <summary>
    /// 数据表格配置  辅助方法   获取指定的表的 指定id的数据
    /// </summary>
    /// <returns>The config data.</returns>
    /// <param name="name">Name.</param>
    /// <param name="key">Key.</param>
    public static System.Collections.Generic.Dictionary<string,JsonData> GetConfigData(string name ,int key)
    {
        return GameMgr.GameDataConfig.getConfigData(name,key);
    }

    /// <summary>
    /// 数据表格配置 辅助方法  获取指定表的所有数据
    /// </summary>
    /// <returns>The config.</returns>
    /// <param name="name">Name.</param>
    public static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, JsonData>> GetConfig(string name)
    {
       return GameMgr.GameDataConfig.getConfig(name);
    }
}
}
