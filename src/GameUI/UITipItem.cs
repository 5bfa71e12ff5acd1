/*
 * Shows details for one item and, depending on the shop type, lets the player buy it, use it or
 * just view it. Start reads a List<int> init data of shop type, id and maximum count, labels the
 * action button and calls SetItemInfo. SetItemInfo looks the id up in data_market,
 * data_travel_item or data_item and fills in the name, icon, description, price and held count.
 * The add and remove buttons and the slider keep curCount. OnBtnBuy checks that count, then hands
 * the purchase or use to the market, travel or bag controller for the shop type, and closes the
 * dialog once that step succeeds.
 */
using System.Collections.Generic;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameBase;
using DG.Tweening;
using BuyShopType = GameBase.Type.BuyShopType;

namespace GameUI
{
    public class TipItemData
    {
    }

    public class UITipItem : DlgBase
    {
        public Button btnBuy;
        public Button btnAdd;
        public Button btnDel;
        public Slider sliderBar;
        public Text txtSliderCount;
        int curCount;
        int maxCount;
        int marketId;
        BuyShopType shopType;

        protected override void Awake()
        {
        }

        protected override void Start()
        {
            base.Start();
            btnBuy.onClick.AddListener(OnBtnBuy);
            btnAdd.onClick.AddListener(OnBtnAdd);
            btnDel.onClick.AddListener(OnBtnDel);
            sliderBar.onValueChanged.AddListener(OnSliderChange);
            // Init data layout: [0] shop type, [1] market or item id, [2] max count; a list with
            // fewer than three entries throws here.
            List<int> list = (List<int>)initData;
            shopType = (BuyShopType)list[0];
            marketId = list[1];
            maxCount = list[2];
            // Starts at 1 when anything is available, otherwise 0.
            curCount = maxCount < 1 ? 0 : 1;
            this.txtSliderCount.text = curCount.ToString();
            this.sliderBar.value = curCount;
            // The slider range is capped at 10 and floored at 1: maxCount 25 gives 10, and
            // maxCount 0 gives 1.
            int sliderMax = maxCount >= 10 ? 10 : maxCount;
            sliderMax = sliderMax <= 0 ? 1 : sliderMax;
            sliderBar.maxValue = sliderMax;
            // Travel, market, gold market and mysterious shops all show the buy label; normal
            // items get a close label, and books or boxes a use label.
            if(shopType == BuyShopType.TRAVEL)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "购买";
            }
            else if (shopType == BuyShopType.MARKET || shopType == BuyShopType.GOLD_MARKET)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "购买";
            }
            else if (shopType == BuyShopType.MYSTERIOUS)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "购买";
            }
            else if (shopType == BuyShopType.NORMAL)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "关闭";
            }
            else if (shopType == BuyShopType.USE_BOOK || shopType == BuyShopType.USE_BOX)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "使用";
            }
            SetItemInfo(marketId);
        }

        void SetItemInfo(int id)
        {
            GameObject go = FindObj("nodeShow");
            Text txtName = FindComp<Text>(go, "txtName");
            Image icon = FindComp<Image>(go, "icon");
            Text txtCount = FindComp<Text>(go, "txtCount");
            GameObject goBuyCount = FindObj("nodeBuyCount");
            GameObject nodePath = FindObj("nodePath");
            GameObject nodePrice = FindObj(goBuyCount, "nodePrice");
            Text txtPrice = FindComp<Text>(nodePrice, "txtValue");
            Text txtDesc = FindComp<Text>("nodeDesc", "txtDesc");
            Text txtPathDesc = FindComp<Text>(nodePath,"txtDesc");
            Text txtMaxCount = FindComp<Text>(goBuyCount, "txtValue");
            // itemId and rewardName are captured by the two local functions below, so each branch
            // must set them before calling either one.
            int itemId=0;
            string rewardName = "";
            //道具
            void SetNormalItem()
            {
                Dictionary<string, JsonData> itemData = GameMgr.GameDataConfig.getConfigData("data_item", itemId);
                icon.sprite = GetUISpr("ItemIcon-" + (string)itemData["icon"]);
                // An empty rewardName, as in the book and normal branches, falls back to the
                // item's configured name.
                if (rewardName == "")
                {
                    txtName.text = (string)itemData["name"];
                }
                else
                {
                    txtName.text = rewardName;
                }
                txtDesc.text = (string)itemData["item_desc"];
                // Only filled when the path node is shown, which the book and normal branches turn
                // on before calling this.
                if (nodePath.activeSelf)
                {
                    txtPathDesc.text = (string)itemData["item_from"];
                }
                string typeName =  GameBase.Common.GetTypeName((int)itemData["base_type"]);
                FindComp<UIBgdlg>("UIBg").SetTitle(typeName);
                // base_type 1 hides the held-count text.
                if ((int)itemData["base_type"] == 1)
                {
                    txtCount.gameObject.SetActive(false);
                }
                icon.SetNativeSize();
            }
            void SetMarketItem(string iconName,string desc,string typeName)
            {
                txtName.text = rewardName;
                icon.sprite = GetUISpr("ItemIcon-" + iconName);
                txtDesc.text =  desc;
                FindComp<UIBgdlg>("UIBg").SetTitle(typeName);
                icon.SetNativeSize();
            }
            // The market, gold market, travel and mysterious branches chain from a shop row to its
            // data_reward row and show the first entry of that reward list as the item, taking the
            // icon and name from the reward and the description and type from data_item.
            if(shopType == BuyShopType.MARKET)            //市场
            {
                goBuyCount.SetActive(true);
                nodePath.SetActive(false);
                Dictionary<string, JsonData> market = GameMgr.GameDataConfig.getConfigData("data_market", id);
                // market["reward_list"] is a single reward id, used as the data_reward key.
                Dictionary<string, JsonData> rewards = GameMgr.GameDataConfig.getConfigData("data_reward", (int)market["reward_list"]);
                // The normal market shows the cost field; the gold market below reads cost_gold
                // instead.
                txtPrice.text = ((int)market["cost"]).ToString();
                txtMaxCount.text = maxCount.ToString();
                rewardName = (string)rewards["name"];
                itemId = (int)rewards["reward_list"][0];
                txtCount.text = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(itemId).ToString();
                Dictionary<string, JsonData> itemData =  GetConfigData("data_item", itemId);
                SetMarketItem((string)rewards["icon"],(string)itemData["item_desc"],
                    GameBase.Common.GetTypeName((int)itemData["base_type"]));
            }
            // This is a separate if, so the MARKET branch falls through into this chain, where no
            // later branch matches.
            if (shopType == BuyShopType.GOLD_MARKET)            //金币市场
            {
                goBuyCount.SetActive(true);
                nodePath.SetActive(false);
                Dictionary<string, JsonData> market = GameMgr.GameDataConfig.getConfigData("data_market", id);
                Dictionary<string, JsonData> rewards = GameMgr.GameDataConfig.getConfigData("data_reward", (int)market["reward_list"]);
                txtPrice.text = ((int)market["cost_gold"]).ToString();
                txtMaxCount.text = maxCount.ToString();
                rewardName = (string)rewards["name"];
                itemId = (int)rewards["reward_list"][0];
                txtCount.text = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(itemId).ToString();
                Dictionary<string, JsonData> itemData = GetConfigData("data_item", itemId);
                SetMarketItem((string)rewards["icon"],(string)itemData["item_desc"],
                    GameBase.Common.GetTypeName((int)itemData["base_type"]));
                return;
            }
            else if (shopType == BuyShopType.TRAVEL)
            {
                // Travel items read data_travel_item instead of data_market.
                goBuyCount.SetActive(true);
                nodePath.SetActive(false);
                Dictionary<string, JsonData> market = GameMgr.GameDataConfig.getConfigData("data_travel_item", id);
                Dictionary<string, JsonData> rewards = GameMgr.GameDataConfig.getConfigData("data_reward", (int)market["reward_list"]);
                // The discount is a percentage: cost 200 with discount 80 shows 160, and because
                // the math is in float, cost 15 at 90 shows 13.5.
                float discount = Control.ControlBase<Control.TravelCtrl>.GetIntance().GetMarketItemDisc(id);
                itemId = (int)rewards["reward_list"][0];
                // The held count adds the travel bag and the main bag: 2 and 5 show 7.
                txtCount.text =( Control.ControlBase<Control.TravelCtrl>.GetIntance().TravelBagCount(
                    itemId,GameBase.Type.RewardType.ITEM) +
                    Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(itemId)).ToString();
                rewardName = (string)rewards["name"];
                Dictionary<string, JsonData> itemData = GetConfigData("data_item", itemId);
                SetMarketItem((string)rewards["icon"],(string)itemData["item_desc"],
                    GameBase.Common.GetTypeName((int)itemData["base_type"]));
                txtPrice.text = ((int)market["cost"] * discount / 100).ToString();
                txtMaxCount.text = maxCount.ToString();
                return;
            }
            else if(shopType == BuyShopType.MYSTERIOUS)
            {
                goBuyCount.SetActive(true);
                nodePath.SetActive(false);
                Dictionary<string, JsonData> market = GameMgr.GameDataConfig.getConfigData("data_market", id);
                Dictionary<string, JsonData> rewards = GameMgr.GameDataConfig.getConfigData("data_reward", (int)market["reward_list"]);
                // The displayed price is the base cost times the current mysterious multiplier:
                // cost 40 at multiplier 3 shows 120.
                int mult = Control.ControlBase<Control.MarketCtrl>.GetIntance().GetMysteriousMult(id);
                txtPrice.text = ((int)market["cost"] * mult).ToString();
                txtMaxCount.text = maxCount.ToString();
                txtCount.text = Control.ControlBase<Control.MarketCtrl>.GetIntance().GetMysteriousItemCount(id).ToString();
                rewardName = (string)rewards["name"];
                itemId = (int)rewards["reward_list"][0];
                txtCount.text = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(itemId).ToString();
                Dictionary<string, JsonData> itemData = GetConfigData("data_item", itemId);
                SetMarketItem((string)rewards["icon"],(string)itemData["item_desc"],
                    GameBase.Common.GetTypeName((int)itemData["base_type"]));
                return;
            }
            else if (shopType == BuyShopType.USE_BOOK)//书籍
            {
                goBuyCount.SetActive(false);
                FindObj(goBuyCount, "nodePrice").SetActive(false);
                nodePath.SetActive(true);
                // Here the id is the item id itself, with no market lookup, and maxCount is shown
                // as the held count.
                itemId = id;
                txtCount.text = maxCount.ToString();
                SetNormalItem();
                return;
            }
            else if (shopType == BuyShopType.NORMAL || shopType == BuyShopType.USE_BOX)//物品（不可购买）
            {
                goBuyCount.SetActive(false);
                nodePath.SetActive(true);
                itemId = id;
                txtCount.text = maxCount.ToString();
                SetNormalItem();
            }
        }

        void OnBtnAdd()
        {
            curCount++;
            // Clamped to maxCount; assigning the slider value also runs OnSliderChange when the
            // value changes.
            curCount = curCount >= maxCount ? maxCount : curCount;
            sliderBar.value = curCount;
            txtSliderCount .text = curCount.ToString();
        }

        void OnBtnDel()
        {
            curCount--;
            // Floors at 0, which OnBtnBuy turns into a zero-count tip.
            curCount = curCount <= 0 ? 0 : curCount;
            sliderBar.value = curCount;
            txtSliderCount.text = curCount.ToString();
        }

        /// <summary>
        /// Unlike the buttons, this does not clamp or write the slider back; the slider's own
        /// maxValue bounds the value.
        /// </summary>
        void OnSliderChange(float value)
        {
            // Truncates the slider value, so 4.6 counts as 4.
            curCount = (int)value;
            txtSliderCount.text = curCount.ToString();
        }

        void OnBtnBuy()
        {
            // Normal items only close the dialog; no count check applies.
            if(shopType == BuyShopType.NORMAL)
            {
                OnBtnClose();
                return;
            }
            // A maxCount of 0 or less reports sold out before the count is checked.
            if (maxCount <= 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "已售完");
                return;
            }
            if (curCount <= 0)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "数量为0");
                return;
            }
            if (shopType == BuyShopType.MARKET)
            {
                // Only market types 1, 3 and 4 call BuyFood; for any other type no purchase call
                // is made and the dialog still closes below.
                int typeName = (int)GameMgr.GameDataConfig.getConfigData("data_market", marketId)["type"];
                bool traid = typeName == 1
                    || typeName == 3
                    || typeName == 4;
                if (traid)
                {
                    // A false result returns early and leaves the dialog open, the same as in the
                    // travel, gold and mysterious branches.
                    if (!ControlBase<MarketCtrl>.GetIntance().BuyFood(marketId, curCount))
                    {
                        return;
                    }
                }
            }
            else if (shopType == BuyShopType.TRAVEL)
            {
                if(!Control.ControlBase<Control.TravelCtrl>.GetIntance().BuyItem(marketId,curCount))
                {
                    return;
                }
            }
            else if(shopType == BuyShopType.GOLD_MARKET)
            {
                // BuyGoldMarketItem takes no count, so curCount is not passed here.
                if(!Control.ControlBase<Control.MarketCtrl>.GetIntance().BuyGoldMarketItem(marketId))
                {
                    return;
                }
            }
            else if(shopType == BuyShopType.MYSTERIOUS)
            {
                Dictionary<string, JsonData> market = GameMgr.GameDataConfig.getConfigData("data_market", marketId);
                int mult = Control.ControlBase<Control.MarketCtrl>.GetIntance().GetMysteriousMult(marketId);
                // The cost is rebuilt from config and the current multiplier, matching the price
                // that SetItemInfo displayed.
                int cost = (int)market["cost"] * mult;
                if(!Control.ControlBase<Control.MarketCtrl>.GetIntance().BuyMysterious(marketId,curCount,cost))
                {
                    return;
                }
                // Reached only after BuyMysterious succeeds.
                Control.ControlBase<Control.MarketCtrl>.GetIntance().SetMysteriousMult(marketId);
            }
            else if (shopType == BuyShopType.USE_BOOK)
            {
                // 使用读书卡
                ChooseClerkData chooseClerkData = new ChooseClerkData();
                chooseClerkData.type = chooseClerkType.USR_ITEM;
                chooseClerkData.useList = new List<int>();
                // useList carries [item id, count] to UIClerkChooseList; nothing is consumed in
                // this dialog.
                chooseClerkData.useList.Add(marketId); //id
                chooseClerkData.useList.Add(curCount);  //数量
                UIMgr.PopupUI("UIClerkChooseList", chooseClerkData);
            }
            else if (shopType == BuyShopType.USE_BOX)  //打开宝箱
            {
                // Rewards are computed for curCount boxes and added before UseBagItem consumes the
                // boxes; the same list is then shown in the reward popup.
                List<itemReward> useBox = Control.ControlBase<Control.BagCtrl>.GetIntance().GetRewardBoxItem(marketId, curCount);
                Control.ControlBase<Control.BagCtrl>.GetIntance().AddRewardList(useBox);
                Control.ControlBase<Control.BagCtrl>.GetIntance().UseBagItem(marketId, curCount);
                var rewardData = new WishRewardData();
                rewardData.tipContent = "恭喜获得以下奖励：";
                rewardData.title = "奖励";
                rewardData.rewardList = useBox;
                UIMgr.PopupUI("UIWishReward", rewardData);
            }
            // Reached by every path that did not return early, including both use paths, so the
            // tip closes once the action is handed off.
            OnBtnClose();
        }
        
    }
}
