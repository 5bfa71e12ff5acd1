namespace Control
{
    /// <summary>
    /// MenuCtrl.GetMenuState: on sale, recipe owned but not researched, or not owned (UICustomer
    /// reads 2, 1 and other).
    /// </summary>
    public enum MenuState
    {
        STA_LOCK = 0,   //未获得
        STA_GET = 1,    //未研发
        STA_IN = 2      //已获得
    }
}
