/*
 * Lists the stages of a stress task. It is marked for protobuf-net, so it is stored as its
 * underlying number.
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
    [ProtoContract()]//压力
    public enum StressState {
        /// <summary>
        /// NONE is 0, the default, and the rest count up by position, so START is 1 and END is 5.
        /// Inserting a member shifts every value after it.
        /// </summary>
        NONE = 0,       //无
        START,          //任务开始
        ENTER,          //客户到店
        FAIL,           //任务失败
        COMPLETE,       //任务完成
        END             //任务终止
    }
}
