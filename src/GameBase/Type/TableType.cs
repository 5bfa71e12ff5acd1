/*
 * Stall kinds, fixed at values 1 to 4.
 */
using UnityEngine;
namespace GameBase.Type
{
    public enum TableType 
    {
        /// <summary>
        /// Zero is not a member.
        /// </summary>
        TABLE=1,
        BOX =2,
        ROOM = 3,
        SPECIAL = 4     //特殊摊位，按摊位计数
    }
}
