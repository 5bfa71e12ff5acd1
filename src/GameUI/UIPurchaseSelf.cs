/*
 * Runs the clerk purchase dialog. It shows a list of item bundles from ClerkCtrl, each with up to
 * four item icons, and then a number-guessing round that sets a discount before buying. Pressing a
 * bundle's buy button hides the list node, draws a secret number and wires nine guess buttons.
 * Each miss narrows the allowed range, grays the ruled-out buttons and raises the stored discount
 * by 3, up to 9. A hit, or any guess made once eight guesses have missed, stores the chosen item
 * ids and the discount in ClerkCtrl and plays a travel talk. The reward is granted only when
 * TRAVEL_TALK_END arrives after that success, and then the dialog closes.
 */
using GameMap;
using GameNetCenter;
using Control;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using ConfigData = System.Collections.Generic.Dictionary<string, LitJson.JsonData>;
namespace GameUI
{
    public class UIPurchaseSelf : DlgBase
    {
        /// <summary>
        /// Bundle list whose cells are filled by OnRefreshPurchase with 1-based indexes.
        /// </summary>
        public CircularScrollView.UICircularScrollView listPurchaseView;
        
        /// <summary>
        /// Prefab placed on the guessed button when the round ends.
        /// </summary>
        public GameObject sucess;

        /// <summary>
        /// Prefab placed on each missed guess button.
        /// </summary>
        public GameObject fail;

        /// <summary>
        /// Number of icon and tip slots per bundle cell; slots at or past count are hidden.
        /// </summary>
        private int maxCount = 4;

        /// <summary>
        /// Guess counter starting at 1. It is added to 2000 to pick the talk id and is held at 9
        /// when the round ends, so talk ids run from 2001 to 2009.
        /// </summary>
        private int times = 1;

        /// <summary>
        /// Lowest guess still allowed; raised after each low miss so later graying loops only visit
        /// buttons still in range.
        /// </summary>
        private int min = 1;

        /// <summary>
        /// Highest guess still allowed; lowered after each high miss.
        /// </summary>
        private int max = 9;

        private Color failColor = new Color32(100, 100, 100,255);

        private List<int[]> purchaseList;

        /// <summary>
        /// Items per bundle, read once from ClerkCtrl and used for every bundle.
        /// </summary>
        private int count;

        /// <summary>
        /// Secret number of the current round, drawn in OnBtnBuy.
        /// </summary>
        private int masterDis;

        /// <summary>
        /// Discount handed to ClerkCtrl on success; it starts at 0 and grows by 3 per miss, capped
        /// at 9.
        /// </summary>
        private int practicalDis;

        private int proPracticalDis;

        /// <summary>
        /// Ids of the chosen bundle's items, collected by OnBtnBuy and handed to ClerkCtrl on
        /// success.
        /// </summary>
        private List<int> itemList;

        /// <summary>
        /// Set once the round succeeds; talkEnd grants the reward only when it is true.
        /// </summary>
        private bool isOver = false;

        protected override void Awake()
        {
            FindComp<Button>("nodeInfo", "btnClerkBuy").onClick.AddListener(OnBtnClerkBuy);

            // The subscription lasts until OnDestroy, so every talk that ends while the dialog
            // exists reaches talkEnd, which then checks isOver.
            EventCenter.On(EventType.TRAVEL_TALK_END, talkEnd);
            listPurchaseView.Init(OnRefreshPurchase);
            listPurchaseView.dragEnable(false);
            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventCenter.Off(EventType.TRAVEL_TALK_END, talkEnd);

        }

        public override void OnBtnSide()
        {

        }

        private void Init()
        {
            itemList = new List<int>();  
            purchaseList = ClerkCtrl.GetIntance().GetPurchaseItemList();
            // With no list, the method stops before switching nodes or showing cells, so the
            // scroll view stays empty.
            if(purchaseList == null)
                return;
            FindObj("nodeInfo").SetActive(true);
            FindObj("nodeDiscoust").SetActive(false);
            // One count applies to every bundle, so each int[] in purchaseList must hold at least
            // count ids.
            count = ClerkCtrl.GetIntance().GetPurchaseItemCount();          
            listPurchaseView.ShowList(purchaseList.Count);
        }

