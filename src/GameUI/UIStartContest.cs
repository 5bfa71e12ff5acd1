/*
 * Lets the player pick one contest from ContestCtrl's id list and shows the picked contest's
 * description, guest range and shop count from data_contest. On confirm it starts that contest's
 * vote through ContestCtrl.StartVote and swaps the list panel for the result panel. List cells use
 * 1-based indices into choseList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GameUI
{
//UIStartContest
public class UIStartContest : DlgBase {
public GameObject objList, objResult;
public Button btnSure, btnClose;
public Text txtContent;
public CircularScrollView.UICircularScrollView listView;
public GameObject nodeContent;
List<int> choseList;
protected override void Awake()
{
    base.Awake();
    listView.Init(OnRefreshType, OnClickType);
    btnClose.onClick.AddListener(OnBtnClose);
    btnSure.onClick.AddListener(OnBtnTwo);
    objResult.SetActive(false);
    objList.SetActive(true);
}
protected override void Start()
{
    base.Start();
    txtContent.text = "选择要参加的评比";
    this.choseList = Control.ContestCtrl.GetIntance().GetContestIdList();
    this.listView.ShowList(this.choseList.Count);
}
public override void OnBtnSide()
{
    
}
//刷新类型
public void OnRefreshType(GameObject cell, int index)
{
    // The list view passes 1-based indices, so cell 1 shows choseList[0]; the highlight follows
    // listView.SelectIndex, which counts the same way.
    int csId = this.choseList[index-1];
    var data = GetConfigData("data_contest", csId);
    this.FindComp<Text>(cell, "txtName").text = (string)data["name"];
    FindObj(cell, "imgSelect").SetActive(index == listView.SelectIndex);
}
public void OnClickType(GameObject cell, int index)
{
    int csId = this.choseList[index - 1];
    var data0 = GetConfigData("data_contest", csId);
    
    // The tapped contest fills the one shared detail panel; its count is shown with the suffix 家
    // added.
    Text txtDesc = this.FindComp<Text>(nodeContent, "txtDesc");
    Text txtLimit = this.FindComp<Text>(nodeContent, "txtRange");
    Text txtCount = this.FindComp<Text>(nodeContent, "txtRangeCount");

    txtDesc.text = (string)data0["desc"];
    txtLimit.text = (string)data0["guest"];
    txtCount.text = (int)data0["count"] + "家";
}
private void OnBtnTwo()
{
    // A SelectIndex of 0 or less means no cell has been picked, so the button does nothing.
    if (this.listView.SelectIndex <= 0)
    {
        return;
    }
    int index = this.listView.SelectIndex;
    int csId = this.choseList[index - 1];
    GameMap.TimeMgr.GetIntance().NowMilliseconds();
    Control.ControlBase<Control.ContestCtrl>.GetIntance().StartVote(csId);
    ShowNextContent();
    // Once the vote has started, the list panel gives way to the result panel, which carries the
    // new text.
    this.objList.SetActive(false);
    this.objResult.SetActive(true);
}
//界面2处理
private void ShowNextContent()
{
    txtContent.text = "努力经营店铺，拿到第一名";
    btnClose.gameObject.SetActive(true);
}
}
} //End Of Namespace
