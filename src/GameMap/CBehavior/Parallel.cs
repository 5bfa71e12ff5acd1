using System.Collections.Generic;

namespace GameMap.CBehavior
{
    /// <summary>
    /// 并行节点: ticks every unfinished child each tick. With success ONE the first child to succeed
    /// ends it in SUSCESS, with ALL every child must succeed; failure ONE/ALL likewise for FAILURE.
    /// </summary>
    public class Parallel : Composite
    {
        protected Policy successPolicy;
        protected Policy failurePolicy;
        public Parallel(Policy success, Policy failure)
        {
            successPolicy = success;
            failurePolicy = failure;
        }
        /// <summary>
        /// A new run starts every child afresh; finished children are not ticked again within a run.
        /// </summary>
        public override void OnInitialize()
        {
            base.OnInitialize();
            foreach (Behavior bev in child)
            {
                bev.Reset();
            }
        }
        public override Status Update()
        {
            int successCount = 0;
            int failureCount = 0;
            foreach (Behavior bev in child)
            {
                if (!bev.IsTerminate)
                {
                    bev.Tick();
                }
                if (bev.NowStatus == Status.SUSCESS)
                {
                    successCount++;
                    if (successPolicy == Policy.ONE)
                    {
                        return Status.SUSCESS;
                    }
                }
                else if (bev.NowStatus == Status.FAILURE)
                {
                    failureCount++;
                    if (failurePolicy == Policy.ONE)
                    {
                        return Status.FAILURE;
                    }
                }
            }
            if (failurePolicy == Policy.ALL && failureCount == child.Count && child.Count > 0)
            {
                return Status.FAILURE;
            }
            if (successPolicy == Policy.ALL && successCount == child.Count)
            {
                return Status.SUSCESS;
            }
            // Every child has ended but the results are mixed: the success policy was not met.
            if (successCount + failureCount == child.Count)
            {
                return Status.FAILURE;
            }
            return Status.RUNNING;
        }
        /// <summary>
        /// Children still running when the parallel ends are aborted.
        /// </summary>
        public override void OnTerminate(Status status)
        {
            base.OnTerminate(status);
            if (child == null)
            {
                return;
            }
            foreach (Behavior bev in child)
            {
                if (bev.IsRunning)
                {
                    bev.Abort();
                }
            }
        }
        public override void saveData(TreeData dataDic)
        {
            base.saveData(dataDic);
            foreach (Behavior bev in child)
            {
                bev.saveData(dataDic);
            }
        }
        public override void resetData(TreeData dataDic)
        {
            base.resetData(dataDic);
            foreach (Behavior bev in child)
            {
                bev.resetData(dataDic);
            }
        }
    }
}
