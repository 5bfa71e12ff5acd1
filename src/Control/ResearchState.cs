namespace Control
{
    /// <summary>
    /// ResearchData.sta while a dish is being researched. When it ends, UITipResearch stores the
    /// MENU_FIT_FINISH value instead: 0 on failure, FitType.FIT_PERFECT (2) on success.
    /// </summary>
    public enum ResearchState
    {
        Researching = 1
    }
}
