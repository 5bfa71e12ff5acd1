/*
 * Buy or info dialog for a table-type item. initData is a List<int> of shop type, an id and a
 * maximum count. The id is a data_market row for MARKET, a data_travel_item row for TRAVEL and the
 * item's own data_map_res_lv id for PATH. Start sets up the count slider and buttons and labels
 * the action button. SetItemInfo and SetLike then resolve the item through the reward table and
 * fill name, icon, stock, price, daily cost, seat income and popularity. The add and remove
 * buttons and the slider all write the shared curCount, which OnBtnBuy sends to the market or
 * travel controller.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameBase;
using GameBase.Type;
using GameNetCenter.LocalDataType;


namespace GameUI
{
    public class UITipTable : DlgBase
    {
        /// <summary>
        /// Upper bound for curCount, taken from initData; MARKET and TRAVEL also show it as the
        /// handle value, and PATH shows it as the count.
        /// </summary>
        private int maxCount = 1;

        public Button btnBuy;
        public Button btnAdd;
        public Button btnDel;
        public Slider sliderBar;  
        public Text txtSliderCount;

        private int marketId;
        /// <summary>
        /// Amount to buy; the buttons keep it between 0 and maxCount, and the slider sets it
        /// directly.
        /// </summary>
        private int curCount;

        private BuyShopType shopType;

        protected override void Start()
        { 
            base.Start();

            btnBuy.onClick.AddListener(OnBtnBuy);
            btnAdd.onClick.AddListener(OnBtnAdd);
            btnDel.onClick.AddListener(OnBtnDel);
            sliderBar.onValueChanged.AddListener(OnSliderChange);

            List<int> buyTable = (List<int>)initData;
            shopType = (BuyShopType)buyTable[0];
            marketId = buyTable[1];

            maxCount = buyTable[2];
            // Starts at 1 when at least one can be bought, otherwise at 0.
            curCount = maxCount < 1 ? 0 : 1;
            txtSliderCount.text = curCount.ToString();
            sliderBar.value = curCount;
            // The slider range is capped at 10 and raised to at least 1: maxCount 25 gives 10, 4
            // gives 4, and 0 gives 1.
            int maxNum = maxCount >= 10 ? 10 : maxCount;
            maxNum = maxNum <= 0 ? 1 : maxNum;
            sliderBar.maxValue = maxNum;


            if (shopType == BuyShopType.TRAVEL)
            {
                // TRAVEL and the two market types read as a buy button, PATH as a close button,
                // and other types keep the prefab label.
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "购买";
            }
            else if (shopType == BuyShopType.MARKET || shopType == BuyShopType.GOLD_MARKET)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "购买";
            }
            else if (shopType == BuyShopType.PATH)
            {
                btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "关闭";
            }
            SetItemInfo(marketId);
            SetLike();
        }


        void SetItemInfo(int id)
        {
            GameObject node = FindObj("nodeShow");
            Text txtName = this.FindComp<Text>(node, "txtName");
            Image icon = this.FindComp<Image>(node, "icon");
            Text txtCount = this.FindComp<Text>(node, "txtCount");

            GameObject nodeCount = FindObj("nodeBuyCount");
            GameObject nodePrice = FindObj(nodeCount, "nodePrice");
            Text txtPrice = this.FindComp<Text>(nodePrice, "txtValue");

            Text txtDesc = this.FindComp<Text>("nodeDesc", "txtDesc");

            Text txtHandle = this.FindComp<Text>(nodeCount, "txtValue");
            
            GameObject nodePath = FindObj("nodePath");
            Text txtPathDesc = this.FindComp<Text>(nodePath, "txtDesc");

            int itemId = 0;
            // 自售食材和物流都是data map res
            void SetNormalItem()
            {
                // A local function that reads itemId from the enclosing method, so each branch
                // must assign itemId before calling it.
                var config = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", itemId);
                icon.sprite = Common.GetTableSpr((string)config["table_name"]);
                txtName.text = (string)config["name"];
                txtDesc.text = (string)config["desc"];
                // Depends on nodePath having been toggled in the branch first; only PATH activates
                // it, so only PATH fills the source text.
                if (nodePath.activeSelf)
                {
                    txtPathDesc.text = (string)config["item_from"];
                }
            }

            if (shopType == BuyShopType.MARKET)
            {
                string dataName = "data_market";
                nodeCount.SetActive(true);
                nodePath.SetActive(false);
                var market = GameMgr.GameDataConfig.getConfigData(dataName, id);
                // Market row leads to a reward row whose reward_list[0] is the data_map_res_lv id
                // of the item.
                var reward = GameMgr.GameDataConfig.getConfigData("data_reward", (int)market["reward_list"]);

                itemId = (int)reward["reward_list"][0];

                txtHandle.text = maxCount.ToString();
                //显示道具数量
                txtCount.text = TableCtrl.GetIntance().GetTableBagCount(itemId).ToString();

                txtPrice.text = ((int)market["cost"]).ToString();

                SetNormalItem();
            }
            else if (shopType == BuyShopType.TRAVEL)
            {
                nodeCount.SetActive(true);
                nodePath.SetActive(false);
                var item = GameMgr.GameDataConfig.getConfigData("data_travel_item", id);
                var res = GameMgr.GameDataConfig.getConfigData("data_reward", (int)item["reward_list"]);
                float disc = TravelCtrl.GetIntance().GetMarketItemDisc(id);
                itemId = (int)res["reward_list"][0];
                // disc is a percentage and the result is a float: cost 200 at disc 80 gives 160,
                // and cost 15 at disc 90 gives 13.5.
                txtPrice.text = ((int)(item["cost"]) * disc / 100).ToString();
                txtHandle.text = maxCount.ToString();
                // 获取历程已有的物品和桌子上已经有的
                txtCount.text = (TravelCtrl.GetIntance().TravelBagCount(itemId, GameBase.Type.RewardType.TABLE)
                    + TableCtrl.GetIntance().GetTableBagCount(itemId)).ToString();

                SetNormalItem();
            }
            else if (shopType == BuyShopType.PATH)
            {
                nodeCount.SetActive(false);
                nodePath.SetActive(true);

                // For PATH the id from initData is already the data_map_res_lv id, and the price
                // row stays hidden.
                itemId = id;
                txtCount.text = maxCount.ToString();

                SetNormalItem();
            }

            // Sizes the icon to the sprite SetNormalItem chose; a shop type with no branch above
            // keeps the prefab sprite.
            icon.SetNativeSize();
        }

        void SetLike()
        {
            int tableId;
            int itemId;
            // Repeats the id resolution of SetItemInfo so these values match the shown item; every
            // other shop type, GOLD_MARKET included, uses marketId directly as the item id.
            if (shopType == BuyShopType.MARKET)
            {
                tableId = (int)GameMgr.GameDataConfig.getConfigData("data_market", marketId)["reward_list"];
                itemId = (int)GameMgr.GameDataConfig.getConfigData("data_reward", tableId)["reward_list"][0];
            }
            else if (shopType == BuyShopType.TRAVEL)
            {
                tableId = (int)GameMgr.GameDataConfig.getConfigData("data_travel_item", marketId)["reward_list"];
                itemId = (int)GameMgr.GameDataConfig.getConfigData("data_reward", tableId)["reward_list"][0];
            }
            else 
            {
                itemId = marketId;
            }

            Text txtCost = this.FindComp<Text>("nodeCost", "txtValue");
            Text txtSeatIn = this.FindComp<Text>("nodeSeatIncome", "txtValue");
            GameObject nodePopular = FindObj("nodeLike", "nodePopular");
            Text txtPopular = this.FindComp<Text>(nodePopular, "txtValue");
            var item = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", itemId);

            // Daily cost, seat income and base popularity all come from the same data_map_res_lv
            // row as the item details.
            txtCost.text = ((int)item["daily_cost"]).ToString();
            txtSeatIn.text = ((int)item["customer_cost"]).ToString();
            txtPopular.text = ((int)item["base_popularity"]).ToString();
        }

        List<AttrInfo> NewAttrList(int tableId)
        {
            List<AttrInfo> attrList = new List<AttrInfo>();
            // like_attr is a list of [attribute id, value] pairs; [[3,10]] gives one AttrInfo with
            // id 3 and value 10.
            JsonData attr = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", tableId)["like_attr"];
            for (int i = 0; i < attr.Count; i++)
            {
                AttrInfo info = new AttrInfo();
                info.id = (int)attr[i][0];
                info.value = (int)attr[i][1];
                attrList.Add(info);
            }
            return attrList;
        }

        void OnBtnAdd()
        {
            curCount++;
            curCount = curCount >= maxCount ? maxCount : curCount;
            // Setting sliderBar.value raises onValueChanged when the value changes, so
            // OnSliderChange runs too and reassigns curCount from the slider, whose value is
            // limited to maxValue.
            sliderBar.value = curCount;
            txtSliderCount.text = curCount.ToString();
        }

        void OnBtnDel()
        {
            curCount--;
            curCount = curCount <= 0 ? 0 : curCount;
            sliderBar.value = curCount;
            txtSliderCount.text = curCount.ToString();
        }

        void OnSliderChange(float value)
        {
            // Slider values are truncated to int.
            curCount = (int)value;
            txtSliderCount.text = curCount.ToString();
        }

        void OnBtnBuy()
        {
            // Starts true so that shop types other than MARKET and TRAVEL close without buying.
            bool sta = true;
            if (shopType == BuyShopType.MARKET)
            {
                // A false result from the controller keeps the dialog open with the same count.
                sta = MarketCtrl.GetIntance().BuyTable(marketId, curCount);
            }
            else if (shopType == BuyShopType.TRAVEL)
            {
                sta = TravelCtrl.GetIntance().BuyItem(marketId, curCount);
            }

            //购买完直接关闭
            if (sta)
            {
                OnBtnClose();
            }

        }

    }
}
