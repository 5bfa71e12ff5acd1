using UnityEngine;

namespace GameBase.Type
{
    public enum MenuFeaturesAttrType {
        /// <summary>
        /// NONE 0 is the default; the feature attributes are 1 to 6.
        /// </summary>
        NONE = 0,
        PRICE = 1,              //售价
        MAX_COUNT = 2,          //上限
        CUSTOMER_LIKE = 3,      //顾客喜好
        OTHER_TIP = 4,          //顾客其他说法
        SPEED = 5,              //做餐速度
        EVAL_VALUE = 6,         //菜品口碑值
        NULL = NONE,            // MenuCtrl's name for no attribute
    }
}
