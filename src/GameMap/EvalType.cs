/*
 * Kinds of customer review, numbered from 1 by position.
 */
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
    //顾客点评类型
    public enum EvalType
    {
        /// <summary>
        /// WAIT_SEAT is 1, so CLICK_TIP is 7 and 0 names no review.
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
