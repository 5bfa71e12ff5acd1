using System.Collections.Generic;

namespace GameMap.CBehavior
{
    /// <summary>
    /// 装饰节点: wraps one child and changes how its result is passed up. A null child fails.
    /// </summary>
    public class Decorator : Behavior
    {
        protected Behavior child;
        public Decorator(Behavior child)
        {
            this.child = child;
        }
        public override void Clear()
        {
            base.Clear();
            if (child != null)
            {
                child.Clear();
            }
        }
        /// <summary>
        /// As in Composite, the child is only cleared before it is dropped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (child != null)
            {
                child.Clear();
            }
            child = null;
        }
        public override void Abort()
        {
            base.Abort();
            if (child != null && child.IsRunning)
            {
                child.Abort();
            }
        }
        public override void saveData(TreeData dataDic)
        {
            base.saveData(dataDic);
            if (child != null)
            {
                child.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            base.resetData(dataDic);
            if (child != null)
            {
                child.resetData(dataDic);
            }
        }
    }

    /// <summary>
    /// 重复节点: runs the child again whatever its result, limit times (0 or less: forever). A child
    /// that ends starts again on the next tick, so one tick never loops.
    /// </summary>
    public class Repeat : Decorator
    {
        protected int limit;
        protected int count = 0;
        public Repeat(Behavior child, int limit) : base(child)
        {
            this.limit = limit;
        }
        public override void OnInitialize()
        {
            base.OnInitialize();
            count = 0;
        }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            if (child.Tick() == Status.RUNNING)
            {
                return Status.RUNNING;
            }
            count++;
            if (limit > 0 && count >= limit)
            {
                return Status.SUSCESS;
            }
            return Status.RUNNING;
        }
        public override void saveData(TreeData dataDic)
        {
            Dictionary<string, int> intD = new Dictionary<string, int>();
            intD.Add("count", count);
            intD.Add("status", (int)NowStatus);
            dataDic.intData.Add(bIndex, intD);
            if (child != null)
            {
                child.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            var intD = dataDic.intData[bIndex];
            count = intD["count"];
            NowStatus = (Status)intD["status"];
            if (child != null)
            {
                child.resetData(dataDic);
            }
        }
    }

    /// <summary>
    /// 直到成功: runs the child again on each tick until it succeeds, then succeeds.
    /// </summary>
    public class UntilSucess : Decorator
    {
        public UntilSucess(Behavior child) : base(child) { }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            return child.Tick() == Status.SUSCESS ? Status.SUSCESS : Status.RUNNING;
        }
    }

    /// <summary>
    /// 直到失败: runs the child again on each tick until it fails, then succeeds.
    /// </summary>
    public class UntilFalse : Decorator
    {
        public UntilFalse(Behavior child) : base(child) { }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            return child.Tick() == Status.FAILURE ? Status.SUSCESS : Status.RUNNING;
        }
    }

    /// <summary>
    /// 总是成功: a finished child always gives SUSCESS.
    /// </summary>
    public class ToSucess : Decorator
    {
        public ToSucess(Behavior child) : base(child) { }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            return child.Tick() == Status.RUNNING ? Status.RUNNING : Status.SUSCESS;
        }
    }

    /// <summary>
    /// 总是失败: a finished child always gives FAILURE.
    /// </summary>
    public class ToFalse : Decorator
    {
        public ToFalse(Behavior child) : base(child) { }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            return child.Tick() == Status.RUNNING ? Status.RUNNING : Status.FAILURE;
        }
    }

    /// <summary>
    /// 取反: swaps SUSCESS and FAILURE; other results pass unchanged.
    /// </summary>
    public class RetReverse : Decorator
    {
        public RetReverse(Behavior child) : base(child) { }
        public override Status Update()
        {
            if (child == null)
            {
                return Status.FAILURE;
            }
            Status result = child.Tick();
            if (result == Status.SUSCESS)
            {
                return Status.FAILURE;
            }
            if (result == Status.FAILURE)
            {
                return Status.SUSCESS;
            }
            return result;
        }
    }
}
