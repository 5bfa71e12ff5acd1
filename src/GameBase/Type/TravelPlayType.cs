/*
 * Kinds of travel stops, fixed at 1 to 4.
 */
using UnityEngine;

namespace GameBase.Type
{
    public enum TravelPlayType 
    {
        SHOP = 1,   //商店
        RANDOM_TASK=2, 
        TASK=3  ,   //剧情
        EMPTY=4
    }
}
