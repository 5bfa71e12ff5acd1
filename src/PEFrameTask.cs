/*
 * Plain record for a frame-scheduled callback, keeping the id, callback, destination frame, delay
 * and count exactly as the constructor receives them.
 */
using System;

/// <summary>
/// 帧循环任务类
/// </summary>
internal class PEFrameTask
{
    public int tid;
    public Action callback;
    public int destFrame;
    public int delay;
    public int count;
    public PEFrameTask(int tid, Action callback, int destFrame, int delay, int count)
    {
        this.tid = tid;
        this.callback = callback;
        this.destFrame = destFrame;
        this.delay = delay;
        this.count = count;
    }
}
