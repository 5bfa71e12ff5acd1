/*
 * Drives the pop-up card for a clerk event. UITipLayer adds this component and then calls one of
 * NewClerk, ClerkLvUp, ClerkNewSkill or ClerkTip before Unity runs Start. Those setters store
 * clerkId and fill the title and content texts. Start wires the two buttons, plays the pop-in
 * tween, loads the portrait and name for clerkId, and schedules HideNode after two seconds.
 * HideNode shrinks, fades and destroys the card, which frees the single slot UITipLayer waits on.
 */
using DG.Tweening;
using System.Collections.Generic;
using GameUI.Comp;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameNetCenter.LocalDataType;
using GameBase;
using GameMgr;
using Control;

namespace GameUI
{
/// <summary>
/// 提示
/// </summary>
public class NewClerkTip:UIBase
{

    private int clerkId = 0;
    private RoleAni scriptRole;

    /// <summary>
    /// Awake runs during AddComponent, so scriptRole is already set when the setter called right
    /// after uses Say.
    /// </summary>
    protected override void Awake()
    {
        GameObject roleNode = FindObj(gameObject, "imgRole");
        Image imgRole = FindComp<Image>(roleNode, "imgRole");
        scriptRole = imgRole.gameObject.GetComponent<RoleAni>();
    }

    protected override void Start()
    {
        FindComp<Button>("btnOpen").onClick.AddListener(OnBtnClick);
        FindComp<Button>("btnClose").onClick.AddListener(closeTip);
        
        // Pop-in: the card is created at scale zero, grows to 1.05 in 0.3 s, then settles to 1 in
        // 0.1 s.
        Sequence ss = DOTween.Sequence();
        ss.SetAutoKill();
        ss.Append(transform.DOScale(1.05f, 0.3f).SetEase(Ease.OutExpo));
        ss.Append(transform.DOScale(1f, 0.1f).SetEase(Ease.InExpo));
        // Runs here rather than in Awake because clerkId is only set by the setter that is called
        // after AddComponent.
        SetClerkInfo();
        Invoke("HideNode", 2f);
        GetComponent<CanvasGroup>().alpha = 1;
    }

    void HideNode()
    {
        Sequence ss = DOTween.Sequence();
        ss.SetAutoKill();
        ss.Append(transform.DOScale(0, 0.3f));
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        ss.Insert(0,canvasGroup.DOFade(0, 0.30f));
        ss.OnComplete(() =>
        {
            // Only clerk id 209 adds Constant.START_TASK, just before the card is destroyed.
            if (clerkId == 209)
            { 
                ControlBase<Control.TaskCtrl>.GetIntance().AddTask(Constant.START_TASK);
            }
            Destroy(gameObject);
        });
    }

    public void NewClerk(int id)
    {
        clerkId = id;
        FindComp<Text>("txtTip").text = "新的员工加入";
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_clerk", clerkId);
        string str = (string) configData["talk"];
        Say(str);
    }

    public void ClerkLvUp(int id)
    {
        clerkId = id;
        FindComp<Text>("txtTip").text = "员工升级啦！";
        Text txtContent = FindComp<Text>("txtContent");
        ClerkData clerkInfo = ControlBase<ClerkCtrl>.GetIntance().GetClerkInfo(id);
        string post = ControlBase<ClerkCtrl>.GetIntance().GetPostName(clerkInfo.post);
        string str = string.Concat("等级提升至\n", Common.ColorText("green", clerkInfo.lv.ToString()), "级");
        txtContent.text = str;
        Say("努力工作，再接再厉!");
    }
    
    public void ClerkNewSkill(int id,int skillId)
    {
        clerkId = id;
        FindComp<Text>("txtTip").text = "解锁新的特质！";
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_buff", skillId);
        Text txtContent = FindComp<Text>("txtContent");
        string str = string.Concat("<", Common.ColorText("green", configData["name"].ToString()), ">");
        txtContent.text = str;
        Say("我感觉浑身充满了干劲!");
    }
    
    public void ClerkTip(int id,string tip)
    {
        clerkId = id;
        // Leaves the title empty and shows the caller's text as the content; unlike the other
        // setters it does not call Say.
        FindComp<Text>("txtTip").text = "";
        Text txtContent = FindComp<Text>("txtContent");
        txtContent.text = tip;
    }


    void SetClerkInfo()
    {
        GameObject roleNode = FindObj(gameObject, "imgRole");
        Image imgRole = FindComp<Image>(roleNode, "imgRole");
        scriptRole = imgRole.gameObject.GetComponent<RoleAni>();
        scriptRole.SetClerkInfo(clerkId);
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_clerk", clerkId);
        FindComp<Text>("txtName").text = configData["name"].ToString();
    }
    

    public void Say(string str)
    {
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_clerk", clerkId);
        scriptRole.Say(str);
    }

    void OnBtnClick()
    {
        // CancelInvoke stops the pending two-second HideNode, so the hide sequence and Destroy are
        // not started twice.
        CancelInvoke();
        HideNode();
        UIMgr.PopupUI("UIClerkMgr",0);
    }
    
    void closeTip()
    {
        CancelInvoke();
        HideNode();
    }
}
}
