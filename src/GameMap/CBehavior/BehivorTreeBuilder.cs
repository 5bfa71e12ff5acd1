/*
 * Creates a BehaviorTree and produces its nodes. Every factory method constructs a composite,
 * decorator, condition or action node and assigns it the tree's blackboard, so all nodes made here
 * share one Blackboard. The caller links the nodes (for example with AddChild) and installs the
 * top node with SetRoot. Dispose tears the tree down and leaves the builder unable to create
 * further nodes.
 */
using System;
using UnityEngine;

namespace GameMap.CBehavior
{
    public class BehivorTreeBuilder //行为树组合类
    {
        /// <summary>
        /// 行为数据
        /// </summary>
        public BehaviorTree behaviorTree { get; private set; }
        public BehivorTreeBuilder()
        {
            behaviorTree = new BehaviorTree();//构造行为树
        }
        // 设置根节点
        public BehaviorTree SetRoot(Behavior root)
        {
            // Returns the tree so the caller can tick it directly.
            behaviorTree.Root = root;
            return behaviorTree;
        }

        public void Clear()
        {
            if (behaviorTree != null)
            {
                behaviorTree.Clear();
            }
        }
        public void Dispose()
        {
            if (behaviorTree != null)
            {
                behaviorTree.Dispose();
            }
            // After this, every factory method fails, because SetBlackboard reads behaviorTree.
            this.behaviorTree = null;
        }
        // 创建选择节点
        public Selector CreateSelector()
        {
            var selector = new Selector();
            SetBlackboard(selector);
            return selector;
        }
        public ActiveSelector CreateActiveSelector()
        {
            var selector = new ActiveSelector();
            SetBlackboard(selector);
            return selector;
        }

        // 创建序列节点
        public Sequence CreateSequence()
        {
            var sequence = new Sequence();
            SetBlackboard(sequence);
            return sequence;
        }
        // 创建并行节点
        public Parallel CreateParallel(Policy success = Policy.ALL, Policy failure = Policy.ONE)
        {
            var parallel = new Parallel(success, failure);

            SetBlackboard(parallel);
            return parallel;
        }
        /// <summary>
        /// Only the Repeat node gets the blackboard here; the child keeps whatever blackboard it
        /// already has, so build the child with this builder too if it must share data.
        /// </summary>
        public Repeat CreateRepeat(Behavior child, int limit)
        {
            var parallel = new Repeat(child, limit);
            SetBlackboard(parallel);
            return parallel;
        }
        public UntilSucess CreateUnitSucess(Behavior child)
        {
            var parallel = new UntilSucess(child);
            SetBlackboard(parallel);
            return parallel;
        }
        public UntilFalse CreateUnitFalse(Behavior child)
        {
            var parallel = new UntilFalse(child);
            SetBlackboard(parallel);
            return parallel;
        }
        public ToSucess CreateSucess(Behavior child)
        {
            var parallel = new ToSucess(child);
            SetBlackboard(parallel);
            return parallel;
        }
        public ToFalse CreateFalse(Behavior child)
        {
            var parallel = new ToFalse(child);
            SetBlackboard(parallel);
            return parallel;
        }
        public RetReverse CreateReverse(Behavior child)
        {
            var parallel = new RetReverse(child);
            SetBlackboard(parallel);
            return parallel;
        }
        /// <summary>       
        /// 用户自定义条件节点  
        /// </summary> 
        public BTCondition CreateCondition<T>() where T : BTCondition, new()
        {
            var condition = new T();
            SetBlackboard(condition);
            return condition;
        }
        /// <summary>        
        /// 委托条件节点        
        /// </summary>        
        public BTCondition CreateCondition(Func<Blackboard, string, bool> match, string key)
        {
            var condition = new FuncBTCondition(match, key);
            SetBlackboard(condition);
            return condition;
        }
        public BTCondition CreateRetCondition(Func<Blackboard, string, Status> match, string key)
        {
            var condition = new FuncRetBTCondition(match, key);
            SetBlackboard(condition);
            return condition;
        }

        public BTAction CreateAction<T>() where T : BTAction, new()
        {
            var action = new T();
            SetBlackboard(action);
            return action;
        }
        /// <summary>
        /// The delegate is wrapped in a DoAction, so this node always reports SUCCESS after one
        /// call.
        /// </summary>
        public BTAction CreateAction(System.Action<Blackboard> doAction)
        {
            var action = new DoAction(doAction);
            SetBlackboard(action);
            return action;
        }
        private void SetBlackboard(Behavior behavior)
        {
            // This is the single place nodes receive a blackboard; nodes constructed outside this
            // builder must be assigned one by hand.
            behavior.blackboard = behaviorTree.blackboard;
        }
    }
}
