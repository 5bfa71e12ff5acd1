/*
 * Reward sources shown in the UI, fixed at 0 to 2.
 */
using GameBase.Type;
using GameMap;
using GameMgr;
using GameUI;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// It shares its name with GameBase.Type.RewardType. Inside namespace GameUI the bare name
    /// binds to this enum before the imported one.
    /// </summary>
    public enum RewardType
    {
        TRAVEL=0,       // 旅行
        RESEARCH=1,     //研究
        WAR = 2 //征服战争
    };
}
