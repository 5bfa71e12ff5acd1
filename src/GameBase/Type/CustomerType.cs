using UnityEngine;
using ProtoBuf;


namespace GameBase.Type
{
    /// <summary>
    /// MAN 1 through FAMILY 8, in the same order as the LIKE_ attributes.
    /// </summary>
    public enum CustomerType {
        MAN = 1,        //男士
        WOMEN = 2,      //女士
        CHILD,          //孩童
        OLD,            //老者
        SCHOLAR,        //学士
        SOLDIER,        //士兵
        ARMY,           //军旅
        FAMILY          //家族
    }
}
