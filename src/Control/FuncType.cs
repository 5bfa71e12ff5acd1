using System;
using UnityEngine;
using ProtoBuf;
using GameBase.Type;
using GameMgr;
using GameNetCenter.LocalDataType;
using GameUI;
using CircularScrollView;
using GameMap;
using GameNetCenter;
using DG.Tweening;

namespace Control {
    /// <summary>
    /// SYSTEM is 1 and the unlock members count up to RANDOM_TASK at 21, which leaves room below
    /// REPEAT at 50.
    /// </summary>
    [Serializable]
    [ProtoContract()]
    public enum FuncType {
        SYSTEM = 1,
        CLERK_MGR,      //伙伴提示
        TABLE_CHANGE,   //摆摊
        CARP,           //手工业
        CUSTOMER_MGR,   //顾客提示
        FOOD_MGR,       //菜品制作
        BOOK,           //合谱
        TEA,            //泡茶
        COOK,           //烹饪
        HERO_MARKET,    //英雄市场
        CLERK_BOOK,     //伙伴手册
        CLERK_POST,     //伙伴岗位
        CLERK_UP,       //伙伴升级
        FARMER,         //农业
        SMITH,          //铁匠
        TRAVEL,         //旅行
        WISH,           //愿望
        WEALTH_RANK,    //财富榜
        CHEF_PLACE,   //门派
        MYSTERIOUS,     //神秘商人
        RANDOM_TASK,    //每日任务

        REPEAT      = 50,       //重复
        TASK_REPEATOPEN = REPEAT,   // FuncCtrl's name for REPEAT
        CONTEST = WEALTH_RANK,      // FuncCtrl: its first open runs ContestCtrl.UpdateWealth
        NONE = 0,                   // no feature: MainLayer refreshes the buttons only
        /// <summary>
        /// The click entries take 99 to 106, apart from the unlock range. FOOD_INFO_CLICK and
        /// FOOD_COOK_CLICK are different values even though they share a comment.
        /// </summary>
        CLERK_INFO_CLICK = 99, //伙伴头像点击
        CLERK_POST_CLICK = 100, //伙伴岗位
        CLERK_BOOK_CLICK = 101, //伙伴手册
        CUSTOMER_INFO_CLICK = 102, //顾客头像
        FOOD_INFO_CLICK = 103, //菜品信息
        FOOD_COOK_CLICK = 104, //菜品信息
        FARMER_ITEM_CLICK = 105, //农作物
        CARP_ITEM_CLICK = 106, //手工业
    }
}
