/*
 * Unity-side hub between game code and the platform SDK. Game calls go through its methods to the
 * SdkBase instance, and native results come back to OnJavaBack as JSON whose funcId picks a
 * handler. It keeps the real-name status from the SDK and uses it in DayTimeCheck to block night
 * play. The instance is set in Awake and the Android bridge in Start, so methods that null-check
 * sdk do nothing before Start.
 */
using System.Collections.Generic;
using UnityEngine;
using GameUI;
using System;
using GameMap;
using Control;
/// <summary>
/// Shape of each native message: funcId is a UnityFunc code written as a string, and dicData holds
/// the payload as string pairs.
/// </summary>
public class MobileBackData
{
    public string funcId;
    public Dictionary<string, string> dicData;
}
public class SdkManager : MonoBehaviour
{
    private static SdkManager _intance;
    public SdkBase sdk;
    public static SdkManager GetIntance()
    {
        return _intance;
    }
    /// <summary>
    /// Real-name status taken from the "sta" field. Awake seeds 2 until a result arrives, and
    /// DayTimeCheck treats 0 as unrestricted.
    /// </summary>
    public int realCheck {
        set;
        get;
    }
    public int adult
    {
        set;
        get;
    }
    private void Awake()
    {
        _intance = this;
        realCheck = 2;
        adult = 18;
    }
    private void Update()
    {

    }
    void Start()
    {
        sdk = new SdkAndroid();
        
    }

    /// <summary>
    /// Parses the JSON once to choose a handler by funcId, then passes the raw string on, and each
    /// handler parses it again. Codes without a case, such as ON_ENTER or GAME_PAUSE, are ignored,
    /// and a non-numeric funcId makes int.Parse throw.
    /// </summary>
    public void OnJavaBack(string jsonStr)
    {
        print(jsonStr);
        MobileBackData obj = LitJson.JsonMapper.ToObject<MobileBackData>(jsonStr);
        int id = int.Parse(obj.funcId);
        switch (id)
        {
            case UnityFunc.JAVA_LOG:
                Debug.Log("java log " + obj.dicData["msg"]);
                break;
            case UnityFunc.ON_INIT:
                OnInitSdk(jsonStr);
                break;
            case UnityFunc.ON_LOGIN:
                OnSdkLogin(jsonStr);
                break;
            case UnityFunc.ON_LOGOUT:
                OnSdkLogout(jsonStr);
                break;
            case UnityFunc.ON_PAY:
                OnSdkPay(jsonStr);
                break;
            case UnityFunc.ON_SHOW_ADS:
                OnAdsComplete(jsonStr);
                break;
            case UnityFunc.REAL_NAME_STA:
                OnRealNameCheck(jsonStr);
                break;
        }
    }

    public void InitSdk()
    {
        if (sdk == null)
            return;
        sdk.Init();
    }
    public void OnInitSdk(string result)
    {
        // Setting the platform id here is what makes InitOk true, so outside debug Login and every
        // other forward do nothing until this callback arrives.
        string platformId = LitJson.JsonMapper.ToObject<MobileBackData>(result).dicData["platformId"];
        sdk.SetPlatformId(platformId);
        print("初始化完成");
    }
    public void SdkLogin()
    {
        if (sdk == null)
            return;
        sdk.Login();
    }
    public void OnSdkLogin(string jsonStr)
    {
        MobileBackData obj = LitJson.JsonMapper.ToObject<MobileBackData>(jsonStr);
        string name = obj.dicData["username"];
        string uid = obj.dicData["uid"];
        string token = obj.dicData["token"];
        // SetUid raises SDK_LOGIN, and then the real-name check starts at once; its answer returns
        // later as REAL_NAME_STA to OnRealNameCheck.
        sdk.SetUid(uid);
        print("登录完成");
        RealNameCheck();
    }
    public void SdkLogout()
    {
    }
    public void OnSdkLogout(string jsonStr)
    {
    }
    public void SdkPay()
    {
    }
    public void OnSdkPay(string jsonstr)
    {

    }

    public void SdkLoginGame(string playerName)
    {

    }
    public void SdkBackLoad()
    {
        
    }

    public void DayRecord(string cion,string name,string time)
    {
        
    }

    public void GameLvUp(string name, string lv)
    {
        if (sdk != null)
        {
            sdk.GameLvUp(name, lv);
        }
    }

    public void GameEnter(string name)
    {
        if (sdk != null)
        {
            sdk.EnterGame(name);
        }
    }

    public void GameAutoSave(string name, string lv, string cion, string time)
    {
        if (sdk != null)
        {
            sdk.GameAutoSave(name, lv, cion, time);
        }
    }

    public void SdkCreateRole(string name)
    {
        if (sdk != null)
        {
            sdk.CreateRole(name);
        }
    }

    public void ShowAds(int type)
    {
        // Debug builds grant the ad reward directly, without the SDK.
        if (GameConfig.IsDebug)
        {
            HeroMarketCtrl.GetIntance().OnAdsComplete();
        }
        else
        {
            sdk.ShowAds(type);
        }
    }

    public void OnAdsComplete(string jsonStr)
    {
        MobileBackData obj = LitJson.JsonMapper.ToObject<MobileBackData>(jsonStr);
        int type = int.Parse(obj.dicData["type"]);
        int result = int.Parse(obj.dicData["result"]);

        if (type == 1)  //视频广告
        {
            // Results 3 and 4 both grant the reward; other results and other ad types change
            // nothing.
            if (result == 4 || result == 3)
                HeroMarketCtrl.GetIntance().OnAdsComplete();
        }
    }
    public void RealNameCheck()
    {
        sdk.RealNameCheck();
    }
    private void OnRealNameCheck(string jsonStr)
    {
        MobileBackData obj = LitJson.JsonMapper.ToObject<MobileBackData>(jsonStr);
        realCheck = int.Parse(obj.dicData["sta"]);
        adult = int.Parse(obj.dicData["adult"]);
        print("实名认证返回");
    }
    /// <summary>
    /// Returns true when play is allowed. Debug builds skip the check unless IsBanshu is set, and
    /// status 0 always passes. Otherwise, by local hour, status 1 is blocked from 22:00 and any
    /// nonzero status is blocked up to 08:59. For example, status 2 passes at 23:30, but at 08:30
    /// it shows the tip and returns false.
    /// </summary>
    public bool DayTimeCheck()
    {
        if (GameConfig.IsDebug && !GameConfig.IsBanshu)
            return true;
        if (realCheck == 0)
            return true;
        DateTime dateTime = System.DateTime.Now;
        if ((realCheck == 1 && (dateTime.Hour >= 22)) || dateTime.Hour <= 8)
        {
            TipData tip = new TipData();
            tip.tipType = TipType.NORMAL;
            tip.btnType = TipBtnType.SURE;
            tip.title = "健康提示";
            tip.content = "未成年人每日22点至次日8点不可进入游戏，休息一下哦！";
            UIMgr.PopupUI("UITip", tip);
            return false;
        }
        return true;
    }
    public void TestInterface()
    {
        if (sdk == null)
            return;
        sdk.testInterface();
    }
}
