/*
 * Shows a collection item by the id passed as initData: its name, icon and customer text, plus a
 * description that OnBtnBack flips between desc1 and desc2.
 */
using UnityEngine;
using GameUI;
using GameBase;
using LitJson;
using UnityEngine.UI;

namespace GameUI
{
    public class UITipCollect : DlgBase
    {
        public Button btnBack;
        public GameObject nodeShow;
        public Text txtDesc;

        bool isBack;
        int itemId;

        protected override void Awake()
        {
            btnBack.onClick.AddListener(OnBtnBack);
            // The back button starts hidden.
            btnBack.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            itemId = (int)initData;
            SetBaseInfo();
            SetDesc();
        }

        void SetBaseInfo()
        {
            var collectData = GetConfigData("data_collection", itemId);
            Text txtName = FindComp<Text>(nodeShow, "txtName");
            Text txtCustomer = FindComp<Text>(nodeShow, "txtCustomer");
            Image icon = FindComp<Image>(nodeShow, "icon");
            txtName.text = (string)collectData["name"];
            icon.sprite = GetUISpr("ItemIcon-" + (string)collectData["icon"]);
            txtCustomer.text = (string)collectData["customer"];
        }

        void SetDesc() {
            var collectData = GetConfigData("data_collection", itemId);

            // isBack starts false, so desc1 shows first; each back press switches to the other
            // text.
            if (isBack)
            {
               
                txtDesc.text = (string)collectData["desc2"];
            }
            else
            {
                txtDesc.text = (string)collectData["desc1"];
            }
        }

        void OnBtnBack() {
            isBack = !isBack;
            SetDesc();
        }
    }
}
