/*
 * Travel phases, fixed at 0 to 5 and marked for protobuf-net.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Control {
    [Serializable]
    [ProtoContract()]
    public enum TravelStatus {
        /// <summary>
        /// NONE is 0, the default value of the type.
        /// </summary>
        NONE = 0,
        PRE_GO = 1,
        GOING = 2,
        DO = 3,
        RETURN = 4,
        END = 5,
    }
}
