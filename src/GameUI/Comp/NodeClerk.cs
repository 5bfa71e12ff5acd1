/*
 * Shows a clerk portrait card. InitNode caches the child widgets once and hides the attribute
 * badge, the selection frame and the click button. SetClerkInfo fills the card from the data_clerk
 * config and ClerkCtrl's level data, and records clerkId. Gray and the click callback both depend
 * on that recorded id, so SetClerkInfo must run before them.
 */
using System;
using GameBase;
using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeClerk : UIBase
    {
        private Image imgBg;
        private Image imgHead;
        private Image imgCountry;
        private GameObject imgSelect;
        private Text txtName;
        private Text txtLv;
        private NodeStar starNode;
        private GameObject nodeAttr;
        private Button btnShow;
        private Action<int> clickAct;
        private int clickClerkId;
        private bool init = false;

        protected override void Awake()
        {
            base.Awake();
            InitNode();
        }

        private void InitNode()
        {
            if (init)
            {
                return;
            }

            init = true;
            imgBg = FindComp<Image>("imgBg");
            imgHead = FindComp<Image>("imgHead");
            imgCountry = FindComp<Image>("imgCountry");
            imgSelect = FindObj("imgSelect");
            txtName = FindComp<Text>("txtName");
            txtLv = FindComp<Text>("txtLv");
            starNode = FindComp<NodeStar>("nodeStar");
            nodeAttr = FindObj("imgAttr");
            nodeAttr.gameObject.SetActive(false);

            imgSelect.SetActive(false);
            btnShow = FindComp<Button>("btnShow");
            btnShow.onClick.AddListener(OnBtnClick);
            btnShow.gameObject.SetActive(false);
        }

        /// <summary>
        /// The head image is tinted through Common.SetImageMatColor with the config "color". The
        /// level label is blank when ClerkCtrl has no info for this clerk. A 5-star clerk gets the
        /// "RenWu_2" background, and every other star count gets "RenWu_1".
        /// </summary>
        public void SetClerkInfo(int clerkId)
        {
            InitNode();
            clickClerkId = clerkId;
            var data_clerk = GameMgr.GameDataConfig.getConfigData("data_clerk", clerkId);
            imgHead.sprite = Common.GetClerkRoleSpr((string) data_clerk["res_name"]);
            imgHead.SetNativeSize();
            Common.SetImageMatColor(imgHead, (int) data_clerk["color"]);

            imgCountry.sprite = Common.GetRoleStateSpr((int) data_clerk["state"]);
            txtName.text = (string) data_clerk["name"];
            starNode.SetStar((int) data_clerk["star"]);
            var data = Control.ClerkCtrl.GetIntance().GetStaClerkInfo(clerkId);
            if (data == null)
            {
                txtLv.text = "";
            }
            else
            {
                txtLv.text = data.lv.ToString();
            }

            if ((int) data_clerk["star"] == 5)
            {
                imgBg.sprite = GetUISpr("UIPublic-RenWu_2");
            }
            else
            {
                imgBg.sprite = GetUISpr("UIPublic-RenWu_1");
            }
        }

        /// <summary>
        /// An empty name hides the attribute badge. Otherwise the badge shows the given name and
        /// value, with its icon taken from the data_dic row whose id is the numeric value of type.
        /// </summary>
        public void SetAttrInfo(int value, string name, AttrDicType type)
        {
            if (name == "")
            {
                nodeAttr.SetActive(false);
            }
            else
            {
                nodeAttr.SetActive(true);
                var txtValue = FindComp<Text>(nodeAttr, "txtValue");
                var txtName = FindComp<Text>(nodeAttr, "txtName");
                var icon = FindComp<Image>(nodeAttr, "imgIcon");
                txtName.text = name;
                txtValue.text = value.ToString();
                var data_dic = GameMgr.GameDataConfig.getConfigData("data_dic", (int) type);
                icon.sprite = GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-" + (string) data_dic["icon"]);
            }
        }

        public void SetSelect(bool b)
        {
            imgSelect.SetActive(b);
        }

        /// <summary>
        /// Un-graying re-reads data_clerk for clickClerkId and reapplies its colour tint, which
        /// restores the look that SetClerkInfo set.
        /// </summary>
        public void Gray(bool b)
        {
            if (b)
            {
                Common.GrayImage2(imgHead, true);
            }
            else
            {
                var data_clerk = GameMgr.GameDataConfig.getConfigData("data_clerk", clickClerkId);
                Common.SetImageMatColor(imgHead, (int) data_clerk["color"]);
            }
        }

        public void SetClickAct(Action<int> act)
        {
            clickAct = act;
            btnShow.gameObject.SetActive(true);
        }

        void OnBtnClick()
        {
            if (clickAct != null)
            {
                clickAct(clickClerkId);
            }
        }
    }
}
