/*
 * Shows the detail panel for one recipe: its config text, the player's level, experience, price
 * and feature slots, a list of food items that can be fed to it, and a panel that spends materials
 * and money to reroll one feature slot. Awake subscribes to three events and wires the list, and
 * Start reads the recipe from initData before drawing everything. After that, MENU_ATTR_UPDATE
 * drives an animated experience update and a rebuild of the item list, and MENU_FEATURES_UPDATE
 * redraws the slots. lv and curExp, stored by SetMenuLvInfo, are the starting point for the next
 * animation. itemIdList links the item list to item use, and fitItemList and FeaturesIndex link
 * the reroll panel to its buttons.
 */
using System;
using System.Collections.Generic;
using CircularScrollView;
using DG.Tweening;
using GameBase;
using GameBase.Type;
using GameMgr;
using GameNetCenter.LocalDataType;
using GameUI.Comp;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using static GameBase.Common;
using static GameBase.Constant;
using Random = UnityEngine.Random;

namespace GameUI
{
    public class UIFood : DlgBase
    {
        //分页按钮
        public TabBtn tabBtn;

        //特性按钮
        public List<Button> featuresBtn;
        
        //内容
        public GameObject content;

        //点击的道具数量
        private int clickItemCount;

        //菜谱数据
        private FoodInfoData foodData;

        //点击的按钮列表
        private List<GameObject> clickUseItem = new List<GameObject>();

        //环形列表
        public UICircularScrollView listItemView;

        //列表数据
        private List<int[]> itemIdList;

        //刷新特质列表
        private List<int> fitItemList;

        //厨师id
        private int chefId;

        //菜谱id
        private int foodId;

        //现在的等级
        private int lv;

        //经验值
        private int maxExp;

        //经验
        private int curExp;

        //长按的flag
        private bool flag;

        //是否有创造特性
        private bool isFeatures;

        //时间
        private DateTime time;

        //数值动画
        private Sequence expTwen;

        //菜单特性id
        private int featuresId;

        /// <summary>
        /// Each subscription here is paired with an Off in OnDestroy. The list gets its refresh and
        /// click callbacks before Start calls ShowList. InitRefreshFoodBtn runs only here, because
        /// it adds listeners and a second call would stack them.
        /// </summary>
        protected override void Awake()
        {
            EventCenter.On(EventType.MENU_ATTR_UPDATE, OnCookBack);
            EventCenter.On(EventType.MENU_FEATURES_UPDATE, SetFeaturesInfo);
            EventCenter.On<int>(EventType.MENU_NEW_FEATURES, NewFeatures);
            listItemView.Init(OnRefreshItem, OnClickItem);
            FindObj("nodeRefresh").SetActive(false);
            InitRefreshFoodBtn();
        }

        /// <summary>
        /// foodId must be set before SetFoodInfo and UpdateLvInfo, which both read it. initData
        /// must hold a FoodInfoData, or the cast throws.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            foodData = (FoodInfoData) initData;
            foodId = foodData.foodId;
            SetFoodInfo();
            UpdateLvInfo();
            OnItemUpdate();
            FindComp<Button>("btnRight").onClick.AddListener(OnBtnRight);
            FindComp<Button>("btnLeft").onClick.AddListener(OnBtnLeft);
            // The page arrows appear only in MAIN and HANDBOOK modes, the two modes whose paging
            // events OnBtnRight and OnBtnLeft send.
            FindComp<Button>("btnRight").gameObject.SetActive(foodData.showType == DlgShowType.MAIN||foodData.showType==DlgShowType.HANDBOOK);
            FindComp<Button>("btnLeft").gameObject.SetActive(foodData.showType == DlgShowType.MAIN||foodData.showType==DlgShowType.HANDBOOK);
            var nodeRefresh = FindObj("nodeRefresh");
            var btnHidden = FindComp<Button>(nodeRefresh, "btnHidden");
            FindComp<Button>(nodeRefresh, "btnSure").onClick
                .AddListener(OnBtnRefresh);
            // Hides the reroll panel without spending anything.
            btnHidden.onClick.AddListener(() => { nodeRefresh.SetActive(false); });
            featuresBtn[0].onClick.AddListener(OnBtnFeatures1);
            featuresBtn[1].onClick.AddListener(OnBtnFeatures2);
            featuresBtn[2].onClick.AddListener(OnBtnFeatures3);
            // Outside MAIN mode the first tab is hidden and the second one is selected. Only MAIN
            // mode registers the FOOD_DETAIL_SHOW task.
            if (foodData.showType != DlgShowType.MAIN)
            {
                tabBtn.HideIndex(0);
                tabBtn.SelectInex = 1;
            }
            else
            {
                Control.ControlBase<Control.TaskCtrl>.GetIntance().AddTask(Constant.FOOD_DETAIL_SHOW);
            }
        }

