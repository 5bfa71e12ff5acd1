/*
 * Singleton timer that reads its clock as the milliseconds of system UTC time elapsed since the
 * base class's startDateTime.
 */
using System;
public class GTimer : PTimerBase
{
    private static GTimer _intance;
    public static GTimer GetIntance()
    {
        if (_intance == null)
        {
            _intance = new GTimer();
        }
        return _intance;
    }
    public GTimer() : base(0)
    {
    }
    protected override double GetUTCMilliseconds()
    {
        return (DateTime.UtcNow - startDateTime).TotalMilliseconds;
    }
}
