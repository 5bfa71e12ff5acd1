using ProtoBuf;
using UnityEngine;

namespace GameBase.Type
{
    public enum DailyOtherType
    {
        /// <summary>
        /// CLERK 0 is the default; the later members count up to OTHER at 6.
        /// </summary>
        CLERK = 0,  //招募
        MARKET = 1, //出售
        UP_LV,      //升级
        TASK,       //任务
        TRAVEL,     //旅行
        REWARD,     //奖励
        OTHER       //其他
    }
}
