namespace GameUI
{
    /// <summary>
    /// Kind of a dialogue line: data_task_talk.talk_type, cast straight to this enum, so the data
    /// uses these numbers.
    /// </summary>
    public enum TaskTalkType
    {
        SYSTEM = 1,     //系统
        PLAYER,         //玩家
        MASTER,         //师傅
        NOTE,           //纸条
        FARMER,         //市集
        CITY_NOTICE,    //告示
        CLERK,          //伙伴
        CUSTOMER,       //顾客
        TIP,            //提示
        SELECT          //选择
    }
}
