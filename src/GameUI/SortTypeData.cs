/*
 * Pairs an integer sort type with a display name; the constructor stores both values unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameNetCenter;
using Control;
using GameMgr;
using GameMap;
using GameUI.Comp;

namespace GameUI
{
	public class SortTypeData
	{
		public int type;
		public string name;

		public SortTypeData(int type, string name)
		{
			this.type = type;
			this.name = name;
		}
	}
}
