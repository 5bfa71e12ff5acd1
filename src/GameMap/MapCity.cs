/*
 * Turns a click in world coordinates into a building choice and opens that building's window if
 * its feature is open. OnClickMap tests buildList in order and passes the index of the first
 * building hit to ClickObj.
 */
namespace GameMap {
    using Control;
    using GameMgr;
    using GameUI;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class MapCity : MapTileBase
    {
        public List<GameObject> buildList;
        public override void Start()
        {
            base.Start();
        }

        public override void OnClickMap(float x, float y)
        {
            for (int i = 0; i < this.buildList.Count; i++)
            {
                GameObject item = this.buildList[i];
                SpriteRenderer component = item.GetComponent<SpriteRenderer>();
                // Each box is centered on the transform position and sized by the renderer's
                // bounds. For example, a building at x 2 with width 1 spans 1.5 to 2.5, and the
                // edges themselves do not count as a hit.
                if (x > item.transform.position.x - (component.bounds.size.x / 2f) && x < (item.transform.position.x + (component.bounds.size.x / 2f)) && ((y > (item.transform.position.y - (component.bounds.size.y / 2f))) && (y < (item.transform.position.y + (component.bounds.size.y / 2f)))))
                {
                    this.ClickObj(i);
                    break;
                }
            }
        }


        public override void ClickObj(int index)
        {
            // Index 1 opens the market if any one of CARP, SMITH or FARMER is open. Index 0 and
            // values above 3 do nothing.
            if (index == 1)
            {
                if (FuncCtrl.GetIntance().IsFuncOpen(FuncType.CARP, true) || FuncCtrl.GetIntance().IsFuncOpen(FuncType.SMITH, true) || FuncCtrl.GetIntance().IsFuncOpen(FuncType.FARMER, true))
                {
                    UIMgr.OpenUI("UIMarket", null);
                }
            }
            else if (index == 2)
            {
              if (FuncCtrl.GetIntance().IsFuncOpen(FuncType.HERO_MARKET, true))
                {
                    UIMgr.OpenUI("UIHeroMarket", null);
                }
            }
            else if (index == 3)
            {
                if (FuncCtrl.GetIntance().IsFuncOpen(FuncType.TRAVEL, true))
                {
                    UIMgr.OpenUI("UITravel", null);
                }
            }
           
        }
    }
}
