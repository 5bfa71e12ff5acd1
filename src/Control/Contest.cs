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


namespace Control {
    //比试
    public enum MatchType {
        /// <summary>
        /// Implicit values: PICK 0, DUEL 1, TALENT 2.
        /// </summary>
        PICK,               //抽卡
        DUEL,               //决喉
        TALENT              //才艺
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
