namespace Control
{
    /// <summary>
    /// First int of UI_MAIN_TIP: how the main-layer tip row shows. COMMON is a text-only row.
    /// </summary>
    public enum MainTipShowType
    {
        COMMON = 1
    }
}
