using ProtoBuf;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 伙伴岗位类型
    /// </summary>
    [System.Serializable]
    [ProtoContract()]
    public enum ClerkPostType 
    {
        /// <summary>
        /// NONE 0 is the default, so an unset post reads as NONE.
        /// </summary>
        NONE        =0,             //无
        CHEF        =1,             //厨师
        WAITER      =2,             //招募官
        PURCHASE    =3,             //采购官
        TRAVEL      =4,             //旅行官
        MASTER      =5,
    };
}
