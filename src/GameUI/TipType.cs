namespace GameUI
{
    /// <summary>
    /// What UITip's buttons do when the caller gives no action (TipData.tipType). NORMAL, the
    /// default, has no built-in handling.
    /// </summary>
    public enum TipType
    {
        NORMAL = 0,
        FIRE,           //辞退伙伴
        TRAVEL,         //旅行
        TRAVEL_OPEN,    //开启旅行
        FIGHT_COPY,     //压力副本
        START_FIGHT,    //比试
        STRESS,         //压力
        TASK,           //任务
        WISH,           //愿望
        WISH_COMPLETE   //愿望完成
    }
}
