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
    //顾客点评类型
    public enum EvalType
    {
        /// <summary>
        /// WAIT_SEAT is fixed at 1 and the rest count up to CLICK_TIP at 7; no member is 0.
        /// </summary>
        WAIT_SEAT = 1,     //等座
        ORDER,             //点餐
        WAIT_FOOD,         //等餐
        CLERK_MOOD,        //伙伴情绪
        GOOD_FOOD,         //美味
        TIPS,              //小费
        CLICK_TIP          //触发小费
    }
}