        private void OnRefreshPurchase(GameObject cell,int index)
        {
            var listBtn = FindComp<Button>(cell, "iconList");
            var buyBtn = FindComp<Button>(cell, "btnBuy");
            // Listeners are cleared first because the same cell object can be refreshed again for
            // another index, and adding without clearing would stack handlers.
            buyBtn.onClick.RemoveAllListeners();
            listBtn.onClick.RemoveAllListeners();
            var iconList = FindObj(cell,"iconList");
            // Scroll view indexes are 1-based, hence index - 1.
            int[] listArr = purchaseList[index - 1];
            listBtn.onClick.AddListener(delegate
            {
                OnBtnItem(index);
            });
            buyBtn.onClick.AddListener(delegate
            {
                OnBtnBuy(index);
            });
            for (int i = 0;i<maxCount;++i)
            {
                var sprite = FindComp<Image>(iconList, "icon" + i.ToString());
                sprite.gameObject.SetActive(i < count);
                if (i < count)
                {
                    int id = listArr[i];
                    ConfigData purchaseData = GameMgr.GameDataConfig.getConfigData("data_market_random", id);                 
                    // Icon lookup chain: the market row's reward_list selects a data_reward row,
                    // whose first reward_list entry is the item id. That item's data_item icon
                    // name is prefixed with ItemIcon-. For example, a reward row whose reward_list
                    // starts with 30 shows the icon of data_item 30.
                    int itemId = (int)GameMgr.GameDataConfig.getConfigData("data_reward", (int)purchaseData["reward_list"])["reward_list"][0];
                    ConfigData itemdData = GameMgr.GameDataConfig.getConfigData("data_item", itemId);                                       
                    sprite.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)itemdData["icon"]);
                }
            }
        }

        private void OnBtnItem(int index)
        {
            // Opens the tip panel for one bundle, showing for each slot the icon, the reward name,
            // the market cost and how many of that item the bag already holds.
            GameObject tipList = FindObj("nodeInfo", "tipList");
            tipList.SetActive(true);
            Button hideBtn = FindComp<Button>(tipList,"btnHide");
            hideBtn.onClick.RemoveAllListeners();
            hideBtn.onClick.AddListener(delegate
            {
                tipList.SetActive(false);
            });
            Button sureBtn = FindComp<Button>(tipList, "btnSure");
            sureBtn.onClick.AddListener(delegate
            {
                tipList.SetActive(false);
            });
            int[] listArr = purchaseList[index - 1];
            for (int i = 0; i < maxCount; ++i)
            {
                var tipObj = FindObj(tipList,"tip" + i.ToString());
                tipObj.SetActive(i < count);
                if (i < count)
                {
                    var icon = FindComp<Image>(tipObj,"icon");
                    var text = FindComp<Text>(tipObj,"imgName","txtName");
                    var txtPrice = FindComp<Text>(tipObj, "txtPrice");
                    var txtCount = FindComp<Text>(tipObj, "txtCount");
                    int id = listArr[i];
                    ConfigData purchaseData = GameMgr.GameDataConfig.getConfigData("data_market_random", id);
                    ConfigData rewardData = GameMgr.GameDataConfig.getConfigData("data_reward", (int)purchaseData["reward_list"]);
                    int itemId = (int)rewardData["reward_list"][0];
                    ConfigData itemdData = GameMgr.GameDataConfig.getConfigData("data_item", itemId);
                    icon.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)itemdData["icon"]);
                    // SetNativeSize resizes the image to the sprite's own pixel size.
                    icon.SetNativeSize();                    
                    text.text = (string)rewardData["name"];
                    txtPrice.text = ((int)purchaseData["cost"]).ToString();
                    // The bag count is looked up by item id, not by reward or market id.
                    txtCount.text = BagCtrl.GetIntance().GetItemCount(itemId).ToString();
                }
            }
        }

        private void OnBtnBuy(int change)
        {
            // Switches from the list node to the discount node for the bundle numbered change
            // (1-based).
            FindObj("nodeInfo").SetActive(false);
            var nodeDiscoust = FindObj("nodeDiscoust");
            nodeDiscoust.SetActive(true);          
            // The integer Random.Range excludes its upper bound, so the secret number is 1 to 9.
            masterDis = UnityEngine.Random.Range(1,10);
            int[] listArr = purchaseList[change - 1];
            for(int i = 0;i < maxCount; ++i)
            {
                // Only the first count ids are taken, and at most maxCount.
                if (i >= count)
                    break;
                int id = listArr[i];
                itemList.Add(id);
            }
            var changeDis = FindObj(nodeDiscoust,"changeDis");
            for(int i = min ;i <= max;++i)
            {
                // Copies i so each closure keeps its own button number; capturing the loop
                // variable would make every button report the value left after the loop.
                int index = i;
                FindComp<Button>(changeDis, "btn" + i.ToString()).onClick.AddListener(delegate
                {
                    OnBtnChangeDis(change, index);
                });
            }
        }

        private void OnBtnChangeDis(int change,int index)
        {
            var nodeDiscoust = FindObj("nodeDiscoust");
            var changeDis = FindObj(nodeDiscoust,"changeDis");
            var endDis = FindComp<Text>(nodeDiscoust, "endDis","discoust");
            var dis = FindObj(nodeDiscoust, "dis");
            var discoust = FindComp<Text>(dis, "txtCenter");
            var txt = FindObj(dis,"txt");
            // Ends the round on a hit, or once eight misses have pushed times to 9. In that second
            // case masterDis is still revealed and the round still counts as a success.
            if (index == masterDis || times >= 9)
            {
                if (times >= 9)
                    times = 9;
                txt.SetActive(false);
                discoust.gameObject.SetActive(true);
                discoust.text = masterDis.ToString();
                var btn = FindObj(changeDis, "btn" + index.ToString());
                GameObject sp = Instantiate(sucess);
                sp.transform.SetParent(btn.transform);
                sp.transform.localPosition = Vector3.zero;
                sp.transform.localScale = Vector3.one;
                int[] listArr = purchaseList[change - 1];
                // Stores the items and the discount reached so far. With masterDis 6, misses on 8
                // and 3 leave practicalDis at 6, and the hit on 6 then plays talk 2003.
                ClerkCtrl.GetIntance().SetPurchaseItemData(itemList, practicalDis);
                Common.SetTasktalk(2000 + times, 0);
                // Marks success so the next TRAVEL_TALK_END grants the reward.
                isOver = true;
                return;
            }
            // A high guess rules out itself and everything above it. With max 9 and a guess of 8,
            // buttons 8 and 9 are disabled and max becomes 7.
            if (index > masterDis)
            {
                FindComp<Text>(dis, "txtMax").text = index.ToString();
                for(int i = min; i <= max; ++i)
                {
                    if(i >= index )
                    {
                        var btn = FindComp<Button>(changeDis, "btn" + i.ToString());
                        btn.interactable = false;                       
                        Common.GrayObj(btn.gameObject.transform.GetChild(0).gameObject,true);
                    }
                }
                max = index - 1;
            }
            else
            {
                // A low guess rules out itself and everything below it. With min 1 and a guess of
                // 3, buttons 1 to 3 are disabled and min becomes 4.
                FindComp<Text>(dis, "txtMin").text = index.ToString();
                for (int i = min; i <= max; ++i)
                {
                    if (i <= index)
                    {
                        var btn = FindComp<Button>(changeDis, "btn" + i.ToString());
                        btn.interactable = false;
                        Common.GrayObj(btn.gameObject.transform.GetChild(0).gameObject, true);
                    }
                }
                min = index + 1;
            }
            // Each miss adds 3, so three misses reach the cap of 9.
            practicalDis += 3;
            if (practicalDis > 9)
                practicalDis = 9;
            // The talk id uses times before the increment, so the first miss plays 2001. The
            // second argument is 1 on misses and 0 on the ending talk.
            Common.SetTasktalk(2000 + times,1);
            times++;
            endDis.text = practicalDis.ToString();          
            var btnFail = FindObj(changeDis, "btn" + index.ToString());
            GameObject spFail = Instantiate(fail);
            spFail.transform.SetParent(btnFail.transform);
            spFail.transform.localPosition = Vector3.zero;
            spFail.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Closes without a guess round, so nothing is stored in ClerkCtrl.
        /// </summary>
        private void OnBtnClerkBuy()
        {
            OnBtnClose();
        }

        private void talkEnd()
        {
            // Talks that end before a successful round are ignored.
            if (isOver)
            {
                ClerkCtrl.GetIntance().PurchaseReward();
                OnBtnClose();
            }
        }
    }
}
