/*
 * Shows one clerk's handbook page: the clerk drawn by NodeClerk, a list of recorded handbook
 * entries with their times and five stat lines, all keyed by the clerk id in initData. Start and
 * RefreshDlg run the same three steps, so the page can be redrawn for another clerk. The arrow
 * buttons only broadcast UIBTN_NEXT_CLERK_HANDBOOK with +1 or -1; the handbook handles the step
 * and reopens this dialog with the neighbour's id.
 */
using CircularScrollView;
using Control;
using GameBase;
using GameUI.Comp;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIHandbookInfo : DlgBase
    {
        public TabBtn TabBtn;
        public UICircularScrollView listClerkInfoView;

        private int baseId;
        Dictionary<string, string> dic;
        List<int> keyList;

        protected override void Awake()
        {
            listClerkInfoView.Init(OnRefreshInfo, OnClickInfo);

            Button btnRight = FindComp<Button>("nodeShow", "btnRight");
            Button btnLeft = FindComp<Button>("nodeShow", "btnLeft");

            btnRight.onClick.AddListener(OnBtnRight);
            btnLeft.onClick.AddListener(OnBtnLeft);
        }

        protected override void Start()
        {
            base.Start();

            baseId = (int)initData;

            SetNodeShow();
            
            InitInfo();

            InitStat();

        }

        public override void RefreshDlg(object data)
        {
            base.RefreshDlg(data);

            // initData must hold a boxed int clerk id; the cast throws for any other type.
            baseId = (int)initData;

            SetNodeShow();

            InitInfo();

            InitStat();
        }


        void SetNodeShow()
        {
            GameObject node = FindObj("nodeShow");
            NodeClerk show = FindComp<NodeClerk>(node, "NodeClerk");

            show.SetClerkInfo(baseId);
        }

        void OnBtnRight()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CLERK_HANDBOOK, 1);
        }

        void OnBtnLeft()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CLERK_HANDBOOK, -1);
        }

        void onBtnClick(int index)
        {
            switch (index)
            {
                case 0:
                    InitInfo();
                    break;
                case 1:
                    InitStat();
                    break;
            }
        }

        #region 

        void InitInfo()
        {
            // dic maps each entry key, as a string, to the text shown in txtTime, and keyList
            // gives the int keys in display order. Both come from ClerkCtrl for the same id.
            dic = ControlBase<ClerkCtrl>.GetIntance().GetClerkHandbookDic(baseId);

            keyList = ControlBase<ClerkCtrl>.GetIntance().GetHandbookList(baseId);
            
            listClerkInfoView.ShowList(keyList.Count);
        }

        void OnRefreshInfo(GameObject cell, int index)
        {
            Text txtInfo = FindComp<Text>(cell, "txtInfo");
            Text txtTime = FindComp<Text>(cell, "txtTime");

            // Cell indices start at 1, so index 1 reads keyList[0].
            int flag = keyList[index -1];

            txtInfo.text = ControlBase<ClerkCtrl>.GetIntance().GetStrStaDic(baseId, flag);
            // The int key is turned into a string for the lookup. A key missing from dic throws
            // KeyNotFoundException.
            txtTime.text = dic[flag.ToString()];
           
        }

        void OnClickInfo(GameObject cell, int index)
        {

        }

        #region 


        void InitStat()
        {
            // Fills nodeStat's txt1 to txt5 from ClerkCtrl.GetStrStat, using indices 1 to 5 for
            // the current clerk.
            for (int i = 1; i <= 5; i++)
            {
                GameObject cell = FindObj("nodeStat", "txt" + i);

                SetStatData(cell, i);
            }
        }

        void SetStatData(GameObject cell, int index)
        {
            cell.GetComponent<Text>().text = ControlBase<ClerkCtrl>.GetIntance().GetStrStat(baseId, index);
        }

        #endregion


        #endregion


    }
}
