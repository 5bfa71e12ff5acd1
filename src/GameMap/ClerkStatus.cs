/*
 * Working states of a partner, marked for protobuf-net and numbered mostly by position.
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
    //伙伴状态
    [Serializable]
    [ProtoContract()]
    public enum ClerkStatus {
        /// <summary>
        /// EMPTY is 0, so a zero-initialized field reads as EMPTY.
        /// </summary>
        EMPTY = 0,
        /// <summary>
        /// From PRE_ACEPT at 1 the values count up by position, ending with BACK_BUY at 11.
        /// </summary>
        PRE_ACEPT = 1,
        ACEPT,
        ACEPT_DONE,
        SEND_MENU,
        PRE_FOOD,
        COOKING,
        PAY,
        DO_AI,
        TO_BUY,
        GOTO_BUY,
        BACK_BUY
    }
}
