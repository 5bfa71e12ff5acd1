/*
 * Game task kinds, which hold a single member.
 */
using GameBase.Type;
using GameMap;
using GameMap.CBehavior;
using GameMgr;
using GameNetCenter;
using GameUI;
using LitJson;
using UnityEngine;

namespace GameUI {
    public enum GameTaskType {
        CHAT = 1,   //聊天
    }
}
