/*
 * Shows one of two item grids in a circular scroll view with m_Row set to 3: the player's travel
 * bag, or the commerce goods list. The TravelType passed as initData picks which list is shown and
 * the title. Start fetches both lists from TravelCtrl. The scroll view then calls RefreshBag to
 * fill each cell and ClickBag on a tap, and both treat its index as one-based.
 */
using System.Collections.Generic;
using Control;
using GameBase;
using GameMgr;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UITravelBag : DlgBase
    {
        public CircularScrollView.UICircularScrollView listBagView;
        public Button btnClose;
        private List<TravelBagData> bagList;

        private List<int> commerceList;
        
        /// <summary>
        /// Picks the backing list and cell logic; a value other than the two handled types shows no
        /// list.
        /// </summary>
        private TravelType travelType;

        protected override void Awake()
        {
            listBagView.m_Row = 3;
            listBagView.Init(RefreshBag,ClickBag);
            btnClose.onClick.AddListener(OnBtnClose);
        }

        protected override void Start()
        {
            // Dragging stays off while the dialog opens and is turned back on in StartEnd.
            listBagView.dragEnable(false);
            base.Start();
            // initData must hold a TravelType for this cast.
            travelType = (TravelType) initData;
            RefreshBagList();
            UIBgdlg title = FindComp<UIBgdlg>("UIBg");
            if (travelType == TravelType.TRAVEL_SELF)
            {
                title.SetTitle("背包");
            }
            else
            {
                title.SetTitle("行囊");
            }
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listBagView.dragEnable(true);
        }

        void RefreshBagList()
        {
            // Both lists are fetched every time, though only one is displayed.
            bagList = ControlBase<TravelCtrl>.GetIntance().GetTravelBag();
            commerceList = ControlBase<TravelCtrl>.GetIntance().GetCommerceBagList();
            if (travelType == TravelType.TRAVEL_SELF)
            {
                listBagView.ShowList(bagList.Count);
            }
            else if (travelType == TravelType.TRAVEL_COMMERCE)
            {
                listBagView.ShowList(commerceList.Count);
            }
        }

        private void RefreshBag(GameObject cell, int index)
        {
            Image imgIcon = FindComp<Image>(cell, "imgIcon");
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtName = FindComp<Text>(cell, "txtName");
            Image imgBg = FindComp<Image>(cell, "imgBg");
            if (travelType == TravelType.TRAVEL_SELF)
            {
                // The scroll view's index is one-based, so index - 1 selects the list entry.
                int id = bagList[index - 1].id;
                int type = bagList[index - 1].type;
                int count = bagList[index - 1].count;
                ControlBase<BagCtrl>.GetIntance().RefreshRewardList(txtName,txtCount,imgIcon,id,type,count);
            }
            else if (travelType == TravelType.TRAVEL_COMMERCE)
            {
                // Commerce cells take the count from TravelCtrl's store data and the icon and name
                // from data_travel_commerce_list, both keyed by shop id.
                int shopId = commerceList[index - 1];
                StoreData data = ControlBase<TravelCtrl>.GetIntance().GetStoreGood(shopId);
                var config = GameDataConfig.getConfigData("data_travel_commerce_list", shopId);
                imgIcon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string) config["icon"]);
                txtCount.text = data.count.ToString();
                txtName.text = (string) config["name"];
                // Commerce icons are drawn at unit scale.
                imgIcon.transform.localScale = Vector3.one;
            }
        }

        private void ClickBag(GameObject cell, int index)
        {
            if (travelType == TravelType.TRAVEL_SELF)
            {
                int id = bagList[index - 1].id;
                int type = bagList[index - 1].type;
                int count = bagList[index - 1].count;
                ControlBase<BagCtrl>.GetIntance().OnClickReward(id, type, count);
            }
            else if (travelType == TravelType.TRAVEL_COMMERCE)
            {
                int shopId = commerceList[index - 1];
                // Commerce taps open a goods tip for the shop id instead of the reward click used
                // for the bag.
                TipGoodData data = new TipGoodData();
                data.shopId = shopId;
                data.type = 1;
                data.clickType = 1;
                UIMgr.PopupUI("UITipGoods", data);
            }

        }
    }
}
