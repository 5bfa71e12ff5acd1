/*
 * Drives the travel trade screen, which has two circular lists: the goods the market offers and
 * the goods held in the store. Both lists hold shop ids from TravelCtrl. Each cell takes its name,
 * icon and state frame from the data_travel_commerce_list config and its price from the
 * controller. Tapping a market cell, or a cargo cell the market also lists, opens the UITipGoods
 * popup with a TipGoodData. Store and money events refresh the cargo list, the capacity counter
 * and the coin text. The market list is read only in Start and StartEnd, and cargo cells read it
 * to decide which goods are locked.
 */
using CircularScrollView;
using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using GameBase;
using GameMgr;
using GameNetCenter.LocalDataType;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI
{
    public class UITravelCommerce : DlgBase
    {
        public UICircularScrollView listMarketView;
        public UICircularScrollView listBagView;

        /// <summary>
        /// Shop ids in display order. The scroll views call back with a 1-based index, so cell 1
        /// reads element 0.
        /// </summary>
        List<int> marketList;
        List<int> bagList;
        /// <summary>
        /// Wires each list's draw and tap callbacks and subscribes to the two travel events.
        /// OnDestroy removes the same two handlers.
        /// </summary>
        protected override void Awake()
        {
            listMarketView.Init(RefreshMarketView, OnBtnMarket);
            listBagView.Init(RefreshBagView, OnBtnBag);
            EventCenter.On(EventType.TRAVEL_STORE_UPDATE, UpdateBagInfo);
            EventCenter.On(EventType.TRAVEL_MONRY_UPDATE, UpdateMoney);
        }

        protected override void Start()
        {
            // Market-list dragging stays off while the dialog opens; StartEnd turns it back on, and
            // the cargo list's. Both lists are shown again there, so the data is refreshed twice on
            // open.
            listMarketView.dragEnable(false);
            base.Start();
            // Market ids load before cargo because RefreshBagView checks each cargo id against
            // marketList.
            UpdateMarketInfo();
            UpdateBagInfo();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listBagView.dragEnable(true);
            listMarketView.dragEnable(true);
            UpdateMarketInfo();
            UpdateBagInfo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.TRAVEL_STORE_UPDATE, UpdateBagInfo);
            EventCenter.Off(EventType.TRAVEL_MONRY_UPDATE, UpdateMoney);
        }

        void UpdateMarketInfo()
        {
            marketList = TravelCtrl.GetIntance().GetCommerceMarketList();
            listMarketView.ShowList(marketList.Count);
        }

        void RefreshMarketView(GameObject cell, int index)
        {
            Image icon = FindComp<Image>(cell, "icon");
            var iconBg = FindComp<Image>(cell, "iconBg");
            var imgSpec = FindComp<Image>(cell, "imgSpec");
            Text txtName = FindComp<Text>(cell, "txtName");
            var txtPrice = FindComp<Text>(cell, "txtPrice");
            var imgUp = FindComp<Image>(cell, "imgUp");
            var shopId = marketList[index - 1];
            var commerceShop = TravelCtrl.GetIntance().GetCommerceGood(shopId);
            var dda = GetConfigData("data_travel_commerce_list", shopId);
            txtName.text = (string)dda["name"];
            icon.sprite = GetUISpr("ItemIcon-" + (string)dda["icon"]);
            txtPrice.text = commerceShop.price.ToString();

            int itemStat = (int)dda["state"];
            imgSpec.gameObject.SetActive(TravelCtrl.GetIntance().IsState(itemStat));

            // States 1, 2 and 3 get the special-goods frame. Any other state value, including 0,
            // gets the plain frame.
            if (itemStat == 1 || itemStat == 2 || itemStat == 3)
            {
                iconBg.sprite = GetUISpr("UIPublic-ShangPin_TeChanKuang");
            }
            else
            {
                iconBg.sprite = GetUISpr("UIPublic-CaiMai_1");
            }

            // rateType 1 and 2 each show their own marker sprite. Any other value hides the
            // marker.
            if (commerceShop.rateType == 1)
            {
                imgUp.sprite = GetUISpr("Out-zi03");
                imgUp.gameObject.SetActive(true);
            }
            else if (commerceShop.rateType == 2)
            {
                imgUp.sprite = GetUISpr("Out-zi02");
                imgUp.gameObject.SetActive(true);
            }
            else
            {
                imgUp.gameObject.SetActive(false);
            }
        }
        void OnBtnMarket(GameObject cell, int index)
        {
            var shopId = marketList[index - 1];
            TipGoodData dat = new TipGoodData();
            dat.shopId = shopId;
            // type 0 marks a tip opened from the market list; cargo taps send type 1 to the same
            // popup.
            dat.type = 0;
            UIMgr.PopupUI("UITipGoods", dat);
        }

        void UpdateBagInfo()
        {
            bagList = TravelCtrl.GetIntance().GetCommerceBagList();
            listBagView.ShowList(bagList.Count);
            var maxBag = TravelCtrl.GetIntance().MaxBag();
            var txtBagCount = FindComp<Text>("nodeBg", "txtBagCount");
            var count = TravelCtrl.GetIntance().cusStoreCount();
            txtBagCount.text = count + "/" + maxBag;
            // The counter turns red only when the stored count equals the bag maximum: 20/20 is
            // red, while 19/20 stays black.
            if (count==maxBag)
            {
                txtBagCount.color = Constant.ColorRed;
            }
            else
            {
                txtBagCount.color = Constant.ColorBlack;
            }
            // A store update also refreshes the coin text. The money event alone refreshes only
            // the coin text.
            UpdateMoney();
        }
        void UpdateMoney()
        {
            var money = TravelCtrl.GetIntance().GetTravelCion();

            FindComp<Text>("nodeBg", "txtCion").text = money.ToString();
        }
        void RefreshBagView(GameObject cell, int index)
        {
            var icon = FindComp<Image>(cell, "icon");
            var iconBg = FindComp<Image>(cell, "iconBg");
            var imgSpec = FindComp<Image>(cell, "imgSpec");
            var txtName = FindComp<Text>(cell, "txtName");
            var txtPrice = FindComp<Text>(cell, "txtPrice");
            var txtCount = FindComp<Text>(cell, "txtCount");
            var aniTip = FindObj(cell, "aniTip");
            var imgLock = FindObj(cell, "imgLock");

            var shopId = bagList[index - 1];
            var storeGood = TravelCtrl.GetIntance().GetStoreGood(shopId);

            var dda = GetConfigData("data_travel_commerce_list", shopId);
            txtName.text = (string)dda["name"];
            icon.sprite = GetUISpr("ItemIcon-" + (string)dda["icon"]);
            txtPrice.text = storeGood.price.ToString();
            txtCount.text = storeGood.count.ToString();
            int itemStat = (int)dda["state"];
            imgSpec.gameObject.SetActive(TravelCtrl.GetIntance().IsState(itemStat));
            if (itemStat == 1 || itemStat == 2 || itemStat == 3)
            {
                iconBg.sprite = GetUISpr("UIPublic-ShangPin_TeChanKuang");
            }
            else
            {
                iconBg.sprite = GetUISpr("UIPublic-CaiMai_1");
            }

            // A cargo good counts as sellable only while the market list holds the same shop id.
            // Otherwise its cell shows the lock, and OnBtnBag ignores taps on it.
            bool canSell = marketList.Contains(shopId);
            imgLock.SetActive(!canSell);

            var commerceShop = TravelCtrl.GetIntance().GetCommerceGood(shopId);

            // The tip animation plays only for sellable goods whose market rateType is 1 and whose
            // stored price is below the market price. For example, stored 40 against market 55
            // shows it. At 55 or more, or with any other rate type, it stays hidden.
            if (canSell && commerceShop.rateType==1)
            {
                if (storeGood.price < commerceShop.price)
                {
                    aniTip.SetActive(true);
                }
                else
                {
                    aniTip.SetActive(false);
                }
            }
            else
            {
                aniTip.SetActive(false);
            }
        }
        void OnBtnBag(GameObject cell, int index)
        {
            var shopId = bagList[index - 1];
            bool canSell = marketList.Contains(shopId);
            // This is the same test that drives the lock icon, so a locked cell never opens the
            // popup.
            if (!canSell)
            {
                return;
            }
            TipGoodData dat = new TipGoodData();
            dat.shopId = shopId;
            dat.type = 1;
            UIMgr.PopupUI("UITipGoods", dat);
        }
    }
}
