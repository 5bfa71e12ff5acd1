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
    //比试
    public enum MatchType {
        /// <summary>
        /// Implicit values: PICK 0, DUEL 1, TALENT 2.
        /// </summary>
        PICK,               //抽卡
        DUEL,               //决喉
        TALENT,             //才艺
        DINNER = PICK       // ContestCtrl's name for PICK (its high score is pickScore)
    }

    /// <summary>
    /// States run 0 to 5 in declaration order, and NONE is the default. Inserting a state renumbers
    /// every state after it.
    /// </summary>
    public enum ContestState {
        NONE,       //无
        PRE,        //预热
        BEGAN,      //开始
        HIDE,       //隐藏投票
        VOTE_END,   //结束投票
        END         //完结
    }
}
