/*
 * Numbers the kinds of rank-task progress with explicit values 1 to 22 and no gaps. It is marked
 * for protobuf-net and .NET serialization, which store a member as its underlying number.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Control {
    [Serializable]
    [ProtoContract()]
    public enum RankTaskSubType {
        /// <summary>
        /// Starting at 1 means 0, the default of an unset field, matches no member.
        /// </summary>
        MARKET_BUY = 1,
        SELL_FOOD = 2,
        TRAVEL_COUNT = 3,
        SET_TARGET_CUSTOMER = 4,
        PURCHASE_FREE = 5,
        PURCHASE_SAVE = 6,
        TRAVEL_INCOME = 7,
        EMPTY1 = 8,
        TRAVEL_SELL_UP = 9,
        CLERK_POST_LVUP = 10,
        FOOD_LVUP = 11,
        WEALTH_RANK_FIGHT = 12,
        RESEARCH_FOOD = 13,
        COMPLETE_WISH = 14,
        REFERSH_HERO_MARKET = 15,
        REFRESH_FOOD_FEATURE = 16,
        REFRESH_CLERK_FEATURE = 17,
        COOK_GOOD_FOOD = 18,
        GET_TIPS_COUNT = 19,
        EMPTY2 = 20,
        TABLE_ITEM_USE = 21,
        CUSTOMER_ENTER_TIMES = 22,
    }
}
