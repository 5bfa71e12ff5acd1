/*
 * Commands a partner gives a customer, marked for protobuf-net.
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
    //伙伴到顾客的指令
    [Serializable]
    [ProtoContract()]
    public enum FriendOrderType {
        /// <summary>
        /// NONE is 0, the default; the rest count up by position to PAY at 6, so inserting one
        /// shifts the later values.
        /// </summary>
        NONE = 0,
        FLOW,            // 伙伴跟随 
        ONSEAT,          // 顾客坐定考虑点餐，
        OFFSEAT,         // 离开桌子
        EAT,             // 吃饭
        OUT,             // 离开
        PAY              // 支付
    }
}
