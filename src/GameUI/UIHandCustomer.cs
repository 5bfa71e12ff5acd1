/*
 * Shows one customer's handbook page: name, role image and like value, a timeline of story entries
 * and four stat lines, all keyed by the customer id passed in initData. Start and RefreshDlg run
 * the same three steps, so the page can be redrawn for another id. The left and right buttons only
 * broadcast UIBTN_NEXT_CUSTOMER_HANDBOOK with -1 or +1, and the handbook list handles the step.
 * Story entries are positioned one at a time by a frame task whose id is kept in timeId, so a new
 * layout cancels the old one.
 */
using CircularScrollView;
using Control;
using GameBase;
using GameNetCenter;
using GameUI.Comp;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIHandCustomer : DlgBase
    {
        public TabBtn TabBtn;

        /// <summary>
        /// Id of the running layout frame task, or -1 when none is scheduled.
        /// </summary>
        int timeId = -1;

        public Text txtStory;
        public GameObject txtContent;

        private int baseId;
        Dictionary<string, string> dic;

    
        List<GameNetCenter.LocalDataType.CustomerStoryTalk> storyList;

        protected override void Awake()
        {
            TabBtn.Init(onBtnClick);

            Button btnRight = FindComp<Button>("nodeShow", "btnRight");
            Button btnLeft = FindComp<Button>("nodeShow", "btnLeft");

            btnRight.onClick.AddListener(OnBtnRight);
            btnLeft.onClick.AddListener(OnBtnLeft);
        }

        protected override void Start()
        {
            base.Start();

            // initData must be a boxed int customer id; any other type throws on this cast.
            baseId = (int)initData;

            SetNodeShow();

            InitInfo();

            InitStat();

        }

        public override void RefreshDlg(object data)
        {
            base.RefreshDlg(data);

            baseId = (int)initData;

            SetNodeShow();

            InitInfo();

            InitStat();
        }


        void SetNodeShow()
        {
            GameObject node = FindObj("nodeShow", "nodeShow");

            Text txtName = FindComp<Text>(node, "txtName");
            Image imgRole = FindComp<Image>(node, "imgRole");
            Text txtLv = FindComp<Text>(node, "txtLv");

            Dictionary<string, JsonData> data = 
                GameMgr.GameDataConfig.getConfigData("data_customer", baseId);

            txtName.text = (string)data["name"];
            imgRole.sprite = Common.GetCustomerRoleSpr((string)data["res_name"]);
            imgRole.transform.localScale = new Vector3(1f, 1f, 1f);
            imgRole.SetNativeSize();
            Common.SetImageMatColor(imgRole, (int)data["color"]);

            // Only customers the player already has show a like value; for others the level text
            // is emptied.
            if(ControlBase<CustomerCtrl>.GetIntance().IsCustomer(baseId))
            {
                int likeVal =
                    ControlBase<CustomerCtrl>.GetIntance().GetCustomerInfo(baseId).like;

                string str = likeVal.ToString();

                txtLv.text = str;
            }
            else
            {
                txtLv.text = "";
            }
        }

        void OnBtnRight()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CUSTOMER_HANDBOOK, 1);
        }

        void OnBtnLeft()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_CUSTOMER_HANDBOOK, -1);
        }

        void onBtnClick(int index)
        {
            switch (index)
            {
                case 0:
                    UpdateStory();
                    break;
            }
        }

        #region 

        void InitInfo()
        {
            txtStory.gameObject.SetActive(false);

            List<GameObject> objs = new List<GameObject>();
            // DestroyImmediate removes the child at once, so childCount drops on each pass.
            // Object.Destroy is deferred to the end of the frame, so with it this loop would not
            // end.
            while (txtContent.transform.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(txtContent.transform.GetChild(0).gameObject);
            }

            storyList = ControlBase<CustomerCtrl>.GetIntance().GetStoryTalkList(baseId);

            if (storyList == null)
                return;

            for (int j = 0; j < storyList.Count; j++)
            {
                Dictionary<string, JsonData> data =
                    GetConfigData("data_customer_story", storyList[j].storyId);

                // Stories with an empty desc get no entry at all, so objs can be shorter than
                // storyList.
                if ((string)data["desc"] == "")
                    continue;

                GameObject obj =
                    GameObject.Instantiate(txtStory.gameObject, txtContent.transform);

                obj.transform.localScale = Vector3.one;
                obj.SetActive(true);
                obj.transform.localEulerAngles = Vector3.zero;

                obj.GetComponent<Text>().text = (string)data["desc"];

                // New entries are parked far to the left until the frame task moves each one into
                // its stacked slot.
                obj.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(-1000, 0);

                Text time = FindComp<Text>(obj, "txtTime");
                // The story time is divided by 1000 before formatting, so it is read as
                // milliseconds.
                time.text = Common.FormatTime(storyList[j].time / 1000.0);

                // 加入链表
                objs.Add(obj);

            }

            int i = 0;
            float height = 0;

            // Any earlier layout task is deleted first so that two tasks never move entries at the
            // same time.
            if (timeId > 0)
            {
                GTimer.GetIntance().DeleteFrameTask(timeId);
                timeId = -1;
            }

            // No entries, nothing to place (a count of 0 would repeat the task for good).
            if (objs.Count == 0)
                return;

            // Each call places the next entry below the ones before it and grows the content to
            // the running total. For example, heights 100 and 60 give positions 0 and -130 and a
            // final content size of 485 x 220.
            timeId = GTimer.GetIntance().AddFrameTask(() =>
            {
                var obj = objs[i];

                obj.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, -height);

                height += obj.GetComponent<RectTransform>().sizeDelta.y + 30f;

                RectTransform rect = txtContent.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(485, height);


                i++;
            }, 2, objs.Count);            

        }


        /// <summary>
        /// Re-runs the stacked layout over the children txtContent already holds, in child order,
        /// without rebuilding them. Tab 0 triggers it.
        /// </summary>
        void UpdateStory()
        {
            int i = 0;
            float height = 0;
            int num = txtContent.transform.childCount;

            if (timeId > 0)
            {
                GTimer.GetIntance().DeleteFrameTask(timeId);
                timeId = -1;
            }

            // With no children there is nothing to place, so no task is scheduled.
            if (num == 0)
                return;

            timeId = GTimer.GetIntance().AddFrameTask(() =>
            {
                Transform obj = txtContent.transform.GetChild(i);

                obj.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0, -height);

                height += obj.GetComponent<RectTransform>().sizeDelta.y + 30f;

                RectTransform rect = txtContent.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(485, height);


                i++;
            }, 2, num);

        }

        #region 


        void InitStat()
        {
            // Fills nodeStat's txt1 to txt4 from CustomerCtrl.GetStrStat, using stat indices 1 to
            // 4 for the current customer.
            for (int i = 1; i <= 4; i++)
            {
                GameObject cell = FindObj("nodeStat", "txt" + i);

                SetStatData(cell, i);
            }
        }

        void SetStatData(GameObject cell, int index)
        {
            cell.GetComponent<Text>().text = ControlBase<CustomerCtrl>.GetIntance().GetStrStat(baseId, index);
        }

        #endregion


        #endregion


    }
}
