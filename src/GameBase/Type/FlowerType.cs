/*
 * Five flower grades with explicit values 1 to 5.
 */
using UnityEngine;

namespace GameBase.Type
{
    public enum FlowerType
    {
        /// <summary>
        /// Zero is not a member, so a default value names no grade.
        /// </summary>
        BAD = 1,
        LOSE = 2,
        NORMAL = 3,
        GOOD = 4,
        BEST = 5,
    }
}
