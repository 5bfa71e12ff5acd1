using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 道具使用类型
    /// </summary>
    public enum ItemUseType {
        /// <summary>
        /// Values 1 to 3; no member is 0.
        /// </summary>
        CLERK=1,     //伙伴
        MENU = 2,    //菜品
        TABLE =3   //摊位
    };
}
