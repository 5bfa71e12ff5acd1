/*
 * Shows the random task list and a flower progress box. Task rows come from TaskCtrl, with the
 * task currently in progress placed first. The list is rebuilt on RANDOM_TASK_UPDATE and the box
 * is redrawn on RANDOM_TASK_FLOWER_UPDATE. Each row shows one control by state: start when not
 * started and no task is running, claim when complete, give up once its end time has passed, and
 * otherwise a remaining-time label. Button handlers only forward to TaskCtrl or open a popup; the
 * dialog redraws only through those events and Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    using GameMap;
    using GameNetCenter;
    using GameNetCenter.LocalDataType;
    using LitJson;
    using Control;
    using GameBase;

    using ConfigData = System.Collections.Generic.Dictionary<string, LitJson.JsonData>;

    public class UIRandomTask : DlgBase
    {

        public CircularScrollView.UICircularScrollView taskListView;

        public GameObject boxCell;

        public Text txtEmpty;

        /// <summary>
        /// Rows in display order; position 0 holds the running task when there is one.
        /// </summary>
        List<RandomTaskInfo> taskList;

        protected override void Awake()
        {
            base.Awake();
            taskListView.Init(RefreshTaskCell, OnClickCell);
            taskList = new List<RandomTaskInfo>();

            FindComp<Button>(boxCell, "btnGet").onClick.AddListener(OnBtnGetBoxReward);
            EventCenter.On(EventType.RANDOM_TASK_UPDATE, RefreshTaskList);
            EventCenter.On(EventType.RANDOM_TASK_FLOWER_UPDATE, RefreshBoxReward);
        }

        /// <summary>
        /// Drag stays off from Start until StartEnd turns it on. The first draw of box and list
        /// happens after base.Start.
        /// </summary>
        protected override void Start()
        {
            taskListView.dragEnable(false);
            base.Start();

            RefreshBoxReward();
            RefreshTaskList();
        }

        protected override void StartEnd()
        {
            taskListView.dragEnable(true);
            base.StartEnd();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.RANDOM_TASK_UPDATE, RefreshTaskList);
            EventCenter.Off(EventType.RANDOM_TASK_FLOWER_UPDATE, RefreshBoxReward);
        }

        private void RefreshBoxReward()
        {
            // Progress is flowers over the target in row 1 of data_random_task_reward. With 3
            // flowers and a target of 10, the slider shows 0.3 and the text 3/10, the claim button
            // stays hidden and the lock shows until flowers reach 10.
            int target = (int)GetConfigData("data_random_task_reward", 1)["target"];
            int flower = TaskCtrl.GetIntance().GetRandomTaskFlower();
            var txtPro = FindComp<Text>(boxCell, "txtPro");
            var obj = FindComp<Image>(boxCell, "imgLock");
            var selection = FindComp<Slider>(boxCell,"Slider");
            selection.value = (float)flower / (float)target;
            txtPro.text = flower + "/" + target;
            var btn = FindComp<Button>(boxCell, "btnGet");
            btn.gameObject.SetActive(flower >= target);
            Common.GrayObj(btn.gameObject,flower < target);
            obj.gameObject.SetActive(flower < target);            
        }

        private void RefreshTaskList()
        {
            // The list is cleared and refilled rather than replaced, because the same list object
            // is read by RefreshTaskCell.
            taskList.Clear();
            List<RandomTaskInfo> list = TaskCtrl.GetIntance().GetRandomTaskList();
            RandomTaskInfo curInfo = TaskCtrl.GetIntance().GetCurRandomTask();
            if (curInfo != null)
            {
                taskList.Add(curInfo);
            }
            foreach (var task in list)
            {
                taskList.Add(task);
            }
            taskListView.ShowList(taskList.Count);
            // txtEmpty shows only when there is neither a running task nor any other task.
            txtEmpty.gameObject.SetActive(taskList.Count == 0);
        }

        private void RefreshTaskCell(GameObject cell, int index)
        {
            var sli = FindComp<Slider>(cell, "Slider");
            var txtPro = FindComp<Text>(cell, "txtPro");
            var icon = FindComp<Image>(cell, "icon");
            var txtDesc = FindComp<Text>(cell, "txtDesc");
            var txtTime = FindComp<Text>(cell, "txtTime");
            var getBt = FindComp<Button>(cell, "btnGet");
            var giveBt = FindComp<Button>(cell, "btnGiveUp");
            var startBt = FindComp<Button>(cell, "btnStart");
            var masKObj = FindComp<Image>(cell, "imgMask");
            var txtReward = FindComp<Text>(cell, "txtReward");          
            // Every optional widget is hidden first because a cell can be refreshed for a
            // different task, so each branch turns on only what it needs.
            getBt.gameObject.SetActive(false);
            giveBt.gameObject.SetActive(false);
            txtTime.gameObject.SetActive(false);
            startBt.gameObject.SetActive(false);
            masKObj.gameObject.SetActive(false);
            var task = taskList[index - 1];
            var cfg = GetConfigData("data_random_task", task.taskId);
            int target = task.target;
            txtDesc.text = (string)cfg["name"];
            txtReward.text = ((int)cfg["reward"]).ToString();
            // Status 0 is a task not yet started.
            if ((int)task.sta == 0)
            {      
                // While any task is running, unstarted rows get a mask instead of a start button,
                // so only one task can be started at a time.
                if(TaskCtrl.GetIntance().GetCurRandomTask() != null)
                {                  
                    masKObj.gameObject.SetActive(true);                 
                }
                else
                {
                    startBt.gameObject.SetActive(true);
                    startBt.onClick.RemoveAllListeners();
                    startBt.onClick.AddListener(delegate
                    {
                        OnBtnStart(task.taskId);
                    });
                }
                // Unstarted rows always show zero progress and return before the time logic.
                txtPro.text = 0 + "/" + target;
                sli.value = 0;
                return;
            }
            else
            {
                masKObj.gameObject.SetActive(false);
                txtPro.text = task.pro + "/" + target;
                // Float division keeps the fraction, so progress 2 of target 5 gives 0.4.
                sli.value = (float)task.pro / (float)target;
            }
            {
                double now = TimeMgr.GetIntance().NowMilliseconds();
                // COMPLETE is checked first, so a finished task can be claimed even after its end
                // time.
                if (task.sta == GameTaskStatus.COMPLETE)
                {
                    getBt.gameObject.SetActive(true);
                    getBt.onClick.RemoveAllListeners();
                    getBt.onClick.AddListener(OnBtnGetReward);
                }
                else if (now >= task.endTime)
                {
                    giveBt.gameObject.SetActive(true);
                    giveBt.onClick.RemoveAllListeners();
                    giveBt.onClick.AddListener(OnBtnGiveUp);
                }
                else
                {
                    txtTime.gameObject.SetActive(true);
                    {
                        // Remaining milliseconds until endTime, formatted by Common.FormatTime4.
                        // The label is set only when the cell is refreshed.
                        double time = task.endTime - TimeMgr.GetIntance().NowMilliseconds();
                        txtTime.text = Common.FormatTime4(time);
                    }
                }
            }
        }


        private void OnClickCell(GameObject cell, int index)
        {

        }

        private void OnBtnStart(int taskId)
        {   
            TaskCtrl.GetIntance().StartRandomTask(taskId);
        }

        private void OnBtnGetReward()
        {         
            // Passes no task id; TaskCtrl chooses which task's reward is claimed.
            TaskCtrl.GetIntance().GetRandomTaskReward();
        }

        private void OnBtnGiveUp()
        {        
            TaskCtrl.GetIntance().GiveUpRandomTask();
        }

        private void OnBtnGetBoxReward()
        { 
            // Opens the UIOpenGift popup with no data, so no flower counts are passed from here.
            UIMgr.PopupUI("UIOpenGift", null);
        }
    }
}
