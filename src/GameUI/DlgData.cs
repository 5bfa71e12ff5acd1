/*
 * Dialog close modes and show modes, both numbered from 0 by position.
 */
using GameBase.Type;
using GameMgr;
using UnityEngine;

using GameMap;
using GameNetCenter;
using GameUI;
using CircularScrollView;

namespace GameUI
{
    /// <summary>
    /// BTN is 0, so it is the default close mode.
    /// </summary>
    public enum DlgCloseType
    {
        BTN,
        ALL,
        SIDE
    }

    /// <summary>
    /// UI is 0 and HANDBOOK is 5.
    /// </summary>
    public enum DlgShowType
    {
        UI,     //直接打开UI
        MAP,    //打开地图镜头+UI
        BAG,    //按包裹形式显示UI
        SHOP,   //按市场形式显示UI
        MAIN,   //按主页形式打开
        HANDBOOK    //按主页形式打开
    }
}
