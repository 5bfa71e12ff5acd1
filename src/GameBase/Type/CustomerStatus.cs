/*
 * Customer states, marked for protobuf-net and numbered by position.
 */
using UnityEngine;

using ProtoBuf;

namespace GameBase.Type
{
    /// <summary>
    /// 顾客状态
    /// </summary>

    [System.Serializable]
    [ProtoContract()]
    public enum CustomerStatus 
    {
        /// <summary>
        /// ENTER is 1 and the members count up to OUT at 9; 0 matches no member.
        /// </summary>
        ENTER = 1,
        WAIT_SEAT,
        MV_SEAT,
        WAIT_ORDER,
        ORDER,
        WAIT_EAT,
        EAT,
        BUY,
        OUT,
    };
}