        /// <summary>
        /// Turns off dragging on the item list. OnBtnNodeRefresh calls this again after its open
        /// animation, so dragging stays off after the reroll panel opens.
        /// </summary>
        protected override void StartEnd()
        {
            listItemView.dragEnable(false);
            base.StartEnd();
        }

        protected override void OnDestroy()
        {
            EventCenter.Off(EventType.MENU_ATTR_UPDATE, OnCookBack);
            EventCenter.Off(EventType.MENU_FEATURES_UPDATE, SetFeaturesInfo);
            EventCenter.Off<int>(EventType.MENU_NEW_FEATURES, NewFeatures);
            // Clearing flag ends the long-press chain, because flagSta checks flag before each
            // repeated use.
            flag = false;
            base.OnDestroy();
        }

        /// <summary>
        /// Runs every frame and attaches press handlers to each cached item cell. The handlers are
        /// assigned with =, so running again replaces them instead of stacking them.
        /// </summary>
        protected override void Update()
        {
            for (int i = 0; i < clickUseItem.Count; i++)
            {
                // The copy j is needed because every lambda captures the same i. Without it, every
                // cell would report the final value of i.
                var j = i;
                
                //长按功能
                TouchEventListener.AddEventListenr(clickUseItem[i].gameObject).onPointDown = () =>
                {
                    flag = true;
                    flagSta(j);
                };
                TouchEventListener.AddEventListenr(clickUseItem[i].gameObject).onPointUp = () => { flag = false; };
            }
            
        }

        /// <summary>
        /// Uses one item, then schedules itself again after 250 ms with a repeat count of 1, so
        /// holding a cell uses one item about every quarter second. The chain stops when the
        /// pointer lifts (flag false) or when a new-feature popup sets isFeatures. For example, a
        /// one-second hold gives about five uses. The index is used directly as an itemIdList
        /// position in OnBtnUseItem.
        /// </summary>
        private void flagSta(int index)
        {
            if (!flag || isFeatures)
            {
                return;
            }
            
            OnBtnUseItem(index);
            GTimer.GetIntance().AddTimeTask(() =>
            {
                flagSta(index);
            }, 250, PETimeUnit.Millisecond, 1);
            
        }

        //下一页
        private void OnBtnRight()
        {
            // Handbook mode sends its own paging event. The argument is the step: 1 for next, -1
            // for previous.
            if (foodData.showType==DlgShowType.HANDBOOK)
            {
                EventCenter.Send(EventType.UIBTN_NEXT_MENU_HANDBOOK,1);
                return;
            }
            EventCenter.Send(EventType.UIBTN_NEXT_MENU, 1);
        }

        //上一页
        private void OnBtnLeft()
        {
            if (foodData.showType==DlgShowType.HANDBOOK)
            {
                EventCenter.Send(EventType.UIBTN_NEXT_MENU_HANDBOOK, -1);
                return;
            }
            EventCenter.Send(EventType.UIBTN_NEXT_MENU, -1);

        }

