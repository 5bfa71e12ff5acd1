using UnityEngine;
using ProtoBuf;
namespace GameBase.Type
{
    // 属性
    public enum AttrDicType
    {
        // 基础属性0-19
        LV = 1,         //等级
        /// <summary>
        /// Counting on from LV = 1 makes POWER 2 and POWER_MAX 19, so the basic block spans 1 to
        /// 19. Adding a member here shifts every LIKE_ value.
        /// </summary>
        POWER      ,    //体力
        COST       ,    //费用
        MAINT_COST ,    //维护费用
        PRICE      ,    //售价
        EXP        ,    //经验
        INTEL      ,    //智慧
        SPEED      ,    //速度
        ELO        ,    //口才
        COOK       ,    //烹饪
        GLAM       ,    //魅力
        FORCE      ,    //武力
        COLOR      ,    //色
        FRAG       ,    //香
        TASTE      ,    //味
        FOOD_GLAM  ,    //菜品魅力
        EXP_ADD    ,    //经验浮动
        POWER_ADD  ,    //体力浮动
        POWER_MAX  ,    //体力上限

        /// <summary>
        /// LIKE_ members run 20 to 27 in CustomerType order. Each equals 19 plus that type, e.g.
        /// LIKE_CHILD 22 = 19 + CHILD 3.
        /// </summary>
        LIKE_MAN      ,    //顾客喜好 男士
        LIKE_FMAN     ,    //顾客喜好 女士
        LIKE_CHILD    ,    //顾客喜好 孩童
        LIKE_OLD      ,    //顾客喜好 老者
        LIKE_SCHOLAR  ,    //顾客喜好 学士
        LIKE_SOLDIER  ,    //顾客喜好 士兵
        LIKE_ARMY     ,    //顾客喜好 军旅
        LIKE_FAMILY   ,    //顾客喜好 家族
        SEAT_PRICE    ,    //顾客喜好 上座率系数
        POPULAR       ,    //增加人气值
        /// <summary>
        /// SEAT_PRICE is 28 and POPULAR is 29; MOOD and SPEED_ADD are fixed at 50 and 51.
        /// </summary>
        MOOD = 50      ,
        SPEED_ADD = 51
    };

    // Buff作用类型
    [System.Serializable]
    [ProtoContract()]
    public enum BuffEffectType
    {
        LOAD=1,
        WORK,
        TIME,
        LOOP,
        MEET,
        INIT = LOAD     // RoleBuff's name for LOAD
    };

    // Buff目标类型
    [System.Serializable]
    [ProtoContract()]
    public enum BuffTargetType
    {
        NONE=0,         //无
        ALL,            //所有人，场景内
        SELF,           //buff目标，自身
        NEAR,           //临近地格
        LAYER,          //图层 
        POST_TYPE,      //某类岗位
        STATE_TYPE,     //某种状态（工作/更衣室）
        CLERK_ID,       //伙伴ID
        CUSTOMER_ID,    //顾客ID
        TABLE_ID,       //摊位ID
        MENU_ID,        //菜品ID
        MENU_TYPE,      //菜品分类  
        TABLE_TYPE,     //摊位分类 
        CLERK_SEX_TYPE, // 伙伴性别
        CUSTOMER_LAYER_TYPE    // 客户所在层
    };

    [System.Serializable]
    [ProtoContract()]
    public enum BuffType
    {
        CLERK_ATTR=1,           //伙伴属性
        CUSTOMER_ATTR,          //顾客属性
        TABLE_ATTR,             //摊位属性属性
        MENU_ATTR,              //菜品属性属性
        ALL_COST_DOWN,          //全部费用
        ALL_INCOME_UP,          //全部营收
        MARKET_ROLE_RATE,       //市场伙伴几率
        POPULAR,                //人气值
        CUSTOMER_ENTER,         //顾客人数和顾客类型
        SPC_ANI,                //特殊动画表现
        CUSTOMER_SATISFED,      //顾客满足程度
        CLERK_MOOD,             //伙伴心情程度
        CLERK_EFFECT,
        CUSTOMER_TIPS,         //顾客小费概率
        CUSTOMER_EVAL          //差评率
    };
}
