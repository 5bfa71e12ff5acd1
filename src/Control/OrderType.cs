namespace Control
{
    /// <summary>
    /// Why a dish is in a customer's order (OrderData.orderType); CustomerCtrl adds the
    /// preferred-dish bonus for MENU_2.
    /// </summary>
    public enum OrderType
    {
        MENU_0 = 0,     //随机菜
        MENU_1 = 1,     //主菜
        MENU_2 = 2      //偏好菜
    }
}
