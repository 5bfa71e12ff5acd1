using System;
using UnityEngine;
using ProtoBuf;
using GameBase.Config;
using GameBase.Config.data;
using GameBase.Type;
using GameMgr;
using GameMgr.dataMgr;
using GameNetCenter.LocalDataType;
using GameUI;
using CircularScrollView;
using GameBase.EventManager;
using GameMap;
using GameMap.CSprite;
using GameBase.View;
using GameBase.Sound;
using GameNetCenter;
using GameUI.PopDlg;
using GameUI.View.ViewGame;
using DG.Tweening;
using GameUI.Model;

namespace GameMap
{
    //伙伴到顾客的指令
    [Serializable]
    [ProtoContract()]
    public enum FriendOrderType {
        /// <summary>
        /// NONE 0 is the default. FLOW through PAY take 1 to 6 by position, so add new orders at
        /// the end.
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
