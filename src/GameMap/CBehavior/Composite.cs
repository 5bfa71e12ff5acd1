/*
 * Implements the composite nodes of the behavior tree, each holding an ordered list of child
 * behaviors. Selector ticks children in order until one does not fail, and Sequence ticks them
 * until one does not succeed. Both remember curIndex so that a RUNNING node resumes at the same
 * child on the next Tick. ActiveSelector instead restarts from the first child on every Update and
 * aborts the child it was previously running if another one is now chosen. Each composite saves
 * and restores its own index and status and then recurses into its children, so a single TreeData
 * captures a whole subtree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameMap.CBehavior
{
    /// <summary>    
    /// 组合节点    
    /// </summary>    
    public class Composite : Behavior
    {
        public string CompositeName { get; set; }
        /// <summary>
        /// Order matters: Selector and Sequence tick children by their position in this list.
        /// </summary>
        protected List<Behavior> child = new List<Behavior>();//子节点索引
        public override void OnInitialize()
        {
            base.OnInitialize();
        }
        public override void OnTerminate(Status status)
        {
            base.OnTerminate(status);
        }
        /// <summary>        /// 添加节点        /// </summary>        
        public void AddChild(Behavior behavior)
        {
            // Null children are ignored, so Count only counts real nodes.
            if (behavior != null)
            {
                child.Add(behavior);
            }
        }
        /// <summary>        /// 可以异步移除一个节点        /// </summary>        
        public void RemoveChild(Behavior behavior)
        {
            child.Remove(behavior);
        }
        public override void Clear()
        {
            base.Clear();
            // Resets this node and then its whole subtree to NONE, which lets BehaviorTree.Tick
            // run again after a finished root.
            foreach (Behavior bev in child)
            {
                bev.Clear();
            }
        }
        /// <summary>        /// 释放        /// </summary>        
        public override void Dispose()
        {
            base.Dispose();
            // Children are cleared rather than disposed; afterwards the list is null, and the
            // OnTerminate guards below check for that.
            foreach (Behavior bev in child)
            {
                bev.Clear();
            }
            child.Clear();
            child = null;
        }
        public override void Abort()
        {
            base.Abort();
            // Only children still RUNNING are aborted; a child that an OnTerminate override has
            // already moved to ABORTED is skipped.
            foreach (Behavior bev in child)
            {
                if (bev.IsRunning)
                {
                    bev.Abort();
                }
            }
        }
    }

    /// <summary>    
    /// 选择节点    
    /// </summary>    
    public class Selector : Composite
    {
        /// <summary>
        /// Position of the child being ticked; it equals child.Count once every child has failed.
        /// </summary>
        protected int curIndex = 0;
        public override void OnInitialize()
        {
            base.OnInitialize();
            curIndex = 0;
        }
        /// <summary>        /// 中断自己的子节点        /// </summary>        
        public override void OnTerminate(Status status)
        {
            base.OnTerminate(status);
            // The guard covers an empty or disposed list and the finished case where curIndex ==
            // child.Count after all children failed.
            if (child == null || child.Count == 0 || curIndex >= child.Count || curIndex < 0)
            {
                return;
            }
            // Forwards this node's final status to the child it stopped on, overwriting that
            // child's status.
            child[curIndex].OnTerminate(status);
        }
        /// <summary>
        /// Requires at least one child, because child[0] is indexed before the loop test. A FAILURE
        /// moves on to the next child, and any other result is returned with curIndex left in
        /// place. For example, with children that fail, run and succeed, the first tick fails on
        /// child 0 and returns RUNNING with curIndex 1, and the next tick resumes at child 1.
        /// </summary>
        public override Status Update()
        {
            Status result;
            do //直到有节点返回成功，否者失败
            {
                result = child[curIndex].Tick();
                if (result == Status.FAILURE) //只有返回其他结果
                {
                    // In a do/while, continue jumps to the while test, so the index still
                    // advances.
                    continue;
                }
                return result;
            }
            while (++curIndex != child.Count);
            return Status.FAILURE;
        }
        public override void saveData(TreeData dataDic)
        {
            // Writes its own entry with curIndex instead of calling base.saveData, since the same
            // bIndex key cannot be added twice.
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("curIndex", curIndex);
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            foreach (Behavior bev in child)
            {
                bev.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            curIndex = intD["curIndex"];
            NowStatus = (Status)intD["status"];
            foreach (Behavior bev in child)
            {
                bev.resetData(dataDic);
            }
        }
    }
    /// <summary>    
    /// 可变化的选择节点    
    /// </summary>    
    public class ActiveSelector : Selector
    {
        public override Status Update()
        {
            int prev = curIndex;
            // Resets curIndex to 0 on every Update, so higher-priority children are re-checked
            // each tick even while a later child is running.
            base.OnInitialize();
            var result = base.Update();
            // prev == child.Count means the last run ended with every child failing, leaving
            // nothing to abort. For example, if prev is 2 and child 0 now succeeds, curIndex is 0
            // and child 2 is aborted; a full failure with prev 1 also aborts child 1, because
            // curIndex becomes Count.
            if (prev != child.Count && curIndex != prev) //如果发送变化的话那么会从0开始执行
            {
                child[prev].Abort();
            }
            return result;
        }
        public override void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("curIndex", curIndex);
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            foreach (Behavior bev in child)
            {
                bev.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            curIndex = intD["curIndex"];
            NowStatus = (Status)intD["status"];
            foreach (Behavior bev in child)
            {
                bev.resetData(dataDic);
            }
        }
    }
    /// <summary>    
    /// 序列节点    
    /// </summary>    
    public class Sequence : Composite
    {
        protected int curIndex = 0;
        public override void OnInitialize()
        {
            base.OnInitialize();
            curIndex = 0;
        }
        /// <summary>
        /// Mirror of Selector.Update and also needs at least one child: a SUCCESS moves to the next
        /// child, and anything else is returned with curIndex kept. With children that succeed and
        /// then run, a tick returns RUNNING with curIndex 1.
        /// </summary>
        public override Status Update()
        {
            Status result;
            do //直到节点返回失败否则继续前进
            {
                result = child[curIndex].Tick();
                if (result == Status.SUSCESS) //只有返回其他结果
                {
                    continue;
                }
                return result;
            }
            while (++curIndex != child.Count);
            return Status.SUSCESS;
        }
        public override void OnTerminate(Status status)
        {
            base.OnTerminate(status);
            if (child == null || child.Count == 0 || curIndex >= child.Count || curIndex < 0)
            {
                return;
            }
            child[curIndex].OnTerminate(status);
        }
        public override void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("curIndex", curIndex);
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            foreach (Behavior bev in child)
            {
                bev.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            curIndex = intD["curIndex"];
            NowStatus = (Status)intD["status"];
            foreach (Behavior bev in child)
            {
                bev.resetData(dataDic);
            }
        }
    }
    /// <summary>    /// 可变化的序列节点    /// </summary>    
    public class ActiveSequence : Composite
    {
        protected int curIndex = 0;
        public override void OnInitialize()
        {
            base.OnInitialize();
            curIndex = 0;
        }
        /// <summary>
        /// Same stepping as Sequence.Update; curIndex resets to 0 only in OnInitialize, which Tick
        /// calls only when the node was not RUNNING.
        /// </summary>
        public override Status Update()
        {
            Status result;
            do //直到节点返回失败否则继续前进
            {
                result = child[curIndex].Tick();
                if (result == Status.SUSCESS) //只有返回其他结果
                {
                    continue;
                }
                return result;
            }
            while (++curIndex != child.Count);
            return Status.SUSCESS;
        }
        public override void OnTerminate(Status status)
        {
            base.OnTerminate(status);
            if (child == null || child.Count == 0 || curIndex >= child.Count || curIndex < 0)
            {
                return;
            }
            child[curIndex].OnTerminate(status);
        }
        public override void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("curIndex", curIndex);
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            foreach (Behavior bev in child)
            {
                bev.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            curIndex = intD["curIndex"];
            NowStatus = (Status)intD["status"];
            foreach (Behavior bev in child)
            {
                bev.resetData(dataDic);
            }
        }
    }
}
