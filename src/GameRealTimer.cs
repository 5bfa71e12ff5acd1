/*
 * Singleton timer that reads its clock from TimeMgr's NowRealTime value, so it follows the game's
 * time manager rather than the system clock.
 */
using GameMap;

public class GameRealTimer : PTimerBase
{
    private static GameRealTimer _intance;
    public static GameRealTimer GetIntance()
    {
        if (_intance == null)
        {
            _intance = new GameRealTimer();
        }
        return _intance;
    }
    public GameRealTimer() : base(0)
    {
    }
    protected override double GetUTCMilliseconds()
    {
        return TimeMgr.GetIntance().NowRealTime();
    }
}
