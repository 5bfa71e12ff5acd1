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
    /// Marked for protobuf-net, so saved data holds these numbers. Keep every existing value and
    /// put new ones in a free slot such as 35–39 or 45–49. No member is 0, so a default value
    /// matches no achievement.
    /// </summary>
    [Serializable]
    [ProtoContract()]
    public enum AchievType {
        TABLE_COUNT = 1,            //摆摊次数
        TABLE_LV_COUNT = 2,         //摊位等级次数
        CLERK_COUNT = 3,            //招募伙伴数
        CLERK_STAR_3 = 4,           //拥有3星伙伴数
        CLERK_STAR_4 = 5,           //拥有4星伙伴数
        CLERK_STAR_5 = 6,           //拥有5星伙伴数
        CLERK_LV_5 = 7,             //达到5级伙伴数
        CLERK_LV_10 = 8,            //达到10级伙伴数
        MENU_COUNT = 9,             //菜品数量
        MENU_LV_5 = 10,             //菜品等级5
        MENU_LV_10 = 11,            //菜品等级10
        CUSTOMER_COUNT = 12,        //顾客累计次数
        CUSTOMER_FULL_COUNT = 13,   //非等位顾客数量
        WISH_COMPLETE = 14,         //满足愿望次数
        WISH_PRAY_COMPLETE = 15,    //满足祝祷次数
        TRAVEL_INCOME = 16,         //累计旅行收益
        TOTAL_SELL_INCOME = 17,     //总售卖收入
        TRAVEL_TOTAL_STEP = 18,     //旅行累计步数
        TRAVEL_UP_SELL_TIMES = 19,  //旅行技经营活动次数
        GAME_LV = 20,               //游戏等级
        TEAM_BUFF_COUNT = 21,       //战队buff总数
        /// <summary>
        /// The number in a TEAM_BUFF_ name is not its value: TEAM_BUFF_101 is 22 and TEAM_BUFF_117
        /// is 34.
        /// </summary>
        TEAM_BUFF_101 = 22,         //二十四节气伙伴技能
        TEAM_BUFF_102 = 23,         //招募官技能：初次见面
        TEAM_BUFF_103 = 24,         //招募官技能：万事开头
        TEAM_BUFF_104 = 25,         //招募官技能：以点带面
        TEAM_BUFF_105 = 26,         //招募官技能：波澜不惊
        TEAM_BUFF_106 = 27,         //招募官技能：意外之喜
        TEAM_BUFF_107 = 28,         //招募官技能：蔓延扩张
        TEAM_BUFF_108 = 29,         //招募官技能：展示实力
        TEAM_BUFF_110 = 30,         //采购官技能：斤斤计较
        TEAM_BUFF_114 = 31,         //旅行官技能：征服世界
        TEAM_BUFF_115 = 32,         //旅行官技能：供货无忧
        TEAM_BUFF_116 = 33,         //旅行官技能：拼人品时刻
        TEAM_BUFF_117 = 34,         //旅行官技能：一见钟情
        TRAVEL_TIMES = 40,          //旅行次数
        MENU_MAIN_COUNT = 41,       //正餐菜品数量
        CLERK_POST_LV_2 = 42,       //2级岗位数量
        CLERK_POST_LV_3 = 43,       //3级岗位数量
        CLERK_POST_LV_4 = 44,       //4级岗位数量
        POPULAR = 50,               //人气值
        FIGHT_LV = 51,              //入围擂台等级
        TRAVEL_STAR_5 = 52,         //征服战记5星次数数量
        /// <summary>
        /// MENU_STAR_4 (53) comes before MENU_STAR_3 (54), so sorting by value does not follow the
        /// star count.
        /// </summary>
        MENU_STAR_4 = 53,           //做出4星料理数
        MENU_STAR_3 = 54,           //做出3星料理数
        FIGHT_SUCESS_TIMES = 55,    //击败对手次数
        
    }
}
