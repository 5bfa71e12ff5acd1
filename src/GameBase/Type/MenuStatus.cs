/*
 * States of a menu order, marked for protobuf-net.
 */
using UnityEngine;
using ProtoBuf;

namespace GameBase.Type
{
    [System.Serializable]
    [ProtoContract()]
    public enum MenuStatus {
        /// <summary>
        /// ORDER_DONE is 1, and each following member is one more, by position.
        /// </summary>
        ORDER_DONE =1 ,   //点餐完成
        WAIT_COOKING , //等待做餐
        COOKING ,      //制作中
        WAIT_SEND ,    //已完成
        SEND ,         //派送顾客
        EAT ,          //吃餐
        PAY ,          //支付
        REAY_PAY,
        /// <summary>
        /// COMPLETE is therefore 9; inserting a member shifts it and every value after ORDER_DONE
        /// that follows the insertion.
        /// </summary>
        COMPLETE
    };
}
