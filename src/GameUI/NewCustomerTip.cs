/*
 * Pop-up card that announces a newly found customer. UITipLayer creates it and calls NewCustomer,
 * which only stores customerId and the title, before Unity runs Start. Start wires the buttons,
 * plays the pop-in tween and loads the portrait, name and talk line from the customer config for
 * that id. It then schedules HideNode after two seconds, which shrinks, fades and destroys the
 * card; the open button also pops the customer dialog.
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

namespace GameUI
{
/// <summary>
/// 提示
/// </summary>
public class NewCustomerTip:UIBase
{

    private int customerId = 0;
    private RoleAni scriptRole;

    protected override void Awake()
    {
    
    }

    protected override void Start()
    {
        FindComp<Button>("btnOpen").onClick.AddListener(OnBtnClick);
        FindComp<Button>("btnClose").onClick.AddListener(closeTip);
        Sequence ss = DOTween.Sequence();
        ss.SetAutoKill();
        ss.Append(transform.DOScale(1.05f, 0.3f).SetEase(Ease.OutExpo));
        ss.Append(transform.DOScale(1, 0.1f).SetEase(Ease.InExpo));
        SetCustomerInfo();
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
            Destroy(gameObject);
        });
    }
    

    public void NewCustomer(int id)
    {
        customerId = id;
        FindComp<Text>("txtTip").text = "发现新的顾客";
    }
    

    void SetCustomerInfo()
    {
        GameObject roleNode = FindObj(gameObject, "imgRole");
        Image imgRole = FindComp<Image>(roleNode, "imgRole");
        scriptRole = imgRole.gameObject.GetComponent<RoleAni>();
        // scriptRole is looked up here rather than in Awake, so Say must run after this point, as
        // it does below.
        scriptRole.SetCustomerInfo(customerId);
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_customer", customerId);
        FindComp<Text>("txtName").text = configData["name"].ToString();
        Say();
    }
    

    public void Say()
    {
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_customer", customerId);
        scriptRole.Say(configData["talk"].ToString());
    }

    void OnBtnClick()
    {
        CancelInvoke();
        HideNode();
        // The dialog opens with showType MAP and with money and stressId zeroed; only customerId
        // comes from this card.
        CustomerInfoData param = new CustomerInfoData();
        param.customerId = customerId;
        param.showType = DlgShowType.MAP;
        param.money = 0;
        param.stressId = 0;
        UIMgr.PopupUI("UICustomer", param);
        
    }
    
    void closeTip()
    {
        CancelInvoke();
        HideNode();
    }
}
}
