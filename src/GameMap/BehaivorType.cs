/*
 * Behaviour node kinds, fixed at 1 to 3.
 */
using UnityEngine;

namespace GameMap
{
    public enum BehaivorType
    {
        /// <summary>
        /// Zero, the default, matches no kind.
        /// </summary>
        COMPSITE = 1,
        ACTION = 2,
        CONDITION = 3,
    }
}
