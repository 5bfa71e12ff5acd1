/*
 * Base SDK bridge whose platform methods all do nothing, so subclasses override only what their
 * platform supports. It also holds the platform id, where a positive value is the InitOk gate, and
 * the uid, whose setter broadcasts SDK_LOGIN.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using LitJson;

public class SdkBase 
{
    protected int platformId; //平台id ，标识用的
    public string uid = ""; //登录校验返回的用户ID

    public SdkBase()
    {
     
    }

    public virtual void Init()
    {
    }
    public virtual void Login()
    {
    }
    public virtual void Logout()
    {
    }
    public virtual void Pay()
    {
    }
    public virtual void RealNameCheck()
    {
    }
    public virtual void ShowAds(int type)
    {
    }
    public virtual void GameTimeNotice(double time)
    {

    }

    public virtual void CreateRole(string name)
    {

    }

    public virtual void EnterGame(string name)
    {

    }

    public virtual void GameLvUp(string name,string lv)
    {

    }

    public virtual void GameAutoSave(string name, string lv, string cion, string time)
    {

    }

    public int GetPlatformId()
    {
        return platformId;
    }
    public void SetPlatformId(string str)
    {
        // Empty or non-digit input keeps the old id, so "99" sets 99 and "9a" is ignored; a digit
        // string beyond int range makes int.Parse throw.
        if (string.IsNullOrEmpty(str) || !IsNumber(str))
            return;
        platformId = int.Parse(str);
    }
    public string GetUid()
    {
        return uid;
    }
    public void SetUid(string uid)
    {
        this.uid = uid;
        EventCenter.Send(EventType.SDK_LOGIN);
    }
    public bool InitOk()
    {
        // Zero, the field's default, means the SDK is not initialized.
        return platformId > 0;
    }
    public bool IsNumber(string value)
    {
        string pattern = @"^\d*$";
        return Regex.IsMatch(value, pattern);
    }
    public virtual void testInterface()
    {

    }
}
