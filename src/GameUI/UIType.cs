namespace GameUI
{
    /// <summary>
    /// Dialog names, as UIMgr.PopupUI takes them.
    /// </summary>
    public static class UIType
    {
        public const string UIClerkChooseList = "UIClerkChooseList";
        public const string UITipReward = "UITipReward";
    }
}
