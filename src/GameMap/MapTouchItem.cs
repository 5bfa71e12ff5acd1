/*
 * Marks one map cell as interactive. InitNode stores the id, which also serves as the
 * MapObjectType, together with the cell. OnClick reports whether a click hit that cell and, if so,
 * shows this object's UI node, fetched lazily from UIMapLayer. Purchase-type objects also follow
 * CLERK_PURCHASE_CHANGE to show or hide a purchase button. Clear, which also runs on destroy,
 * unsubscribes and destroys the node.
 */
using UnityEngine;
using Control;

namespace GameMap
{
    public class MapTouchItem : MonoBehaviour
    {
        /// <summary>
        /// Node pos
        /// </summary>
        private Vector2Int nodePos=Vector2Int.zero;
        private MapObjectType objType { get; set; }
        private int eventId;


        private UINodeTouchItem uiNode;

        void Start()
        {
           
        }


        void OnDestroy()
        {
            Clear();
        }

        public void Clear()
        {
            // The unsubscribe checks objType, so it must run before objType is reset to EMPTY
            // below.
            ClearPurchase();
            if (uiNode != null)
            {
                uiNode.Clear();
                Destroy(uiNode.gameObject);
            }
            
            uiNode = null;
            objType = MapObjectType.EMPTY;
            eventId = 0;

        }

        /// <summary>
        /// The node is fetched only once and bound to this transform.
        /// </summary>
        private void InitUINode()
        {
            if (uiNode == null)
            {
                // 从UIMap获取节点
                uiNode = UIMapLayer.GetIntance().GetEventNode();
                uiNode.SetTarget(this.transform);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="id"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void InitNode(int id, int x, int y)
        {
            eventId = id;
            // The same integer serves as both the event id and the object type.
            objType = (MapObjectType)id;
            nodePos.x = x;
            nodePos.y = y;

            InitPurchase();
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool OnClick(int x, int y)
        {
            // Matches only the exact stored cell and returns whether it matched.
            bool b = (x == nodePos.x && y == nodePos.y);
            if (b)
            {
                TypeCheck();
            }

            return b;
        }

        private void TypeCheck()
        {
            InitUINode();

            uiNode.ShowNode(eventId, objType);
        }

        private void InitPurchase()
        {
            // 2021-08-10 第一次进来时需要注意购买部位的显示状态
            if (objType == MapObjectType.PURCHASE)
            {
                // 监听
                EventCenter.On<bool>(EventType.CLERK_PURCHASE_CHANGE, ShowPurchaseBtn);

                // 先获取购买的状态
                bool b = MapOptManager.GetIntance().IsClerkInPurchase();
                // Applies the current state right away instead of waiting for the first event.
                ShowPurchaseBtn(b);
            }
        }

        private void ShowPurchaseBtn(bool b)
        {
            // 购买的货物数量为0不显示
            if (ClerkCtrl.GetIntance().GetpurchaseCount() <= 0 || !b)
            {
                HidePurchaseBtn();
                return;
            }
            InitUINode();
            uiNode.ShowPurchase();
        }

        private void HidePurchaseBtn()
        {
            if (uiNode)
            {
                uiNode.HideNode();
            }
        }
        private void ClearPurchase()
        {
            if (objType == MapObjectType.PURCHASE)
            {
                EventCenter.Off<bool>(EventType.CLERK_PURCHASE_CHANGE, ShowPurchaseBtn);
            }
        }
    }
}
