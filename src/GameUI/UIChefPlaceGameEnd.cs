/*
 * Shows a chef master's menus that the player has not yet learned and lets the player learn one.
 * Start reads the master id from initData, keeps only menu ids with no recipe record, and sizes
 * the scroll list. The list then calls RefreshListView for each cell, which greys each required
 * ingredient the food bag cannot cover. Dragging is off during Start and turned back on in
 * StartEnd.
 */
using System;
using System.Collections.Generic;
using CircularScrollView;
using Control;
using GameBase;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    
    public class UIChefPlaceGameEnd : DlgBase
    {
        public UICircularScrollView menuListView;

        private List<int> menuList;
        private int masterId;

        /// <summary>
        /// Food bag entries as [itemId, count] pairs, read once in Start and only copied
        /// afterwards.
        /// </summary>
        private List<int[]> bagItemList;
        //INIT
        protected override void Awake()
        {
            menuList = new List<int>();
            // Registers the cell callback, which has to be in place before Start calls ShowList.
            menuListView.Init(RefreshListView);
        }
        
        protected override void Start()
        {
            menuListView.dragEnable(false);
            base.Start();
            // Loaded before ShowList, because cell refreshes read it.
            bagItemList = BagCtrl.GetIntance().GetBagIdList(GameBase.Type.ItemType.FOOD);
            masterId = (int)initData;
            Dictionary<string, JsonData> masterDic = GetConfigData("data_chef_master", masterId);
            menuList.Clear();
            for (int i = 0; i < masterDic["menu_list"].Count; i++)
            {
                int menuId = (int)masterDic["menu_list"][i];
                if (MenuCtrl.GetIntance().GetRecipeMenu(menuId) == null)
                {
                    menuList.Add(menuId);
                }
            }
            menuListView.ShowList(menuList.Count);
        }
        protected override void StartEnd()
        {
            base.StartEnd();
            menuListView.dragEnable(true);
        }

        public override void OnBtnSide()
        {
        }

        private void RefreshListView(GameObject cell, int index)
        {
            Image icon = FindComp<Image>(cell, "icon");
            Text txtName = FindComp<Text>(cell, "txtName");
            Image imgType = FindComp<Image>(cell, "imgType");
            // The scroll view's cell index starts at 1, so index 1 maps to menuList[0].
            int id = menuList[index - 1];
            Dictionary<string, JsonData> menuData = GetConfigData("data_menu", id);
            txtName.text = (string)menuData["name"];
            icon.sprite = GetUISpr("ItemIcon-" + (string)menuData["icon"]);
            icon.SetNativeSize();
            imgType.sprite = Common.GetFoodLvSprBg((int) menuData["star"]);

            int itemCount = menuData["fit_high"].Count;
            GameObject resNode = FindObj(cell, "nodeRes");
            // Each cell works on its own copy of the counts, so matching here never drains the
            // shared list between cells.
            List<int[]> tempbag = new List<int[]>();
            for (int i = 0; i < bagItemList.Count; i++)
            {
                tempbag.Add(new int[] {bagItemList[i][0], bagItemList[i][1]});
            }
            // Five fixed slots: slots past the fit_high count are hidden, and fit_high entries
            // beyond five are never shown.
            for (int i = 0; i < 5; i++)
            {
                GameObject item = FindObj(resNode,"item" + (i + 1));
                if (i >= itemCount)
                {
                    item.SetActive(false);
                    continue;
                }
                item.SetActive(true);
                Image itemIcon = FindComp<Image>(item,"nodeOn","icon");
                Image imgHave = FindComp<Image>(item,"nodeOn","imgHave");
                int fitId = (int) menuData["fit_high"][i];
                Dictionary<string,JsonData> itemData = GetConfigData("data_item",fitId);
                itemIcon.sprite = GetUISpr("ItemIcon-" + (string)itemData["icon"]);
                itemIcon.SetNativeSize();
                imgHave.gameObject.SetActive(false);

                bool isCount = false;
                // Each match uses up one unit, so a repeated ingredient needs that many units. For
                // example, fit_high [7,7] with bag [7,1] lights the first slot and greys the
                // second.
                for (int j = 0; j < tempbag.Count; j++)
                {
                    if (tempbag[j][0] == fitId && tempbag[j][1] > 0)
                    {
                        isCount = true;
                        tempbag[j][1]--;
                        break;
                    }
                }
                Common.GrayImage(itemIcon,!isCount);
            }

            GameObject rightBg = FindObj(cell,"rightBg");
            Button btnResearch = FindComp<Button>(rightBg,"btnResearch");
            GameObject txtTip = FindObj(rightBg,"txtTip");
            // Start already filtered out learned menus, so the tip shows only if a menu is learned
            // after the list was built.
            if (MenuCtrl.GetIntance().GetRecipeMenu(id) != null)
            {
                btnResearch.gameObject.SetActive(false);
                txtTip.SetActive(true);
            }
            else
            {
                btnResearch.gameObject.SetActive(true);
                txtTip.SetActive(false);
                // Clearing first keeps a reused cell from holding an earlier listener and firing
                // twice or studying the wrong id.
                btnResearch.onClick.RemoveAllListeners();
                btnResearch.onClick.AddListener(() =>
                {
                    OnBtnStudy(id);
                });
            }
        }
        
        //学习菜谱
        private void OnBtnStudy(int menuId)
        {
            MenuCtrl.GetIntance().AddMenuItem(menuId);
            // The dialog closes right after learning, so the list is never redrawn with the new
            // state.
            OnBtnClose();
        }
    }
}
