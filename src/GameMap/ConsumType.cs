/*
 * Kinds of consumption point, marked for protobuf-net.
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
    //消费类型点
    [Serializable]
    [ProtoContract()]
    public enum ConsumType {
        /// <summary>
        /// NONE is 0, the default; EAT is 1, WATCH is 2 and STAY is 3.
        /// </summary>
        NONE = 0,
        EAT = 1,
        WATCH ,
        STAY
    }
}
