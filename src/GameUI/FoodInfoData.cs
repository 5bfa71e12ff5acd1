/*
 * Holds a food id paired with a DlgShowType value, with no behaviour.
 */
using DG.Tweening;
using GameBase;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class FoodInfoData
    {
        public int foodId;
        public DlgShowType showType;
    }
}
