/*
 * Lets the player buy or sell one commerce good described by a TipGoodData: type 0 opens a buy
 * dialog, any other type a sell dialog, and clickType 1 hides the count picker (in sell mode it
 * also turns the button into a plain close). Start loads the name and icon from
 * data_travel_commerce_list, sets prices and maxCount through the travel controller, and then
 * starts the count at maxCount. The add and remove buttons and the slider all write curCount and
 * lead into countChange, which refreshes either the cost line or the sell and income lines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using GameMgr;
using LitJson;
using Control;

namespace GameUI
{
    public class TipGoodData
    {
        public int shopId;
        public int type;
        public int clickType;
    }
    public class UITipGoods : DlgBase
    {
        /// <summary>
        /// Upper bound for curCount; it stays 1 only until SetBuyInfo or SetSellInfo replaces it.
        /// </summary>
        private int maxCount = 1;
        public GameObject nodeBuy;
        public GameObject nodeSell;
        public Button btnBuy;
        Text txtCount;
        Text txtCost;
        Slider countSlider;
        TipGoodData goodData;
        int curCount;
        int buyPrice;
        int sellPrice;
        /// <summary>
        /// Per-unit price stored with the held good (StoreData), subtracted from sellPrice to show
        /// income.
        /// </summary>
        int sellBagPrice;
        protected override void Awake()
        {
            GameObject go = FindObj("nodeBuyCount");
            Button btnAdd = FindComp<Button>(go, "btnAdd");
            Button btnDel = FindComp<Button>(go, "btnDel");
            txtCount = FindComp<Text>("txtCount");
            txtCost = FindComp<Text>("nodeBuy", "txtCost");
            countSlider = FindComp<Slider>(go, "Slider");
            btnAdd.onClick.AddListener(OnBtnAdd);
            btnDel.onClick.AddListener(OnBtnDel);
        }
        protected override void Start()
        {
            base.Start();
            goodData = (TipGoodData)initData;
            SetShopItemInfo();
            if(goodData.type == 0)
            {
                SetBuyInfo();
            }
            else
            {
                SetSellInfo();
            }
            // Runs while curCount is still 0; the lines below then set it to maxCount and refresh
            // again.
            countChange();
            Text txtSell = FindComp<Text>(nodeSell, "txtSell");
            curCount = maxCount;
            txtCount.text = curCount.ToString();
            txtCost.text = (curCount * buyPrice).ToString();
            txtSell.text = (curCount * sellPrice).ToString();
            // Set before the listener is attached, so this assignment does not call OnValueChange.
            countSlider.value = maxCount;
            countSlider.onValueChanged.AddListener(OnValueChange);
            // Both refreshes run whatever the mode; in sell mode buyPrice is never set and stays
            // 0, so the hidden cost text shows 0.
            UpdateSellInfo();
            UpdateBuyInfo();
        }

        //商品
        void SetShopItemInfo()
        {
            GameObject go = FindObj("nodeShow");
            Image icon = FindComp<Image>(go, "icon");
            Text txtName = FindComp<Text>(go, "txtName");
            Dictionary<string, JsonData> shopGood = GetConfigData("data_travel_commerce_list", goodData.shopId);
            txtName.text = (string)shopGood["name"];
            icon.sprite = GetUISpr("ItemIcon-" + (string)shopGood["icon"]);
            //详情
            if(goodData.clickType == 1)
            {
                FindObj("nodeBuyCount").SetActive(false);
            }
        }

        //买入
        void SetBuyInfo()
        {
            nodeBuy.SetActive(true);
            nodeSell.SetActive(false);
            btnBuy.onClick.AddListener(OnBtnBuy);
            FindComp<Text>(btnBuy.gameObject, "Text").text = "买入";
            CommerceShop shop = Control.ControlBase<Control.TravelCtrl>.GetIntance().GetCommerceGood(goodData.shopId);
            buyPrice = shop.price;
            int txtTextCion = Control.ControlBase<Control.TravelCtrl>.GetIntance().GetTravelCion();
            // Whole coins divided by the unit price: 250 coins at price 30 gives 8.
            maxCount = Mathf.FloorToInt(txtTextCion / buyPrice);

            maxCount = maxCount >= 99 ? 99 : maxCount;
            // Clamped into 1..99, so a player short of coins still gets 1 here and sees the cost
            // in red.
            maxCount = maxCount <= 0 ? 1 : maxCount;
            var maxBetter = Control.ControlBase<Control.TravelCtrl>.GetIntance().BagCountLeft();
            // Free bag space caps the count last: with 3 slots left, 8 becomes 3, and with 0 left
            // it becomes 0.
            maxCount = maxCount >= maxBetter ? maxBetter : maxCount;
            countSlider.maxValue = maxCount;
        }

        //卖出
        void SetSellInfo()
        {
            //卖出最多数量
            StoreData shop = Control.ControlBase<Control.TravelCtrl>.GetIntance().GetStoreGood(goodData.shopId);
            // The sell count can be no more than the number held in the store.
            maxCount = shop.count;
            nodeBuy.SetActive(false);
            nodeSell.SetActive(true);
            sellBagPrice = shop.price;
            CommerceShop sell = Control.ControlBase<Control.TravelCtrl>.GetIntance().GetCommerceGood(goodData.shopId);
            sellPrice = sell.price;
            countSlider.maxValue = shop.count;
            if(goodData.clickType == 1)
            {
                FindComp<Text>(btnBuy.gameObject, "Text").text = "确认";
                btnBuy.onClick.AddListener(OnBtnClose);
            }
            else
            {
                btnBuy.onClick.AddListener(OnBtnSell);
                FindComp<Text>(btnBuy.gameObject, "Text").text = "卖出";
            }
        }

        void UpdateBuyInfo()
        {
            int txtCost = curCount * buyPrice;
            this.txtCost.text = txtCost.ToString();
            if(Control.ControlBase<Control.TravelCtrl>.GetIntance().GetTravelCion() < txtCost)
            {
                this.txtCost.color = Color.red;
            }
            else
            {
                this.txtCost.color = Color.white;
            }
        }

        void UpdateSellInfo()
        {

            Text txtSell = FindComp<Text>(nodeSell, "txtSell");
            Text txtIncome = FindComp<Text>(nodeSell, "txtIncome");
            int tempSell = curCount * sellPrice;
            txtSell.text = tempSell.ToString();
            // Income per unit is the commerce sell price minus the stored price: selling 4 at 50
            // that were held at 35 shows 200 and 60.
            txtIncome.text = (curCount * (sellPrice - sellBagPrice)).ToString();
        }

        void OnBtnAdd()
        {
            curCount++;
            curCount = curCount >= maxCount ? maxCount : curCount;
            // Assigning the slider also fires OnValueChange when the value actually changes, so
            // countChange can run twice; both runs give the same text.
            countSlider.value = curCount;
            countChange();
        }

        void OnBtnDel()
        {
            curCount--;
            // Floors at 0; OnBtnBuy and OnBtnSell reject a count of 0 with a tip.
            curCount = curCount <= 0 ? 0 : curCount;
            countSlider.value = curCount;
            countChange();
        }

        void OnValueChange(float value)
        {
            curCount = (int)value;
            // Snaps a fractional slider value back to the truncated count, e.g. 3.7 becomes 3.
            countSlider.value = curCount;
            countChange();
        }

        void countChange()
        {
            txtCount.text = curCount.ToString();
            if (goodData.type == 0)
            {
                UpdateBuyInfo();
            }
            else
            {
                UpdateSellInfo();
            }
        }

        void OnBtnBuy()
        {
            if (curCount == 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "数量不能为空");
                return;
            }
            int txtCost = curCount * buyPrice;
            //铜钱不足
            if (Control.ControlBase<Control.TravelCtrl>.GetIntance().GetTravelCion() < txtCost)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                return;
            }
            bool bSuccess = Control.ControlBase<Control.TravelCtrl>.GetIntance().BuyGoods(goodData.shopId,curCount);
            // The dialog closes and the sound plays only when BuyGoods reports success.
            if(bSuccess)
            {
                OnBtnClose();
                AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
            }
        }

        void OnBtnSell()
        {
            if (curCount == 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "数量不能为空");
                return;
            }
            // No result is checked here; the sound and the close follow the call whatever it does.
            Control.ControlBase<Control.TravelCtrl>.GetIntance().SellGoods(goodData.shopId,curCount);
            AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
            OnBtnClose();
        }
    }
}
