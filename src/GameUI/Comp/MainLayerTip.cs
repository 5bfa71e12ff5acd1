/*
 * Builds and positions one stacked notification panel from a MainTipData list, and moves it with a
 * DOTween tween. InitTip shows one child slot under contentNode per entry, sums a pixel height
 * from those entries, and sizes the panel and background to 320 by that height. It returns the
 * height so the caller can stack panels. MoveUp starts a tween that is kept in moveT, and ReposTip
 * finishes that tween before setting a final Y.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameBase;
using GameBase.Type;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class MainLayerTip : MonoBehaviour
    {
        public GameObject contentNode;
        public GameObject imgBg;
        private Tweener moveT = null;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Deactivates every child under contentNode, so InitTip starts from a blank layout before
        /// it turns on only the slots that the new data needs.
        /// </summary>
        public void hideNode()
        {
            for (int i = 0, count = contentNode.transform.childCount; i < count; i++)
            {
                var node = contentNode.transform.GetChild(i).gameObject;
                node.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the panel and lays out all entries. Height starts at 15 of padding. Example: two
        /// item entries and one text entry that splits into 2 pieces give 15 + 35 + 35 + 54 = 139.
        /// </summary>
        public float InitTip(MainTipData tipData, bool openBg)
        {
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1, 1, 1);

            hideNode();
            imgBg.SetActive(openBg);
            int n = 1;
            int height = 15;
            foreach (var item in tipData.dataList)
            {
                // Types 1 and 4 both write into the single "txtTip" label. The height they add is
                // 27 per piece returned by Common.SplitStringByLen, which runs on the text after
                // Common.NoHtml and with a length of 12.
                if (item.type == 1 || item.type == 4)
                {
                    var node = contentNode.transform.Find("txtTip").gameObject;
                    node.gameObject.SetActive(true);
                    var txt = node.GetComponent<Text>();
                    int lv = 1;
                    var list = Common.SplitStringByLen(Common.NoHtml(item.s), 12);
                    lv = list.Count;
                    height += lv * 27;
                    txt.text = item.s;
                }
                else
                {
                    // Every other type takes the next numbered slot ("itemTip1", "itemTip2", …) in
                    // list order, so the prefab needs as many slots as there are such entries.
                    var node = contentNode.transform.Find("itemTip" + n).gameObject;
                    n += 1;
                    node.SetActive(true);
                    var txt = node.transform.Find("txtName").GetComponent<Text>();
                    var img = txt.transform.Find("imgIcon").GetComponent<Image>();
                    txt.text = item.s;
                    // Type 2 takes its icon from the data_item config. Any other non-text type
                    // takes a table sprite from data_map_res_lv.
                    if (item.type == 2)
                    {
                        var data_item = GameMgr.GameDataConfig.getConfigData("data_item", item.itemId);
                        img.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string) data_item["icon"]);
                    }
                    else
                    {
                        var data_item = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", item.itemId);
                        img.sprite = Common.GetTableSpr((string) data_item["table_name"]);
                    }

                    height += 35;
                }
            }

            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(320, height);
            imgBg.GetComponent<RectTransform>().sizeDelta = new Vector2(320, height);
            // -height / 2 is integer division, so a height of 139 places the panel at Y -69.
            transform.localPosition = new Vector3(0, -height / 2, 0);
            return height;
        }

        Dictionary<int, System.DateTime> dicTime = new Dictionary<int, System.DateTime>();

        /// <summary>
        /// Keeps the tweener so that ReposTip can cut it short. Calling MoveUp again replaces the
        /// reference without stopping the earlier tween.
        /// </summary>
        public void MoveUp(float height)
        {
            moveT = transform.DOLocalMoveY(height, 1).SetEase(Ease.OutExpo);
        }

        public void ReposTip(float y)
        {
            // Complete jumps the running tween to its end value first. If the position were set
            // before this, the completed tween would overwrite it with its own target Y.
            if (moveT != null)
            {
                moveT.Complete();
            }

            moveT = null;
            transform.localPosition = new Vector3(0, y, 0);
        }

        void UpdataTipTime(int index)
        {
            System.DateTime dt = System.DateTime.Now;
            if (dicTime.ContainsKey(index))
            {
                dicTime[index] = dt;
            }
            else
            {
                dicTime.Add(index, dt);
            }
        }
    }
}
