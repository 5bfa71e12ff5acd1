using GameBase.Config;
using GameBase.EventManager;
using GameBase.Type;
using GameBase.View.PopDlg;
using GameMgr;
using UnityEngine;

using GameMap;
using GameNetCenter;
using GameUI;
using CircularScrollView;
using GameBase.Config.data;
using GameUI.Model;

namespace GameUI
{
    public enum ClerkTipType
    {
        /// <summary>
        /// POST is 0 and the default; FIRE is 3.
        /// </summary>
        POST =0,
        UPGRADE,
        SALAYR,
        FIRE
    }
}
