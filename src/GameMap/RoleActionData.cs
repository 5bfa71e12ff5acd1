/*
 * Defines three enums for role movement and actions: facing direction, the kind of queued action,
 * and the specific act performed. The last two are marked for protobuf-net, so they are stored by
 * number.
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
    /// 伙伴方向
    /// </summary>
    public enum RoleDirect
    {
        /// <summary>
        /// Starts at 0, so the default is BOTTOM_LEFT, and BOTTOM_RIGHT is 3.
        /// </summary>
        BOTTOM_LEFT =0,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_RIGHT
    }

    /// <summary>
    /// 伙伴缓步播放动作类型类型
    /// </summary>
    [Serializable]
    [ProtoContract()]
    public enum RoleActionType
    {
        /// <summary>
        /// ACTION is 1, so EVNET is 4 and 0 names no action type.
        /// </summary>
        ACTION = 1,         //播放动作
        MOVE,               //移动
        SWITCH,             //位置交换
        EVNET               //AI交互
    }

    [Serializable]
    [ProtoContract()]
    public enum RoleActionActType
    {
        /// <summary>
        /// ORDER is 1, counting up to OFFSEAT at 8.
        /// </summary>
        ORDER = 1,         //点餐
        EAT,               //吃饭
        PAY,                //支付
        SEND_MENU,          //派送菜品
        COOKING,             //做餐
        PRE_COOK,           //料理台，菜品静态摆放
        DESTORY,             //摧毁
        OFFSEAT             //离开
    };
}
