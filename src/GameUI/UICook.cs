/*
 * Screen for one menu dish, whose id comes from initData. It shows the dish's name, star, price,
 * level, experience, features and head chef, plus a list of food items that add experience. Using
 * an item goes through MenuCtrl.UseItem; the MENU_ATTR_UPDATE event then runs OnCookBack, which
 * animates the experience bar and rebuilds the item list. SetMenuLvInfo stores the level and
 * experience it last drew in lv and curExp, and the animation starts from those values. preLv and
 * prePrice drive the floating number deltas. Holding a use button repeats the item every 300 ms
 * while flag stays true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Control;
using GameNetCenter;
using LitJson;

namespace GameUI
{
    public class UICook : DlgBase
    {
        public Button btnChef;
        public Button btnDelChef;
        public Text txtSay;
        public GameObject content;

        //厨师列表
        public GameObject panelClerkList;
        public CircularScrollView.UICircularScrollView clerkListView;

        // 物品列表
        public CircularScrollView.UICircularScrollView listItemView;

        //厨师列表
        private int selectIndex = -1;
        /// <summary>
        /// Clerk ids shown in the chef list; the list view's indexes are 1-based, so cell index n
        /// maps to clerkIdList[n - 1].
        /// </summary>
        private List<int> clerkIdList;

        //食材列表
        private List<int[]> itemIdList;

        //掌厨id
        private int chefId;//掌厨id
        private int foodId;//作品id
        /// <summary>
        /// Level last drawn by SetMenuLvInfo; UpdateMenuLv compares it with the current level to
        /// detect a level-up.
        /// </summary>
        private int lv;//等级
        private int maxExp;//等级上限
        /// <summary>
        /// Experience last drawn, used as the start value of the next bar animation.
        /// </summary>
        private int curExp;//经验总量
        /// <summary>
        /// True while a use button is held down; flagSta keeps rescheduling itself only while this
        /// stays set.
        /// </summary>
        private bool flag = false;
        System.DateTime time = new System.DateTime();

        //升级动画
        private Sequence expTwen;//经验增长
        /// <summary>
        /// -1 means nothing has been drawn yet, so the first draw shows no delta animation.
        /// </summary>
        private int preLv = -1;
        private int prePrice = -1;

        //持续点击
        List<GameObject> clickUseItem;

        protected override void Awake()
        {
            base.Awake();
            clerkListView.Init(OnRefreshClerk, OnClickClerk);
            clerkIdList = new List<int>();

            listItemView.Init(OnRefreshItem);

            // Each subscription here is removed in OnDestroy.
            EventCenter.On(EventType.MENU_ATTR_UPDATE, OnCookBack);
            EventCenter.On(EventType.MENU_FEATURES_UPDATE, SetFeaturesInfo);
            EventCenter.On<int>(EventType.MENU_NEW_FEATURES, NewFeatures);
            time = System.DateTime.Now;
            clickUseItem = new List<GameObject>();
        }


        protected override void OnDestroy()
        {
            if (expTwen != null)
            {
                // Kill(false) stops the tween without completing it, so its OnComplete does not
                // call SetMenuLvInfo during teardown.
                expTwen.Kill(false);
                expTwen = null;
            }
            CancelInvoke();
            // Clearing flag makes any pending flagSta timer return at once instead of using
            // another item.
            flag = false;
            base.OnDestroy();
            EventCenter.Off(EventType.MENU_ATTR_UPDATE, OnCookBack);
            EventCenter.Off(EventType.MENU_FEATURES_UPDATE, SetFeaturesInfo);

            EventCenter.Off<int>(EventType.MENU_NEW_FEATURES, NewFeatures);
           
        }


        protected override void Start()
        {
            base.Start();
            // initData must be the boxed int id of the dish.
            foodId = (int)initData;
            btnChef.onClick.AddListener(OnBtnChef);
            btnDelChef.onClick.AddListener(OnBtnDelChef);
            FindComp<Button>("clerkList").onClick.AddListener(OnCloseClerkList);
            // Must run before SetMenuLvInfo, because it sets chefId, which controls the price
            // bonus display.
            RefreshChefHead();
            SetFoodInfo();
            SetMenuLvInfo();

            SetFeaturesInfo();
            OnItemUpdate();
        }
        protected override void Update()
        {
            // Every frame, the pointer down and up handlers are assigned again on each collected
            // use button; down starts the repeat chain and up stops it.
            for (int i = 0; i < clickUseItem.Count; i++)
            {
                int index = i;
                TouchEventListener.AddEventListenr(clickUseItem[index].gameObject).onPointDown = () =>
                {
                    flag = true;
                    flagSta(index);
                };
                TouchEventListener.AddEventListenr(clickUseItem[index].gameObject).onPointUp = () =>
                {
                    flag = false;
                    flagSta(index);
                };
            }
        }
        /// <summary>
        /// Uses the item immediately and then schedules itself once after 300 ms, so a one-second
        /// hold uses the item at about 0, 300, 600 and 900 ms. One flag is shared by all buttons.
        /// </summary>
        void flagSta(int index)
        {
            if (!flag) return;
            OnBtnUseItem(index);
            GTimer.GetIntance().AddTimeTask(() => { flagSta(index); }, 300, PETimeUnit.Millisecond, 1);
          
        }
            #region 设置界面

            //设置作品信息
        private void SetFoodInfo()
        {
            GameObject nodeFood = FindObj("nodeFood");
            Text txtName = FindComp<Text>(nodeFood, "txtName");
            Image img = FindComp<Image>(nodeFood, "imgIcon");
            Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_menu", foodId);
            txtName.text = (string)baseData["name"];
            img.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-"+(string)baseData["icon"]);
            img.SetNativeSize();

            Image imgType = FindComp<Image>(nodeFood, "imgLvType");
            Dictionary<string, JsonData> typeData = GetConfigData("data_menu_star_type", (int)baseData["star"]);
            imgType.sprite = GameBase.Common.GetFoodLvSprBg((int)baseData["star"]);
        }
        //作品信息
        private void SetMenuLvInfo()
        {
            var menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            GameObject nodeLv = FindObj("nodeLv");
            Text txtPrice = FindComp<Text>(nodeLv, "nodePrice", "txtValue");
            Slider expPro = FindComp<Slider>(nodeLv, "lvPro");
            Text txtLv = FindComp<Text>(nodeLv, "txtLv");
            Text txtExp = FindComp<Text>(nodeLv, "txtExp");

            txtPrice.text = menuData.price.ToString();
            txtLv.text = "等级：" + menuData.lv.ToString();

             // A delta pops only after the first draw and only when the value changed, so a price
             // going from 120 to 150 shows +30.
             if (preLv >= 0 && preLv != menuData.lv)
            {
                GameUI.Comp.NodeNumAni.ShowNumAni(txtLv.gameObject, menuData.lv - preLv);
            }
                preLv = menuData.lv;
         
             if (prePrice >= 0 && prePrice != menuData.price)
            {
                GameUI.Comp.NodeNumAni.ShowNumAni(txtPrice.gameObject, menuData.price - prePrice);
            }
            prePrice = menuData.price;

            GameObject txtAdd = FindObj(nodeLv, "nodePrice", "txtChefAdd");
            // The chef bonus row appears only with a chef assigned, and its value comes from the
            // base price and the chef id.
            txtAdd.SetActive(chefId > 0);
            if (chefId > 0)
            {
                FindComp<Text>(txtAdd, "txtValueAdd").text = "+" + ControlBase<MenuCtrl>.GetIntance().GetMenuChefPriceAdd(menuData.price, chefId).ToString();
            }
            int maxLv = ControlBase<MenuCtrl>.GetIntance().GetMaxLv(foodId);
            // At max level the bar is full and the text reads 满级 instead of a ratio.
            if (menuData.lv >= maxLv)
            {
                expPro.value = 1;
                txtExp.text = "满级";
            }
            else
            {
                var baseData = GetConfigData("data_menu_exp", menuData.lv);
                int max = (int)baseData["exp"];
                // The float cast keeps the ratio from becoming integer division, so 30 of 120
                // gives 0.25.
                expPro.value = (float)menuData.exp / max;
                txtExp.text = menuData.exp + "/" + max;
            }

            // Saved for UpdateMenuLv, which animates from these values.
            lv = menuData.lv;
            curExp = menuData.exp;
        }

        //设置特性显示
        private void SetFeaturesInfo()
        {
            var menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            // Returns the id of the feature unlocked at the given level, or 0 if none has been.
            int IsOpen(int lv)
            {
                for (int i = 0; i < menuData.featuresList.Count; i++)
                {
                    if (menuData.featuresList[i].lv == lv)
                    {
                        return menuData.featuresList[i].id;
                    }
                }
                return 0;
            }
            GameObject nodeLv = FindObj("nodeLv");
            GameObject nodeFeatures = FindObj(nodeLv, "nodeFeatures");
            int maxLen = nodeFeatures.transform.childCount;
            var baseData = GetConfigData("data_menu", foodId);

            // Slot i stands for open_features[i], a level threshold; slots beyond the configured
            // count are hidden.
            for(int i =0;i< maxLen; i++)
            {
                GameObject node = nodeFeatures.transform.GetChild(i).gameObject;
                if (baseData["open_features"].Count > i)
                {
                    node.SetActive(true);

                    Text txtName = FindComp<Text>(node, "txtName");
                    Text txtType = FindComp<Text>(node, "txtType");

                    GameObject imgLock = FindObj(node, "imgLock");
                    Text txtLv = FindComp<Text>(imgLock, "txtLv");
                    int featuresId = IsOpen((int)baseData["open_features"][i]);
                    if (featuresId > 0)
                    {
                        imgLock.gameObject.SetActive(false);
                        var featuresdata = DlgBase.GetConfigData("data_menu_features", featuresId);
                        txtName.text = (string)featuresdata["name"];
                        txtName.color = GameBase.Constant.GetFeaturesColor((int)featuresdata["lv"]);
                    }
                    else
                    {
                        imgLock.gameObject.SetActive(true);
                        txtName.text = "";
                    }
                    // For 4-star dishes only the last slot's type text gets the level-4 colour,
                    // and every other slot uses the level-1 colour.
                    if ((int)baseData["star"] == 4 && i == maxLen - 1)
                    {
                        txtType.color = GameBase.Constant.GetFeaturesColor(4);
                    }
                    else
                    {
                        txtType.color = GameBase.Constant.GetFeaturesColor(1);
                    }




                }
                else
                {
                    node.SetActive(false);
                }

            }

        }

        //新解锁特性
        private void NewFeatures(int id)
        {
            List<int> ids = new List<int>();
            ids.Add(foodId);
            ids.Add(id);
            UIMgr.PopupUI("UINewFeatures",ids);
        }
        //升级动画
        private void UpdateMenuLv()
        {
            if (expTwen != null)
            {
                // Completing a running tween fires its OnComplete, which calls SetMenuLvInfo and
                // updates lv and curExp before the new values are read.
                expTwen.Complete();
            }
            
            var menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);

            GameObject nodeLv = FindObj("nodeLv");
            Slider expPro = FindComp<Slider>(nodeLv, "lvPro");
            Text txtExp = FindComp<Text>(nodeLv, "txtExp");

            var baseData = DlgBase.GetConfigData("data_menu_exp", menuData.lv);

            int nowMax = (int)baseData["exp"];
            // preMax is the experience cap of the level shown before this update.
            baseData = DlgBase.GetConfigData("data_menu_exp", lv);
            int preMax = (int)baseData["exp"];

            int curLv = menuData.lv;
            int curTotalExp = menuData.exp;

            int maxLv = ControlBase<MenuCtrl>.GetIntance().GetMaxLv(foodId);
            // With no level change, or at max level, the bar runs once from the old to the new
            // experience against the current cap over 0.5 s.
            if (curLv == lv||curLv>=maxLv)
            {
                expTwen = DOTween.Sequence();
                expTwen.Append(DOTween.To((float v) =>
                {
                    int val = Mathf.CeilToInt(v);
                    txtExp.text = val +"/"+ nowMax;
                    expPro.value = v / nowMax;

                }, curExp, curTotalExp, 0.5f));
                expTwen.OnComplete(() =>
                {
                    SetMenuLvInfo();
                    expTwen = null;
                });
                expTwen.SetAutoKill(true);
            }
            else
            {
                // On a level-up the bar fills to the old cap, then updates the labels and plays a
                // sound, then runs from 0 to the new experience. For example, level 2 at 80/100
                // becoming level 3 at 20/150 animates 80→100 and then 0→20 of 150; only one fill
                // is shown even if several levels were gained.
                expTwen = DOTween.Sequence();
                expTwen.Append(DOTween.To((float v) =>
                {
                    int val = Mathf.CeilToInt(v);
                    txtExp.text = val + "/" + preMax;
                    expPro.value = v / preMax;
                }, curExp, preMax, 0.3f));

                expTwen.AppendCallback(() =>
                {
                    // Updates the level text mid-sequence, which also pops the level delta through
                    // preLv.
                    SetMenuLvInfo();
                    GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.SUCESS);
                });

                expTwen.Append(DOTween.To((float v) =>
                {
                    int val = Mathf.CeilToInt(v);
                    txtExp.text = val + "/" + nowMax;
                    expPro.value = v / nowMax;
                }, 0, curTotalExp,0.3f));
                expTwen.OnComplete(()=>{
                    SetMenuLvInfo();
                    expTwen = null;
                    }
                );
                expTwen.SetAutoKill(true);

            }
        }

        #endregion

        //使用食材推荐列表
        private void OnItemUpdate()
        {
            // Each entry is {item id, count, value passed on to UseItem}.
            itemIdList = ControlBase<BagCtrl>.GetIntance().GetBagSubIdList(GameBase.Type.ItemType.FOOD, 5);
            listItemView.ShowList(itemIdList.Count);
            // The button list is rebuilt from the content children on each refresh, and a button's
            // child position becomes the itemIdList index in OnBtnUseItem.
            clickUseItem.Clear();

            int maxLen = content.transform.childCount;
            if (maxLen <= 0)
            {
                return;
            }
            // The button of every visible cell is collected for hold-to-use. This runs on each
            // refresh and rebuilds the list.
            for(int i = 0; i <maxLen; i++)
            {
                GameObject cell = content.transform.GetChild(i).gameObject;
                GameObject node = FindObj(cell, "btnUse");
                clickUseItem.Add(node);

            }
        }

        private void OnRefreshItem(GameObject cell, int index)
        {
            Image icon = FindComp<Image>(cell, "icon");
            Text txtCount = FindComp<Text>(cell, "txtCount");
            Text txtExp = FindComp<Text>(cell, "txtExp");

            // The list view passes a 1-based index, hence the - 1.
            int[] itemData = itemIdList[index - 1];
            var baseData = GetConfigData("data_item", itemData[0]);
            txtCount.text = itemData[1].ToString();
            icon.sprite = GetUISpr("ItemIcon-" + (string)baseData["icon"]);
            // The experience shown is the second value of the first effect_value pair.
            int addValue = (int)baseData["effect_value"][0][1];
            txtExp.text = "+" + addValue.ToString();
        }
        
        private void OnBtnUseItem(int index)
        {


            var menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            int maxLv = ControlBase<MenuCtrl>.GetIntance().GetMaxLv(foodId);
            // At max level a tip is shown and nothing is used; while a button is held, this
            // repeats every 300 ms.
            if (menuData.lv >= maxLv)
            {
                EventCenter.Send(EventType.UI_TIP, "已满级，不可升级");
                return;
            }
            int[] itemData = itemIdList[index];
            // An item with a zero count is skipped without any message.
            if (itemData[1] == 0)
            {
                return;
            }
            // Uses one item per call; the new state comes back through the MENU_ATTR_UPDATE event.
            ControlBase<MenuCtrl>.GetIntance().UseItem(foodId, itemData[0], 1, 0, itemData[2]);
        }


        private void OnBtnChef()
        {
            ShowClerkList();
        }

        ///刷新
        private void OnCookBack()
        {
            // Animates the bar first, then rebuilds the item list and its hold-to-use buttons.
            UpdateMenuLv();
            OnItemUpdate();

        }
        //刷新食材
        private void RefreshItem(GameObject cell, int id)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Image icon = FindComp<Image>(cell, "icon");
            Text txtAdd = FindComp<Text>(cell, "txtAdd");
            
            if (id > 0)
            {
                Dictionary<string, JsonData> baseData = GetConfigData("data_item", id);
                txtName.text = (string)baseData["name"];
                txtAdd.gameObject.SetActive(false);
                icon.sprite = GetUISpr("ItemIcon-" + (string)baseData["icon"]);
                icon.gameObject.SetActive(true);
            }
            else
            {
                txtAdd.gameObject.SetActive(true);
                icon.gameObject.SetActive(false);
                txtName.text = "选择食材";

            }
        }

        ///厨师头像
        private void RefreshChefHead()
        {
            GameObject nodeChef = FindObj("nodeChef");
            Image img = FindComp<Image>(nodeChef, "imgHead");
            Text txtName = FindComp<Text>(nodeChef, "txtName");
            GameObject add = FindObj(nodeChef, "txtAdd");
            var menuData = ControlBase<MenuCtrl>.GetIntance().GetMenuInfo(foodId);
            // Kept for the price bonus in SetMenuLvInfo and the selection frame in the chef list.
            chefId = menuData.chefId;
            if (menuData.chefId > 0)
            {
                //厨师
                var clerkData = GameMgr.GameDataConfig.getConfigData("data_clerk", menuData.chefId);
                txtName.text = (string)clerkData["name"];
                img.gameObject.SetActive(true);
                img.sprite = GameBase.Common.GetClerkRoleSpr((string)clerkData["res_name"]);
                img.SetNativeSize();
              img.transform.localScale = Vector3.one * 1f;

                add.SetActive(false);
                btnDelChef.gameObject.SetActive(true);
            }
            else
            {
                add.SetActive(true);
                img.gameObject.SetActive(false);
                txtName.text = "选择掌厨";
                btnDelChef.gameObject.SetActive(false);

            }
        }

        #region 厨师列表
            //显示列表
        private void ShowClerkList()
        {
            panelClerkList.SetActive(true);
            // Re-fetched on every open so that the list reflects current clerks.
            clerkIdList = ControlBase<ClerkCtrl>.GetIntance().GetCookClerkIdList();
            clerkListView.ShowList(clerkIdList.Count);

        }
        //列表更新
        private void OnRefreshClerk(GameObject cell, int index)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Image imgCountry = FindComp<Image>(cell, "imgCountry");
            Image imgHead = FindComp<Image>(cell, "imgHead");
            Text txtFood = FindComp<Text>(cell, "txtFood");
            int clerkId = clerkIdList[index - 1];
            var clerkData = ControlBase<ClerkCtrl>.GetIntance().GetClerkInfo(clerkId);
            var baseData = ControlBase<ClerkCtrl>.GetIntance().GetClerkConfigInfo(clerkId);
            txtName.text = (string)baseData["name"];
            imgCountry.sprite = GameMgr.TextrueManager.GetUISpr("icon-state_1");
            imgCountry.sprite = GameBase.Common.GetRoleStateSpr((int)baseData["state"]);
            imgHead.sprite = GameBase.Common.GetClerkRoleSpr((string)baseData["res_name"]);

            txtFood.text = "";
            if (clerkData.menuId > 0)
            {
                var menuData = DlgBase.GetConfigData("data_menu", clerkData.menuId);
                txtFood.text = (string)menuData["name"];
            }
            //显示星级
            GameObject star = FindObj(cell, "nodeStar");
            int lv = (int)baseData["star"];
            star.GetComponent<GameUI.Comp.NodeStar>().SetStar(lv);

            //选择框
            cell.transform.Find("imgSelect").gameObject.SetActive(clerkId == chefId);
        }

        //选择厨师
        private void OnClickClerk(GameObject cell, int index)
        {
            panelClerkList.SetActive(false);
            selectIndex = index;
            // Indexes are 1-based here; a non-positive index only closes the panel and refreshes.
            if (selectIndex > 0)
            {
                int clerkId = clerkIdList[selectIndex - 1];
                ControlBase<MenuCtrl>.GetIntance().SetMenuChef(foodId,clerkId);
            }

            // Both are refreshed because the price bonus depends on the chef.
            RefreshChefHead();
            SetMenuLvInfo();
        }
        //关闭厨师列表
        private void OnCloseClerkList()
        {
            panelClerkList.SetActive(false);
        }

        //删除掌厨
        private void OnBtnDelChef()
        {
            // A chef id of 0 clears the chef, so RefreshChefHead then hides the delete button and
            // the price bonus disappears.
            ControlBase<MenuCtrl>.GetIntance().SetMenuChef(foodId, 0);

            RefreshChefHead();
            SetMenuLvInfo();
        }


        #endregion
    }
}
