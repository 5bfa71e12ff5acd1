namespace GameUI
{
    /// <summary>
    /// What UIClerkChooseList picks a clerk for (ChooseClerkData.type).
    /// </summary>
    public enum chooseClerkType
    {
        TRAVEL = 0,     //旅行
        RESEARCH,       //研究
        WAR,            //征服战争
        USR_ITEM        //使用道具
    }
}
