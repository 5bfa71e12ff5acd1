/*
 * Owns a root node and a Blackboard created with the tree, and ticks the root once per Tick call
 * until the root reports SUCCESS or FAILURE.
 */
using UnityEngine;

namespace GameMap.CBehavior
{
    public class BehaviorTree //行为树
    {
        public bool isLog = false;
        public Behavior Root { get; set; }
        public Blackboard blackboard { get; set; }
        public BehaviorTree(Behavior root)
        {
            Root = root;
            blackboard = new Blackboard();
        }
        public BehaviorTree()
        {
            blackboard = new Blackboard();
        }
        /// <summary>
        /// 同步执行
        /// </summary>
        public void Tick()
        {
            // Root is null after the parameterless constructor until it is set, and again after
            // Dispose.
            if (Root == null)
            {
                throw new System.Exception("根节点为空");
            }
            // A finished tree does nothing here until Clear resets the root's status to NONE.
            if (Root.IsTerminate) //状态结束
            {
                return;
            }
            Root.Tick();//同步执行
        }

        public void Clear()
        {
            blackboard.Clear();
            Root.Clear();
        }

        public void Dispose()
        {
            blackboard.Clear();
            blackboard = null;
            Root.Dispose();
            Root = null;
        }
    }
}
