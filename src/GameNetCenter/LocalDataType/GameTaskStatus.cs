/*
 * Task progress states, fixed at 0 to 2 and marked for protobuf-net.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace GameNetCenter.LocalDataType
{
    [Serializable]
    [ProtoContract()]
    public enum GameTaskStatus {
        NONE = 0,
        PRO = 1,
        COMPLETE = 2,
    }
}
