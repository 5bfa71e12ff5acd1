/*
 * Declares the fields of an order dialog with an order node and a menu scroll view. As shown,
 * Awake and the list methods do nothing and both create methods return null, so no cells are
 * built.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using GameMgr;
using Control;
using GameNetCenter;
using CircularScrollView;

namespace GameUI
{
    public class UIOrder : DlgBase
    {
        public GameObject nodeOrder;
        public UICircularScrollView listMenu;
        public GameObject viewContent;
        protected override void Awake()
        {
        }

        void RefreshMenuCell(GameObject cell, int index)
        {
            

        }

        void InitOrderList()
        {

             
        }
        /// <summary>
        /// Callers receive null from both create methods.
        /// </summary>
        GameObject CreateOrder()
        {

            return null;
        }
        GameObject CreateLable()
        {
            return null;
        }
    }
}
