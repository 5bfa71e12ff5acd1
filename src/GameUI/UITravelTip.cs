/*
 * Shows the current travel's status panel: a status line, the clerk heads, coin and capacity
 * numbers, and a map picked by the travel's state. Each method reads its data through
 * TravelCtrl.CreateTravel, calling it again instead of keeping the result in a field. Start
 * disables the map ScrollRect until StartEnd, hooks up the two buttons and fills the panel once
 * through SetTravelInfo. The Go button and side taps both act differently when the travel status
 * is DO.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameUI
{
    public class UITravelTip: DlgBase
    {
        public List<GameObject> listMemObj;
        public Button btnGo;
        public Button btnBag;
        public Text txtSta;

        public GameObject imgState;
        public ScrollRect mapView;

        protected override void Awake()
        {

        }

        protected override void Start()
        {
            mapView.enabled = false;
            base.Start();
            btnGo.onClick.AddListener(OnBtnGo);
            btnBag.onClick.AddListener(OnBtnBag);
            SetTravelInfo();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            mapView.enabled = true;
        }

        public void SetTravelInfo()
        {
            GameObject mapObj = this.gameObject;
            Text txtSta = FindComp<Text>(mapObj, "txtSta");
            txtSta.gameObject.SetActive(true);
            
            var travel= Control.TravelCtrl.GetIntance().CreateTravel();
            // Each of the five TravelStatus values handled here gets its own fixed status line.
            // Any other status leaves the text as it was.
            if (travel.sta == Control.TravelStatus.PRE_GO)
            {
                txtSta.text = "集结完毕，准备出发中";
            }
            else if (travel.sta == Control.TravelStatus.GOING)
            {
                txtSta.text = "路途中";
            }
            else if (travel.sta == Control.TravelStatus.RETURN)
            {
                txtSta.text = "游历结束，返回途中";
            }
            else if (travel.sta == Control.TravelStatus.END)
            {
                txtSta.text = "休整中，明天就可以再次集结了";
            }
            else if (travel.sta == Control.TravelStatus.DO)
            {
                txtSta.text = "已经到达";
            }

            // The Go button gets one label when the status is DO and a different one for every
            // other status, which matches what OnBtnGo does.
            if (travel.sta== Control.TravelStatus.DO)
            {
                FindComp<Text>(btnGo.gameObject, "Text").text = "开始游历";
            }
            else
            {
                FindComp<Text>(btnGo.gameObject, "Text").text = "确认";
            }
            // The bag button appears only while the travel status is RETURN.
            btnBag.gameObject.SetActive(travel.sta == Control.TravelStatus.RETURN);
            RefreshClerkHead();
            SetMonsyInfo();
            GameObject map = null;
            var travelAgain = Control.TravelCtrl.GetIntance().CreateTravel();
            // state 1, 2 or 3 selects TravelMap1, TravelMap2 or TravelMap3 from the layout.ui
            // bundle. The copy is placed under imgState with zero local position and rotation and
            // unit scale.
            if (travelAgain.state==1)
            {
                map = TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap1");
            }
            else if (travelAgain.state == 2)
            {
                map = TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap2");
            }
            else if (travelAgain.state == 3)
            {
                map = TextrueManager.getInstance().LoadBundleObject("layout.ui", "TravelMap3");
            }

            var cell = GameObject.Instantiate(map);
            cell.transform.SetParent(imgState.transform);
            cell.transform.localScale = Vector3.one;
            cell.transform.localEulerAngles = Vector3.zero;
            cell.transform.localPosition = Vector3.zero;
        }

        void RefreshClerkHead()
        {
            var travel= Control.TravelCtrl.GetIntance().CreateTravel();
            int step = 0;
            // Exactly three slots are filled, so listMemObj and clerkList each need at least three
            // entries. A slot whose clerkId is 0 or below is hidden.
            for (int i = 0; i < 3; i++)
            {
                GameObject pObj;
                pObj = listMemObj[i];
                var headObj = FindComp<Image>(pObj, "imgHead");
                Text nameT = FindComp<Text>(pObj, "txtName");
                if (travel.clerkList[i].clerkId>0)
				{
                    var thisClerk = GameDataConfig.getConfigData("data_clerk", travel.clerkList[i].clerkId);
                    nameT.text = (string)thisClerk["name"];
                    headObj.sprite = GameBase.Common.GetClerkRoleSpr((string)thisClerk["res_name"]);
                    // Each clerk adds half its base_power, rounded by Convert.ToInt32, which
                    // rounds halves to even: 7 adds 4 (from 3.5) and 5 adds 2 (from 2.5).
                    step += System.Convert.ToInt32((int)thisClerk["base_power"] / 2f);

                }
				else
				{
                    pObj.SetActive(false);
                }
                headObj.SetNativeSize();
            }
            // SetMonsyInfo runs after this inside SetTravelInfo and writes its own txtStep value
            // from the travel's power.
            FindComp<Text>("txtStep").text = step.ToString();
        }

        void SetMonsyInfo()
        {
            GameObject mapObj = this.gameObject;
            Text txtCion = FindComp<Text>(mapObj, "txtCion");
            Text txtBagCount = FindComp<Text>(mapObj, "txtBagCount");
            Text txtStore = FindComp<Text>(mapObj, "txtStore");
            Text txtStep = FindComp<Text>(mapObj, "txtStep");
            var tData = Control.TravelCtrl.GetIntance().CreateTravel();
            txtCion.text = tData.cion.ToString();
            // These show the travel's maxBag and maxStore limits, not current counts.
            txtBagCount.text = tData.maxBag.ToString();
            txtStep.text = tData.power.ToString();
            txtStore.text = tData.maxStore.ToString();
        }

        /// <summary>
        /// Counts the clerk slots with a positive clerkId across the whole clerkList, not just the
        /// three slots shown.
        /// </summary>
        int ClerkCount()
        {
            var travel= Control.TravelCtrl.GetIntance().CreateTravel();
            int count = 0;
            foreach (var item in travel.clerkList)
            {
                if (item.clerkId>0)
                {
                    count += 1;
                }
            }
            return count;
        }
        void OnBtnGo()
        {
            // UITravelView opens only when the status is DO; the dialog closes in every status.
            if (Control.TravelCtrl.GetIntance().CreateTravel().sta == Control.TravelStatus.DO)
            {
                UIMgr.OpenUI("UITravelView");
            }
            OnBtnClose();
        }

        void OnBtnBag()
        {
            UIMgr.PopupUI("UITravelBag", TravelType.TRAVEL_BAG);
        }

        public override void OnBtnSide()
        {
            // While the status is DO, side taps are ignored and cannot close the dialog. Every
            // other status falls through to the base handling.
            if (Control.TravelCtrl.GetIntance().CreateTravel().sta == Control.TravelStatus.DO)
            {
                return;
            }
            base.OnBtnSide();
        }
    }
}