        /// <summary>
        /// Reads initData, not the data argument, so it relies on base.RefreshDlg having stored the
        /// new value there. The item list is not rebuilt here.
        /// </summary>
        public override void RefreshDlg(object data)
        {
            base.RefreshDlg(data);

            foodData = (FoodInfoData) initData;
            foodId = foodData.foodId;
            SetFoodInfo();
            UpdateLvInfo();
        }

        /// <summary>
        /// This is the level shown last time. -1 means nothing has been shown yet, so the first
        /// draw shows no change popup. If the level goes from 3 to 4, ShowNumAni gets +1.
        /// </summary>
        private int preLv = -1;

        /// <summary>
        /// This is the price shown last time. -1 skips the first popup. If the price goes from 40
        /// to 55, a +15 popup is shown.
        /// </summary>
        private int prePrice = -1;

        //设置菜谱详情
        private void SetFoodInfo()
        {
            // Fills only static config fields from data_menu: the food node, the type name and the
            // description.
            FindComp<NodeFood>("NodeFood").SetConfigFoodInfo(foodId);
            //菜谱类型
            var menuData = GameDataConfig.getConfigData("data_menu", foodId);
            FindComp<Text>("txtMenuType").text = GetMenuTypeName((int) menuData["base_type"]);
            //菜谱介绍
            FindComp<Text>("nodeDesc", "txtDesc").text = (string) menuData["desc"];
        }

