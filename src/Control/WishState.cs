/*
 * States of a wish, numbered 0 to 2 and marked for protobuf-net.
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

namespace Control {
    [Serializable]
    [ProtoContract()]//愿望完成状态
    public enum WishState {
        /// <summary>
        /// NONE is 0, so an unset field reads as NONE; START is 1 and COMPLETE is 2, counted by
        /// position.
        /// </summary>
        NONE = 0,       //无
        START,          //市场开始
        COMPLETE        //市场完成
    }
}
