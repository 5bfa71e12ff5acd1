/*
 * A general confirm dialog driven by a TipData passed in as initData. Start sets the title,
 * content, optional button labels and which buttons appear. The OK and cancel handlers close the
 * dialog, then either run the caller's callback or perform an action chosen by tipType. id is
 * stored as an object and cast to int by each action that reads it, so callers must box an int for
 * those types.
 */
using UnityEngine;
using GameUI;
using GameBase;
using UnityEngine.UI;
using Control;
using System;
using GameMgr;
using GameNetCenter.LocalDataType;
using LitJson;

namespace GameUI
{
    public class UITip : DlgBase
    {
        public Button btnOk;
        public Button btnCancel;
        public Text txtContent;
        public Text txtTitle;
        private TipData tipData;

        protected override void Start()
        {
            base.Start();
            btnOk.onClick.AddListener(OnBtnOk);
            btnCancel.onClick.AddListener(OnBtnCancel);
            tipData = (TipData)initData;
            txtTitle.text = tipData.title;
            txtContent.text = tipData.content;
            // A null label string keeps the text already on the button's first child Text.
            if (tipData.sureStr != null)
                btnOk.transform.GetChild(0).gameObject.GetComponent<Text>().text = tipData.sureStr;
            if (tipData.cancelStr != null)
                btnCancel.transform.GetChild(0).gameObject.GetComponent<Text>().text = tipData.cancelStr;
            // NORMAL shows both buttons. SURE or CANCEL shows only that button and moves it to (0,
            // -115).
            btnOk.gameObject.SetActive(tipData.btnType == TipBtnType.SURE || tipData.btnType == TipBtnType.NORMAL);
            btnCancel.gameObject.SetActive(tipData.btnType == TipBtnType.CANCEL || tipData.btnType == TipBtnType.NORMAL);
            if (tipData.btnType == TipBtnType.SURE)
            {
                btnOk.transform.localPosition = new Vector3(0, -115, 0);
            }
            else if (tipData.btnType == TipBtnType.CANCEL)
            {
                btnCancel.transform.localPosition = new Vector3(0, -115, 0);
            }
        }

        public void OnBtnOk()
        {
            // Closes first, then either runs sureAction and stops, or dispatches on tipType.
            OnBtnClose();
            if (tipData.sureAction != null)
            {
                tipData.sureAction();
                return;
            }
            if (tipData.tipType == TipType.FIRE)
            {
                int id = (int)tipData.id;
                ClerkCtrl.GetIntance().FireClerk(id);
            }
            else if (tipData.tipType == TipType.TRAVEL)
            {
                TravelCtrl.GetIntance().OpenTravelType();
            }
            else if (tipData.tipType == TipType.TRAVEL_OPEN)
            {
                EventCenter.Send(EventType.OPEN_TRAVEL);
            }
            else if (tipData.tipType == TipType.TASK)
            {
                int id = (int)tipData.id;
                TaskCtrl.GetIntance().UpdateTaskStatus(id, GameTaskStatus.COMPLETE);
            }
            else if (tipData.tipType == TipType.WISH)
            {
                int wish_task_id = (int)tipData.id;
                CustomerCtrl.GetIntance().StartPrayGame(wish_task_id);
            }
            else if (tipData.tipType == TipType.STRESS)
            {
                int stress_id = (int)tipData.id;
                StressCtrl.GetIntance().StartStress(stress_id);
                EventCenter.Send(EventType.CLOSE_ALL_DLG);
            }
            else if(tipData.tipType==TipType.START_FIGHT)
            {
                EventCenter.Send(EventType.CLOSE_ALL_DLG);
                ContestCtrl.GetIntance().StartFight((int)tipData.id);
            }
            else if (tipData.tipType == TipType.FIGHT_COPY)
            {
                EventCenter.Send(EventType.CLOSE_ALL_DLG);
                UIMgr.PopupUI("UIStressCopy", (int)tipData.id);
            }
            else if(tipData.tipType ==TipType.WISH_COMPLETE){
                var wishData = GameDataConfig.getConfigData("data_wish_task", (int)tipData.id);

                if ((int)wishData["talk_end"] > 0)
                {
                    WishCtrl.GetIntance().EndWishTalk((int)tipData.id, (int)wishData["talk_end"], false);
                }
                else {
                    WishCtrl.GetIntance().CompleteWish((int)tipData.id);
                }
            }
        }

        public void OnBtnCancel()
        {
            OnBtnClose();
            // As with OK, a cancleAction replaces the per-type handling. Only TRAVEL and
            // FIGHT_COPY have a default action here.
            if (tipData.cancleAction != null)
            {
                tipData.cancleAction();
                return;
            }
            if (tipData.tipType == TipType.TRAVEL)
            {
                TravelCtrl.GetIntance().UpdatePosDone();
            }
            else if (tipData.tipType == TipType.FIGHT_COPY)
            {
                ContestCtrl.GetIntance().EndFight(false);
            }
        }

        /// <summary>
        /// The side tap does not consult cancleAction; it picks its action from tipType alone.
        /// </summary>
        public override void OnBtnSide()
        {
            if (tipData.tipType == TipType.TRAVEL)
            {
                TravelCtrl.GetIntance().UpdatePosDone();
            }
            else if (tipData.tipType == TipType.FIGHT_COPY)
            {
                ContestCtrl.GetIntance().EndFight(false);
            }
            else if (tipData.tipType == TipType.TRAVEL_OPEN) {
                // TRAVEL_OPEN returns before base.OnBtnSide, so this type skips the base side-tap
                // handling.
                return;
            }
            else if (tipData.tipType == TipType.WISH_COMPLETE)
            {
                var wishData = GameDataConfig.getConfigData("data_wish_task", (int)tipData.id);

                if ((int)wishData["talk_end"] > 0)
                {
                    WishCtrl.GetIntance().EndWishTalk((int)tipData.id, (int)wishData["talk_end"], false);
                }
                else
                {
                    WishCtrl.GetIntance().CompleteWish((int)tipData.id);
                }
            }
            base.OnBtnSide();
        }
        
    }

    /// <summary>
    /// Settings for one UITip: the texts, which buttons to show, the tipType for default actions,
    /// an optional id, and callbacks that override those actions. title has a preset default and
    /// content defaults to empty.
    /// </summary>
    public class TipData{
        public string title = "提示";
        public string content = "";
        public TipType tipType;
        public TipBtnType btnType;
        public string cancelStr;
        public string sureStr;
        public object id;
        public Action sureAction;
        public Action cancleAction;
    }
}