        //更新等级信息
        private void UpdateLvInfo()
        {
            // The player's own level data is used in MAIN mode or whenever the player owns the
            // recipe. Otherwise the config-only level-1 view is shown.
            var menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodData.foodId);
            if (foodData.showType == DlgShowType.MAIN || menuData != null)
            {
                SetMenuLvInfo();
                SetFeaturesInfo();
            }
            else
            {
                SetBaseLvInfo();
            }
        }

        //设置菜譜等级信息
        private void SetMenuLvInfo()
        {
            // Requires GetMenuInfo to return data for foodId. At or above GetMaxLv, the bar is
            // full and a fixed label replaces the numbers. Below it, the threshold is
            // data_menu_exp for the current level. For example, exp 30 with a threshold of 120
            // gives a bar value of 0.25 and the text "30/120".
            MenuData menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            var nodeLv = FindObj("nodeLv");
            Text txtPrice = FindComp<Text>("txtPrice");
            Slider expPro = FindComp<Slider>(nodeLv, "lvPro");
            Text txtLv = FindComp<Text>(nodeLv, "txtLv");
            Text txtExp = FindComp<Text>(nodeLv, "txtExp");
            txtLv.text = "等级：" + menuData.lv;
            if (preLv >= 0 && preLv != menuData.lv)
                NodeNumAni.ShowNumAni(txtLv.gameObject, menuData.lv - preLv);
            preLv = menuData.lv;
            var price = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetPrice(foodId);
            txtPrice.text = price.ToString();
            if (prePrice >= 0 && prePrice != price)
                NodeNumAni.ShowNumAni(txtPrice.gameObject, price - prePrice);
            prePrice = price;
            int maxFeaturesLv = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMaxLv(foodId);
            if (menuData.lv >= maxFeaturesLv)
            {
                expPro.value = 1;
                txtExp.text = "满级";
            }
            else
            {
                int maxVal = (int) GetConfigData("data_menu_exp", menuData.lv)["exp"];
                expPro.value = (float) menuData.exp / (float) maxVal;
                txtExp.text = menuData.exp + "/" + maxVal;
            }

            // These become the starting values for the next UpdateMenuLv animation. This is why
            // every animation ends by calling this method again.
            lv = menuData.lv;
            curExp = menuData.exp;
        }

        //设置菜谱特性
        private void SetFeaturesInfo()
        {
            // Resetting isFeatures lets long-press item use continue after a new-feature popup.
            // This method also runs on MENU_FEATURES_UPDATE. Each child of nodeFeatures is one
            // slot. Slot i is shown only if open_features has an entry i, and that entry is the
            // level at which the slot unlocks.
            isFeatures = false;
            var menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            var nodeLv = FindObj("nodeLv");
            var nodeFeatures = FindObj(nodeLv, "nodeFeatures");
            var count = nodeFeatures.transform.childCount;
            var foodConfig = GetConfigData("data_menu", foodId);
            for (int i = 0; i < count; i++)
            {
                var item = nodeFeatures.transform.GetChild(i).gameObject;
                if (foodConfig["open_features"].Count > i)
                {
                    var j = i;

                    // Returns the id of the first owned feature whose lv matches the given level,
                    // or 0 when there is none. A result of 0 draws the slot as locked.
                    int GetLv(int lv)
                    {
                        for (int k = 0; k < menuData.featuresList.Count; k++)
                        {
                            if (menuData.featuresList[k].lv == lv)
                            {
                                return menuData.featuresList[k].id;
                            }
                        }

                        return 0;
                    }

                    item.SetActive(true);
                    var txtName = FindComp<Text>(item, "txtName");
                    var txtType = FindComp<Text>(item, "txtType");
                    var imglock = FindObj(item, "imgLock");
                    var lockTxt = FindComp<Text>(imglock, "txtLv");
                    var btnRefresh = FindComp<Button>(item, "btnRefresh");
                    // The old listeners are removed first because this method runs again on every
                    // features event. Without that, one click would open the reroll panel several
                    // times.
                    btnRefresh.onClick.RemoveAllListeners();
                    btnRefresh.onClick.AddListener(() => OnBtnNodeRefresh(j));
                    var id = GetLv((int) foodConfig["open_features"][i]);
                    if (id > 0)
                    {
                        imglock.gameObject.SetActive(false);
                        var featuesInfo = GetConfigData("data_menu_features", id);
                        txtName.text = (string) featuesInfo["name"];
                        txtName.color = GetFeaturesColor((int) featuesInfo["lv"]);
                    }
                    else
                    {
                        imglock.gameObject.SetActive(true);
                        txtName.text = "";
                    }

                    // A slot can be rerolled only after it has a feature.
                    btnRefresh.gameObject.SetActive(id > 0);
                    //菜谱的颜色
                    if ((int) foodConfig["star"] == 4 && i == count - 1)
                    {
                        // Only the last child slot of a 4-star recipe gets tier-4 colour. count is
                        // the child count, not the open_features count, so when the recipe opens
                        // fewer slots than there are children, that last child is hidden and every
                        // visible slot uses tier 1.
                        txtType.color = GetFeaturesColor(4);
                    }
                    else
                    {
                        txtType.color = GetFeaturesColor(1);
                    }
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }

        //更新菜譜等级
        private void UpdateMenuLv()
        {
            // Any running experience tween is jumped to its end before a new one is built, so two
            // animations never write to the bar at once.
            if (expTwen != null)
            {
                expTwen.Complete();
            }
            
            MenuData menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            var nodeLv = FindObj("nodeLv");
            Slider expPro = FindComp<Slider>(nodeLv, "lvPro");
            Text txtExp = FindComp<Text>(nodeLv, "txtExp");

            //最大等级
            var maxLv = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMaxLv(foodId);
            //当前等级
            var nowLv = menuData.lv;
            // nowMax is the threshold for the new level. At max level, the row for maxLv - 1 is
            // used instead. preMax is the threshold for the old stored level lv.
            var data = GetConfigData("data_menu_exp", menuData.lv);
            int nowMax = (int) data["exp"];
            if (nowLv >= maxLv)
            {
                data = GetConfigData("data_menu_exp", maxLv - 1);
                nowMax = (int) data["exp"];
            }

            data = GetConfigData("data_menu_exp", lv);
            int preMax = (int) data["exp"];
            var nowExp = menuData.exp;
            // There are three cases. If the level is unchanged, the bar tweens from curExp to the
            // new exp against nowMax. If the recipe just reached max level, it tweens against the
            // old threshold. If it levelled up normally, the bar fills to preMax, redraws at the
            // new level with a sound, then counts from 0 to the new exp against nowMax.
            if (nowLv == lv) //刚开始等级一样,就简单加经验
            {
                expTwen = DOTween.Sequence();
                expTwen.Append(DOTween.To(v =>
                {
                    // Values in between are rounded up, so the counter shows whole numbers only
                    // and reaches the target on the last frame.
                    var txt = Mathf.CeilToInt(v);
                    txtExp.text = txt + "/" + nowMax;
                    expPro.value = v / nowMax;
                }, curExp, nowExp, 0.2f));
                expTwen.OnComplete(() =>
                {
                    SetMenuLvInfo();
                    expTwen = null;
                });
                expTwen.SetAutoKill();
            }
            else if (nowLv >= maxLv) //变成满级了
            {
                expTwen = DOTween.Sequence();
                expTwen.Append(DOTween.To(v =>
                {
                    var txt = Mathf.CeilToInt(v);
                    txtExp.text = txt + "/" + preMax;
                    expPro.value = v / preMax;
                }, curExp, nowExp, 0.2f));
                expTwen.OnComplete(() =>
                {
                    SetMenuLvInfo();
                    expTwen = null;
                });
                expTwen.SetAutoKill();
            }
            else //正常增加经验值
            {
                // For example, level 2 at 90/100 gains 30 exp and becomes level 3 at 20/150. The
                // bar goes 90→100 of 100, SetMenuLvInfo stores lv 3, and the bar then goes 0→20 of
                // 150.
                expTwen = DOTween.Sequence();
                expTwen.Append(DOTween.To(v =>
                {
                    var txt = Mathf.CeilToInt(v);
                    txtExp.text = txt + "/" + preMax;
                    expPro.value = v / preMax;
                }, curExp, preMax, 0.3f));
                expTwen.AppendCallback(() =>
                {
                    SetMenuLvInfo();
                    //升级的音效
                    AudioMgr.GetIntance().playSound(AudioSoundType.SUCESS);
                });
                expTwen.Append(DOTween.To(v =>
                {
                    var txt = Mathf.CeilToInt(v);
                    txtExp.text = txt + "/" + nowMax;
                    expPro.value = v / nowMax;
                }, 0, nowExp, 0.3f));
                expTwen.OnComplete(() =>
                {
                    SetMenuLvInfo();
                    expTwen = null;
                });
                expTwen.SetAutoKill();
            }
        }

        //物品数据
        private void OnItemUpdate()
        {
            // The list is hidden in shop mode and for recipes the player does not own. Neither
            // case returns any items to feed.
            if (Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodData.foodId) == null||foodData.showType==DlgShowType.SHOP)
            {
                listItemView.gameObject.SetActive(false);
                return;
            }
            // Each entry is an int array: [0] is the item id, [1] is the owned count, and [2] is
            // passed as the last argument of UseItem.
            itemIdList = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemAllIdList(ItemType.FOOD, 5);
            listItemView.ShowList(itemIdList.Count);
            var childCount = content.transform.childCount;
            // The cell cache is rebuilt only when the number of content children changes.
            // clickItemCount starts at 0, so the first non-empty list always fills it. Cells are
            // cached in child order.
            if (clickItemCount == childCount)
                return;
            clickUseItem.Clear();
            for (int i = 0; i < childCount; i++)
            {
                var clone = content.transform.GetChild(i).gameObject;
                clickUseItem.Add(clone);
            }

            clickItemCount = childCount;
        }

        /// <summary>
        /// Reads itemIdList at index - 1, so cell indices here are one-based: cell 1 shows entry 0.
        /// The displayed gain is effect_value[0][1] from the item config, shown as "+N".
        /// </summary>
        private void OnRefreshItem(GameObject cell, int index)
        {
            var icon = FindComp<Image>(cell, "icon");
            var count = FindComp<Text>(cell, "txtCount");
            var exp = FindComp<Text>(cell, "txtExp");
            var name = FindComp<Text>(cell, "txtName");
            var data = itemIdList[index - 1];
            var jd = GetConfigData("data_item", data[0]);
            count.text = data[1].ToString();
            icon.sprite = GetUISpr("ItemIcon-" + (string) jd["icon"]);
            var jdv = (int) jd["effect_value"][0][1];
            exp.text = "+" + jdv.ToString();
            name.text = (string) jd["name"];
        }

        private void OnClickItem(GameObject cell, int index)
        {
        }

        /// <summary>
        /// Animates the experience change first, then reloads the item counts. This runs when
        /// MENU_ATTR_UPDATE is raised.
        /// </summary>
        private void OnCookBack()
        {
            UpdateMenuLv();
            OnItemUpdate();
        }

        //使用道具增加经验
        private void OnBtnUseItem(int index)
        {
            // At max level this only shows a tip. An entry with a count of 0 does nothing.
            // Otherwise it asks MenuCtrl to use one item. The display is not updated here; it
            // updates in OnCookBack.
            MenuData menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            int maxVal = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMaxLv(foodId);
            if (menuData.lv >= maxVal)
            {
                EventCenter.Send(EventType.UI_TIP, "已满级，不可升级");
                return;
            }

            var data = itemIdList[index];
            if (data[1] == 0)
                return;
            Control.ControlBase<Control.MenuCtrl>.GetIntance().UseItem(foodId, data[0], 1, 0, data[2]);
        }

        //设置基础等级
        private void SetBaseLvInfo()
        {
            //找到菜谱详情
            var foodData = GetConfigData("data_menu", this.foodData.foodId);
            // Draws the view for a recipe the player does not own. Price comes from the config
            // income, the level is 1 with 0 exp, and every open slot is locked with no reroll
            // button. The local foodData hides the field of the same name, which is why the field
            // is reached through this.foodData.
            var nodeLv = FindObj("nodeLv");
            Text txtPrice = FindComp<Text>("txtPrice");
            Slider expPro = FindComp<Slider>(nodeLv, "lvPro");
            Text txtLv = FindComp<Text>(nodeLv, "txtLv");
            Text txtExp = FindComp<Text>(nodeLv, "txtExp");
            txtPrice.text = ((int) foodData["income"]).ToString();
            txtLv.text = "等级：1";
            int maxVal = (int) GetConfigData("data_menu_exp", 1)["exp"];
            // Integer division, so the bar value is 0.
            expPro.value = 0 / maxVal;
            txtExp.text = 0 + "/" + maxVal;
            //设置特性
            var nodeFeatures = FindObj(nodeLv, "nodeFeatures");
            var count = nodeFeatures.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                var item = nodeFeatures.transform.GetChild(i).gameObject;
                if (foodData["open_features"].Count > i)
                {
                    item.SetActive(true);
                    var txtName = FindComp<Text>(item, "txtName");
                    var txtType = FindComp<Text>(item, "txtType");
                    var imgLock = FindObj(item, "imgLock");
                    var lockTxt = FindComp<Text>(imgLock, "txtLv");
                    var btnRefresh = FindComp<Button>(item, "btnRefresh");
                    btnRefresh.gameObject.SetActive(false);
                    imgLock.gameObject.SetActive(true);
                    txtName.text = "";
                    //菜谱的颜色
                    if ((int) foodData["star"] == 4 && i == count - 1)
                    {
                        txtType.color = GetFeaturesColor(4);
                    }
                    else
                    {
                        txtType.color = GetFeaturesColor(1);
                    }
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Holds the slot chosen by OnBtnNodeRefresh and read by OnBtnRefresh. It is -1 until a
        /// slot is chosen.
        /// </summary>
        private int FeaturesIndex = -1;

        //菜谱星级类型
        private void OnBtnType()
        {
            // Looks up the star type from the recipe's star value and shows its name and
            // description in a tip 120 units above the dialog.
            var data = GameDataConfig.getConfigData("data_menu", this.foodData.foodId);
            var config = GetConfigData("data_menu_star_type", (int) data["star"]);
            NodeDescTip.ShowDesc(
                new NodeDescTipData()
                {
                    title = (string) config["name"],
                    desc = (string) config["desc"],
                    other = ""
                },
                gameObject, new Vector3(0, 120, 0));
        }

        /// <summary>
        /// The three feature buttons pass slot numbers that start at 1.
        /// </summary>
        private void OnBtnFeatures1()
        {
            ShowFeatures(1);
        }

        private void OnBtnFeatures2()
        {
            ShowFeatures(2);
        }

        private void OnBtnFeatures3()
        {
            ShowFeatures(3);
        }

        //展示特性
        private void ShowFeatures(int index)
        {
            // index counts from 1. For example, with open_features [1,5,10], index 2 reads level 5
            // and shows the owned feature unlocked at level 5. If the recipe has fewer slots, or
            // no feature exists for that level, no tip is shown.
            var data = GetConfigData("data_menu", this.foodData.foodId);
            if (data["open_features"].Count < index)
            {
                return;
            }

            var lv = (int) data["open_features"][index - 1];
            var id = IsOpen(this.foodData.foodId, lv);
            if (id == 0)
            {
                return;
            }

            var data2 = GetConfigData("data_menu_features", id);
            NodeDescTip.ShowDesc(
                new NodeDescTipData()
                {
                    title = (string) data2["name"],
                    desc = (string) data2["desc"],
                    other = (string) data2["desc_add"]
                },
                gameObject, new Vector3(0, 100, 0));
        }

        //是否开启了菜谱特性
        private int IsOpen(int menuId, int lv)
        {
            // Returns 0 for a recipe the player does not own. Otherwise it works like GetLv: the
            // id of the first feature matching lv, or 0.
            MenuData menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(menuId);
            if (menuData == null)
                return 0;
            for (int i = 0; i < menuData.featuresList.Count; i++)
            {
                if (menuData.featuresList[i].lv == lv)
                    return menuData.featuresList[i].id;
            }

            return 0;
        }

        //点击刷新按钮
        private void OnBtnNodeRefresh(int index)
        {
            // Records which slot will be rerolled. The panel scales from 0 to 1 over 0.2 s with an
            // OutBack ease, and StartEnd runs when that finishes. The panel content is filled
            // right away.
            FeaturesIndex = index;
            var nodeRefresh = FindObj("nodeRefresh");
            nodeRefresh.transform.localScale = Vector3.zero;
            nodeRefresh.transform.DOScale(new Vector3(1, 1, 1), 0.2f).OnComplete(() => { StartEnd(); })
                .SetEase(Ease.OutBack);
            nodeRefresh.SetActive(true);
            SetNodeRefresh();
        }

        //新的创造特性
        private void NewFeatures(int id)
        {
            // Setting isFeatures stops any long-press chain while the popup is open. The popup
            // receives [foodId, feature id].
            isFeatures = true;
            featuresId = id;
            List<int> lis = new List<int>();
            lis.Add((foodData.foodId));
            lis.Add(id);
            UIMgr.PopupUI("UINewFeatures", lis);
        }

        //重新设置等级信息
        private void RefreshMenuLvInfo()
        {
            // Does nothing until NewFeatures has stored a feature id.
            if (featuresId == 0)
            {
                return;
            }

            SetMenuLvInfo();
        }

        //设置刷新面板
        private void SetNodeRefresh()
        {
            //扣费用
            var nodeRefresh = FindObj("nodeRefresh");
            // The cost shown is ten times the menu price. For example, a price of 25 shows 250,
            // the same amount OnBtnRefresh charges.
            var txtPrice = FindComp<Text>(nodeRefresh, "txtPrice");
            var itemList = FindObj(nodeRefresh, "itemList");
            var childCount = itemList.transform.childCount;
            var menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodData.foodId);
            txtPrice.text = (menuData.price * 10).ToString();
            //设置材料
            var dts = GameDataConfig.getConfigData("data_menu", foodData.foodId)["fit_high"];
            if (fitItemList == null)
            {
                fitItemList = new List<int>();
            }
            else
            {
                fitItemList.Clear();
            }

            //原材料数量
            var preCount = 0;
            //同类型原材料数量
            var j = 0;
            // Each fit_high entry needs one item. j counts earlier adjacent entries with the same
            // id, so the nth copy turns red when fewer than n are owned. For example, with
            // [101,101,102] and one 101 owned, the first 101 row is white and the second is red.
            // Both rows still show "1/1".
            for (int i = 0; i < childCount; i++)
            {
                var ob = itemList.transform.GetChild(i).gameObject;
                if (dts.Count > i)
                {
                    var icon = FindComp<Image>(ob, "icon");
                    var txtName = FindComp<Text>(ob, "txtName");
                    var txtCount = FindComp<Text>(ob, "txtCount");
                    var id = (int) dts[i];
                    if (preCount == id)
                    {
                        j++;
                    }
                    else
                    {
                        j = 0;
                    }

                    fitItemList.Add(id);
                    var count = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(id);
                    var data = GameDataConfig.getConfigData("data_item", id);
                    icon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string) data["icon"]);
                    txtName.text = (string) data["name"];
                    //刷新会消耗原材料,有些数量不够判断
                    if ((count - j) < 1)
                    {
                        txtCount.text = ColorText("red", $"{count}/{1}");
                    }
                    else
                    {
                        txtCount.text = ColorText("white", $"{count}/{1}");
                    }


                    // preCount holds the previous entry's id, starting at 0. Only neighbouring
                    // duplicates are counted, because j resets whenever the id changes.
                    preCount = id;
                }
                else
                {
                    // Slots beyond the fit_high list are hidden and have no entry in fitItemList.
                    ob.SetActive(false);
                }
            }
        }

        //刷新菜单特性
        private void OnBtnRefresh()
        {
            // If FeaturesMaterial returns false, nothing is spent. Otherwise one item is removed
            // per fit_high entry, so a repeated id is removed once for each time it appears. Then
            // price × 10 money is charged, the slot in FeaturesIndex is rerolled, and the panel is
            // redrawn to show the new counts.
            var isEnough = Control.ControlBase<Control.MenuCtrl>.GetIntance().FeaturesMaterial(foodData.foodId);
            if (!isEnough)
            {
                return;
            }

            var dts = GameDataConfig.getConfigData("data_menu", foodData.foodId)["fit_high"];
            for (int i = 0; i < dts.Count; i++)
            {
                var id = (int) dts[i];
                Control.ControlBase<Control.BagCtrl>.GetIntance().UseBagItem(id, 1);
            }

            var menuData = Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(foodData.foodId);
            Control.ControlBase<Control.PlayerCtrl>.GetIntance().UseMoney(menuData.price * 10, true);
            Control.ControlBase<Control.MenuCtrl>.GetIntance().RefreshMenuFeatures(foodData.foodId, FeaturesIndex);
            SetNodeRefresh();
        }

        //初始化刷新面板的按钮
        private void InitRefreshFoodBtn()
        {
            // Adds one click listener per material slot. This is called only from Awake. The j
            // copy keeps each listener tied to its own slot.
            var nodeRefresh = FindObj("nodeRefresh");
            var itemList = FindObj(nodeRefresh, "itemList");
            var childCount = itemList.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                var ob = itemList.transform.GetChild(i).gameObject;
                var btn = FindComp<Button>(ob, "imgBg");
                var j = i;
                btn.onClick.AddListener(() => { OnBtnRefreshItem(j); });
            }
        }

        //刷新原材料展示
        private void OnBtnRefreshItem(int index)
        {
            // Needs SetNodeRefresh to have filled fitItemList first. Only visible slots can be
            // clicked, so index stays inside the list. The popup receives [0, item id, owned
            // count].
            var id = fitItemList[index];
            List<int> lis = new List<int>();
            lis.Add(0);
            lis.Add(id);
            var have = Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(id);
            lis.Add(have);
            UIMgr.PopupUI("UITipItem", lis);
        }
    }
}
