/*
 * Holds a list of MainTipType values, created empty with each instance.
 */
using UnityEngine;
using GameBase.Type;
using System.Collections.Generic;
using Type = System.Type;


namespace GameUI{
public class MainTipData{
    public List<MainTipType> dataList = new List<MainTipType>();

}
}
