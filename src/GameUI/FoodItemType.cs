/*
 * Food item outcomes, fixed at 1 to 3.
 */
using GameBase.Type;
using GameMgr;
using UnityEngine;

using GameMap;
using GameNetCenter;
using GameUI;
using CircularScrollView;

namespace GameUI
{
    public enum FoodItemType
    {
        GOOD =1,
        BAD =2 ,
        DROP =3,
    }
}
