using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 伙伴心情类型
    /// </summary>
    public enum MoodType {
        NONE = 0,
        /// <summary>
        /// The numbers rise with mood: ANGRY 1, NORMAL 2, HAPPY 3. NONE is 0.
        /// </summary>
        ANGRY = 1,   //愤怒
        NORMAL = 2,      //正常
        HAPPY = 3,      //高兴
        GENERAL = NORMAL    // RoleCustomer's name for NORMAL
    };
}
