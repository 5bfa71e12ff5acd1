/*
 * Kinds of new-item tip, fixed at 1 to 3.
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
    public enum NewTipItemType
    {
        ITEM = 1,
        TABLE = 2,
        COLLECT = 3
    }
}
