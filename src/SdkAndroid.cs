/*
 * Android SDK bridge that forwards each game-facing call by method name as a static call on a Java
 * helper class through AndroidJavaClass. Every method except Init returns early unless InitOk
 * holds, which needs a positive platform id; SdkManager sets that id when the native side reports
 * initialization. Each switch has only a default case, so every platform id sends the same Java
 * call.
 */
using UnityEngine;
public class SdkAndroid : SdkBase
{
    private static readonly string jclassName = "com.renritix.sgkzTAND.SdkHelper";
    AndroidJavaClass jc;
    AndroidJavaObject jo;
    public SdkAndroid()
    {
        // The Java class handle is created even in debug builds, although Call never uses it
        // there.
        jc = new AndroidJavaClass(jclassName);
    }
    void Call(string func,params object[] args)
    {
        // Debug builds never reach Java. The debug platform id 99 set in Init still lets the other
        // methods pass InitOk and end here.
        if (GameConfig.IsDebug)
            return;
        // Java-side failures, such as a missing static method, are logged as warnings and not
        // rethrown, so callers never see them.
        try
        {
            if (jc != null)
                jc.CallStatic(func, args);
        }
        catch(System.Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }
    public override void Init()
    {
        if (GameConfig.IsDebug)
        {
            // Platform id 99 makes InitOk true, and SetUid raises SDK_LOGIN at once, so login
            // completes without any SDK.
            SetPlatformId("99");
            SetUid("0");
        }
        else
        {
            // Init has no InitOk check because the platform id only arrives in the init callback.
            Call("SdkInit");
        }
    }
    public override void Login()
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
            Call("SdkLogin");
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
            Call("SdkLogout");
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
            Call("SdkPay");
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
            // The int type is passed to Java as an argument, and the ad outcome comes back through
            // SdkManager.OnAdsComplete.
            Call("ShowAds", type);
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
                Call("RealNameCheck");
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
                Call("TestInterface", "android test interface");
                break;
        }
    }

    public override void CreateRole(string name)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                Call("CreateRole", name);
                break;
        }
    }

    public override void EnterGame(string name)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                Call("EnterGame", name);
                break;
        }
    }

    public override void GameLvUp(string name, string lv)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                Call("GameLvUp", name, lv);
                break;
        }
    }

    public override void GameAutoSave(string name, string lv, string cion, string time)
    {
        if (!InitOk())
            return;
        switch (platformId)
        {
            default:
                Call("GameAutoSave", name, lv, cion, time);
                break;
        }
    }
}
