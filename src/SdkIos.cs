/*
 * iOS SDK bridge that sends calls through one native entry point taking a function name and an
 * argument string. That string is empty for most calls and JSON for ShowAds. As in the Android
 * bridge, each forwarding method except Init returns unless InitOk holds, and debug Init sets
 * platform 99 and uid 0 without any native code. The role and progress hooks are left empty.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using LitJson;
public class SdkIos : SdkBase
{
    /// <summary>
    /// "__Internal" resolves the function inside the app binary itself, as statically linked native
    /// plugins on iOS require.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "SdkCallFunc")]
    static extern void SdkCallFunc(string type, string argv);

    public SdkIos()
    {
    }
    void Call(string func, params object[] args)
    {
    }
    public override void Init()
    {
        if (GameConfig.IsDebug)
        {
            SetPlatformId("99");
            SetUid("0");
        }
        else
        {
            // There is no InitOk check here because the platform id is only set once the init
            // callback arrives.
            SdkCallFunc("SdkInit", "");
        }
    }
    public override void Login()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                SdkCallFunc("SdkLogin", "");
                break;
        }
    }
    public override void Logout()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                SdkCallFunc("SdkLogout", "");
                break;
        }
    }
    public override void Pay()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                SdkCallFunc("SdkPay", "");
                break;
        }
    }
    public override void ShowAds(int type)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                // The type is sent as a JSON string value, so type 1 becomes {"type":"1"}.
                JsonData jsonData = new JsonData();
                jsonData["type"] = type.ToString();
                SdkCallFunc("SdkShowAds", jsonData.ToJson());
                break;

        }
    }
    public override void GameTimeNotice(double time)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                Call("GameTimeNotice", time);
                break;
        }
    }
    public override void RealNameCheck()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                SdkCallFunc("SdkRealNameCheck", "");
                break;
        }
    }
    public override void testInterface()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                SdkCallFunc("TestInterface", "IOS test interface");
                break;
        }
    }

    public override void CreateRole(string name)
    {
    }

    public override void EnterGame(string name)
    {
    }

    public override void GameLvUp(string name, string lv)
    {
    }

    public override void GameAutoSave(string name, string lv, string cion, string time)
    {
        
    }
}
