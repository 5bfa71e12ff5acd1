/*
 * Defines the base node of a behavior tree. Tick drives each node through OnInitialize, Update and
 * OnTerminate and keeps the resulting Status on the node. saveData and resetData copy per-node
 * state into a TreeData object, keyed by an index each node takes at construction. BTAction adds
 * start and end times to that saved state, and DoAction runs a delegate against the shared
 * blackboard. Small wrapper classes hold float, bool or int values for the blackboard.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameMap.CBehavior
{
    public class BTAction : Behavior
    {
        /// <summary>
        /// Arbitrary JSON-backed parameters given at construction; DoAction passes null here.
        /// </summary>
        public Dictionary<string, LitJson.JsonData> actData;
        /// <summary>
        /// Saved and restored together with the status under this node's bIndex.
        /// </summary>
        protected double _startTime;
        protected double _endTime;
        public RoleBase rootRole { get; set; }
        public BTAction() { }
        ~BTAction()
        {
            actData = null;
            rootRole = null;
        }
        public BTAction(Dictionary<string, LitJson.JsonData> actData)
        {
            this.actData = actData;
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
        }
        public override Status Update()
        {
            return Status.SUSCESS;
        }
        public override void Clear()
        {
            base.Clear();
        }
        public override void Dispose()
        {
            base.Dispose();
            actData = null;
            rootRole = null;
        }
        /// <summary>
        /// Writes its own status entry instead of calling base.saveData, because the base would Add
        /// the same bIndex key to intData and Dictionary.Add throws on a duplicate key.
        /// </summary>
        public override void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            Dictionary<string, double> doubleD = new Dictionary<string, double>();
            doubleD.Add("startTime", _startTime);
            doubleD.Add("endTime", _endTime);
            dataDic.doubleData.Add(bIndex, doubleD);

        }
        /// <summary>
        /// Reads back exactly the entries saveData wrote; if bIndex is absent the dictionary
        /// indexer throws KeyNotFoundException, so the TreeData must come from saveData on these
        /// same node instances.
        /// </summary>
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            NowStatus = (Status)intD["status"];
            var doubleD = dataDic.doubleData[bIndex];
            _startTime = doubleD["startTime"];
            _endTime = doubleD["endTime"];
        }
    }
    public class DoAction : BTAction
    {
        private readonly System.Action<Blackboard> action;
        public DoAction(System.Action<Blackboard> acttion) : base(null)
        {
            this.action = acttion;
        }
        /// <summary>
        /// A null delegate is skipped; the result is always SUCCESS, so this node never stays
        /// RUNNING and finishes within a single Tick.
        /// </summary>
        public override Status Update()
        {
            action?.Invoke(blackboard);
            return Status.SUSCESS;
        }
    }
    public class Behavior : IBehavior
    {
        /// <summary>
        /// One static counter for every node in the process: each constructor takes the next value,
        /// so bIndex keys in TreeData depend on the order in which nodes were created.
        /// </summary>
        public static int indexCount = 0;
        public int bIndex = 0;
        public Status NowStatus { get; set; }
        /// <summary>
        /// ABORTED and NONE count as not terminated, so a tree whose root was aborted is still
        /// ticked.
        /// </summary>
        public bool IsTerminate
        {
            get { return NowStatus == Status.SUSCESS || NowStatus == Status.FAILURE; }
        }
        public bool IsRunning
        {
            get { return NowStatus == Status.RUNNING; }
        }
        public virtual void OnInitialize() { }
        public Blackboard blackboard { get; set; }
        public virtual Status Update()
        {
            return Status.NONE;
        }
        public virtual void OnTerminate(Status status)
        {
            this.NowStatus = status;
        }
        public Behavior()
        {
            bIndex = indexCount++;
        }
        // 同步执行
        public Status Tick()
        {
            // OnInitialize runs only when the previous tick did not leave the node RUNNING, so a
            // running node resumes its state; for example, Selector keeps its curIndex instead of
            // restarting at 0.
            if (NowStatus != Status.RUNNING)//之前所在的状态不是运行
            {
                OnInitialize();//初始化
            }
            NowStatus = Update();//执行然后获取状态
            // OnTerminate fires only when the node leaves RUNNING; the base version stores the
            // same status again.
            if (NowStatus != Status.RUNNING)//不是运行那么结束
            {
                OnTerminate(NowStatus);
            }
            return NowStatus;
        }
        // 重置
        public void Reset()
        {
            NowStatus = Status.NONE;
        }
        // 异步中断
        public virtual void Abort()
        {
            OnTerminate(Status.ABORTED);
            // Sets ABORTED again after OnTerminate, so the final status is ABORTED whatever an
            // override assigned.
            NowStatus = Status.ABORTED;
        }
        public virtual void Clear()
        {
            Reset();
        }
        // 释放
        public virtual void Dispose()
        {
            // Besides resetting to NONE, drops the blackboard reference, so the node cannot reach
            // shared data until it is assigned again.
            Reset();
            blackboard = null;
        }
        public virtual void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
        }
        public virtual void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            NowStatus = (Status)intD["status"];
        }
    }

    /// <summary>
    /// 行为树经常用到的黑板
    /// </summary>
    public class FloatBlackboardData : IItemBlackboardData<float>
    {
        public float Data { get; set; }
        public FloatBlackboardData(float data)
        {
            Data = data;
        }
    }
    public class BoolBlackboardData : IItemBlackboardData<bool>
    {
        public bool Data { get; set; }
        public BoolBlackboardData(bool data)
        {
            Data = data;
        }
    }
    public class IntBlackboardData : IItemBlackboardData<int>
    {
        public int Data { get; set; }
        public IntBlackboardData(int data)
        {
            Data = data;
        }
    }
}
