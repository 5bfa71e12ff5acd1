/*
 * Builds one map structure as a stack of sprites, each cloned from a hidden template cell and
 * parented to this object, plus an optional cooking animation. AddItem layers sprites in call
 * order, UpdateColor tints them together, OpenDoor and CloseDoor swap the first layer's sprite,
 * and Clear tears everything down. The sprites and the animation prefab come from the
 * "mapscene.unity3d" bundle through the texture manager.
 */
using UnityEngine;
using System.Collections.Generic;
using GameBase.Type;

namespace GameMap
{
    public class MapBuildItem : MonoBehaviour 
    {
        public GameObject baseCell;
        public UnityEngine.Rendering.SortingGroup sortGroup;
        private List<SpriteRenderer> itemList;
        private GameObject cookAni;


        public void Awake()
        {
            // The template stays hidden, and only its clones from AddItem are shown.
            baseCell.SetActive(false);
            itemList = new List<SpriteRenderer>();
        }

        public void Clear()
        {
            for (int i = 0; i < itemList.Count; i++)
            { 
                // Each stored renderer and the animation object go to Destroy. The list is then
                // emptied, so new items start again at sorting order 0.
                Destroy(itemList[i]);
            }
            Destroy(cookAni);
            itemList.Clear();
            cookAni = null;
        }


        public void UpdateColor(Color color)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].color = color;
            }
            if (cookAni != null)
            {
                // Only the animation's root renderer is tinted, so the child set up in AddCookAni
                // keeps its own color.
                cookAni.GetComponent<SpriteRenderer>().color = color;
            }
        }

        //组建地物
        public void AddItem(MapItemData item)
        {

            GameObject objTemp = GameObject.Instantiate(baseCell);
            objTemp.transform.SetParent(transform);
            objTemp.SetActive(true);
            Sprite sprite = GameMgr.TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", item.name);
            SpriteRenderer spr_r = objTemp.GetComponent<SpriteRenderer>();
            spr_r.sprite = sprite;
            // Local position, rotation and scale are reset after parenting, so every layer lines
            // up on this object's origin.
            objTemp.transform.localPosition = Vector3.zero;
            objTemp.transform.localEulerAngles = Vector3.zero;
            objTemp.transform.localScale = Vector3.one;
            // The list count before adding becomes the sorting order. The first item draws at 0
            // and the second at 1, so later items appear above earlier ones. The same count makes
            // each name unique, such as the item name followed by "_1".
            spr_r.sortingOrder = itemList.Count;

            objTemp.name = item.name+"_"+itemList.Count;
            spr_r.flipX = item.bFlip;

            itemList.Add(spr_r);
        }


        public GameObject GetCookAni()
        {
            return cookAni;
        }

        public void AddCookAni(string aniName)
        {
            GameObject objTemp = GameObject.Instantiate(GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", aniName));
            objTemp.transform.SetParent(transform);
            // The animation sits at a fixed local offset of (0.15, 0.18, 0). Sorting orders 3 and
            // 4 place it above items with orders 0 to 2. The prefab needs a first child that has a
            // SpriteRenderer.
            objTemp.transform.localPosition = new Vector3(0.15f, 0.18f, 0);
            objTemp.transform.localEulerAngles = Vector3.zero;
            objTemp.transform.localScale = Vector3.one;
            objTemp.name = "ani";
            objTemp.GetComponent<SpriteRenderer>().sortingOrder = 3;
            objTemp.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sortingOrder = 4;
            // Only the newest animation is kept here, and it is the one Clear and UpdateColor act
            // on.
            cookAni = objTemp;
        }

        public void AddCookAni2(string aniName)
        {
            // Works like AddCookAni but sets only the root's sorting order, so a prefab without a
            // child also works.
            GameObject objTemp = GameObject.Instantiate(GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", aniName));
            objTemp.transform.SetParent(transform);
            objTemp.transform.localPosition = new Vector3(0.15f, 0.18f, 0);
            objTemp.transform.localEulerAngles = Vector3.zero;
            objTemp.transform.localScale = Vector3.one;
            objTemp.name = "ani";
            cookAni = objTemp;
            cookAni.GetComponent<SpriteRenderer>().sortingOrder = 3;
        }

        /// <summary>
        /// 开门
        /// </summary>
        public void OpenDoor()
        {
            // The door is the first item added, so at least one AddItem call must come before
            // this.
            itemList[0].sprite = GameMgr.TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "mapnew-room-build-men2");
        }

        public void CloseDoor()
        {
            itemList[0].sprite = GameMgr.TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "mapnew-room-build-men1");
        }
    }
}
