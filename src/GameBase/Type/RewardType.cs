using GameBase.Type;
using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 奖励类型
    /// </summary>
    public enum RewardType
    {
        NONE = 0,       // no reward yet (ContestCtrl's loop start value)
        /// <summary>
        /// This has the same name as GameUI.RewardType. Code that imports both namespaces must
        /// qualify the type.
        /// </summary>
        CUSTOMER = 1,   //顾客
        MENU = 2,       //菜品
        CLERK = 3,      //招募伙伴
        TABLE = 4,      //招募摊位
        ITEM = 5,       //道具
        ATTR = 6,       //属性
        STEP = 7,       //步数
        RANDOM_MONEY=8 ,    //随机金钱
        TABLE_BOX=9, //摊位礼包
        COLLECT=10, //游戏物品
        BUFF=11,     //Buff
        TASK = 12,
        MONEY = RANDOM_MONEY,    // TravelCtrl's name for the random money reward
        RANDITEM = RANDOM_MONEY, // BagCtrl's name for the random money reward
        SHAIZI = STEP,           // BagCtrl's name for the step (dice) reward
    };
}
