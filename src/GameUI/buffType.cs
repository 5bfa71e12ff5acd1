namespace GameUI
{
    /// <summary>
    /// Third value of UITeamBuffInfo's initData: UIClerk passes 1, UIWar passes 2.
    /// </summary>
    public enum buffType
    {
        CLERK = 1,  //伙伴团队buff
        WAR = 2     //征服战争buff
    }
}
