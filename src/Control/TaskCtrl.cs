/*
 * Runs the player's quest systems on one shared TaskListData record: active tasks, completion
 * counts keyed by the stringified task id, story progress, a chained guide quest, achievements and
 * a daily style set of three random tasks. Game systems report progress through the many *Update
 * methods. These find active tasks whose complete_condition is met and pass them to CompleteTask,
 * which pays rewards, adds follow-up tasks from next_id or the chosen A, B or C branch, advances
 * the story, and re-checks tasks that depend on other tasks and the guide. Achievements form
 * chains in data_achievement: one in-progress entry per type, moved on recursively when the next
 * target is already met. Random tasks are drawn three at a time by difficulty and paid in flowers.
 */
using GameNetCenter;
using GameNetCenter.LocalDataType;
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using GameBase;
using GameMap;
using GameUI;
using GameMgr;
namespace Control
{
    class TaskCtrl : ControlBase<TaskCtrl>
    {
        /// <summary>
        /// Null until loaded and again after ClearFuncRecordData. Most members dereference it
        /// without a check; UpdateAchievement is the exception.
        /// </summary>
        private TaskListData taskData;
        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_TASK, onGetTaskList);
        }

        public override void InitFuncRecordData()
        {
            // The guide data is initialised right after each load, because other guide methods
            // expect guideData and its current entry to exist.
            taskData = Server.GetIntance().GetUserRecordData().taskList;
            Control.ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();
            InitGuideData();
        }

        public override void SaveFuncRecordData()
        {
            return;
        }
        public override void ClearFuncRecordData()
        {
            taskData.list.Clear();
            taskData.completeList.Clear();
            taskData.achieveList.Clear();
            taskData.completeAchiveList.Clear();
            taskData = null;
        }
        private void onGetTaskList(string data)
        {
            taskData = JsonMapper.ToObject<TaskListData>(data);
            Control.ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();
            InitGuideData();
        }

        public bool IsComplete(int taskId)
        {
            // True once the task has been completed at least once, that is, once its id key is
            // present.
            return taskData.completeList.ContainsKey(taskId.ToString());
           
        }

        public void RemoveAtComleteId(int taskId)
        {
            // Dropping the key sets the completion count back to 0, which lifts the once-only and
            // count caps in AddTask.
            taskData.completeList.Remove(taskId.ToString());
        }

        public int TaskCompleteCount(int taskId)
        {
            if(!taskData.completeList.ContainsKey(taskId.ToString()))
            {
                return 0;
            }
            return taskData.completeList[taskId.ToString()];
        }

        public GameTaskStatus GetTaskStatus(int taskId)
        {
            // A completed task reports COMPLETE even if it was added again as active. Otherwise
            // the active entry's status is used, and NONE covers unknown ids.
            if( IsComplete(taskId))
            {
                return GameTaskStatus.COMPLETE;
            }
            foreach( TaskInfo info in taskData.list)
            {
                if( info.taskId == taskId)
                {
                    return info.sta;
                }
            }
            
            return GameTaskStatus.NONE;
        }
        public void CompleteTask(int taskId,int select = 0)
        {
            // Removes only the first active entry with this id. The break keeps the foreach from
            // running on after the list changes.
            foreach (TaskInfo info in taskData.list)
            {
                if (info.taskId == taskId)
                {
                    taskData.list.Remove(info);
                    break;
                }
            }
            Dictionary<string, JsonData> config = GetConfigData("data_task", taskId);
          
            // The completion count goes up before the follow-up, dependent-task and guide checks
            // below, so those already see this task as complete.
            if (taskData.completeList.ContainsKey(taskId.ToString()))
            {
                taskData.completeList[taskId.ToString()] += 1;
            }
            else
            {
                taskData.completeList.Add(taskId.ToString(), 1);
            }
            TaskMainType taskType = (TaskMainType)(int)config["task_type"];
            JsonData rewards = config["reward_list"];
            if( taskType ==TaskMainType.TRAVEL_EVENT)
            {
                ControlBase<TravelCtrl>.GetIntance().TaskReward(rewards);
            }
            else if (taskType == TaskMainType.COPY || taskType == TaskMainType.LETTER || taskType == TaskMainType.STRESS )
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    int countSub = 0;
                    if (rewards[i].Count > 1)
                    {
                        countSub = (int)rewards[i][1];
                    }
                    if (taskType==TaskMainType.COPY)
                    {
                        ControlBase<WishCtrl>.GetIntance().StartSpecStress((int)rewards[i][0]);
                    }
                    else if( taskType == TaskMainType.LETTER)
                    {
                        ControlBase<LetterCtrl>.GetIntance().AddLetter((int)rewards[i][0]);
                    }else if( taskType == TaskMainType.STRESS)
                    {
                        ControlBase<StressCtrl>.GetIntance().AddStress((int)rewards[i][0]);
                    }
                    
                   
                }
                
            }
           
            else
            {
                // All rewards go into the bag first. The removals below only change which rewards
                // the popup lists.
                List<itemReward> rewardData = ControlBase<BagCtrl>.GetIntance().GetRewardData(rewards);
                ControlBase<BagCtrl>.GetIntance().AddRewardList(rewardData);
                if (rewardData.Count > 0)
                {
                    // Walks backwards so RemoveAt does not shift entries that have not been
                    // checked yet. If nothing is left after the filter, no popup opens.
                    for (int i = rewardData.Count - 1; i >= 0; i--)
                    {
                        //图纸或材料类不不显示
                        if (rewardData[i].type == 3
                       || rewardData[i].type == 1
                       || rewardData[i].type == 12 ||
                       rewardData[i].type == 2)
                        {
                            rewardData.RemoveAt(i);
                        }
                    }
                    if (rewardData.Count > 0)
                    {
                        WishRewardData wishReward = new WishRewardData();
                        wishReward.tipContent = "获得任务奖励：";
                        wishReward.title = "奖励";
                        wishReward.rewardList = rewardData;
                        UIMgr.PopupUI("UIWishReward", wishReward);
                    }
                }
            }
            // A positive wish_task id also adds that wish task in WishCtrl.
            int wish = (int)config["wish_task"];
            if( wish >0)
            {
                ControlBase<WishCtrl>.GetIntance().AddWishTask(wish);
            }
            EventCenter.Send<int>(EventType.TASK_COMPLETE, taskId);
            ControlBase<FuncCtrl>.GetIntance().UpdateFuncSta(taskId);
            // When a travel event task has no follow-up task, TravelCtrl is told the task chain is
            // finished.
            if (!DoNextTask(taskId,select))
            {
                if(taskType == TaskMainType.TRAVEL_EVENT)
                {
                    ControlBase<TravelCtrl>.GetIntance().CompleteTask(taskId);
                }
            }
            // These steps run after the follow-ups are added. TaskCompleteTaskCheck and
            // GuideTaskCheck can call CompleteTask again for tasks that depended on this one.
            DoNextStory(taskId);

            //完成任务之后检测
            TaskCompleteTaskCheck(taskId);
            //检测引导任务
            GuideTaskCheck(taskId);
        }


        private bool DoNextTask(int taskId,int select)
        {
            bool hasTask = false;
            Dictionary <string,JsonData> config = GetConfigData("data_task", taskId);
            //后续任务
            if (config["next_id"].Count > 0)
            {
                for (int i = 0; i < config["next_id"].Count; i++)
                {
                    int nextTaskId = (int)config["next_id"][i];
                    Dictionary<string, JsonData> taskConfig = GetConfigData("data_task", nextTaskId);
                    int taskCount = TaskCompleteCount(nextTaskId);
                    if ((int)taskConfig["count"] > 0 && taskCount >= (int)taskConfig["count"])
                    {
                        continue;
                    }
                    if (OpenTaskCheck((TaskMainType)(int)taskConfig["task_type"], taskConfig["open_condition"]))
                    {
                        AddTask((int)config["next_id"][i]);
                        // hasTask becomes true once an eligible id is passed to AddTask, even if
                        // AddTask then declines it, for example because it is already active.
                        hasTask = true;
                    }
                }
            }
            JsonData otherTask = null;
            // select 1, 2 or 3 picks the next_id_A, next_id_B or next_id_C branch. Any other
            // value, including the default 0, adds no branch task.
            if (select == 1)
            {
                otherTask = config["next_id_A"];
            }
            else if (select == 2)
            {
                otherTask = config["next_id_B"];
            }
            else if (select == 3)
            {
                otherTask = config["next_id_C"];
            }
            if ( otherTask!=null && otherTask.Count > 0)
            {
                List<int> addTaskList = new List<int>();
                for (int i = 0; i < otherTask.Count; i++)
                {
                    int nextTaskId = (int)otherTask[i];
                    Dictionary<string, JsonData> taskConfig = GetConfigData("data_task", nextTaskId);
                    int taskCount = TaskCompleteCount(nextTaskId);
                    if ((int)taskConfig["count"] > 0 && taskCount >= (int)taskConfig["count"])
                    {
                        continue;
                    }
                    if (OpenTaskCheck((TaskMainType)(int)taskConfig["task_type"], taskConfig["open_condition"]))
                    {
                        addTaskList.Add((int)otherTask[i]);
                    }
                }
                if (addTaskList.Count > 0)
                {
                    // One eligible branch task is chosen uniformly. The int overload of
                    // UnityEngine.Random.Range excludes the upper bound, so index runs from 0 to
                    // Count - 1.
                    int index = UnityEngine.Random.Range(0, addTaskList.Count);
                    AddTask(addTaskList[index]);
                    hasTask = true;
                }
            }
            return hasTask;
        }

        public bool OpenTaskCheck(TaskMainType taskType,JsonData openCondition)
        {
            // open_condition is [kind, parameter]. An empty list or an unknown kind allows the
            // task.
            if (openCondition.Count > 0)
            {
                int type = (int)openCondition[0];
                // Kind 1 needs the clerk given by the parameter. Travel event tasks check
                // TravelCtrl's clerks and all other tasks check ClerkCtrl.
                if (type == 1)
                {
                    //雇员类型任务大楼里也可接
                    if( taskType ==TaskMainType.TRAVEL_EVENT )
                    {
                        return ControlBase<TravelCtrl>.GetIntance().HasClerk((int)openCondition[1]);
                    }
                   
                    return ControlBase<ClerkCtrl>.GetIntance().HasClerk((int)openCondition[1]);
                }
                else if (type == 2)
                {
                    // Kind 2 only limits travel event tasks, which need TravelCtrl to be in the
                    // given state.
                    if (taskType != TaskMainType.TRAVEL_EVENT )
                    {
                        return true;
                    }
                    return ControlBase<TravelCtrl>.GetIntance().IsState((int)openCondition[1]);
                }
                else if (type == 3)
                {
                    // Kind 3 needs the task given by the parameter to have been completed at least
                    // once.
                    return TaskCompleteCount((int)openCondition[1]) > 0 ;
                }

               
            }
            return true;
        }
        public void UpdateTaskStatus(int taskId,GameTaskStatus sta)
        {
           
            // A COMPLETE status is not stored but handed to CompleteTask, which removes the task
            // from the active list.
            if (sta==GameTaskStatus.COMPLETE)
            {
                CompleteTask(taskId, 0);
                return;
            }
            bool has = false;
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if( taskInfo.taskId == taskId)
                {
                    taskInfo.sta = sta;
                    has = true;
                    break;
                }
            }
            // An id that is not active shows a tip and sends no TASK_UPDATE.
            if( !has)
            {
                EventCenter.Send(EventType.UI_TIP, "任务id不存在 id =" + taskId);
                return;
            }
            EventCenter.Send(EventType.TASK_UPDATE,taskId);
        }

        public bool AddTask(int taskId)
        {
            Dictionary<string, JsonData> taskConfig = GameDataConfig.getConfigData("data_task", taskId);
            if (taskConfig == null)
            {
                return false;
            }
            int taskCount = TaskCompleteCount(taskId);
            TaskMainType taskType = (TaskMainType)(int)taskConfig["task_type"];
            // Story, guide, wish and normal tasks can be taken only once ever. Achievement tasks
            // are never put in the active list, and any task is refused while at its count cap or
            // while already active.
            if (taskType== TaskMainType.STORY || taskType==TaskMainType.GUID || taskType==TaskMainType.WISH || taskType==TaskMainType.NORMAL)
            {
                if (taskCount > 0)
                {
                    return false;
                }
            }
            if (taskType == TaskMainType.ACHIVE)
            {
                return false;
            }
            if ((int)taskConfig["count"] > 0 && taskCount >= (int)taskConfig["count"])
            {
                return false;
            }
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.taskId == taskId)
                {
                    return false;
                }
            }
            TaskInfo data = new TaskInfo();
            data.taskId = taskId;
            data.sta = GameTaskStatus.NONE;
            data.subType = (TaskSubType)(int)taskConfig["sub_type"];
            // TIME_END tasks get a fixed end date and NEXT_DAY_TIME tasks end at
            // nextDayTime(condition[0]). DateUpdate completes both once that time passes.
            if( data.subType == TaskSubType.TIME_END)
            {
                JsonData condition = taskConfig["complete_condition"];
                //-1是年
                if ((int)condition[0]==-1)
                {
                    GameTimeData time=  TimeMgr.GetIntance().GetGameTime();
                    if(  time.year+1 < (int)condition[1])
                    {
                        return false;
                    }
                    data.endTime = TimeMgr.GetIntance().GetGameTime().yearTime(time.year + 1, (int)condition[2], (int)condition[3]);
                }
                else
                {
                    data.endTime = TimeMgr.GetIntance().GetGameTime().yearTime((int)condition[0], (int)condition[1], (int)condition[2]);
                }
                
            }else if( data.subType== TaskSubType.NEXT_DAY_TIME)
            {
                JsonData condition = taskConfig["complete_condition"];
                data.endTime = TimeMgr.GetIntance().GetGameTime().nextDayTime((int)condition[0]);
            }
            // New tasks start as NONE and TASK_NEW is sent only after all checks pass.
            taskData.list.Add(data);
            EventCenter.Send<int>(EventType.TASK_NEW,taskId);
            return true;
        }

        public void RemoveTask(int taskId)
        {
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.taskId == taskId)
                {
                    // Returns right after the removal, so the foreach never continues over the
                    // changed list.
                    taskData.list.Remove(taskInfo);
                    return;
                }
            }
        }

        public StoryTaskData GetStoryData(int storyId)
        {
            // Creates the story list and the story entry on demand, so a lookup for a new storyId
            // adds a record.
            if( taskData.storyList==null)
            {
                taskData.storyList = new List<StoryTaskData>();
            }
            for (int i=0;i< taskData.storyList.Count;i++)
            {
                if( taskData.storyList[i].storyId == storyId)
                {
                    return taskData.storyList[i];
                }
            }
            StoryTaskData newData = new StoryTaskData();
            newData.storyId = storyId;
            newData.completed = 0;
            taskData.storyList.Add(newData);
            return newData;
        }
        public void AddStoryTask(int storyId,int taskId)
        {
            StoryTaskData storyData = GetStoryData(storyId);
            // Adding is idempotent, so a task already on the story is left as it is, completed or
            // not.
            for (int i=0;i< storyData.taskList.Count;i++)
            {
                if( storyData.taskList[i].taskId == taskId)
                {
                    return;
                }
            }
            StoryTask storyTask = new StoryTask();
            storyTask.taskId = taskId;
            storyTask.completed = 0;
            storyData.taskList.Add(storyTask);
        }
        public void CompleteStoryTask(int storyId, int taskId)
        {
            StoryTaskData storyData = GetStoryData(storyId);
            for (int i = 0; i < storyData.taskList.Count; i++)
            {
                if (storyData.taskList[i].taskId == taskId)
                {
                    // Marks the story task done, or adds it already done when it was never added.
                    storyData.taskList[i].completed = 1;
                    return;
                }
            }
            StoryTask storyTask = new StoryTask();
            storyTask.taskId = taskId;
            storyTask.completed = 1;
            storyData.taskList.Add(storyTask);
        }

        public void DoNextStory(int taskId)
        {
            // The story config is [storyId, completedTaskId, nextTaskId]. Two values only complete
            // a story task, three also add the next one, and one or none does nothing.
            JsonData storyData = GetConfigData("data_task", taskId)["story"];
            if( storyData.Count == 0)
            {
                return;
            }
            if (storyData.Count >= 2)
            {
                CompleteStoryTask((int)storyData[0], (int)storyData[1]);
            }
            if (storyData.Count >= 3)
            {
                AddStoryTask((int)storyData[0], (int)storyData[2]);
            }
        }

        private void CountTaskUpdate(int count,TaskSubType type)
        {
           
            // Matching ids are collected first and completed afterwards, because CompleteTask
            // removes entries from taskData.list and would break the foreach.
            List<int> completeList = new List<int>();
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.subType== type)
                {
                    JsonData condition = GetConfigData("data_task", taskInfo.taskId)["complete_condition"];
                    // condition[0] is the threshold. For example, a count of 10 completes tasks
                    // with thresholds 10 or lower and leaves one at 11.
                    if (count >= (int)condition[0])
                    {
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }
        private void CountTaskUpdateMin(int count, TaskSubType type)
        {

            List<int> completeList = new List<int>();
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.subType == type)
                {
                    JsonData condition = GetConfigData("data_task", taskInfo.taskId)["complete_condition"];
                    // Reverse check: a task completes when the value drops below condition[0]. For
                    // example, a threshold of 100 completes at 99 but not at 100.
                    if (count < (int)condition[0])
                    {
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }
        public void TableCountTaskUpdate(int count)
        {
            // Each of these wrappers reports one game counter to the count tasks of the matching
            // sub type, always with the at-least rule except CionMinTaskUpdate.
            CountTaskUpdate(count, TaskSubType.TABLE_COUNT);
        }
        public void TableBagCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.TABLE_BAG_COUNT);
        }
        public void ClerkTypeCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.CLERK_TYPE_COUNT);
        }
        public void ClerkLvTaskUpdate(int lv)
        {
            CountTaskUpdate(lv, TaskSubType.CLERK_LV);
        }
        public void CionMaxTaskUpdate(int cion)
        {
            CountTaskUpdate(cion, TaskSubType.MONEY_MAX);
        }

        public void CionMinTaskUpdate(int cion)
        {
            // Uses the below-threshold rule, so money falling under the configured amount
            // completes MONEY_MIN tasks.
            CountTaskUpdateMin(cion, TaskSubType.MONEY_MIN);
        }
        public void CustomerCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.CUSTOME_COUNT);
        }
        public void CustomerTypeCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.CUSTOME_TYPE_COUNT);
        }
        public void ClerkCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.CLERK_COUNT);
        }

        public void OrderCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.ORDER_COUNT);
        }

        public void OrderBuyCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.ORDER_BUY_CUONT);
        }
        public void WishCountTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.WISH_COUNT);
        }

        public void WealthTaskUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.WEALTH);
        }

        public void GameLvUpdate(int lv)
        {
            CountTaskUpdate(lv, TaskSubType.GAME_LV);
        }

        public void PurchaseCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.PURCHASE_COUNT);
        }
        public void PurchaseOutCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.PURCHASE_COUNT_OUT);
        }
        public void PurchaseSelfCount(int count)
        {
            CountTaskUpdate(count, TaskSubType.PURCHASE_SELF_COUNT);
        }
        public void GoodFoodCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.GOOD_FOOD_COUNT);
        }

        public void TipsCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.TIPS_COUNT);
        }

        public void MarketBuyItemCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.MARKET_BUY_COUNT);
        }

        public void MarketBuyTableCountUpdate(int count)
        {
            CountTaskUpdate(count, TaskSubType.MARKET_BUY_TABLE_COUNT);
        }

        public void TargetCustomerSetTimes(int count)
        {
            CountTaskUpdate(count, TaskSubType.TARGET_CUSTOMER_SET_COUNT);
        }
        public void DateUpdate(double time)
        {
            // The list is only allocated once a task has expired, and an empty pass returns
            // without allocating.
            List<int> completeList = null;
            foreach (TaskInfo taskInfo in taskData.list)
            {
                
                if ( taskInfo.subType ==TaskSubType.TIME_END || taskInfo.subType == TaskSubType.NEXT_DAY_TIME)
                {
                    // time is compared against the endTime worked out in AddTask, so any task past
                    // its date completes with select 0, which means no branch follow-up.
                    if( time >= taskInfo.endTime)
                    {
                        if(completeList==null)
                        {
                            completeList = new List<int>();
                        }
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            if (completeList == null)
            {
                return;
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }

        public void TaskCompleteTaskCheck(int taskId)
        {
            List<int> completeList = new List<int>();
            foreach (TaskInfo taskInfo in taskData.list)
            {
               
                // complete_condition lists prerequisite task ids, and the task completes once all
                // of them have been completed at least once. An empty list counts as met on the
                // first check.
                if (taskInfo.subType == TaskSubType.TASK_COMPLETE)
                {
                    JsonData condition = GetConfigData("data_task", taskInfo.taskId)["complete_condition"];
                    bool isAllComplete = true;
                    for (int i=0;i< condition.Count;i++)
                    {
                        if(!IsComplete((int)condition[i]))
                        {
                            isAllComplete = false;
                            break;
                        }
                    }
                    if (isAllComplete)
                    {
                        // Completing these can finish further dependent tasks, because
                        // CompleteTask calls this check again for each one.
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }

        public void ContestCompleteCheck(int contestId, int result)
        {
            List<int> completeList = new List<int>();
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.subType == TaskSubType.CONTEST_COMPLETE)
                {
                    JsonData condition = GetConfigData("data_task", taskInfo.taskId)["complete_condition"];
                    // complete_condition is [contestId, minimum result], and both must match.
                    if (contestId == (int)condition[0] && result >= (int)condition[1])
                    {
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }

        public void ClerkSexCountTaskUpdate(int sex,int count)
        {
            List<int> completeList = new List<int>();
            foreach (TaskInfo taskInfo in taskData.list)
            {
                if (taskInfo.subType == TaskSubType.CLERK_SEX_COUNT)
                {
                    JsonData condition = GetConfigData("data_task", taskInfo.taskId)["complete_condition"];
                    // complete_condition is [sex, minimum count], so a count reported for another
                    // sex never completes the task.
                    if (sex == (int)condition[0] && count >= (int)condition[1])
                    {
                        completeList.Add(taskInfo.taskId);
                    }
                }
            }
            foreach (int completeTaskId in completeList)
            {
                CompleteTask(completeTaskId, 0);
            }
        }
        public void InitGuideData()
        {
            // Creates an empty guide record when none was stored.
            if(taskData.guideData==null)
            {
                taskData.guideData = new GuideTaskData();
                taskData.guideData.guideId = 0;
                taskData.guideData.taskList = new List<GuideTask>();
            }
            // With no current guide, the first entry that the data_task_guide dictionary yields
            // becomes current. Its status is set from the tasks already completed, and the method
            // returns after that one entry.
            if (taskData.guideData.guideId==0 || taskData.guideData.taskList.Count==0)
            {
                Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_task_guide");
                foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in config)
                {
                    taskData.guideData.guideId = pair.Key;
                    GuideTask guideData = new GuideTask();
                    guideData.guideId = pair.Key;
                    guideData.sta = 0;
                    taskData.guideData.taskList.Add(guideData);
                    UpdateGuideTaskSta(pair.Key,true);
                    return;
                   
                }
            }
        }

        public bool IsGuideTaskComplete()
        {
            for (int i = 0; i < taskData.guideData.taskList.Count; i++)
            {
                // Guide status values in this class: 0 means tasks still open, 1 means all tasks
                // done and the reward can be claimed, 2 means the reward has been claimed.
                if (taskData.guideData.taskList[i].guideId == taskData.guideData.guideId &&
                    taskData.guideData.taskList[i].sta == 2)
                {
                    JsonData nextId= GetConfigData("data_task_guide", taskData.guideData.guideId)["next_id"];
                    // The whole guide chain is finished only when the current guide's reward is
                    // claimed and its next_id is 0.
                    return (int)nextId==0;
                }
            }
            return false;
        }

        //获取当前guide任务
        public GuideTask GetCurGuideTask()
        {
            for (int i = 0; i < taskData.guideData.taskList.Count; i++)
            {
                // Finds the entry for the current guideId. Older guides stay in taskList with
                // their own status.
                if (taskData.guideData.taskList[i].guideId == taskData.guideData.guideId)
                {
                    return taskData.guideData.taskList[i];
                }
            }
            return null;
        }

        public GuideTask GetCurGuideTask(int guideId)
        {
            for (int i = 0; i < taskData.guideData.taskList.Count; i++)
            {
                if (taskData.guideData.taskList[i].guideId == guideId)
                {
                    return taskData.guideData.taskList[i];
                }
            }
            return null;
        }
        //通知引导系统
        private void GuideTaskCheck(int taskId)
        {
            GuideTask gtask = GetCurGuideTask();
           
            // Only a guide still at status 0 is checked. Once all of its task_list ids are
            // complete it moves to 1.
            if (gtask.sta == 0)
            {
                bool complete = true;
                bool containsTask = false;
                Dictionary<string, JsonData> config = GetConfigData("data_task_guide", gtask.guideId);
                for ( int i=0;i< config["task_list"].Count;i++)
                {
                    int tId =(int)config["task_list"][i];
                    if ( tId== taskId)
                    {
                        containsTask = true;
                    }
                    if( !IsComplete(tId))
                    {
                        complete = false;
                    }
                }
                if (complete)
                {
                    gtask.sta = 1;
                }
                // The UI is told when the guide became claimable or when the finished task belongs
                // to it, even if other tasks are still open.
                if (complete || containsTask)
                {
                    EventCenter.Send(EventType.GUIDE_TASK_UPDATE);
                }
            }
        }

        private bool IsCurGuideTaskComplete(int guideId)
        {
            Dictionary<string, JsonData> config = GetConfigData("data_task_guide", guideId);
            bool complete = true;
            for (int i = 0; i < config["task_list"].Count; i++)
            {
                int tId = (int)config["task_list"][i];
                if (!IsComplete(tId))
                {
                    complete = false;
                    break;
                }
            }
            return complete;
        }
        public void UpdateGuideTaskSta(int guideId, bool evt=true)
        {
            GuideTask gtask = GetCurGuideTask(guideId);
            // Recomputes status 0 or 1 from task completion unless the reward has already been
            // claimed (2). The event is sent either way when evt is true.
            if (gtask.sta != 2)
            {
                if (IsCurGuideTaskComplete(guideId))
                {
                    gtask.sta = 1;
                }
                else
                {
                    gtask.sta = 0;
                }
                if (evt)
                {
                    EventCenter.Send(EventType.GUIDE_TASK_UPDATE);
                }
            }
            else
            {
                if (evt)
                {
                    EventCenter.Send(EventType.GUIDE_TASK_UPDATE);
                }
            }
        }
        //完成引导任务
        public void GetGuideCompleteReward( int guideId)
        {
            GuideTask gtask = GetCurGuideTask(guideId);
            // Rewards pay out only from status 1. It is set to 2 before paying, so a second call
            // returns at once.
            if (gtask.sta != 1)
            {
                return;
            }
            gtask.sta = 2;
            
            Dictionary<string, JsonData> config = GetConfigData("data_task_guide", guideId);
            for ( int i=0;i< config["reward_list"].Count;i++)
            {
                ControlBase<BagCtrl>.GetIntance().AddReward((int)config["reward_list"][i][0], (int)config["reward_list"][i][1]);
            }
            int nextId = (int)config["next_id"];
            // next_id 0 ends the chain and adds the GUIDE_TASK_END task. Otherwise a new guide
            // entry is added, made current and has its status worked out at once.
            if (nextId == 0)
            {
                EventCenter.Send(EventType.GUIDE_TASK_UPDATE);
                ControlBase<TaskCtrl>.GetIntance().AddTask(Constant.GUIDE_TASK_END);
            }
            else
            {
                GuideTask newGTask = new GuideTask();
                newGTask.guideId = nextId;
                newGTask.sta = 0;
                taskData.guideData.taskList.Add(newGTask);
                taskData.guideData.guideId = nextId;
                UpdateGuideTaskSta(nextId);
            }
        }

        public void InitAchiveInfo()
        {
            Dictionary<int, Dictionary<string, JsonData>> config = GetConfig("data_achievement");
            foreach( KeyValuePair<int, Dictionary<string, JsonData>> data  in config)
            {
                // sort 1 marks the first achievement of each chain. It is set up only when no
                // entry of its type exists yet, in progress or completed.
                if( (int)data.Value["sort"] ==1 )
                {
                    int type = (int)data.Value["type"];
                    if( !AchievTypeExist((AchievType)type) )
                    {
                        AchievementData achieveData = new AchievementData();
                        achieveData.id = data.Key;
                        achieveData.type= (AchievType)type;
                        achieveData.pro = 0;
                        achieveData.value = (int)data.Value["value"];
                        int pro = AchieveProCheck(achieveData.type, (int)data.Value["value"]);
                        // FIGHT_LV is a rank where lower is better, so it is met when progress is
                        // at or below target. Every other type is met at or above target. A met
                        // achievement is completed at once, which can move on through later steps
                        // of its chain.
                        if( achieveData.type == AchievType.FIGHT_LV )
                        {
                            if (pro <= (int)data.Value["target"])
                            {
                                achieveData.pro = (int)data.Value["target"];
                                CompleteAchievement(achieveData);
                                
                            }
                            else
                            {
                                achieveData.pro = pro;
                                taskData.achieveList.Add(achieveData);
                            }
                        }
                        else
                        {
                            if (pro >= (int)data.Value["target"])
                            {
                                achieveData.pro = (int)data.Value["target"];
                                CompleteAchievement(achieveData);
                            }
                            else
                            {
                                achieveData.pro = pro;
                                taskData.achieveList.Add(achieveData);
                            }
                        }
                       
                    }                 
                }
            }
        }

        private bool AchievTypeExist(AchievType type)
        {
            // Checks both lists, keeping at most one tracked entry per achievement type.
            for (int i=0;i< taskData.completeAchiveList.Count;i++)
            {
                if( taskData.completeAchiveList[i].type == type)
                {
                    return true;
                }
            }
            for (int i = 0; i < taskData.achieveList.Count; i++)
            {
                if (taskData.achieveList[i].type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the current progress measure for a type. value is the row's config value, passed
        /// as the star, level or buff threshold for the types that take one. Types not listed give
        /// 0.
        /// </summary>
        public int AchieveProCheck(AchievType type,int value)
        {
            switch( type)
            {
                case AchievType.TABLE_COUNT:
                    {
                        return ControlBase<TableCtrl>.GetIntance().GetTableCount(1);
                       
                    }
                case AchievType.TABLE_LV_COUNT:
                    {
                        return ControlBase<TableCtrl>.GetIntance().GetTableCount(value);
                        
                    }
                case AchievType.CLERK_COUNT:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(1);
                       
                    }
                case AchievType.CLERK_STAR_3:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(value);
                       
                    }
                case AchievType.CLERK_STAR_4:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(value);

                       
                    }
                case AchievType.CLERK_STAR_5:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(value);

                    }
                case AchievType.CLERK_LV_5:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkLvCount(value);

                    }
                case AchievType.CLERK_LV_10:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkLvCount(value);

                    }
                case AchievType.CLERK_POST_LV_2:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(value);

                    }
                case AchievType.CLERK_POST_LV_3:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(value);

                    }
                case AchievType.CLERK_POST_LV_4:
                    {
                        return ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(value);

                    }
                case AchievType.MENU_COUNT:
                    {
                        return ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(0);

                    }
                case AchievType.MENU_LV_5:
                    {
                        return ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(value);

                    }
                case AchievType.MENU_LV_10:
                    {
                        return ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(value);

                    }
                case AchievType.CUSTOMER_COUNT:
                    {
                        return ControlBase<CustomerCtrl>.GetIntance().GetCustomerLikeCount(0);

                    }
                case AchievType.CUSTOMER_FULL_COUNT:
                    {
                        return ControlBase<CustomerCtrl>.GetIntance().GetCustomerLikeCount(value);

                    }
                case AchievType.WISH_COMPLETE:
                    {
                        return ControlBase<WishCtrl>.GetIntance().GetWishCompleteCount();

                    }
                case AchievType.WISH_PRAY_COMPLETE:
                    {
                        return ControlBase<CustomerCtrl>.GetIntance().GetWishPrayCompleteCount();

                    }
                case AchievType.TRAVEL_INCOME:
                    {
                        return ControlBase<TravelCtrl>.GetIntance().GetTotalIncome();

                    }
                case AchievType.TRAVEL_TOTAL_STEP:
                    {
                        return ControlBase<TravelCtrl>.GetIntance().GetTotalStep();

                    }
                case AchievType.TRAVEL_UP_SELL_TIMES:
                    {
                        return ControlBase<TravelCtrl>.GetIntance().GetUpSellTimes();

                    }
                case AchievType.TOTAL_SELL_INCOME:
                    {
                        return ControlBase<CustomerCtrl>.GetIntance().GetCustomerTotalIncome();

                    }
                case AchievType.GAME_LV:
                    {
                        return ControlBase<PlayerCtrl>.GetIntance().GetGameLv();

                    }
                case AchievType.TRAVEL_TIMES:
                    {
                        return ControlBase<TravelCtrl>.GetIntance().GetTravelTimes();

                    }
                case AchievType.TEAM_BUFF_COUNT:
                    {
                        return MapOptManager.GetIntance().GetTeamBuffList().Count;

                    }
                case AchievType.MENU_MAIN_COUNT:
                    {
                        return ControlBase<MenuCtrl>.GetIntance().GetMainCount();

                    }
                case AchievType.TEAM_BUFF_101:
                case AchievType.TEAM_BUFF_102:
                case AchievType.TEAM_BUFF_103:
                case AchievType.TEAM_BUFF_104:
                case AchievType.TEAM_BUFF_105:
                case AchievType.TEAM_BUFF_106:
                case AchievType.TEAM_BUFF_107:
                case AchievType.TEAM_BUFF_108:
                case AchievType.TEAM_BUFF_110:
                case AchievType.TEAM_BUFF_114:
                case AchievType.TEAM_BUFF_115:
                case AchievType.TEAM_BUFF_116:
                case AchievType.TEAM_BUFF_117:
                    {
                        return MapOptManager.GetIntance().GetTeamBuffCount(value);

                    }
                case AchievType.POPULAR:
                    {
                        return ControlBase<PlayerCtrl>.GetIntance().GetBasePopular();

                    }
                case AchievType.FIGHT_LV:
                    {
                        return ControlBase<ContestCtrl>.GetIntance().GetWealthRank();

                    }
                case AchievType.TRAVEL_STAR_5:
                    {
                        return ControlBase<TravelCtrl>.GetIntance().TravelStar5ClerkCount();
                    }
                case AchievType.MENU_STAR_4:
                case AchievType.MENU_STAR_3:
                    {
                        return ControlBase<MenuCtrl>.GetIntance().GetMenuStarCount(value);
                    }
                case AchievType.FIGHT_SUCESS_TIMES:
                    {
                        return ControlBase<ContestCtrl>.GetIntance().GetFightCount();
                    }
            }
            return 0;
        }

        private void CompleteAchievement(AchievementData data)
        {
            // The achievement is recorded and its rewards paid before the chain moves on, so
            // recursion pays each met step in order.
            taskData.completeAchiveList.Add(data);
            Dictionary<string, JsonData> config = GetConfigData("data_achievement", data.id);
            JsonData rewards = config["reward_list"];
            if (rewards.Count > 0)
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    ControlBase<BagCtrl>.GetIntance().AddReward((int)rewards[i][0], (int)rewards[i][1]);
                }
            }
            // A positive next gives the following step of the same type. If its target is already
            // met it completes straight away through recursion, otherwise it becomes the
            // in-progress entry.
            if ( (int)config["next"] >0)
            {
                config = GetConfigData("data_achievement", (int)config["next"]);
                AchievementData nData = new AchievementData();
                nData.id = (int)config["id"];
                nData.type = data.type;
                nData.pro = 0;
                int pro = AchieveProCheck(data.type, (int)config["value"]);
                if (data.type == AchievType.FIGHT_LV)
                {
                    if (pro <= (int)config["target"])
                    {
                        data.pro = (int)config["target"];
                        CompleteAchievement(nData);

                    }
                    else
                    {
                        nData.pro = pro;
                        taskData.achieveList.Add(nData);
                    }
                }
                else
                {
                    if (pro >= (int)config["target"])
                    {
                        data.pro = (int)config["target"];
                        CompleteAchievement(nData);
                    }
                    else
                    {
                        nData.pro = pro;
                        taskData.achieveList.Add(nData);
                    }
                }
            }           
        }
        private void UpdateAchievement( AchievType type,int value)
        {
            if( taskData == null)
            {
                return;
            }
            // Only the first entry of the type is updated, which matches the one-per-type rule,
            // and the method returns after it.
            for (int i=0;i< taskData.achieveList.Count;i++)
            {
                if( taskData.achieveList[i].type == type)
                {
                    Dictionary<string, JsonData> config = GetConfigData("data_achievement", taskData.achieveList[i].id);
                    if (type == AchievType.FIGHT_LV)
                    {
                        // For FIGHT_LV, the reported rank completes the step when it is at or
                        // below target. For example, rank 3 against target 5 completes it, and
                        // rank 8 only updates progress.
                        if (value <= (int)config["target"])
                        {
                            taskData.achieveList[i].pro = (int)config["target"];
                            CompleteAchievement(taskData.achieveList[i]);
                            // CompleteAchievement can append the next step to the end of
                            // achieveList. The RemoveAt(i) comes after that call and still removes
                            // the finished entry, because appending does not move index i.
                            taskData.achieveList.RemoveAt(i);
                        }
                        else
                        {
                            taskData.achieveList[i].pro = value;
                        }
                    }
                    else
                    {
                        if ( value >= (int)config["target"])
                        {
                            taskData.achieveList[i].pro = (int)config["target"];
                            CompleteAchievement(taskData.achieveList[i]);
                            taskData.achieveList.RemoveAt(i);
                        }
                        else
                        {
                            taskData.achieveList[i].pro = value;
                        }
                    }
                    return;
                }
            }
        }

        public void AddClerk()
        {
            // Each of these handlers queries a fresh count from the owning controller and passes
            // it to UpdateAchievement for the matching type.
            UpdateAchievement(AchievType.CLERK_COUNT, ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(1));
            UpdateAchievement(AchievType.CLERK_STAR_3, ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(3));
            UpdateAchievement(AchievType.CLERK_STAR_4, ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(4));
            UpdateAchievement(AchievType.CLERK_STAR_5, ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(5));
        }
        public void ClerkLvUpdate()
        {
            UpdateAchievement(AchievType.CLERK_LV_5, ControlBase<ClerkCtrl>.GetIntance().GetClerkLvCount(3));
            UpdateAchievement(AchievType.CLERK_LV_10, ControlBase<ClerkCtrl>.GetIntance().GetClerkLvCount(6));
        }
        public void ClerkPostLvUpUpdate()
        {
            UpdateAchievement(AchievType.CLERK_POST_LV_2, ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(2));
            UpdateAchievement(AchievType.CLERK_POST_LV_3, ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(3));
            UpdateAchievement(AchievType.CLERK_POST_LV_4, ControlBase<ClerkCtrl>.GetIntance().GetClerkPostLvCount(4));
        }
        public void AddCustomer()
        {
            UpdateAchievement(AchievType.CUSTOMER_COUNT, ControlBase<CustomerCtrl>.GetIntance().GetCustomerLikeCount(0));
        }
        public void CustomerLikeUpdate()
        {
            UpdateAchievement(AchievType.CUSTOMER_FULL_COUNT, ControlBase<CustomerCtrl>.GetIntance().GetCustomerLikeCount(99));
        }

        public void AddMenu()
        {
            UpdateAchievement(AchievType.MENU_COUNT, ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(0));
            UpdateAchievement(AchievType.MENU_STAR_4, ControlBase<MenuCtrl>.GetIntance().GetMenuStarCount(4));
            UpdateAchievement(AchievType.MENU_STAR_3, ControlBase<MenuCtrl>.GetIntance().GetMenuStarCount(3));
        }
        public void MenuLvUpdate()
        {            
            UpdateAchievement(AchievType.MENU_LV_5, ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(3));
            UpdateAchievement(AchievType.MENU_LV_10, ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(5));

        }
        public void MenuMainCountUpdate()
        {
            UpdateAchievement(AchievType.MENU_MAIN_COUNT, ControlBase<MenuCtrl>.GetIntance().GetMainCount());
        }

        public void AddTable()
        {
            UpdateAchievement(AchievType.TABLE_COUNT, ControlBase<TableCtrl>.GetIntance().GetTableCount(1));
            UpdateAchievement(AchievType.TABLE_LV_COUNT, ControlBase<TableCtrl>.GetIntance().GetTableCount(5));
        }

        public void UpdatePopular(int popular)
        {
          
        }

        public void WishCompleteCountUpdate(int count)
        {
            // The wish completion count drives both the achievement and the WISH_COMPLETE_COUNT
            // count tasks.
            UpdateAchievement(AchievType.WISH_COMPLETE, count);
            CountTaskUpdate(count, TaskSubType.WISH_COMPLETE_COUNT);
        }
        public void WishPrayCompleteUpdate()
        {
            UpdateAchievement(AchievType.WISH_PRAY_COMPLETE, ControlBase<CustomerCtrl>.GetIntance().GetWishPrayCompleteCount());
        }

        public void TravelIncomeUpdate()
        {
            UpdateAchievement(AchievType.TRAVEL_INCOME, ControlBase<TravelCtrl>.GetIntance().GetTotalIncome());
        }
        public void TravelUpSellTimes()
        {
            UpdateAchievement(AchievType.TRAVEL_UP_SELL_TIMES, ControlBase<TravelCtrl>.GetIntance().GetUpSellTimes());
        }
        public void TravelTimesUpdate()
        {
            int times = ControlBase<TravelCtrl>.GetIntance().GetTravelTimes();
            // The same travel count feeds the travel achievement and the TRAVEL_TIMES count tasks.
            UpdateAchievement(AchievType.TRAVEL_TIMES, times);
            //旅行次数任务检测
            CountTaskUpdate(times, TaskSubType.TRAVEL_TIMES);
        }

        public void GameLvUpdate()
        {
           
            UpdateAchievement(AchievType.GAME_LV, ControlBase<PlayerCtrl>.GetIntance().GetGameLv());
        }

        public void CustomerIncomeUpdate()
        {
            UpdateAchievement(AchievType.TOTAL_SELL_INCOME, ControlBase<CustomerCtrl>.GetIntance().GetCustomerTotalIncome());
        }

        public void TeamBuffCountUpdate()
        {
            UpdateAchievement(AchievType.TEAM_BUFF_COUNT, MapOptManager.GetIntance().GetTeamBuffList().Count);
        }

        public void TeamBuffShow(int buffType,int count)
        {
            // Maps a team buff id to its achievement type. Ids without a case are ignored.
            switch (buffType)
            {
                case 101:
                    UpdateAchievement(AchievType.TEAM_BUFF_101, count);
                    break;
                case 102:
                    UpdateAchievement(AchievType.TEAM_BUFF_102, count);
                    break;
                case 103:
                    UpdateAchievement(AchievType.TEAM_BUFF_103, count);
                    break;
                case 104:
                    UpdateAchievement(AchievType.TEAM_BUFF_104, count);
                    break;
                case 105:
                    UpdateAchievement(AchievType.TEAM_BUFF_105, count);
                    break;
                case 106:
                    UpdateAchievement(AchievType.TEAM_BUFF_106, count);
                    break;
                case 107:
                    UpdateAchievement(AchievType.TEAM_BUFF_107, count);
                    break;
                case 108:
                    UpdateAchievement(AchievType.TEAM_BUFF_108, count);
                    break;
                case 110:
                    UpdateAchievement(AchievType.TEAM_BUFF_110, count);
                    break;
                case 114:
                    UpdateAchievement(AchievType.TEAM_BUFF_114, count);
                    break;
                case 115:
                    UpdateAchievement(AchievType.TEAM_BUFF_115, count);
                    break;
                case 116:
                    UpdateAchievement(AchievType.TEAM_BUFF_116, count);
                    break;
                case 117:
                    UpdateAchievement(AchievType.TEAM_BUFF_117, count);
                    break;
                default:
                    break;
            }
        }
        public void PopularUpdate()
        {
            UpdateAchievement(AchievType.POPULAR, ControlBase<PlayerCtrl>.GetIntance().GetBasePopular());
        }
       
        public void FightComplete()
        {
             UpdateAchievement(AchievType.FIGHT_LV,ControlBase<ContestCtrl>.GetIntance().GetWealthRank());
        }

        public void TravelGetClerk()
        {
            UpdateAchievement(AchievType.TRAVEL_STAR_5, ControlBase<TravelCtrl>.GetIntance().TravelStar5ClerkCount());
        }

        //随机任务
        //添加小花
        public void AddRandomTaskFlower(int count)
        {
            // Flowers are the currency paid by random tasks. Each change notifies listeners
            // through RANDOM_TASK_FLOWER_UPDATE.
            taskData.randomTask.flower += count;
            EventCenter.Send(EventType.RANDOM_TASK_FLOWER_UPDATE);
        }
        //使用小花
        public void UseRandomTaskFlower(int count)
        {
            taskData.randomTask.flower -= count;
            EventCenter.Send(EventType.RANDOM_TASK_FLOWER_UPDATE);
        }
        //获取小花
        public int GetRandomTaskFlower()
        {
            return taskData.randomTask.flower;
        }
        //刷新任务
        public void RefreshRandomTaskList(double time, bool forece)
        {
            RandomTask randomTask = taskData.randomTask;
            // Unless forced, a list that has been refreshed once (refreshTime > 0) is kept.
            // Clearing refreshTime or passing forece allows a new draw.
            if (randomTask.refreshTime > 0 && !forece)
            {
                return;
            }
            Dictionary<int, Dictionary<string, JsonData>> taskConfig = GetConfig("data_random_task");
            List<int[]> taskRate = new List<int[]>();
            int taskCount = taskConfig.Count;
            int task1= 0;
            int task2 = 0;
            // With fewer than three uncompleted random tasks left, the completed list is reset and
            // every task goes back into the pool.
            if (taskCount - randomTask.completeList.Count < 3)
            {
                randomTask.completeList.Clear();
                foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in taskConfig)
                {
                    taskRate.Add(new int[] {(int)pair.Value["id"],(int) pair.Value["rate"] });
                }
            }
            else
            {
                bool isIgnore = false;
                foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in taskConfig)
                {
                    isIgnore = false;
                    for ( int i=0;i< randomTask.completeList.Count;i++)
                    {
                        if( randomTask.completeList[i]==(int) pair.Value["id"])
                        {
                            isIgnore = true;
                            break;
                        }
                    }
                    if (!isIgnore)
                    {
                        taskRate.Add(new int[] { (int)pair.Value["id"], (int)pair.Value["rate"] });
                        // hard 1 and hard 3 tasks in the pool are counted, to check the three-task
                        // pool against the draw limits below.
                        if ((int)pair.Value["hard"] == 1)
                        {
                            task1++;
                        }else if ((int)pair.Value["hard"] == 3)
                        {
                            task2++;
                        }
                    }
                }
                // With exactly three candidates, the draw must take all of them. If they hold more
                // than two hard 1 tasks or more than one hard 3 task, no valid draw exists, so the
                // pool is reset to all tasks.
                if ( taskRate.Count==3 )
                {
                    if (task1 > 2 || task2>1)
                    {
                        randomTask.completeList.Clear();
                        taskRate.Clear();
                        foreach (KeyValuePair<int, Dictionary<string, JsonData>> pair in taskConfig)
                        {
                            taskRate.Add(new int[] { (int)pair.Value["id"], (int)pair.Value["rate"] });
                        }
                    }
                }
                
            }
            task1 = 0;
            task2 = 0;
            randomTask.taskList.Clear();
            // i only advances on an accepted pick. A draw that would make three hard 1 tasks or
            // two hard 3 tasks is undone and drawn again.
            for (int i=0;i< 3;)
            {
                // Common.RandomId picks an index into taskRate, whose entries are [task id, rate]
                // pairs.
                int index = GameBase.Common.RandomId(taskRate);                
                int taskId = taskRate[index][0];
                Dictionary<string, JsonData> config = GetConfigData("data_random_task", taskId);
                if( (int)config["hard"] == 1)
                {
                    task1++;
                }
                else if ((int)config["hard"] == 3)
                {
                    task2++;
                }
                if (task1 > 2)
                {
                    task1--;
                    continue;
                }
                if (task2 > 1)
                {
                    task2--;
                    continue;
                }
                i++;
                // Accepted tasks leave the pool, so the three offered tasks are all different.
                taskRate.RemoveAt(index);
                RandomTaskInfo data = new RandomTaskInfo();
                data.taskId = taskId;
                data.sta = GameTaskStatus.NONE;
                data.endTime = 0;
                data.pro = 0;
                data.subType = (RankTaskSubType)(int)config["sub_type"];
                // complete_condition is [targetId, target] when it has two values, or just
                // [target], with targetId 0. For example, [12, 5] means 5 progress on target 12.
                if (config["complete_condition"].Count > 1)
                {
                    data.targetId = (int)config["complete_condition"][0];
                    data.target =(int) config["complete_condition"][1];
                }
                else
                {
                    data.target = (int)config["complete_condition"][0];
                    data.targetId = 0;
                }
                randomTask.taskList.Add(data);
            }

            // Offers are sorted by task id, and the refresh time is stored so later non-forced
            // calls keep this list.
            randomTask.taskList.Sort((RandomTaskInfo a, RandomTaskInfo b) =>
            {
                return a.taskId - b.taskId;
            });
            randomTask.refreshTime = time;
        }
        //开始任务
        public bool StartRandomTask(int taskId)
        {
            RandomTask randomTask = taskData.randomTask;
            // Only one random task can run at a time, and a second start is refused while one is
            // current.
            if ( randomTask.curTaskInfo != null)
            {
                return false;
            }
            foreach ( RandomTaskInfo info  in randomTask.taskList)
            {
                if( info.taskId==taskId)
                {
                    randomTask.curTaskInfo = info;
                    info.sta = GameTaskStatus.PRO;
                    // The task gets a deadline of 3 * _monUnit * 1000 after the current time in
                    // milliseconds and moves from the offer list to curTaskInfo. The immediate
                    // return keeps the foreach from going on after the removal.
                    info.endTime = TimeMgr.GetIntance().NowMilliseconds()+ 3 * Constant._monUnit*1000;
                    randomTask.taskList.Remove(info);
                    EventCenter.Send(EventType.RANDOM_TASK_UPDATE);
                    return true;
                }
            }
            return false;
        }
        //获取当前任务
        public RandomTaskInfo GetCurRandomTask()
        {
            return taskData.randomTask.curTaskInfo;
        }
        //获取任务列表
        public List<RandomTaskInfo> GetRandomTaskList()
        {
            return taskData.randomTask.taskList;
        }
        public void RandomTaskUpdate(RankTaskSubType subType, int targetId, int count)
        {
            RandomTaskInfo info = GetCurRandomTask();
            if (info == null)
            {
                return;
            }
            // Progress counts only for the current task with the same sub type and target id, and
            // stops once it is COMPLETE.
            if (info.subType != subType ||info.targetId != targetId || info.sta == GameTaskStatus.COMPLETE)
            {
                return;
            }
            Dictionary<string, JsonData> config = GetConfigData("data_random_task", info.taskId);
            info.pro += count;
            // Progress is capped at the target. For example, target 5 at 4 plus 3 becomes COMPLETE
            // with pro 5.
            if( info.pro>= info.target)
            {
                info.sta = GameTaskStatus.COMPLETE;
                info.pro = info.target;
            }
            EventCenter.Send(EventType.RANDOM_TASK_UPDATE);
        }

        public void GetRandomTaskReward()
        {
            RandomTask data = taskData.randomTask;
            if (data.curTaskInfo==null)
            {
                return;
            }
            // The reward is paid only for a COMPLETE task. Its id goes into completeList so later
            // refreshes leave it out, and the slot is cleared for a new start.
            if( data.curTaskInfo.sta == GameTaskStatus.COMPLETE)
            {
                int reward = (int)GetConfigData("data_random_task", data.curTaskInfo.taskId)["reward"];              
                AddRandomTaskFlower(reward);
                data.completeList.Add(data.curTaskInfo.taskId);
                data.curTaskInfo = null;
                EventCenter.Send(EventType.RANDOM_TASK_UPDATE);
            }
        }
         public void GiveUpRandomTask()
        {
            // Giving up clears the slot without adding the id to completeList, so the task can be
            // drawn again, but it is no longer in the current offer list.
            taskData.randomTask.curTaskInfo = null;
            EventCenter.Send(EventType.RANDOM_TASK_UPDATE);
        }
        

        public void GetRandomBoxReward()
        {

        }

       


    }
}
