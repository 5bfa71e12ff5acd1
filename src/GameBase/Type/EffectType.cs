using System;
using UnityEngine;


namespace GameBase.Type
{
    /// <summary>
    /// 道具类型
    /// </summary>
    public enum EffectType {
        /// <summary>
        /// Explicit values 1 to 4; no member is 0.
        /// </summary>
        ATTR_CHANGE = 1,    //属性转换
        MONEY       = 2,    //金钱
        RANDOM_ITEM   = 3,    //随机得到材料
        ITEM        = 4 //得到指定道具
    };
}
