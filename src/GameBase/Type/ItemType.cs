using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 道具类型
    /// </summary>
    public enum ItemType {
        MONEY = 1,      //资产
        FOOD = 2,       //食材
        BOOK = 3,       //手册
        TABLE = 4,       //摊位
        BOX = 5,        //礼包
        /// <summary>
        /// OTHER sits at 100, apart from the kinds 1 to 5.
        /// </summary>
        OTHER = 100,
        CUR = MONEY     // BagCtrl's name for the currency kind
    };
}
