using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 菜品类型
    /// </summary>
    public enum MenuType 
    {
        NONE = 0,
        CAKE = 1,      //甜点
        MAIN = 2,      //主菜
        SOUP = 3,      //例汤
        DRINK = 4,      //饮品
        /// <summary>
        /// ALL is 9, kept apart from the dish kinds 1 to 4.
        /// </summary>
        ALL = 9,      //全部
    };
}
