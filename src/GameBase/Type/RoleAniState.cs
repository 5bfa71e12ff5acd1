using System;
using UnityEngine;
using ProtoBuf;


namespace GameBase.Type
{
    [Serializable]
    [ProtoContract()]
    public enum RoleAniState {
        /// <summary>
        /// NONE 0 is the default; the named states are fixed at 1 to 10.
        /// </summary>
        NONE =0 ,
        IDLE=1,         // 空闲
        WALK=2 ,        // 走动
        SEAT=3 ,        // 找座位
        EAT=4 ,         // 吃饭
        ORDER=5 ,       // 点餐
        BUY=6 ,         // 结账买单
        SEND=7 ,        //送餐
        COOK=8 ,      //做餐
        ONFOOD=9,      //上餐
        EMOJ =10,
    }
}
