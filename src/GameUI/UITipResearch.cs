/*
 * Shows the result of a dish research attempt and passes the outcome on once the player confirms.
 * Start unpacks the popup's data list as menu id, result flag and finish value. SetTip then builds
 * either the failure message or the success card, which counts the dish price up and fills the
 * dish's feature slots. The confirm button stays hidden until SetTip reveals it. Pressing it
 * starts a talk and waits for TRAVEL_TALK_END, and only then does talkEnd record the research
 * state, open UIFoodResearch and close this dialog. OnDestroy removes that event handler.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using Control;
using GameUI.Comp;
using GameBase;
using GameNetCenter;
using GameNetCenter.LocalDataType;


namespace GameUI
{
    public class UITipResearch : DlgBase
    {
        /// <summary>
        /// Menu config id of the researched dish; it keys the data_menu row, the MenuCtrl lookups
        /// and SetResearchSta.
        /// </summary>
        int baseId;
        int type; // 0失败，1成功
        /// <summary>
        /// Never read here except to pass unchanged to SetResearchSta after the talk ends.
        /// </summary>
        int finish;
        Button btnSure;

        protected override void Awake()
        {
            btnSure = this.FindComp<Button>("btnSure");
            btnSure.onClick.AddListener(OnBtnSure);
            // Hidden so the player cannot confirm early; the failure branch reveals it at once,
            // the success branch only when the price count finishes.
            btnSure.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            // initData must be a List<int> with at least three entries, in the order menu id,
            // result flag, finish value; any other type throws on this cast.
            List<int> tips = (List<int>)(initData);
            baseId = tips[0];
            type = tips[1];
            finish = tips[2];
            SetTip();
        }

        public override void OnBtnSide()
        {

        }

        protected override void OnDestroy()
        {
            // Drops the handler added in OnBtnSure so that a talk ending after the dialog is
            // destroyed does not reach talkEnd.
            EventCenter.Off(EventType.TRAVEL_TALK_END, talkEnd);
            base.OnDestroy();
        }

        void SetTip()
        {
            GameObject fail = FindObj("fail");
            GameObject sucess = FindObj("sucess");
            // A type other than 0 or 1 hides both nodes, and the switch below matches no case, so
            // the confirm button never appears.
            fail.SetActive(type == 0);
            sucess.SetActive(type == 1);

            Dictionary<string, JsonData> item = GameMgr.GameDataConfig.getConfigData("data_menu", baseId);

            switch (type)
            {
                case 0:
                    this.FindComp<Text>(fail, "txt").text = "很遗憾，菜品" + (string)item["name"] + "研发失败了......";
                    // Failure and success pass different values to SetLuckNum: 33 here, 10 at the
                    // end of the success branch.
                    MenuCtrl.GetIntance().SetLuckNum(33);
                    btnSure.gameObject.SetActive(true);
                    break;
                case 1:
                    GameObject info = FindObj(sucess, "info");
                    NodeFood nodeFood = this.FindComp<NodeFood>(info, "NodeFood");
                    nodeFood.SetFoodInfo(baseId);
                    nodeFood.SetClickAct(OnBtnShow);
                    Text txtPrice = this.FindComp<Text>(nodeFood.gameObject, "txtPrice");
                    // The target price is whatever the price label holds at this point; the text
                    // must parse as an integer or Convert.ToInt32 throws.
                    int finishPrice = Convert.ToInt32(txtPrice.text);
                    txtPrice.text = "0";

                    // Counts the label up from 0 to the price over 1.5 seconds, flooring each
                    // step; with a price of 120 the label shows 59 when the tween value is 59.7.
                    // The confirm button appears only on completion.
                    DOTween.To(
                        delegate (float value) {
                            var temp = Math.Floor(value);
                            txtPrice.text = temp.ToString();
                        }, 0, finishPrice, 1.5f).OnComplete(delegate () {
                            btnSure.gameObject.SetActive(true);
                        });


                    // 显示菜品属性
                    MenuData menuData = MenuCtrl.GetIntance().GetMenuInfo(baseId);

                    GameObject nodeFeatures = FindObj(info, "nodeFeatures");
                    int nodeCount = nodeFeatures.transform.childCount;
                    for (int i = 0; i < nodeCount; i++)
                    {
                        GameObject node = nodeFeatures.transform.GetChild(i).gameObject;
                        // Each child node stands for one entry of the dish's open_features levels;
                        // with open_features [1,3,5] and four child nodes, the fourth node is
                        // hidden.
                        if (item["open_features"].Count > i)
                        {
                            node.SetActive(true);
                            Text txtName = this.FindComp<Text>(node, "txtName");
                            Text txtType = this.FindComp<Text>(node, "txtType");
                            GameObject imgLock = FindObj(node, "imgLock");
                            int lvNeedCook = (int)item["open_features"][i];
                            int id = 0;
                            // With the dish at level 3 and thresholds [1,3,5], nodes 0 and 1
                            // unlock and show a feature name, while node 2 shows the lock and an
                            // empty name.
                            if (menuData.lv >= lvNeedCook)
                            {
                                imgLock.gameObject.SetActive(false);
                                // Picks the learned feature whose lv equals this slot's threshold;
                                // if several match, the last one in the list wins.
                                for (int j = 0; j < menuData.featuresList.Count; j++)
                                {
                                    if (menuData.featuresList[j].lv == lvNeedCook)
                                    {
                                        id = menuData.featuresList[j].id;
                                    }
                                }
                                var menufeatures = GetConfigData("data_menu_features", id);
                                txtName.text = (string)menufeatures["name"];
                                txtName.color = Constant.GetFeaturesColor((int)menufeatures["lv"]);
                            }
                            else
                            {
                                imgLock.gameObject.SetActive(true);
                                txtName.text = "";
                            }

                            // Only the last child node of a four-star dish gets the tier-4 type
                            // colour; every other shown node uses tier 1.
                            if ((int)item["star"] == 4 && i == nodeCount - 1)
                            {
                                txtType.color = Constant.GetFeaturesColor(4);
                            }
                            else
                            {
                                txtType.color = Constant.GetFeaturesColor(1);
                            }
                        } else
                        {
                            node.SetActive(false);
                        }
                       
                    }


                    MenuCtrl.GetIntance().SetLuckNum(10);
                    break;
            }
        }

        void OnBtnSure()
        {
            Common.SetTasktalk(11055, -1);
            // talkEnd is registered after the talk is started and runs when TRAVEL_TALK_END fires.
            EventCenter.On(EventType.TRAVEL_TALK_END, talkEnd);
        }

        void talkEnd()
        {
            MenuCtrl.GetIntance().SetResearchSta(baseId, finish);
            UIMgr.PopupUI("UIFoodResearch", null);
            OnBtnClose();
        }

        void OnBtnShow(int foodId)
        {
            // Opens the food detail popup for the tapped dish in MAIN display mode.
            FoodInfoData data = new FoodInfoData();
            data.foodId = foodId;
            data.showType = DlgShowType.MAIN;
            UIMgr.PopupUI("UIFood", data);
        }
    }
}
