/*
 * Defines two protobuf-marked enums for tasks: the main kind of a task, numbered 1 to 9, and the
 * sub-kind of its condition. Every member has an explicit value, so reordering members does not
 * change the numbers that are stored.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Control {
    [Serializable]
    [ProtoContract()]
    public enum TaskMainType {
        /// <summary>
        /// STORY starts at 1, so a zero value matches no main type.
        /// </summary>
        STORY = 1,
        GUID = 2,
        NORMAL = 3,
        TRAVEL_EVENT = 4,
        WISH = 5,
        ACHIVE = 6,
        COPY = 7,
        LETTER = 8,
        STRESS = 9,
    }

    [Serializable]
    [ProtoContract()]
    public enum TaskSubType {
        CHAT = 1,
        TABLE_COUNT = 2,
        TABLE_BAG_COUNT = 3,
        CLERK_TYPE_COUNT = 4,
        CLERK_LV = 5,
        MONEY_MAX = 6,
        CUSTOME_COUNT = 7,
        CLERK_COUNT = 8,
        TIME_END = 9,
        MONEY_MIN = 10,
        CUSTOME_TYPE_COUNT = 11,
        TASK_COMPLETE = 12,
        CONTEST_COMPLETE = 13,
        CLERK_SEX_COUNT = 14,
        GET_CLERK = 15,
        GET_CUSTOMER = 16,
        GET_MENU = 17,
        GET_TABLE = 18,
        ORDER_COUNT = 19,
        ORDER_BUY_CUONT = 20,
        GAME = 21,
        WISH_COUNT = 22,
        WEALTH = 23,
        /// <summary>
        /// Value 24 is skipped, so GAME_LV is 25.
        /// </summary>
        GAME_LV = 25,
        PURCHASE_COUNT = 26,
        GOOD_FOOD_COUNT = 27,
        TIPS_COUNT = 28,
        PURCHASE_COUNT_OUT = 29,
        PURCHASE_SELF_COUNT = 30,
        WISH_COMPLETE_COUNT = 31,
        TRAVEL_TIMES = 32,
        MARKET_BUY_COUNT = 33,
        MARKET_BUY_TABLE_COUNT = 34,
        TARGET_CUSTOMER_SET_COUNT = 35,
        /// <summary>
        /// NEXT_DAY_TIME jumps to 40, leaving 36 to 39 without a member.
        /// </summary>
        NEXT_DAY_TIME = 40,
    }
}
