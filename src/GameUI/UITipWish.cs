/*
 * Shows the details of one wish task or one stress task and lets the player start it. TipWishData
 * chooses the source: type 1 reads data_wish_task and WishCtrl, while any other type reads
 * data_stress and StressCtrl. Both paths show description, cost, time and the customer's portrait,
 * and show the start button only while the task's state is 0. OnBtnStart repeats that state check
 * and refuses while another task of the same kind is in progress. It closes the dialog only when
 * the controller reports that the start succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using Control;
using GameBase;


namespace GameUI
{
    public class TipWishData
    {
        /// <summary>
        /// 1 selects a wish task; any other value selects a stress task.
        /// </summary>
        public int type;
        /// <summary>
        /// Row id in data_wish_task or data_stress, depending on type.
        /// </summary>
        public int id;
    }

    public class UITipWish : DlgBase
    {
        public Button btnStart;
        public Text txtDesc;
        public Text txtCost;
        public Text txtTime;
        public Image imgHead;

        private TipWishData wishData;

        protected override void Start()
        {
            base.Start();

            wishData = (TipWishData)initData;

            btnStart.onClick.AddListener(OnBtnStart);

            if (wishData.type == 1)
            {
                SetWishInfo(wishData.id);
            }
            else
            {
                SetStressInfo(wishData.id);
            }
            

        } 
        
        /// <summary>
        /// 愿望任务
        /// </summary>
        void SetWishInfo(int wishId)
        {
            Dictionary<string, JsonData> item = GameMgr.GameDataConfig.getConfigData("data_wish_task", wishId);
            txtDesc.text = Common.convHtml((string)item["desc"]);
            txtCost.text = ((int)item["cost"]).ToString();
            // The configured time is scaled by Constant._hourUnit and by 1000 before FormatTime4
            // formats it.
            txtTime.text = Common.FormatTime4((int)item["time"] * Constant._hourUnit * 1000);
            Dictionary<string, JsonData> member = GetConfigData("data_customer", (int)item["role_id"]);
            imgHead.sprite = Common.GetCustomerRoleSpr((string)member["res_name"]);
            imgHead.SetNativeSize();
            if ((int)WishCtrl.GetIntance().GetWishData(wishId).state == 0)
            {
                btnStart.gameObject.SetActive(true);
            } else
            {
                btnStart.gameObject.SetActive(false);
            }
        }

        /// <summary>
        ///  压力任务
        /// </summary>
        /// <param name="stressId"></param>
        void SetStressInfo(int stressId)
        {
            Dictionary<string, JsonData> item = GameMgr.GameDataConfig.getConfigData("data_stress", stressId);
            txtDesc.text = Common.convHtml((string)item["desc"]);
            txtCost.text = ((int)item["cost"]).ToString();
            // Stress tasks show a fixed arrival text instead of a duration.
            txtTime.text = "第二天巳时进店";
            Dictionary<string, JsonData> member = GetConfigData("data_customer", (int)item["role_id"]);
            imgHead.sprite = Common.GetCustomerRoleSpr((string)member["res_name"]);
            imgHead.SetNativeSize();
            if ((int)StressCtrl.GetIntance().GetStressData(stressId).sta == 0)
            {
                btnStart.gameObject.SetActive(true);
            }
            else
            {
                btnStart.gameObject.SetActive(false);
            }
        }

        void OnBtnStart()
        {
            if (wishData.type == 1)
            {
                int wishId = wishData.id;
                // A completed wish ignores the button even if it is visible.
                if (WishCtrl.GetIntance().GetWishData(wishId).state == WishState.COMPLETE)
                {
                    return;
                }

                //已经有正在展示的愿望
                if(WishCtrl.GetIntance().HasProWish())
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "已经有正在完成的心愿了呢，别着急，一个一个来吧！");
                    return;
                }

                if (WishCtrl.GetIntance().StartWish(wishId))
                {
                    OnBtnClose();
                }
            } else
            {
                // Any non-zero state ignores the button, matching the visibility rule in
                // SetStressInfo.
                if((int)StressCtrl.GetIntance().GetStressData(wishData.id).sta != 0)
                {
                    return;
                }

                if(StressCtrl.GetIntance().HasProStress())
                {
                    // Only one stress task may be in progress at a time.
                    EventCenter.Send<string>(EventType.UI_TIP, "只能同时邀请一个顾客");
                    return;
                }

                if (StressCtrl.GetIntance().StartStress(wishData.id))
                {
                    OnBtnClose();
                }
            }
        }
    }
}
