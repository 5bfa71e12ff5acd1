using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 道具子类型
    /// </summary>
    public enum ItemSubType 
    {
        //以资产类型定义
        CION =1,
        /// <summary>
        /// The groups reuse the same numbers: CION, BOOK_ATTR, FOOD_GRAIN and BOX_MONEY all equal
        /// 1. Compare values only within one item kind.
        /// </summary>
        GOLD = 2,
        FLOWER =3,

        //手册
        BOOK_ATTR = 1,
        BOOK_SKILL =2,
        
        //菜品材料
        FOOD_GRAIN =1,  //谷
        FOOD_MEAT=2,    //肉
        FOOD_SAUCE=3,   //酱
        FOOD_SEASONING=4,    //调味
        FOOD_UPITEM=5, //升级装备

        // 礼包的类
        BOX_MONEY=1,    //随机金钱
        BOX_ITEM=2,     //随机物品
        BOX_TABLE=3     //随机物品（摊位）
    };
}
