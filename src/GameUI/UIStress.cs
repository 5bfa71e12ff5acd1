/*
 * Lists the stress guests from StressCtrl and labels each one as invited or open to invite.
 * Tapping a guest asks for confirmation through UITip with TipType.STRESS, carrying the guest's
 * id. STRESS_UPDATE rebuilds the list from fresh ids, and OnDestroy removes that subscription.
 * Dragging is switched off in Start and back on in StartEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace GameUI
{
    //压力界面
    public class UIStress : DlgBase
    {
        public CircularScrollView.UICircularScrollView listView;
        List<int> stressList;
        protected override void Awake()
        {
            this.listView.Init(this.RefreshWish, this.OnClickCell);
            EventCenter.On(EventType.STRESS_UPDATE, UpdateStress);
        }
        protected override void Start()
        {
            // Dragging stays off between Start and StartEnd, so the list cannot be scrolled during
            // that span.
            this.listView.dragEnable(false);
            base.Start();
            Init();
        }
        protected override void StartEnd()
        {
            this.listView.dragEnable(true);
            base.StartEnd();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.STRESS_UPDATE, UpdateStress);
        }
        private void UpdateStress()
        {
            // Reloading the id list before ShowList keeps cell indices matched to the current
            // stress ids.
            this.stressList = Control.StressCtrl.GetIntance().GetStressList();
            listView.ShowList(this.stressList.Count);
        }
        private void Init()
        {
            this.stressList = Control.StressCtrl.GetIntance().GetStressList();
            listView.ShowList(this.stressList.Count);
        }
        //刷新项
        private void RefreshWish(GameObject cell, int index)
        {
            Text txtName = this.FindComp<Text>(cell, "txtName");
            Text txtDesc = this.FindComp<Text>(cell, "txtDesc");
            Text txtSta = this.FindComp<Text>(cell, "txtSta");

            int stId = stressList[index - 1];
            var data = GameMgr.GameDataConfig.getConfigData("data_stress", stId);
            txtName.text = (string)data["name"];
            txtDesc.text = GameBase.Common.convHtml((string)data["desc"]);
            Control.StressData dt = Control.StressCtrl.GetIntance().GetStressData(stId);
            // Guests in START or ENTER are labelled as invited; any other state shows the invite
            // prompt.
            if (dt.sta == Control.StressState.START || dt.sta == Control.StressState.ENTER)
            {
                txtSta.text = "已邀请";
            }else
            {
                txtSta.text = "点击邀请";
            }
            
        }
        //点击单项
        private void OnClickCell(GameObject cell, int index)
        {
            int stId = stressList[index - 1];
            Control.StressData dt = Control.StressCtrl.GetIntance().GetStressData(stId);
            //判断压力是否可参观
            if (dt.sta != Control.StressState.START)
            {
                return;
            }
            //检查同一时间是否有观众
            if (Control.StressCtrl.GetIntance().HasProStress())
            {
                EventCenter.Send<string>(EventType.UI_TIP, "只能同时邀请一个顾客");
                return;
            }
            Dictionary<string, JsonData> jj = GetConfigData("data_stress", stId);
            var tipData = new TipData();
            tipData.tipType = TipType.STRESS;
            tipData.title = "提示";
            tipData.content = "是否邀请"+GameBase.Common.ColorText("green", (string)jj["name"])+ " ?";
            // The stress id goes with the tip as tipData.id; the question shows the guest's name
            // in green.
            tipData.id = stId;
            UIMgr.PopupUI("UITip", tipData);
        }
    }
} //End Of Namespace
