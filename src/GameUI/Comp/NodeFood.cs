/*
 * Shows a dish card. SetConfigFoodInfo fills it from the data_menu config alone, with the base
 * income as the price. SetFoodInfo does the same and, when MenuCtrl has menu info for the dish,
 * adds its level and MenuCtrl's price. OnBtnClick passes clickFoodId to the callback set with
 * SetClickAct.
 */
using System;
using GameBase;
using GameBase.Type;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeFood : UIBase
    {
        private Image imgBg;
        private Image imgIcon;
        private Image imgStarLv;

        private Text txtName;
        private Text txtPrice;
        private Text txtLv;
        private GameObject nodePopular;
        private GameObject nodeLv;
        private GameObject nodeSelect;
        private Button btnShow;
        private Action<int> clickAct;
        private int clickFoodId;
        private bool init;

        protected override void Awake()
        {
            base.Awake();
            InitNode();
        }

        /// <summary>
        /// Here init is set only after all lookups succeed, so a lookup that throws leaves the node
        /// to be tried again on the next call.
        /// </summary>
        private void InitNode()
        {
            if (init) return;
            imgBg = FindComp<Image>("imgBg");
            imgIcon = FindComp<Image>("imgIcon");
            imgStarLv = FindComp<Image>("imgStar");
            txtName = FindComp<Text>("txtName");
            nodeLv = FindObj("nodeLv");
            txtLv = FindComp<Text>(nodeLv, "txtLv");
            txtPrice = FindComp<Text>("txtPrice");
            nodePopular = FindObj("imgPopular");
            nodeSelect = FindObj("imgSelect");
            btnShow = FindComp<Button>("btnShow");
            nodePopular.SetActive(false);
            nodeLv.SetActive(false);
            nodeSelect.SetActive(false);
            btnShow.onClick.AddListener(OnBtnClick);
            init = true;
        }

        /// <summary>
        /// The order matters: SetConfigFoodInfo hides the level and widens the price label to 85,
        /// and the menu-info branch then shows the level and narrows the price to 55 to make room.
        /// For a dish with no menu info, the config income and the 85 width stay.
        /// </summary>
        public void SetFoodInfo(int foodId)
        {
            InitNode();
            SetConfigFoodInfo(foodId);
            var data = Control.MenuCtrl.GetIntance().GetMenuInfo(foodId);
            if (data != null)
            {
                txtLv.text = data.lv.ToString();
                txtPrice.text = Control.MenuCtrl.GetIntance().GetPrice(foodId).ToString();
                nodeLv.gameObject.SetActive(true);
                txtPrice.GetComponent<RectTransform>().sizeDelta = new Vector2(55, 30);
            }
            else
            {
                nodeLv.gameObject.SetActive(false);
            }
        }

        public void SetConfigFoodInfo(int foodId)
        {
            InitNode();
            clickFoodId = foodId;
            var food = GameMgr.GameDataConfig.getConfigData("data_menu", foodId);
            txtName.text = (string) food["name"];
            imgIcon.sprite = GetUISpr("ItemIcon-" + (string) food["icon"]);
            imgIcon.SetNativeSize();
            imgStarLv.sprite = Common.GetFoodLvSprBg((int) food["star"]);
            txtPrice.text = ((int) food["income"]).ToString();
            txtPrice.GetComponent<RectTransform>().sizeDelta = new Vector2(85, 30);
            nodePopular.SetActive(false);
            nodeLv.SetActive(false);
        }

        public void SetPopular(bool b)
        {
            nodePopular.SetActive(b);
        }

        public void SetSelect(bool b)
        {
            nodeSelect.SetActive(b);
        }

        public void SetClickAct(Action<int> act)
        {
            clickAct = act;
            btnShow.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passes the last dish id given to SetConfigFoodInfo, directly or through SetFoodInfo.
        /// </summary>
        private void OnBtnClick()
        {
            if (clickAct != null)
            {
                clickAct(clickFoodId);
            }
        }
    }
}
