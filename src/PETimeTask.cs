/*
 * Time-based counterpart of the frame task record, with destination time and delay held as
 * doubles; the constructor only copies its arguments.
 */
using System;

internal class PETimeTask
{
    public int tid;
    public Action callback;
    public double destTime;
    public double delay;
    public int count;
    public PETimeTask(int tid, Action callback, double destTime, double delay, int count)
    {
        this.tid = tid;
        this.callback = callback;
        this.destTime = destTime;
        this.delay = delay;
        this.count = count;
    }
}
