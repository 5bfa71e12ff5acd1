using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 道具类型
    /// </summary>
    public enum BuyShopType 
    {
        /// <summary>
        /// Explicit values 0 to 6; NORMAL is the default.
        /// </summary>
        NORMAL = 0,           //普通
        MARKET = 1,            //市场
        TRAVEL = 2,             //旅行
        MYSTERIOUS  = 3,         //神秘商人
        GOLD_MARKET = 4,        //黄金小贩
        USE_BOX = 5 ,       //使用道具礼包
        USE_BOOK = 6,    //使用手册
        PATH = NORMAL,   // UITipTable's name for NORMAL: view only, shows where it comes from
    };
}
