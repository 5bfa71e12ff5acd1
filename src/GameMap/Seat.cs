/*
 * Holds the seat states and a protobuf-serializable record of what occupies a seat.
 */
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

namespace GameMap
{
    /// <summary>
    /// 座位状态
    /// </summary>
    public enum SeatStatus {
        /// <summary>
        /// EMPTY is 0, so a default value reads as an empty seat.
        /// </summary>
        EMPTY = 0,
        PRE_SEAT = 1,
        SEAT = 2
    }

    /// <summary>
    /// 座位数据
    /// </summary>
    [Serializable]
    [ProtoContract()]
    public struct SeatData {
        /// <summary>
        /// The ProtoMember numbers 1 to 5 are the tags protobuf-net writes, so renumbering a field
        /// makes saved data load into a different field.
        /// </summary>
        [ProtoMember(1)] public int customerIndex;     // 就坐的顾客ID
        [ProtoMember(2)] public int customerId;     // 就坐的顾客ID
        /// <summary>
        /// The state is kept as a plain int.
        /// </summary>
        [ProtoMember(3)] public int sta;            // 座位状态
        [ProtoMember(4)] public string foodRes;     // 美食图片
        /// <summary>
        /// A double, unlike the other numeric fields, which are ints.
        /// </summary>
        [ProtoMember(5)] public double foodEndTime;   // 美食时间
    };
}
