/*
 * Work states of a partner, numbered 0 to 4 by position.
 */
using UnityEngine;

using ProtoBuf;

namespace GameBase.Type
{
    [System.Serializable]
    [ProtoContract()]
    public enum ClerkWorkStatus {
        /// <summary>
        /// ON_WORK is 0, so a zero-initialized field reads as ON_WORK.
        /// </summary>
        ON_WORK = 0,
        OFF_WORK,
        FREE,
        FIRE,
        TRAVEL
    }
}
