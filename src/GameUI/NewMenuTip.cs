/*
 * Pop-up card that announces a newly unlocked menu recipe. UITipLayer adds this component and
 * calls NewMenu, which fills the name, reward text and icon from the menu config for that id.
 * Start then wires the buttons, pops the card in and schedules HideNode after two seconds.
 * HideNode shrinks and fades the card over 0.3 s and destroys it; the open button also pops the
 * food research dialog.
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
public class NewMenuTip:UIBase
{

    private int menuId = 0;

    protected override void Awake()
    {
    
    }

    protected override void Start()
    {
        FindComp<Button>("btnOpen").onClick.AddListener(OnBtnClick);
        FindComp<Button>("btnClose").onClick.AddListener(closeTip);
        GetComponent<CanvasGroup>().alpha = 1;
        Sequence ss = DOTween.Sequence();
        ss.SetAutoKill();
        ss.Append(transform.DOScale(1.05f, 0.3f).SetEase(Ease.OutExpo));
        ss.Append(transform.DOScale(1, 0.1f).SetEase(Ease.InExpo));
        Invoke("HideNode",2f);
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
    
    public void NewMenu(int id)
    {
        menuId = id;
        Dictionary<string, JsonData> configData =
            GameDataConfig.getConfigData("data_menu", id);
        Text txtName = FindComp<Text>("txtName");
        Text txtDesc = FindComp<Text>("txtDesc");
        txtName.text = configData["name"].ToString();
        txtDesc.text = configData["reward_desc"].ToString();
        Image imgIcon = FindComp<Image>("imgFood");
        imgIcon.sprite = GetUISpr("ItemIcon-" + configData["icon"]);
        imgIcon.SetNativeSize();
    }

    void OnBtnClick()
    {
        // Cancelling the scheduled HideNode keeps the hide tween and Destroy from being started a
        // second time.
        CancelInvoke();
        HideNode();
        UIMgr.PopupUI("UIFoodResearch",null);
    }
    
    void closeTip()
    {
        CancelInvoke();
        HideNode();
    }
}
}
