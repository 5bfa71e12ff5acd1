namespace Control
{
    /// <summary>
    /// data_team_buff.open_type: what unlocks a team buff (UIClerkMgr reads the same numbers).
    /// </summary>
    public enum TeamBuffOpenType
    {
        ONE = 1,    //指定员工数量
        TWO,        //同类型员工数量
        THREE,      //同性别员工数量
        FOUR        //员工组合数量
    }
}
