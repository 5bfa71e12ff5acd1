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
    //消费类型点
    [Serializable]
    [ProtoContract()]
    public enum ConsumType {
        /// <summary>
        /// NONE 0 is the default. EAT is fixed at 1, and WATCH and STAY follow as 2 and 3.
        /// </summary>
        NONE = 0,
        EAT = 1,
        WATCH ,
        STAY
    }
}
