/*
 * PC SDK bridge with no native side. Init marks it initialized at once with platform 99 and uid 0,
 * which raises SDK_LOGIN. The role and progress hooks only write to the game log, and ShowAds
 * grants the ad reward immediately.
 */
using LitJson;

public class SdkPC : SdkBase
{
    public override void Init()
    {
        SetPlatformId("99");
        SetUid("0");
    }
    public override void Login()
    {
    }
    public override void Logout()
    {
    }
    public override void Pay()
    {
    }
    public override void CreateRole(string name)
    {
        GameMgr.LogMgr.Log("crate role name =" + name);
    }
    public override void EnterGame(string name)
    {
        GameMgr.LogMgr.Log("enter game name =" + name);
    }
    public override void GameLvUp(string name, string lv)
    {
        GameMgr.LogMgr.Log("enter lv up lv =" + lv);
    }
    public override void GameAutoSave(string name,string lv,string cion,string time)
    {
        GameMgr.LogMgr.Log(string.Format("auto save lv{0}, cion {1}, time{2}", lv, cion, time));
    }
    public override void ShowAds(int type)
    {
        Control.HeroMarketCtrl.GetIntance().OnAdsComplete();
    }
}
