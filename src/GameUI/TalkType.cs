/*
 * Dialogue kinds, numbered from 0 by position.
 */
using GameBase.Type;
using GameMap;
using GameMap.CBehavior;
using GameMgr;
using GameNetCenter;
using GameUI;
using LitJson;
using UnityEngine;

namespace GameUI
{
    public enum TalkType
    {
        /// <summary>
        /// NORMAL is 0, so END_DLG is 7.
        /// </summary>
        NORMAL=0,
        WISH ,      //愿望
        WISH_END,   //愿望结束
        CONTEST,    //比试
        LETTER,     //来信
        STRESS,     //压力
        WEALTH_FIGHT,       //财富守擂对
        END_DLG     //退出
    }
}
