using System;

namespace GameMap.CBehavior
{
    /// <summary>
    /// 条件节点: a leaf that answers at once. User conditions derive from it and override Update.
    /// </summary>
    public class BTCondition : Behavior
    {
        public BTCondition() { }
    }

    /// <summary>
    /// 委托条件节点: SUSCESS when the delegate returns true, otherwise FAILURE.
    /// </summary>
    public class FuncBTCondition : BTCondition
    {
        private readonly Func<Blackboard, string, bool> match;
        private readonly string key;
        public FuncBTCondition(Func<Blackboard, string, bool> match, string key)
        {
            this.match = match;
            this.key = key;
        }
        public override Status Update()
        {
            if (match == null)
            {
                return Status.FAILURE;
            }
            return match(blackboard, key) ? Status.SUSCESS : Status.FAILURE;
        }
    }

    /// <summary>
    /// The delegate returns the status itself, so the condition can also stay RUNNING.
    /// </summary>
    public class FuncRetBTCondition : BTCondition
    {
        private readonly Func<Blackboard, string, Status> match;
        private readonly string key;
        public FuncRetBTCondition(Func<Blackboard, string, Status> match, string key)
        {
            this.match = match;
            this.key = key;
        }
        public override Status Update()
        {
            if (match == null)
            {
                return Status.FAILURE;
            }
            return match(blackboard, key);
        }
    }
}
