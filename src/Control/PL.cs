namespace Control
{
    /// <summary>
    /// Icon item ids for the main-layer tip (the last int of UI_MAIN_TIP).
    /// </summary>
    public enum PL
    {
        UI_MAIN_MONEY = 101     //铜钱
    }
}
