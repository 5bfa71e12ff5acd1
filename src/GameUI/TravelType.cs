namespace GameUI
{
    /// <summary>
    /// Which list UITravelBag shows; it is the dialog's initData. TRAVEL_BAG, the travel view's
    /// item bag, is the travel's own bag.
    /// </summary>
    public enum TravelType
    {
        TRAVEL_SELF = 0,    //背包
        TRAVEL_COMMERCE,    //行囊
        TRAVEL_BAG = TRAVEL_SELF
    }
}
