namespace GameUI
{
    /// <summary>
    /// Buttons UITip shows (TipData.btnType): NORMAL, the default, shows both, SURE only OK and
    /// CANCEL only Cancel.
    /// </summary>
    public enum TipBtnType
    {
        NORMAL = 0,
        SURE,
        CANCEL
    }
}
