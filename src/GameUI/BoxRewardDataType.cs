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
    public enum BoxRewardDataType
    {
        /// <summary>
        /// NONE 0 is the default; GOLD_MARKET_REWARD is 1.
        /// </summary>
        NONE=0,
        GOLD_MARKET_REWARD, //黄金摊贩奖励面板
        COMMON = NONE,      // view only: the button just closes the dialog

    }
}
