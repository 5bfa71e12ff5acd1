/*
 * Plays a task's scripted dialogue one entry at a time, then marks the task complete. Start reads
 * the task id from initData and collects that task's talk rows, sorted by step. NextTalk then
 * shows the entry at index in the node that matches its talk_type. System, player and master lines
 * are typed out by a tween, while notes fade in line by line and isLetter blocks advancing. Button
 * taps either finish the running tween or move index forward, and running past the last entry
 * calls EndTalk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace GameUI
{
public class UIStartTalk : DlgBase
{
    public Image btnNext;
    public Button btnMsg, btnShow;
    public Tweener txtTweener;
    private TaskTalkData talkData;
    /// <summary>
    /// Each entry holds a data_task_talk row key and its step, ordered by step; index points at the
    /// entry being shown.
    /// </summary>
    private List<int[]> talkList;
    private int index;
    /// <summary>
    /// True while a note is fading in; taps then only finish the current fade instead of advancing.
    /// </summary>
    private bool isLetter;
    protected override void Awake()
    {
        btnMsg = FindComp<Button>(btnShow.gameObject, "btnMsg");
        btnMsg.onClick.AddListener(OnBtnNext);
        btnShow.onClick.AddListener(OnBtnShow);
        btnNext.gameObject.SetActive(false);
        btnMsg.gameObject.SetActive(false);
    }
    protected override void Start()
    {
        this.talkData = (TaskTalkData)initData;
        this.talkList = GetTalkList(this.talkData.taskId);
        Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_task", this.talkData.taskId);
        this.index = 0;
        this.NextTalk();

        RectTransform uiRect = this.transform.parent as RectTransform;
        RectTransform rect = this.GetComponent<RectTransform>();
        // Stretches this dialog to the parent's full height and width, measured from the top and
        // left edges.
        rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, uiRect.rect.height);
        rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, uiRect.rect.width);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Sent on every destroy, after the base cleanup, so listeners learn the talk has closed.
        EventCenter.Send(EventType.TASK_TALK_END);
    }
    //下一段对话
    private void NextTalk()
    {
        //对话结束
        if (this.index >= this.talkList.Count)
        {
            this.EndTalk();
            return;
        }
        // Every node and both advance buttons are hidden first, so only this entry's node shows
        // and a button appears only once its text finishes.
        HideOther();
        this.btnNext.gameObject.SetActive(false);
        this.btnMsg.gameObject.SetActive(false);
        this.btnShow.gameObject.SetActive(true);

        int tid = talkList[index][0];
        Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_task_talk", tid);
        var id0 = (TaskTalkType)(int)data["talk_type"];
        // A talk_type outside these four cases leaves every node hidden, with only btnShow
        // visible.
        switch (id0)
        {
            case TaskTalkType.SYSTEM:
                this.SystemTalk((string)data["desc"]);
                break;
            case TaskTalkType.PLAYER:
                this.PlayerTalk((string)data["desc"]);
                break;
            case TaskTalkType.MASTER:
                this.MasterTalk((string)data["desc"]);
                break;
            case TaskTalkType.NOTE:
                this.ShowNote((string)data["desc"]);
                break;
        }
    }
    //下一条
    private void OnBtnNext()
    {
        // During a note, a tap only pushes the running fade to its end, and index stays put.
        if (this.isLetter)
        {
            if (txtTweener != null)
            {
                txtTweener.Complete();
            }
            return;
        }
        this.index++;
        this.NextTalk();
    }
    private void OnBtnShow()
    {
        //当前未显示完
        if (this.btnNext.gameObject.activeInHierarchy)
        {
            OnBtnNext();
            return;
        }
        // Shows btnMsg when the following entry is a note and btnNext otherwise, then ends the
        // typing tween.
        if (this.NextIsLetter(index + 1))
        {
            this.btnMsg.gameObject.SetActive(true);
        }
        else
        {
            this.btnNext.gameObject.SetActive(true);
        }
        
        if (txtTweener != null)
        {
            txtTweener.Complete();
        }
    }
    //正常对句未显示完
    private void TweenComplete()
    {
        txtTweener = null;
        if (this.NextIsLetter(index+1))
        {
            this.btnMsg.gameObject.SetActive(true);
        }else{
            this.btnNext.gameObject.SetActive(true);
        }
    }
    //显示文本
    private void TweenText(Text txt, string str)
    {
        txt.text = "";
        string st = GameBase.Common.convHtml(str);
        // Duration scales with the raw string's length, taken before convHtml: a length of 20
        // gives 2 seconds, and the linear ease keeps the typing speed even.
        float time = GameBase.Common.GetStrLen(str) * 0.1f;
        txtTweener = txt.DOText(st, time).OnComplete(TweenComplete).SetEase(Ease.Linear);
    }
    //系统论话
    private void SystemTalk(string str)
    {
        GameObject node = FindObj("nodeSystem");
        node.SetActive(true);
        Text txt = FindComp<Text>(node, "txtChat");
        TweenText(txt, str);
    }
    //玩家对话
    private void PlayerTalk(string str)
    {
        GameObject node = FindObj("nodePlayer");
        node.SetActive(true);
        Text txt = FindComp<Text>(node, "txtChat");
        TweenText(txt, str);
    }
    
    //笔记
    private void ShowNote(string str)
    {
        isLetter = true;
        GameObject node = FindObj("nodeNote");
        node.SetActive(true);
        Image imgNode = FindComp<Image>(node);
        this.btnShow.gameObject.SetActive(false);
        // Each line of desc goes to its own child Text0, Text1 and so on under the node's Image,
        // so the layout needs at least as many such children as there are lines.
        string[] strList = str.Split('\n');
        GameObject txtNode = FindObj(node, "Image");
        int i = 0;
        imgNode.color = new Color(1, 1, 1, 0);
        // The background fades in over 2 seconds, then ShowText chains itself through OnComplete:
        // each line fades over 1.5 seconds, and lines after the first wait 1 second more. Three
        // lines take 2 + 1.5 + 2.5 + 2.5 = 8.5 seconds.
        imgNode.DOFade(1, 2f).SetEase(Ease.OutQuad).OnComplete(delegate {
            void ShowText() {
                // Reached from the last line's OnComplete, once i has stepped past it; this lifts
                // the note lock and offers btnNext.
                if (i == strList.Length)
                {
                    isLetter = false;
                    btnShow.gameObject.SetActive(true);
                    txtTweener = null;
                    btnNext.gameObject.SetActive(true);
                    return;
                }
                Text txt = txtNode.transform.Find("Text" + i).gameObject.GetComponent<Text>();
                string line = strList[i];
                string st = GameBase.Common.convHtml(line);
                int strLen = GameBase.Common.GetStrLen(line);
                txt.lineSpacing = 0.8f;
                if (i == strList.Length-1)
                {
                    // Only the last line gets a fixed size of 40 by 100.
                    txt.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 100);
                }
                txt.text = st;
                txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0);
                txtTweener = txt.DOFade(1, 1.5f);
                if (i > 0)
                {
                    txtTweener.SetDelay(1f);
                }
                txtTweener.OnComplete(ShowText).SetEase(Ease.Linear).Play();
                i++;
            }
            ShowText();
            this.btnShow.gameObject.SetActive(true);
        });
    }
    //师傅对话
    private void MasterTalk(string str)
    {
        GameObject node = FindObj("nodeMaster");
        node.SetActive(true);
        Text txt = FindComp<Text>(node, "txtChat");
        TweenText(txt, str);
    }
    //回退
    private void OnBtnCancel()
    {
        // Steps back one entry and shows it again.
        this.index--;
        this.NextTalk();
    }
    //确认
    private void OnBtnSure()
    {
        OnBtnNext();
    }
    //隐藏其他几类
    private void HideOther()
    {
        FindObj("nodeSystem").SetActive(false);
        FindObj("nodeMaster").SetActive(false);
        FindObj("nodeOther").SetActive(false);
        FindObj("nodePlayer").SetActive(false);
        FindObj("nodeNote").SetActive(false);
    }
    //结束了 将任务状态更改为完成
    private void EndTalk()
    {
        HideOther();
        this.btnShow.gameObject.SetActive(false);
        // The dialog is closed first, and the task is then reported complete through TaskCtrl.
        OnBtnClose();
        Control.TaskCtrl.GetIntance().CompleteTask(this.talkData.taskId);
        if(this.talkData.taskId == 103)
        {
            //任务103结束后弹出起名框
            UIMgr.PopupUI("UIRename");
        }
    }
    //获取对话列表
    private List<int[]> GetTalkList(int taskId)
    {
        List<int[]> list = new List<int[]>();
        foreach (var item in GameMgr.GameDataConfig.getConfig("data_task_talk"))
        {
            if ((int)item.Value["task_id"] == taskId)
            {
                list.Add(new int[] { item.Key, (int)item.Value["step"] });
            }
        }
        // Sorts by ascending step, so steps 3, 1, 2 become 1, 2, 3; List.Sort is unstable, so rows
        // that share a step have no fixed order.
        list.Sort(delegate (int[] a, int[] b) {
            return a[1] - b[1];
        });
        return list;
    }
    //下一个是否是书信
    private bool NextIsLetter(int indexId)
    {
        // Past the end there is no next entry, so it counts as not a note.
        if (indexId >= talkList.Count)
        {
            return false;
        }
        int tid = talkList[indexId][0];
        Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_task_talk", tid);
        var id0 = (int)data["talk_type"];

        return id0 == (int)TaskTalkType.NOTE;
    }
}
} //End Of Namespace
