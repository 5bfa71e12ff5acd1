/*
 * Shows the current guide task: its sub-task list with completion marks, its reward list, its
 * title and a claim button driven by the guide's sta value. InitBaseInfo redraws all of this from
 * TaskCtrl and the data_task_guide row. It runs on Start and whenever GUIDE_TASK_UPDATE fires, so
 * state changes appear while the dialog is open. The list view calls RefreshTaskView for each
 * visible cell, with a 1-based index into taskList.
 */
using CircularScrollView;
using Control;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameUI.Comp;
using GameNetCenter;
using GameBase;

namespace GameUI
{
    public class UIGuideTask : DlgBase
    {
        public UICircularScrollView taskListView;
        public Button btnGetReward;
        public RewardList rewardList;

        List<int> taskList;

        protected override void Awake()
        {
            taskListView.Init(RefreshTaskView);

            taskList = new List<int>();

            btnGetReward.onClick.AddListener(OnBtnGetReward);

            // Subscribed here and removed in OnDestroy. Without the Off, a later update event
            // would call InitBaseInfo on a destroyed dialog.
            EventCenter.On(EventType.GUIDE_TASK_UPDATE, InitBaseInfo);
        }

        protected override void Start()
        {
            taskListView.dragEnable(false);

            base.Start();

            GuideTask task = ControlBase<TaskCtrl>.GetIntance().GetCurGuideTask();
            // Called with the current guide id before InitBaseInfo, so any TaskCtrl state it
            // changes is already in place when the view is drawn.
            ControlBase<TaskCtrl>.GetIntance().UpdateGuideTaskSta(task.guideId, false);

            InitBaseInfo();
        }

        protected override void StartEnd()
        {
            taskListView.dragEnable(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventCenter.Off(EventType.GUIDE_TASK_UPDATE, InitBaseInfo);
        }

        void InitBaseInfo()
        {
            GuideTask task = ControlBase<TaskCtrl>.GetIntance().GetCurGuideTask();
            Dictionary<string, JsonData> data = GetConfigData("data_task_guide", task.guideId);

            // taskList is cleared and refilled from task_list on each call, so repeated update
            // events do not append duplicates.
            taskList.Clear();
            for (int i = 0; i < data["task_list"].Count; ++i)
            {
                taskList.Add((int)data["task_list"][i]);
            }

            taskListView.ShowList(taskList.Count);

            GameObject objBtn = btnGetReward.gameObject;
            // sta 0 hides the button. sta 1 shows it enabled with the claim caption, and sta 2
            // shows it disabled with the claimed caption. Any other positive value shows it
            // disabled with its caption unchanged.
            objBtn.SetActive(task.sta > 0);
         
            Text txtGet = FindComp<Text>(objBtn, "Text");

            btnGetReward.interactable = (task.sta == 1 ? true : false);

            if (task.sta == 1)
            {
                txtGet.text = "领取";
            }
            else if (task.sta == 2)
            {
                txtGet.text = "已领取";
            }

            //奖励
            SetRewardList(data["reward_list"]);

            UIBgdlg objBg = FindComp<UIBgdlg>("UIBg");
            objBg.SetTitle((string)data["name"]);
        }

        void RefreshTaskView(GameObject cell, int index)
        {
            Text txtName = FindComp<Text>(cell, "txtTip");
            Image imgOk = FindComp<Image>(cell, "imgOk");
            Image imgStar1 = FindComp<Image>(cell, "imgStar1");
            Image imgStar2 = FindComp<Image>(cell, "imgStar2");

            // Cell indices start at 1, so index 1 maps to taskList[0].
            int id = taskList[index - 1];

            Dictionary<string, JsonData> cfgData = GetConfigData("data_task", id);
            txtName.text = (string)cfgData["name"];

            bool bOk = ControlBase<TaskCtrl>.GetIntance().IsComplete(id);

            imgOk.gameObject.SetActive(bOk);
          
            //name
            txtName.color = bOk == true ? Constant.ColorName1 : Constant.ColorTip;

            if (bOk == true)
            {
                Common.GrayImage2(imgStar1, false);
                Common.GrayImage2(imgStar2, false);
            }
            else
            {
                Common.GrayImage2(imgStar1, true);
                Common.GrayImage2(imgStar2, true);
            }

            GameObject objBg = FindObj(cell, "Bg");
            BtnPressNode obj = objBg.GetComponent<BtnPressNode>();
            // Bg may have no BtnPressNode; in that case no tip is attached.
            obj?.SetTipStr((string)cfgData["illustrate"], gameObject, 2);
        }

        void SetRewardList(JsonData data)
        {
            List<itemReward> rewardList1 = ControlBase<BagCtrl>.GetIntance().GetRewardData(data);
            rewardList.InitListView(rewardList1);
        }


        void OnBtnGetReward()
        {
            // The guide id is read fresh at click time. The dialog closes right after the reward
            // request is made.
            GuideTask task = ControlBase<TaskCtrl>.GetIntance().GetCurGuideTask();

            ControlBase<TaskCtrl>.GetIntance().GetGuideCompleteReward(task.guideId);

            OnBtnClose();
        }


    }
}
