using System;
using System.Collections.Generic;

/// <summary>
/// Timer core of GTimer, PETimer and GameRealTimer: time tasks and frame tasks, run from Update()
/// against the clock the subclass gives in GetUTCMilliseconds(). A count of 0 repeats until the
/// task is deleted. Task ids start at 1 and are not handed out again while an earlier task with
/// that id is still waiting, so a stale id never removes a newer task.
/// </summary>
public abstract class PTimerBase
{
    protected DateTime startDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private int interval;           //检测时间任务的间隔(毫秒)，0为每次Update都检测
    private double lastCheckTime = double.NegativeInfinity;
    private int tid = 0;
    private int frameCounter = 0;

    private List<PETimeTask> taskTimeList = new List<PETimeTask>();
    private List<PETimeTask> tmpTimeList = new List<PETimeTask>();
    private List<PEFrameTask> taskFrameList = new List<PEFrameTask>();
    private List<PEFrameTask> tmpFrameList = new List<PEFrameTask>();

    protected PTimerBase(int interval)
    {
        this.interval = interval;
    }

    protected abstract double GetUTCMilliseconds();

    public void Update()
    {
        frameCounter++;
        CheckFrameTask();
        double now = GetUTCMilliseconds();
        if (interval > 0 && now >= lastCheckTime && now - lastCheckTime < interval)
        {
            return;
        }
        lastCheckTime = now;
        CheckTimeTask(now);
    }

    #region 时间任务
    public int AddTimeTask(Action callback, double delay, PETimeUnit timeUnit = PETimeUnit.Millisecond, int count = 1)
    {
        double delayMs = ToMilliseconds(delay, timeUnit);
        int id = GetTid();
        tmpTimeList.Add(new PETimeTask(id, callback, GetUTCMilliseconds() + delayMs, delayMs, count));
        return id;
    }

    public bool DeleteTimeTask(int tid)
    {
        return taskTimeList.RemoveAll(t => t.tid == tid) + tmpTimeList.RemoveAll(t => t.tid == tid) > 0;
    }

    /// <summary>
    /// Gives a waiting task a new callback, delay and count, timed from now. False when no task
    /// has that id.
    /// </summary>
    public bool ReplaceTimeTask(int tid, Action callback, double delay, PETimeUnit timeUnit = PETimeUnit.Millisecond, int count = 1)
    {
        PETimeTask task = taskTimeList.Find(t => t.tid == tid) ?? tmpTimeList.Find(t => t.tid == tid);
        if (task == null)
        {
            return false;
        }
        double delayMs = ToMilliseconds(delay, timeUnit);
        task.callback = callback;
        task.delay = delayMs;
        task.destTime = GetUTCMilliseconds() + delayMs;
        task.count = count;
        return true;
    }

    private void CheckTimeTask(double now)
    {
        // Tasks added by a callback wait for the next Update.
        taskTimeList.AddRange(tmpTimeList);
        tmpTimeList.Clear();
        PETimeTask[] tasks = taskTimeList.ToArray();
        foreach (PETimeTask task in tasks)
        {
            // Deleted by an earlier callback of this round.
            if (!taskTimeList.Contains(task) || now < task.destTime)
            {
                continue;
            }
            Action cb = task.callback;
            if (task.count == 1)
            {
                taskTimeList.Remove(task);
            }
            else
            {
                if (task.count > 0)
                {
                    task.count--;
                }
                task.destTime += task.delay;
            }
            cb?.Invoke();
        }
    }

    private static double ToMilliseconds(double delay, PETimeUnit timeUnit)
    {
        switch (timeUnit)
        {
            case PETimeUnit.Second: return delay * 1000;
            case PETimeUnit.Minute: return delay * 1000 * 60;
            case PETimeUnit.Hour: return delay * 1000 * 60 * 60;
            case PETimeUnit.Day: return delay * 1000 * 60 * 60 * 24;
            default: return delay;
        }
    }
    #endregion

    #region 帧任务
    /// <summary>
    /// Only the callback: runs on every Update until deleted.
    /// </summary>
    public int AddFrameTask(Action callback)
    {
        return AddFrameTask(callback, 1, 0);
    }

    /// <summary>
    /// Runs every delay frames, count times (0: until deleted).
    /// </summary>
    public int AddFrameTask(Action callback, int delay, int count = 1)
    {
        int id = GetTid();
        tmpFrameList.Add(new PEFrameTask(id, callback, frameCounter + delay, delay, count));
        return id;
    }

    public bool DeleteFrameTask(int tid)
    {
        return taskFrameList.RemoveAll(t => t.tid == tid) + tmpFrameList.RemoveAll(t => t.tid == tid) > 0;
    }

    /// <summary>
    /// Gives a waiting frame task a new callback; its timing stays. False when no task has that id.
    /// </summary>
    public bool ReplaceFrameTask(int tid, Action callback)
    {
        PEFrameTask task = taskFrameList.Find(t => t.tid == tid) ?? tmpFrameList.Find(t => t.tid == tid);
        if (task == null)
        {
            return false;
        }
        task.callback = callback;
        return true;
    }

    private void CheckFrameTask()
    {
        taskFrameList.AddRange(tmpFrameList);
        tmpFrameList.Clear();
        PEFrameTask[] tasks = taskFrameList.ToArray();
        foreach (PEFrameTask task in tasks)
        {
            if (!taskFrameList.Contains(task) || frameCounter < task.destFrame)
            {
                continue;
            }
            Action cb = task.callback;
            if (task.count == 1)
            {
                taskFrameList.Remove(task);
            }
            else
            {
                if (task.count > 0)
                {
                    task.count--;
                }
                task.destFrame += task.delay;
            }
            cb?.Invoke();
        }
    }
    #endregion

    /// <summary>
    /// Next id after the last one given, skipping ids still in use; wraps to 1 after int.MaxValue.
    /// </summary>
    private int GetTid()
    {
        while (true)
        {
            tid = tid == int.MaxValue ? 1 : tid + 1;
            int id = tid;
            if (!taskTimeList.Exists(t => t.tid == id) && !tmpTimeList.Exists(t => t.tid == id)
                && !taskFrameList.Exists(t => t.tid == id) && !tmpFrameList.Exists(t => t.tid == id))
            {
                return id;
            }
        }
    }
}
