/*
 * Protobuf-net and [Serializable] shapes of the task part of the save record. TaskListData is the
 * root: it holds the ordinary task list, completion counts keyed by string, running and finished
 * achievements, story tasks, the guide-task state and the random-task state. The classes only
 * carry data; other code fills and reads them. Each ProtoMember number is the field's tag in the
 * stored bytes, so a stored record reads back correctly only while every field keeps its number
 * and type.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using GameNetCenter.LocalDataType;
using GameBase;
using GameMap;
using System;
using GameUI;

namespace Control
{
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class TaskListData
    {
        /// <summary>
        /// Lists and nested records start non-null, so a new record can be used before anything is
        /// stored in it.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public List<TaskInfo> list = new List<TaskInfo>();

        [ProtoBuf.ProtoMember(2)]
        public Dictionary<string, int> completeList = new Dictionary<string, int>();

        [ProtoBuf.ProtoMember(3)]
        public List<AchievementData> achieveList = new List<AchievementData>();       //进行中成就

        [ProtoBuf.ProtoMember(4)]
        public List<AchievementData> completeAchiveList = new List<AchievementData>();              //已完成成就

        [ProtoBuf.ProtoMember(5)]
        public List<StoryTaskData> storyList = new List<StoryTaskData>();         //剧情任务

        [ProtoBuf.ProtoMember(6)]
        public GuideTaskData guideData = new GuideTaskData();         //新手指引任务

        [ProtoBuf.ProtoMember(7)]
        public RandomTask randomTask = new RandomTask();   //随机任务
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class RandomTask
    {
        [ProtoBuf.ProtoMember(1)]
        public int flower;
        [ProtoBuf.ProtoMember(2)]
        public List<RandomTaskInfo> taskList = new List<RandomTaskInfo>();
        /// <summary>
        /// curTaskInfo has no initializer, so it stays null until a task is assigned.
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public RandomTaskInfo curTaskInfo;
        [ProtoBuf.ProtoMember(4)]
        public double refreshTime;      
        [ProtoBuf.ProtoMember(5)]
        public List<int> completeList = new List<int>();
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class GuideTaskData
    {
        [ProtoBuf.ProtoMember(1)]
        public List<GuideTask> taskList = new List<GuideTask>();
        /// <summary>
        /// This guideId is a field of its own, separate from each GuideTask.guideId in taskList.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public int guideId;
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class GuideTask
    {
        [ProtoBuf.ProtoMember(1)]
        public int guideId;

        [ProtoBuf.ProtoMember(2)]
        public int sta;     //未完成0,已完成1 ，已领取2
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class StoryTaskData
    {
        [ProtoBuf.ProtoMember(1)]
        public int storyId;
        [ProtoBuf.ProtoMember(2)]
        public int completed;
        [ProtoBuf.ProtoMember(3)]
        public List<StoryTask> taskList = new List<StoryTask>();

    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class StoryTask
    {
        [ProtoBuf.ProtoMember(1)]
        public int taskId;

        [ProtoBuf.ProtoMember(2)]
        public int completed;     //未完成0,已完成1 ，已领取2

    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class AchievementData
    {
        [ProtoBuf.ProtoMember(1)]
        public int id;

        /// <summary>
        /// protobuf-net stores the enum by its numeric value, so renumbering AchievType members
        /// changes what stored records read back as.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public AchievType type;
        [ProtoBuf.ProtoMember(3)]
        public int value;
        [ProtoBuf.ProtoMember(4)]
        public int pro;
    }
}
