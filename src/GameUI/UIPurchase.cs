/*
 * Shows the purchase records from ClerkCtrl in reverse order in a scroll list, then fills a footer
 * with the record count, the sum of prices paid and the sum saved. Each record is an int array,
 * and the row callback and onLowerStat read its fields by position.
 */
using System.Collections.Generic;
using Control;
using GameMgr;
using LitJson;
using UnityEngine;
using CircularScrollView;
using UnityEngine.UI;

namespace GameUI
{

    public class UIPurchase : UIBase
    {
        public UICircularScrollView listPurchaseView;
        private List<int[]> purchaseList;
        protected override void Awake()
        {
            listPurchaseView.Init(OnRefreshPurchase);
        }

        protected override void Start()
        {
            OnPurchase();
        }
        private void OnRefreshPurchase(GameObject cell, int index)
        {
            var clerkName = FindComp<Text>(cell, "clerkName");
            var itemName = FindComp<Text>(cell, "itemName");
            var discoust = FindComp<Text>(cell, "discoust");
            var price = FindComp<Text>(cell, "price");
            // index is treated as 1-based. The row fields by position are: 0 clerk id, where 1
            // takes the fixed label without a data_clerk lookup; 1 market entry id; 2 discount; 3
            // price.
            int[] addItem = purchaseList[index - 1];
            if (addItem[0] == 1)
            {
                clerkName.text= "掌柜";
            }
            else
            {
                var clerkConfig= GameDataConfig.getConfigData("data_clerk", addItem[0]);
                clerkName.text = (string)clerkConfig["name"];
            }
            // The shown name comes from the reward linked by the market entry.
            var configAdd= GameDataConfig.getConfigData("data_market_random", addItem[1]);
            var configReward= GameDataConfig.getConfigData("data_reward", (int)configAdd["reward_list"]);
            var itemIds= (int)configReward["reward_list"][0];
            var configItem= GameDataConfig.getConfigData("data_item", itemIds);
            itemName.text = (string)configReward["name"] ;

            // A discount of 0 shows the free label; any other value is shown with the discount
            // suffix.
            if (addItem[2] == 0)
            {
                discoust.text="免费";
            }
            else
            {
                discoust.text = addItem[2]+"折";
            }
            price.text = addItem[3].ToString();
        }
        private void OnPurchase()
        {
            purchaseList = ClerkCtrl.GetIntance().GetPurchaseList();
            // Reversing the list before ShowList sets the display order.
            purchaseList.Reverse();
            listPurchaseView.ShowList(purchaseList.Count);
            onLowerStat();
        }
        private void onLowerStat() {
            var node = FindObj("lower");
            var txtDis = FindComp<Text>(node, "txtDis","txt");
            var txtTotal = FindComp<Text>(node, "txtTotal", "txt");
            var txtSave = FindComp<Text>(node, "txtSave", "txt");
            txtDis.text =purchaseList.Count.ToString();
            int total = 0;
            int save = 0;
            foreach (var item in purchaseList)
            {
                total += item[3];
                // The saving for each record is element 4 minus the price, so a record ending {80,
                // 100} adds 80 to total and 20 to save.
                save += (item[4]-item[3]);
            }
            txtTotal.text = total.ToString();
            txtSave.text = save.ToString();
        }
    }
}
