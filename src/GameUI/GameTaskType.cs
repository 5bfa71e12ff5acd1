using GameBase.Config;
using GameBase.Config.data;
using GameBase.EventManager;
using GameBase.Type;
using GameBase.View;
using GameBase.View.PopDlg;
using GameMap;
using GameMap.CBehavior;
using GameMgr;
using GameNetCenter;
using GameUI;
using GameUI.Model;
using LitJson;
using UnityEngine;

namespace GameUI {
    public enum GameTaskType {
        /// <summary>
        /// CHAT is 1 and the only member, so 0 names nothing.
        /// </summary>
        CHAT = 1,   //聊天
    }
}
