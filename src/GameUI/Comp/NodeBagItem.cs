/*
 * Shows one slot for an item, table, reward or market entry. InitNode runs once, guarded by init,
 * and is also called at the start of each setter, so a setter works even before Awake has run.
 * Each setter stores its own id in bagItemId, and OnBtnClick passes that id to the callback set
 * with SetClickAct. The meaning of the id therefore depends on which setter was called last.
 */
using System;
using GameBase;
using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeBagItem : UIBase
    {
        private Image imgBg;
        private Image imgIcon;
        private Image imgSelect;
        private Text txtName;
        private Text txtCount;
        private Text txtPrice;
        private Button btnShow;
        private Action<int> btnClick;
        private int bagItemId;
        private bool init = false;

        protected override void Awake()
        {
            InitNode();
        }

        /// <summary>
        /// Caches the child components, hooks the button, and hides the button, the selection frame
        /// and the price. They stay hidden until SetClickAct, SetSelect or SetPrice turns them on.
        /// </summary>
        private void InitNode()
        {
            if (init)
            {
                return;
            }

            init = true;
            imgBg = FindComp<Image>("imgBg");
            imgIcon = FindComp<Image>("imgIcon");
            imgSelect = FindComp<Image>("imgSelect");
            txtName = FindComp<Text>("txtName");
            txtCount = FindComp<Text>("txtCount");
            txtPrice = FindComp<Text>("txtPrice");
            btnShow = FindComp<Button>("btnShow");
            btnShow.onClick.AddListener(OnBtnClick);
            btnShow.gameObject.SetActive(false);
            imgSelect.gameObject.SetActive(false);
            txtPrice.gameObject.SetActive(false);
        }

        /// <summary>
        /// The count comes from BagCtrl, and its label is shown only when the count is above 1, so
        /// a single item shows no number.
        /// </summary>
        public void SetItemInfo(int itemId)
        {
            InitNode();
            bagItemId = itemId;
            var dataItem = GameMgr.GameDataConfig.getConfigData("data_item", itemId);
            imgIcon.sprite = GetUISpr("ItemIcon-" + (string) dataItem["icon"]);
            txtName.text = (string) dataItem["name"];
            int count = Control.BagCtrl.GetIntance().GetItemCount(itemId);
            txtCount.gameObject.SetActive(count > 1);
            txtCount.text = count.ToString();
        }

        /// <summary>
        /// Runs the bag-based setter first and then overwrites its count text and visibility with
        /// the count passed in. Calling them in the other order would show the bag count instead.
        /// </summary>
        public void SetItemInfo(int itemId, int count)
        {
            SetItemInfo(itemId);

            txtCount.text = count.ToString();

            txtCount.gameObject.SetActive(count > 1);
        }

        /// <summary>
        /// Same layout as an item, but the icon, name and count come from the data_map_res_lv
        /// config and TableCtrl's bag count. The icon is resized to the sprite's native size.
        /// </summary>
        public void SetTableInfo(int tableId)
        {
            InitNode();
            bagItemId = tableId;
            var dataTable = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", tableId);
            imgIcon.sprite = Common.GetTableSpr((string) dataTable["table_name"]);
            imgIcon.SetNativeSize();
            txtName.text = (string) dataTable["name"];
            int count = Control.TableCtrl.GetIntance().GetTableBagCount(tableId);
            txtCount.text = count.ToString();
            txtCount.gameObject.SetActive(count > 1);
        }

        /// <summary>
        /// The count is hidden for rewards. Reward type 4 is drawn with a table sprite, and other
        /// types use an "ItemIcon-" sprite.
        /// </summary>
        public void SetRewardInfo(int rewardId)
        {
            InitNode();
            bagItemId = rewardId;
            var dataReward = GameMgr.GameDataConfig.getConfigData("data_reward", rewardId);
            int itemId = (int) dataReward["reward_list"][0];
            txtName.text = (string) dataReward["name"];
            txtCount.gameObject.SetActive(false);
            int type = (int) dataReward["type"];
            if (type == 4)
            {
                imgIcon.sprite = Common.GetTableSpr((string) dataReward["icon"]);
            }
            else
            {
                imgIcon.sprite = GetUISpr("ItemIcon-" + (string) dataReward["icon"]);
            }
        }

        public void SetMarketInfo(int marketId)
        {
            InitNode();
            bagItemId = marketId;
            var data_makert = GameMgr.GameDataConfig.getConfigData("data_market", marketId);
            // The market row's reward_list is read as a single int reward id. The reward row it
            // points to then supplies the name and the icon, chosen the same way as in
            // SetRewardInfo.
            var dataReward = GameMgr.GameDataConfig.getConfigData("data_reward", (int) data_makert["reward_list"]);
            int itemId = (int) dataReward["reward_list"][0];
            txtName.text = (string) dataReward["name"];
            txtCount.gameObject.SetActive(false);
            int type = (int) dataReward["type"];
            if (type == 4)
            {
                imgIcon.sprite = Common.GetTableSpr((string) dataReward["icon"]);
            }
            else
            {
                imgIcon.sprite = GetUISpr("ItemIcon-" + (string) dataReward["icon"]);
            }
        }

        public void SetPrice(int price)
        {
            txtPrice.gameObject.SetActive(true);
            txtPrice.text = price.ToString();
        }

        public void SetSelect(bool b)
        {
            imgSelect.gameObject.SetActive(b);
        }

        /// <summary>
        /// Revealing btnShow here is what makes the slot clickable at all, since InitNode leaves it
        /// hidden.
        /// </summary>
        public void SetClickAct(Action<int> act)
        {
            btnShow.gameObject.SetActive(true);
            btnClick = act;
        }

        public void OnBtnClick()
        {
            if (btnClick != null)
                btnClick(bagItemId);
        }
    }
}
