/*
 * Singleton timer that reads its clock from TimeMgr's NowMilliseconds, created lazily on the first
 * GetIntance call like the other PTimerBase timers.
 */
using GameMap;

public class PETimer : PTimerBase
{
    private static PETimer _intance;
    public static PETimer GetIntance()
    {
        if (_intance == null)
        {
            _intance = new PETimer();
        }
        return _intance;
    }
    public PETimer() : base(0)
    {
    }
    protected override double GetUTCMilliseconds()
    {
        return TimeMgr.GetIntance().NowMilliseconds();
    }
}
