/*
 * Runs a hidden-target search game on a 5×5 grid. Each of the 25 entries in dataList is [kind,
 * opened]: kind 2 is the target, 1 marks a cell next to it in the same row or column, and 0 is
 * empty. The start button places the target at random and marks its neighbors. Each tap opens a
 * cell and spends one of the steps read from the global "chef_place_game_step". Opening the target
 * wins, and running out of steps loses; quitting opens UIChefPlaceGameEnd with masterId only after
 * a win.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using CircularScrollView;
using DG.Tweening;

namespace GameUI{
    public class UIChefPlaceGame2 : DlgBase{
        public UICircularScrollView nodeListView;

        public Text txtStep;

        public GameObject nodeResult;

        public GameObject nodeStart;
        public Button btnStart;
        public GameObject nodeRule;

        public Button btnQuit;
        public Button btnGo;

        /// <summary>
        /// Remaining taps; Awake replaces this default with the global value.
        /// </summary>
        int step=10;

        int masterId;

        List<int[]> dataList;
        bool gameStart;
        bool resultSucess;
        protected override void Awake()
        {
            nodeListView.Init(RefreshNodeListView,OnClickNode);
            nodeListView.m_Row = 5;
            btnStart.onClick.AddListener(OnBtnStart);
            btnQuit.onClick.AddListener(OnBtnQuit);
            btnGo.onClick.AddListener(OnBtnGo);
            dataList=new List<int[]>();
            step=GameBase.Common.GetGlobalValue("chef_place_game_step");
        }

        protected override void Start()
        {
            masterId=(int)initData;
            // Turns off dragging so the five-column grid stays fixed.
            nodeListView.dragEnable(false);
            base.Start();
            txtStep.text=step.ToString();
            //新建格子
            for(int i=0;i<25;i++)
            {
                dataList.Add(new int[2]);
            }
            nodeListView.ShowList(dataList.Count);

            SetStartInfo();
        }

        /// <summary>
        /// Empty override, so DlgBase's side handling does not run for this dialog.
        /// </summary>
        public override void OnBtnSide()
        {
            
        }
        void SetStartInfo()
        {
            nodeStart.SetActive(true);
            RectTransform nodeTr=nodeStart.GetComponent<RectTransform>();
            RectTransform parentTr=(RectTransform)this.transform.parent;

            nodeTr.sizeDelta=new Vector2(parentTr.rect.width,parentTr.rect.height);
        }

        void OnBtnStart()
        {
            nodeStart.SetActive(false);
            StartGame();
        }

        /// <summary>
        /// Sets kind 2 on a random cell in 0..24 and kind 1 on its orthogonal neighbors.
        /// </summary>
        void StartGame()
        {
            //随机出有味道的格子
            int index=UnityEngine.Random.Range(0,25);
            dataList[index][0]=2;
            //左右两个味道格子
            int left=index-1;
            // Compares 1-based row numbers. For index 7, left 6 gives ceil(7/5)=2 and ceil(8/5)=2,
            // so it is marked. For index 5, left 4 gives 1 against 2, so it is skipped. For index
            // 0, left -1 gives 0 against 1, so no negative index is used.
            if(Mathf.CeilToInt((left+1)/5f) == Mathf.CeilToInt((index+1)/5f))    //判断是否为同一行
            {
                dataList[left][0]=1;
            }
            int right=index+1;
            // For index 24, right 25 gives ceil(26/5)=6 against 5, so the out-of-range cell is
            // skipped.
            if(Mathf.CeilToInt((right+1)/5f) == Mathf.CeilToInt((index+1)/5f))    //判断是否为同一行
            {
                dataList[right][0]=1;
            }
            //上下两个味道格子
            int top=index-5;
            if(top>=0)
            {
                dataList[top][0]=1;
            }
            int down=index+5;
            if(down<25)
            {
                dataList[down][0]=1;
            }
            gameStart=true;
        }

        /// <summary>
        /// An unopened cell shows only the closed background. An opened cell shows an empty label
        /// for kind 0, "1" for kind 1 and the icon for the target.
        /// </summary>
        void RefreshNodeListView(GameObject cell,int index)
        {
            Image bgImg=FindComp<Image>(cell,"Bg");
            Image icon=FindComp<Image>(cell,"icon");
            Text txtSign=FindComp<Text>(cell,"txtSign");


            int[] data=dataList[index-1];
            if(data[1]==0)  //未点开
            {
                bgImg.sprite=GetUISpr("UIPublic-BoxReward2");
                icon.gameObject.SetActive(false);
                txtSign.gameObject.SetActive(false);
            }
            else
            {
                bgImg.sprite=GetUISpr("UIPublic-BoxReward4");
                if(data[0]==0)
                {
                    txtSign.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    txtSign.text="";
                }
                else if(data[0] == 1)
                {
                    txtSign.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    txtSign.text="1";
                }
                else 
                {
                    txtSign.gameObject.SetActive(false);
                    icon.gameObject.SetActive(true);
                    txtSign.text="";
                    icon.sprite=GetUISpr("ItemIcon-jineng01");
                }
            }

        }
        /// <summary>
        /// Re-tapping an opened cell still spends a step. The target check comes before the step
        /// check, so finding the target on the last step counts as a win.
        /// </summary>
        void OnClickNode(GameObject cell,int index)
        {
            if(!gameStart)
                return;
            GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.CLICK); 
            dataList[index-1][1]=1;
            step--;
            if(dataList[index-1][0]>1)
            {
                EndGame(true); 
            }
            else if(step <= 0)
            {
                EndGame(false);
            }
            nodeListView.UpdateList();
            txtStep.text=step.ToString();
        }

        void EndGame(bool b)
        {
            // Cleared first so later taps are ignored by OnClickNode.
            gameStart=false;
            resultSucess=b;
            nodeResult.SetActive(true);
            nodeResult.transform.localScale=Vector3.zero;
            nodeResult.transform.DOScale(new Vector3(1,1,1),0.3f).OnComplete(()=>{
                
            }).SetEase(Ease.OutBack).SetDelay(1);

            GameObject sucess=FindObj(nodeResult,"imgSucess");
            GameObject fail=FindObj(nodeResult,"imgFail");
            if(b)
            {
                sucess.SetActive(true);
                fail.SetActive(false);
                
                GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.HUODE);
            }
            else
            {
                sucess.SetActive(false);
                fail.SetActive(true);
            }
        }

        void OnBtnGo()
        {
            OnBtnQuit();
        }
        void OnBtnQuit()
        {
            OnBtnClose();
            if(resultSucess)
            {
                UIMgr.PopupUI("UIChefPlaceGameEnd",masterId);
            }
        }
    }
}
