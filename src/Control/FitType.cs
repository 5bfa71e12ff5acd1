namespace Control
{
    /// <summary>
    /// How well an item fits a dish: fit_high gives FIT_PERFECT, fit_low FIT_NORMAL, anything else
    /// 0 (UIFoodItemUse reads the same numbers).
    /// </summary>
    public enum FitType
    {
        FIT_NORMAL = 1,     //契合度不错
        FIT_PERFECT = 2     //契合度极佳
    }
}
