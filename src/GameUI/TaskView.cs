/*
 * TaskView reacts to task events raised through EventCenter, and the instance that wakes registers
 * itself in a static field. A new talk task (sub_type 1) opens UIStartTalk when its task_type is
 * 1, or UITaskTalk otherwise, after a 100 ms timer. While a talk is locked, later talk ids wait in
 * a FIFO list, and each TASK_TALK_END opens the next. A new mini-game task (sub_type 21) pops a
 * game UI chosen by the first complete_condition value, and completing task 10010 refreshes the
 * map's table display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace GameUI
{
    /// <summary>
    /// 任务提示
    /// </summary>
    public class TaskView : MonoBehaviour
    {

        /// <summary>
        /// Assigned in Awake, so it is null until this component wakes, and a second instance would
        /// replace it.
        /// </summary>
        public static TaskView _intance = null;
        public static TaskView GetInance()
        {
            return _intance;
        }

        /// <summary>
        /// Talk task ids waiting for the current talk to end, kept in arrival order.
        /// </summary>
        List<int> talk_list;
        /// <summary>
        /// True from the moment a talk is scheduled until TASK_TALK_END arrives.
        /// </summary>
        bool lockTalk;

        // Use this for initialization
        void Awake()
        {
            _intance = this;
            talk_list = new List<int>();

            EventCenter.On<int>(EventType.TASK_UPDATE, OnTaskUpdate);
            EventCenter.On<int>(EventType.TASK_NEW, OnTaskNew);
            EventCenter.On<int>(EventType.TASK_COMPLETE, OnTaskComplete);

            EventCenter.On(EventType.TASK_TALK_END, OnTalkEnd);
        }

        private void OnDestroy()
        {
            EventCenter.Off<int>(EventType.TASK_UPDATE, OnTaskUpdate);
            EventCenter.Off<int>(EventType.TASK_NEW, OnTaskNew);
            EventCenter.Off<int>(EventType.TASK_COMPLETE, OnTaskComplete);
            EventCenter.Off(EventType.TASK_TALK_END, OnTalkEnd);
        }

        void Start()
        {
        }

        void OnTaskUpdate(int taskId)
        {
        }

        /// <summary>
        /// The lock is cleared first, then set again if a talk is waiting. For example, if tasks 6
        /// and 7 arrive during talk 5, the list is [6, 7]; the first end opens 6 and leaves [7],
        /// and the next end opens 7.
        /// </summary>
        private void OnTalkEnd()
        {
            lockTalk = false;
            if (talk_list.Count > 0)
            {
                lockTalk = true;
                int taskId = talk_list[0];
                talk_list.RemoveAt(0);
                // The config is read when the 100 ms timer fires, while OnTaskNew reads it before
                // scheduling.
                GTimer.GetIntance().AddTimeTask(() =>
                {
                    TaskTalkData param = new TaskTalkData();
                    param.taskId = taskId;

                    int taskType = (int)GameMgr.GameDataConfig.getConfigData("data_task", taskId)["task_type"];
                    if (taskType == 1)
                    {
                        UIMgr.OpenUI("UIStartTalk", param);
                    }
                    else
                    {
                        UIMgr.OpenUI("UITaskTalk", param);
                    }
                }, 100, PETimeUnit.Millisecond);
            }
        }

        /// <summary>
        /// Sub_type values other than 1 and 21 are ignored.
        /// </summary>
        void OnTaskNew(int taskId)
        {
            Dictionary<string, JsonData> config = GameMgr.GameDataConfig.getConfigData("data_task", taskId);
            int subTaskType = (int)config["sub_type"];
            if (subTaskType == 1)//对话
            {
                // A talk opens at once only when nothing is queued and nothing is locked, so a new
                // talk never opens ahead of waiting ones.
                if (talk_list.Count == 0 && !lockTalk)
                {
                    lockTalk = true;
                    GTimer.GetIntance().AddTimeTask(() =>
                    {
                        TaskTalkData param = new TaskTalkData();
                        param.taskId = taskId;

                        int taskType = (int)config["task_type"];
                        if (taskType == 1)
                        {
                            UIMgr.OpenUI("UIStartTalk", param);
                        }
                        else
                        {
                            UIMgr.OpenUI("UITaskTalk", param);
                        }
                    }, 100, PETimeUnit.Millisecond);
                }
                else
                {
                    talk_list.Add(taskId);
                }
            }
            else if (subTaskType == 21)//小游戏
            {
                // Values 2 to 6 each pop their own UI with the task id; any other value opens
                // nothing.
                int taskGameType = (int)(config["complete_condition"])[0];
                if (taskGameType == 6)//菜盆
                {
                    UIMgr.PopupUI("UIGame6", taskId);
                }
                else if (taskGameType == 2)//拣选
                {
                    UIMgr.PopupUI("UIPick", taskId);
                }
                else if (taskGameType == 3)
                {
                    UIMgr.PopupUI("UIGame3", taskId);
                }
                else if (taskGameType == 4)
                {
                    UIMgr.PopupUI("UIGame4", taskId);
                }
                else if (taskGameType == 5)
                {
                    UIMgr.PopupUI("UIGame5", taskId);
                }
            }
        }

        void OnTaskComplete(int taskId)
        {
            // Only task 10010 has a completion effect here.
            if (taskId == 10010)
            {
                GameMap.MapOptManager.GetIntance().UpdateTableShow();
            }
        }
    }
}
