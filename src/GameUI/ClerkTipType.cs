/*
 * Partner tip kinds, numbered 0 to 3 by position.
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
    public enum ClerkTipType
    {
        POST =0,
        UPGRADE,
        SALAYR,
        FIRE
    }
}
