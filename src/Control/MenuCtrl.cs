/*
 * Keeps the player's menu state in one MenuList object and answers questions about it by joining
 * its entries with the "data_menu" family of config tables. That state covers learned recipes,
 * dishes on sale, main-dish slots, research jobs, a luck counter and the popular dish. The object
 * comes from user record data in InitFuncRecordData or from a SERVER_GET_MENU message, and most
 * members read it without a null check, so one of those must have run first; ClearFuncRecordData
 * sets it back to null. AddMenuItem puts a recipe into RecipeList and AddMenu puts that same
 * MenuData object into the sale list, where UseItem levels it, UpdateMenuFeatures and
 * RandomFeatures grant features, and UpdatePrice and GetMenuPrice price it. NewOrderPre builds
 * customer orders from the sale list and the main slots, and changes are announced through
 * EventCenter events.
 */
using System.Collections.Generic;
using LitJson;
using GameBase.Type;
using System;
using System.Linq;
using System.Collections;
using GameMap;
using GameBase;
using GameUI;
using GameNetCenter.LocalDataType;
using MenuInfo = GameBase.Type.MenuInfo;

namespace Control
{
    public class MenuCtrl : ControlBase<MenuCtrl>
    { 
        /// <summary>
        /// Lazily built table of fit multipliers indexed by fit value; GetFitRate fills it on first
        /// use.
        /// </summary>
        private static List<float> FitRate;

        /// <summary>
        /// Fit 0, 1 and 2 map to 0.3, 0.7 and 1.2; any fit of 3 or more falls outside the table and
        /// returns 1.
        /// </summary>
        public static float GetFitRate(int fit)
        {
            if(FitRate == null )
            {
                FitRate = new System.Collections.Generic.List<float>();
                FitRate.Add(0.3f);
                FitRate.Add(0.7f);
                FitRate.Add(1.2f);
            }
            if (fit >= FitRate.Count)
                return 1;
            return FitRate[fit];
        }

        /// <summary>
        /// Single state object for the controller: RecipeList holds learned recipes, list holds
        /// dishes on sale, mainList holds main-dish slot entries and researchList holds research
        /// jobs.
        /// </summary>
        private GameNetCenter.LocalDataType.MenuList menuList;

        public override void InitControl()
        {
            // A server menu message replaces the whole menuList through onGetMenu.
            GameNetCenter.NetEventCenter.On<string>(GameNetCenter.MSG_PROTO.SERVER_GET_MENU, onGetMenu);
        }


        public override void InitFuncRecordData()
        {
            // Takes the menuList held in user record data, then calls RecordDataCtrl.OnMsgBack the
            // same way onGetMenu does when the data arrives from the server.
            menuList = GameNetCenter.Server.GetIntance().GetUserRecordData().menuList;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }

        public override void ClearFuncRecordData()
        {
            // Empties the sale list before dropping the reference, so this must not run while
            // menuList is already null.
            menuList.list.Clear();
            menuList = null;
        }

        private void onGetMenu(string data)
        {
            // Replaces the current state wholesale with the deserialized JSON; nothing from the
            // previous object is merged in.
            menuList = JsonMapper.ToObject<GameNetCenter.LocalDataType.MenuList>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        /// <summary>
        /// Counts dishes on sale only; learned but unsold recipes in RecipeList are not included.
        /// </summary>
        public int MenuCount
        {
            get
            {
                return menuList.list.Count;
            }
        }

        /// <summary>
        /// Counts dishes on sale whose level is at least lv; with dish levels 1, 3 and 5 and lv 3
        /// the result is 2.
        /// </summary>
        public int GetMenuLvCount(int lv)
        {
            int count = 0;
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].lv >= lv)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Creates an empty MenuList with an empty sale list when none is loaded; RecipeList,
        /// mainList and researchList are not created here, so callers should touch only list on
        /// such an object.
        /// </summary>
        private GameNetCenter.LocalDataType.MenuList _getMenuList()
        {
            if (menuList == null)
            {
                menuList = new MenuList();
                menuList.list = new List<MenuData>();
            }
            return menuList;
        }

        public GameNetCenter.LocalDataType.MenuList GetMenuList()
        {
            return _getMenuList();
        }

        /// <summary>
        /// Ids come out in sale-list order, one per entry.
        /// </summary>
        public List<int> GetIdList()
        {
            List<int> idList = new List<int>();
            menuList.list.ForEach((data) => idList.Add(data.id));
            return idList;
        }

        /// <summary>
        /// Returns the dish's cached attribute list when it has entries; otherwise it is built from
        /// config through ResetMenuAttr and stored on the dish for later calls.
        /// </summary>
        public List<GameNetCenter.LocalDataType.AttrInfo> GetMenuAttr(int menuId)
        {
            MenuData menu = GetMenuInfo(menuId);
            if (menu.attrList != null && menu.attrList.Count > 0)
            {
                return menu.attrList;
            }
            return ResetMenuAttr(menuId);
        }

        /// <summary>
        /// Returns null when menuId is not on sale, since no entry matches.
        /// </summary>
        private List<GameNetCenter.LocalDataType.AttrInfo> ResetMenuAttr(int menuId)
        {
            foreach (MenuData menu in menuList.list)
            {
                if (menu.id == menuId)
                {
                    _ResetAttr(menu);
                    return menu.attrList;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends one AttrInfo per [id, value] row of the config attr_list, e.g. [[1,20],[3,5]]
        /// gives ids 1 and 3 with values 20 and 5; GetMenuAttr calls this only when the list is
        /// empty, so rows are not doubled there.
        /// </summary>
        private void _ResetAttr(MenuData menu)
        {
            if (menu.attrList == null)
                menu.attrList = new System.Collections.Generic.List<GameNetCenter.LocalDataType.AttrInfo>();
            JsonData attrArray = GetConfigData("data_menu", menu.id)["attr_list"];
            for (int i = 0; i < attrArray.Count; i++)
            {
                GameNetCenter.LocalDataType.AttrInfo attr = new GameNetCenter.LocalDataType.AttrInfo();
                attr.id = (int)attrArray[i][0];
                attr.value = (int)attrArray[i][1];
                menu.attrList.Add(attr);
            }
        }

        /// <summary>
        /// 添加菜谱
        /// </summary>
        /// <param name="recipeId"></param>
        /// <returns></returns>
        public bool AddMenuItem(int recipeId)
        {
            // A recipe already in RecipeList is rejected with false and no events are sent.
            foreach (MenuData menu in menuList.RecipeList)
            {
                if (menu.id == recipeId)
                {
                    return false;
                }
            }

            // The new recipe is added, player popularity is refreshed, a tip with the config name
            // is shown and MENU_RECIPE_ADD is sent with the recipe id.
            MenuData newmenu = RecordDataCtrl._newMenu(recipeId);
            menuList.RecipeList.Add(newmenu);
            ControlBase<PlayerCtrl>.GetIntance().UpdateMenuPopular();
            IDictionary<string, JsonData> config = GameMgr.GameDataConfig.getConfigData("data_menu", recipeId);
            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, (int)MainTipShowType.COMMON, "获得新的菜谱:" + (string)config["name"], 0);
            EventCenter.Send<int>(EventType.MENU_RECIPE_ADD, recipeId);
            return true;
        }
        /// <summary>
        /// 出售菜品
        /// </summary>
        /// <param name="menuId"></param>
        public bool AddMenu(int menuId, int priceAdd)
        {
            // Only a learned recipe can go on sale; the same MenuData object found in RecipeList
            // is added to the sale list, so changes to level, price or features show in both
            // lists.
            foreach (MenuData menu in menuList.RecipeList)
            {
                if (menu.id == menuId)
                {
                    menuList.list.Add(menu);
                    // priceAdd must be set before UpdatePrice, because the price formula adds it
                    // at the end.
                    menu.priceAdd = priceAdd;
                    UpdatePrice(menu);
                    EventCenter.Send<int>(EventType.MENU_ADD, menuId);
                    TaskCtrl.GetIntance().AddMenu();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a fresh attribute list from config without touching any MenuData, unlike
        /// _ResetAttr which stores the result on the dish.
        /// </summary>
        public List<GameNetCenter.LocalDataType.AttrInfo> NewAttrList(int menuId)
        {
            List<GameNetCenter.LocalDataType.AttrInfo> attrList = new List<GameNetCenter.LocalDataType.AttrInfo>();
            JsonData itemArray = GetConfigData("data_menu", menuId)["attr_list"];
            for (int i = 0; i < itemArray.Count; i++)
            {
                GameNetCenter.LocalDataType.AttrInfo info = new GameNetCenter.LocalDataType.AttrInfo();
                info.id = (int)itemArray[i][0];
                info.value = (int)itemArray[i][1];
                attrList.Add(info);
            }
            return attrList;
        }

        /// <summary>
        /// 得到菜品价格
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetPrice(int id)
        {
            // Base price only: no feature or chef bonus. A price of 0 is treated as not yet
            // computed and filled in; the popular dish is doubled, so 120 becomes 240. Returns 0
            // when the dish is not on sale.
            foreach (MenuData menu in menuList.list)
            {
                if (menu.id == id)
                {
                    if (menu.price == 0)
                        UpdatePrice(menu);
                    int scale = 1;
                    if (id == menuList.popularMenu)
                        scale = 2;
                    return menu.price * scale;
                }
            }
            return 0;
        }

        public bool IsMain(int menuId)
        {
            // A main-slot entry whose pos is 0 counts as cleared, so only entries with a nonzero
            // pos make a dish main.
            foreach (TypePosInfo pos in menuList.mainList)
            {
                if (pos.id == menuId && pos.pos != 0)
                {
                    return true;
                }
            }
            return false;
        }

        public MenuData GetMenuInfo(int id)
        {
            // Id 0 is the value RemoveMainMenu leaves in cleared slots, so it is answered with
            // null without a search.
            if (id == 0)
                return null;
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == id)
                {
                    // A zero price means it has not been computed yet; it is filled in on read,
                    // the same way GetPrice and GetMenuPrice do.
                    if (menuList.list[i].price == 0)
                    {
                        UpdatePrice(menuList.list[i]);
                    }
                    return menuList.list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获取一种菜
        /// </summary>
        public void NewOrderPre(List<OrderData> foodList, int customerId)
        {
            GameMgr.GameDataConfig.getConfigData("data_customer", customerId);
            // Every favourite dish of the customer that is on sale is added with type MENU_2. Then
            // one more dish is chosen: a main-slot dish (MENU_1) with probability
            // mainfood_order_rate/100, otherwise a random non-main dish (MENU_0), and a main-slot
            // dish again if no non-main dish exists.
            List<int[]> tempList = new System.Collections.Generic.List<int[]>();
            Dictionary<int, bool> idDic = new System.Collections.Generic.Dictionary<int, bool>();
            CustomerData cus = CustomerCtrl.GetIntance().GetCustomerInfo(customerId);
            for (int i = 0; i < cus.menuList.Count; i++)
            {
                MenuData info = GetMenuInfo(cus.menuList[i]);//玩家第一次进店有没有已经解锁的偏好菜 ? 优先点
                if (info != null)
                {
                    int wishFoodId = cus.menuList[i];
                    // Portion count is 1 plus the dish's extra portions from features; a feature
                    // that yields 2 gives a count of 3.
                    int count = GetMenuDoubleRate(wishFoodId) + 1;
                    AddFoodList(wishFoodId, foodList, idDic, (int)OrderType.MENU_2, count);
                }
            }

            // With a global mainfood_order_rate of 30 the threshold is 0.3, so a roll of 0.25
            // tries the main slots first.
            float rand2 = UnityEngine.Random.Range(0f, 1f);
            int foodId = 0;
            float mainRate = Common.GetGlobalValue("mainfood_order_rate") / 100f;
            if (rand2 < mainRate)
            {
                // The picker methods append their candidates to the list they receive, so it is
                // cleared before each call.
                tempList.Clear();
                foodId = OrderMainMenu(tempList);
                if (foodId > 0)
                {
                    int count = GetMenuDoubleRate(foodId) + 1;
                    AddFoodList(foodId, foodList, idDic, (int)OrderType.MENU_1, count);
                    return;
                }
            }

            // Reached when the main roll failed or no main slot held a dish.
            tempList.Clear();
            foodId = OrderRandomMenu(tempList);
            if (foodId > 0)
            {
                int count = GetMenuDoubleRate(foodId) + 1;
                AddFoodList(foodId, foodList, idDic, (int)OrderType.MENU_0, count);
                return;
            }
            // Fallback when every dish on sale sits in a main slot, so OrderRandomMenu found no
            // candidate.
            tempList.Clear();
            foodId = OrderMainMenu(tempList);
            if (foodId > 0)
            {
                int count = GetMenuDoubleRate(foodId) + 1;
                AddFoodList(foodId, foodList, idDic, (int)OrderType.MENU_1, count);
                return;
            }
        }

        /// <summary>
        /// Returns the id of the entry chosen by Common.RandomId from the list passed in, or 0 when
        /// that list is empty.
        /// </summary>
        private int OrderWishMenu(List<int[]> list, int customerId)
        {
            CustomerData data = CustomerCtrl.GetIntance().GetCustomerInfo(customerId);
            for (int i = 0; i < data.menuList.Count; i++)
            {
                MenuData info = GetMenuInfo(data.menuList[i]);//玩家第一次进店有没有已经解锁的偏好菜 ? 优先点
            }
            if (list.Count > 0)
            {
                int id = Common.RandomId(list);
                return list[id][0];
            }
            return 0;
        }

        /// <summary>
        /// Candidates are main slots with id &gt; 0 and pos &gt; 0, each paired with 1000 as its
        /// second value; Common.RandomId picks the index.
        /// </summary>
        private int OrderMainMenu(List<int[]> list)
        {
            if (menuList.mainList.Count == 0)
                return 0;
            for (int i = 0; i < menuList.mainList.Count; i++)
            {
                if (menuList.mainList[i].id > 0 && menuList.mainList[i].pos > 0)
                {
                    list.Add(new int[2] { menuList.mainList[i].id, 1000 });
                }
            }
            if (list.Count > 0)
            {
                int id = Common.RandomId(list);
                return list[id][0];
            }
            return 0;
        }

        /// <summary>
        /// Candidates are dishes on sale that IsMain rejects, each paired with 1000 as its second
        /// value, so main-slot dishes are never picked here.
        /// </summary>
        private int OrderRandomMenu(List<int[]> list)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (IsMain(menuList.list[i].id) == false)
                {
                    list.Add(new int[2] { menuList.list[i].id, 1000 });
                }
            }
            if (list.Count > 0)
            {
                int id = Common.RandomId(list);
                return list[id][0];
            }
            return 0;
        }


        /// <summary>
        /// Starts with a fresh id dictionary for this order and hands everything to OrderState.
        /// </summary>
        public void OrderPre(List<OrderData> foodList, int customerId, int money, float valueElo, int max_count)
        {
            Dictionary<int, bool> idDic = new System.Collections.Generic.Dictionary<int, bool>();
            OrderState(foodList, customerId, money, valueElo, max_count, idDic);
            return;
        }

        public void OrderState(List<OrderData> foodList, int customerId, int money, float valueElo, int max_count, Dictionary<int, bool> idDic)
        {
        }

        /// <summary>
        /// Returns the value of the first attribute whose id equals type, or 0 when none matches.
        /// </summary>
        private int GetAttrValue(int type, List<GameNetCenter.LocalDataType.AttrInfo> attrList)
        {
            foreach (GameNetCenter.LocalDataType.AttrInfo info in attrList)
            {
                if (info.id == type)
                {
                    return info.value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Passes with the probability returned by ClerkCtrl.OrderCountCalculate; a rate of 0 or
        /// less never passes.
        /// </summary>
        private bool IfNext(float valueElo)
        {
            float rate = ClerkCtrl.GetIntance().OrderCountCalculate(valueElo);
            float num = UnityEngine.Random.Range(0f, 1f);
            return num < rate;
        }

        /// <summary>
        /// True when an order line with foodId already exists in foodList.
        /// </summary>
        private bool OrderSame(int foodId, List<OrderData> foodList)
        {
            foreach (OrderData food in foodList)
            {
                if (food.id == foodId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A dish already in the order has its count increased and keeps the type of its first
        /// line; e.g. an existing line with count 2 plus count 1 becomes 3. idDic records each id
        /// once.
        /// </summary>
        private void AddFoodList(int foodId, List<OrderData> foodList, Dictionary<int, bool> idDic, int type, int count)
        {
            bool isSame = false;
            foreach (OrderData food in foodList)
            {
                if (food.id == foodId)
                {
                    food.count += count;
                    isSame = true;
                    break;
                }
            }
            if (isSame == false)
            {
                OrderData data = new OrderData(foodId, type);
                data.count = count;
                foodList.Add(data);
            }
            if (idDic.ContainsKey(foodId) == false)
            {
                idDic.Add(foodId, true);
            }
        }

        public void UseItem(int menuId, int itemId, int count, int clerkId, int fit)
        {
            // Returns at once if the bag holds fewer than count of the item; further down only one
            // unit is taken from the bag.
            int itemCount = BagCtrl.GetIntance().GetItemCount(itemId);
            if (itemCount < count)      //物品数量不足
                return;
            // Experience is the sum of the item's EXP effect values, plus food_fit_exp from global
            // values when the fit is perfect.
            int exp = GetItemAttr(itemId, AttrDicType.EXP);
            //完美搭配时额外增加经验
            if (fit == (int)FitType.FIT_PERFECT)
            {
                exp += Common.GetGlobalValue("food_fit_exp");
            }
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    // A dish at its star type's maximum level returns here without consuming the
                    // item.
                    int maxLv = GetMaxLv(menuId);
                    if (menuList.list[i].lv >= maxLv)       //菜已经满级
                        return;
                    bool isMax = false;
                    // data_menu_exp is keyed by the current level and its exp value is what is
                    // needed to leave that level.
                    IDictionary<string, JsonData> jsonExp = GetConfigData("data_menu_exp", menuList.list[i].lv);
                    int needExp = (int)jsonExp["exp"];
                    bool bOpen = false;
                    // First level step: at level 2 needing 100, stored exp 30 plus item exp 90
                    // gives 120, so the dish reaches level 3 with 20 left. If the new level is the
                    // maximum, exp is set to the threshold just crossed and the level is clamped.
                    if (exp + menuList.list[i].exp >= needExp)
                    {
                        menuList.list[i].lv++;
                        isMax = menuList.list[i].lv >= maxLv;
                        jsonExp = GetConfigData("data_menu_exp", menuList.list[i].lv);
                        if (isMax == true)
                        {
                            menuList.list[i].exp = needExp;
                            menuList.list[i].lv = maxLv;
                        }
                        else
                        {
                            menuList.list[i].exp = exp + menuList.list[i].exp - needExp;
                        }
                        // Each level gained may unlock a feature and changes the price, so both
                        // are recomputed at once.
                        UpdateMenuFeatures(menuList.list[i], isMax);
                        UpdatePrice(menuList.list[i]);
                        bOpen = true;
                    }
                    else
                    {
                        menuList.list[i].exp += exp;
                    }
                    //升级
                    if (!isMax)
                    {
                        // Handles gains large enough for several levels by repeating the threshold
                        // check with the config row of the new level; if the first check did not
                        // level up, the row is unchanged and the loop stops on its first test.
                        while (true)
                        {
                            needExp = (int)jsonExp["exp"];
                            if (menuList.list[i].exp < needExp)
                                break;
                            menuList.list[i].lv++;
                            isMax = menuList.list[i].lv >= maxLv;
                            jsonExp = GetConfigData("data_menu_exp", menuList.list[i].lv);
                            UpdateMenuFeatures(menuList.list[i], isMax);
                            UpdatePrice(menuList.list[i]);
                            if (isMax == true)
                            {
                                menuList.list[i].exp = needExp;
                                menuList.list[i].lv = maxLv;
                                break;
                            }
                            else
                            {
                                menuList.list[i].exp = menuList.list[i].exp - needExp;
                                bOpen = true;
                            }
                        }
                    }
                    // Task progress and level events fire only when at least one level was gained
                    // in the non-max path.
                    if (bOpen == true)
                    {
                        TaskCtrl.GetIntance().MenuLvUpdate();
                        EventCenter.Send(EventType.MENU_LV_UPDATE);
                        TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.FOOD_LVUP, 0, 1);
                    }
                    // One unit of the item is consumed and MENU_ATTR_UPDATE is sent even when no
                    // level was gained.
                    BagCtrl.GetIntance().UseBagItem(itemId, 1);
                    EventCenter.Send(EventType.MENU_ATTR_UPDATE);
                    return;
                }
            }
        }

        /// <summary>
        /// 设置菜的厨师
        /// </summary>
        /// <param name="menuId"></param>
        /// <param name="chefId"></param>
        public void SetMenuChef(int menuId, int chefId)
        {
            // Setting the chef a dish already has changes nothing and sends no event.
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    if (menuList.list[i].chefId == chefId)
                        break;
                    // The previous chef is released in ClerkCtrl first; a chefId of 0 leaves the
                    // dish without a chef, and only a positive id is registered as the new cook.
                    ClerkCtrl.GetIntance().SetCookerMenu(0, menuList.list[i].chefId);
                    menuList.list[i].chefId = chefId;
                    if (chefId > 0)
                    {
                        ClerkCtrl.GetIntance().SetCookerMenu(menuId, menuList.list[i].chefId);
                    }
                    EventCenter.Send(EventType.MENU_CHEF_UPDATE);
                    return;
                }
            }
        }

        public void DelMenuChef(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    // Clears only the dish's field; unlike SetMenuChef it makes no ClerkCtrl call
                    // and sends no event.
                    menuList.list[i].chefId = 0;
                    return;
                }
            }
        }

        /// <summary>
        /// 获取菜的最大等级
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        public int GetMaxLv(int menuId)
        {
            // Maximum level comes from the dish's star value looked up in data_menu_star_type.
            IDictionary<string, JsonData> config = GetConfigData("data_menu", menuId);
            IDictionary<string, JsonData> type = GetConfigData("data_menu_star_type", (int)config["star"]);
            return (int)type["max_lv"];
        }
        /// <summary>
        /// 计算菜谱售价
        /// </summary>
        /// <param name="menu"></param>
        public void UpdatePrice(MenuData menu)
        {
            IDictionary<string, JsonData> config = GetConfigData("data_menu", menu.id);
            int star = (int)config["star"];
            IDictionary<string, JsonData> type = GetConfigData("data_menu_star_type", star);
            // Price is income + (lv - 1) * up_price + priceAdd; with income 100, up_price 20, lv 4
            // and priceAdd 3 the result is 163.
            int price = (int)config["income"] + ((int)menu.lv - 1) * (int)type["up_price"];
            menu.price = price + menu.priceAdd;
        }

        /// <summary>
        /// 成长系统
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="bMax"></param>
        public void UpdateMenuFeatures(MenuData menu, bool bMax)
        {
            // open_features lists unlock levels. For each level the dish has reached without a
            // feature tagged with that level, one feature is rolled, so each threshold yields at
            // most one feature; with thresholds [3,6], level 6 and a feature at level 3, only
            // level 6 is rolled. bMax picks the pool for every roll in this call.
            IDictionary<string, JsonData> config = GetConfigData("data_menu", menu.id);
            for (int i = 0; i < config["open_features"].Count; i++)
            {
                if (menu.lv >= (int)config["open_features"][i])
                {
                    int featuresLv = (int)config["open_features"][i];
                    bool bHaveFeatures = false;
                    for (int j = 0; j < menu.featuresList.Count; j++)
                    {
                        if (menu.featuresList[j].lv == featuresLv)
                        {
                            bHaveFeatures = true;
                            break;
                        }
                    }
                    if (bHaveFeatures == false)
                    {
                        int newFeaturesId = RandomFeatures(bMax, menu.id, menu.featuresList);
                        if (newFeaturesId != 0)
                        {
                            GameNetCenter.LocalDataType.MenuFeaturesInfo info = new GameNetCenter.LocalDataType.MenuFeaturesInfo();
                            info.id = newFeaturesId;
                            info.lv = featuresLv;
                            menu.featuresList.Add(info);
                            EventCenter.Send(EventType.MENU_NEW_FEATURES, newFeaturesId);
                        }
                    }
                }
            }
        }

        private int RandomFeatures(bool max, int menuId, System.Collections.Generic.List<GameNetCenter.LocalDataType.MenuFeaturesInfo> curList)
        {
            // The max pool is used when max is true, the normal pool otherwise. Features the dish
            // already owns are skipped, and each candidate is paired with the rate from
            // data_menu_features_type for that feature's lv before Common.RandomId picks an index.
            IDictionary<string, JsonData> config = GetConfigData("data_menu", menuId);
            List<int[]> FeaturesIdList = new List<int[]>();
            if (max)
            {
                for (int i = 0; i < config["features_list_max"].Count; i++)
                {
                    int featuresId = (int)config["features_list_max"][i];
                    if (!IdExist(featuresId))
                    {
                        IDictionary<string, JsonData> featuredata = GetConfigData("data_menu_features", featuresId);
                        IDictionary<string, JsonData> config_lv = GetConfigData("data_menu_features_type", (int)featuredata["lv"]);
                        FeaturesIdList.Add(new int[2] { featuresId, ((int)config_lv["rate"] )});
                    }
                }
            }
            else
            {
                for (int i = 0; i < config["features_list"].Count; i++)
                {
                    int featuresId = (int)config["features_list"][i];
                    if (!IdExist(featuresId))
                    {
                        IDictionary<string, JsonData> featuredata = GetConfigData("data_menu_features", featuresId);
                        IDictionary<string, JsonData> config_lv = GetConfigData("data_menu_features_type", (int)featuredata["lv"]);
                        FeaturesIdList.Add(new int[2] { featuresId, ((int)config_lv["rate"] )});
                    }
                } 
            }

            // Returns 0 when every feature in the pool is already owned or the pool is empty;
            // callers treat 0 as no new feature.
            if (FeaturesIdList.Count == 0)
            {
                return 0;
            }

            // Local function over curList; C# lets the loops above call it even though it is
            // declared later.
            bool IdExist(int id)
            {
                for (int i = 0; i < curList.Count; i++)
                {
                    if (curList[i].id == id)
                    {
                        return true;
                    }
                }
                return false;
            }

            int rand = Common.RandomId(FeaturesIdList);
            return FeaturesIdList[rand][0];
        }

        /// <summary>
        /// 得到菜的最终售价
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        public int GetMenuPrice(int menuId)
        {
            // Final price: flat feature bonus plus chef bonus, plus base price (doubled for the
            // popular dish), plus a percentage bonus in basis points on base plus flat feature
            // bonus. With base 100, flat 10, rate 500 and chef 8: bonus floor(110*0.05)=5, total
            // 18+100+5=123, or 223 when popular.
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    if (menuList.list[i].price == 0)
                    {
                        UpdatePrice(menuList.list[i]);
                    }
                    int baseprice = menuList.list[i].price;
                    int add = 0;
                    int rate = 0;
                    // Feature price bonuses may include random rolls, so two calls can return
                    // different prices.
                    GetFeaturePriceAttr(menuList.list[i], ref add, ref rate);
                    // The percentage bonus is taken before the chef bonus is added, so the chef
                    // bonus is never scaled.
                    int add2 = UnityEngine.Mathf.FloorToInt((baseprice + add) * (rate / 10000f));
                    if (menuList.list[i].chefId > 0)
                    {
                        add += GetMenuChefPriceAdd(baseprice, menuList.list[i].chefId);
                    }
                    int scale = 1;
                    if (menuId == menuList.popularMenu)
                        scale = 2;
                    return add + baseprice * scale + add2;
                }
            }
            return 0;
        }

        /// <summary>
        /// 厂长加成
        /// </summary>
        /// <param name="price"></param>
        /// <param name="chefId"></param>
        /// <returns></returns>
        public int GetMenuChefPriceAdd(int price, int chefId)
        {
            // A chef id of 0 gives no bonus.
            if (chefId == 0) return 0;

            float rate = ClerkCtrl.GetIntance().GetClerkCookAttr(chefId);
            // Bonus is floor(price * cook_food_rate/10000 * cook attribute); price 100, global 50
            // and attribute 20 give 0.1, so 10.
            float ratio = Common.GetGlobalValue("cook_food_rate") / 10000f * rate;
            return UnityEngine.Mathf.FloorToInt(price * ratio);
        }

        /// <summary>
        /// The parameter hides the field of the same name; each id is still looked up in the
        /// field's sale list by GetMenuOtherTip. Values are basis points, so 150 + 250 gives 0.04.
        /// </summary>
        public float GetMenuTipRate(List<MenuInfo> menuList)
        {
            int rate = 0;
            for (int i = 0; i < menuList.Count; i++)
            {
                MenuInfo info = menuList[i];
                rate += GetMenuOtherTip(info.id);
            }
            return (rate / 10000f);
        }

        /// <summary>
        /// Sums OTHER_TIP features of sub type 2 for the dish; 0 when it is not on sale.
        /// </summary>
        private int GetMenuOtherTip(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    return GetFeaturesAttr(menuList.list[i], MenuFeaturesAttrType.OTHER_TIP, 2);
                }
            }
            return 0;
        }

        /// <summary>
        /// 顾客好感度加成
        /// </summary>
        /// <param name="menuId"></param>
        /// <returns></returns>
        public int GetMenuCustomerLikeRate(int menuId)
        {
            // Sub type 2 of CUSTOMER_LIKE is read here as the rate; GetMenuCustomerLikeValue reads
            // sub type 1.
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    return 0 + GetFeaturesAttr(menuList.list[i], MenuFeaturesAttrType.CUSTOMER_LIKE, 2);
                }
            }
            return 0;
        }

        public int GetMenuCustomerLikeValue(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    // Sub type 1 of CUSTOMER_LIKE, the counterpart of the rate above.
                    return 0 + GetFeaturesAttr(menuList.list[i], MenuFeaturesAttrType.CUSTOMER_LIKE, 1);
                }
            }
            return 0;
        }

        /// <summary>
        /// Extra portions beyond the first; the value may involve random rolls in
        /// GetFeatureCountAttr and is 0 when the dish is not on sale or has no MAX_COUNT feature.
        /// </summary>
        public int GetMenuDoubleRate(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    int rate = 0;
                    GetFeatureCountAttr(menuList.list[i], ref rate);
                    return rate;
                }
            }
            return 0;
        }

        /// <summary>
        /// The parameter hides the field; SPEED sub type 1 values are summed as integers and
        /// returned as a float.
        /// </summary>
        public float GetMenuSpeedAttr(List<MenuInfo> menuList)
        {
            int speed = 0;
            for (int i = 0; i < menuList.Count; i++)
            {
                MenuInfo info = menuList[i];
                speed += GetMenuFeatureSpeedAttr(info.id);
            }
            return speed;
        }

        /// <summary>
        /// 0 when the dish is not on sale.
        /// </summary>
        private int GetMenuFeatureSpeedAttr(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    return GetFeaturesAttr(menuList.list[i], MenuFeaturesAttrType.SPEED, 1);
                }
            }
            return 0;
        }

        /// <summary>
        /// The parameter hides the field; EVAL_VALUE sub type 1 values are summed across the given
        /// dishes.
        /// </summary>
        public float GetMenuEvalAdd(List<MenuInfo> menuList)
        {
            int eval = 0;
            for (int i = 0; i < menuList.Count; i++)
            {
                MenuInfo info = menuList[i];
                eval += GetMenuEvalAttr(info.id);
            }
            return eval;
        }

        /// <summary>
        /// 0 when the dish is not on sale.
        /// </summary>
        private int GetMenuEvalAttr(int menuId)
        {
            for (int i = 0; i < menuList.list.Count; i++)
            {
                if (menuList.list[i].id == menuId)
                {
                    return GetFeaturesAttr(menuList.list[i], MenuFeaturesAttrType.EVAL_VALUE, 1);
                }
            }
            return 0;
        }

        /// <summary>
        /// Each feature's attr row is [type, sub type, value, optional chance in basis points]. Sub
        /// type 2 adds its value to rate. For sub type 1, a four-entry row adds its value with
        /// chance attr[3]/10000 (2500 means 25%), while any other row sets add to its value,
        /// replacing what earlier features gave.
        /// </summary>
        public void GetFeaturePriceAttr(MenuData menu, ref int add, ref int rate)
        {
            for (int i = 0; i < menu.featuresList.Count; i++)
            {
                IDictionary<string, JsonData> config = GetConfigData("data_menu_features", menu.featuresList[i].id);
                MenuFeaturesAttrType attType = (MenuFeaturesAttrType)(int)config["attr"][0];
                if (attType == MenuFeaturesAttrType.NULL)
                    continue;
                if (attType == MenuFeaturesAttrType.PRICE && (int)config["attr"][1] == 1)
                {
                    if (config["attr"].Count == 4)
                    {
                        float rand = UnityEngine.Random.Range(0f, 1f);
                        if (rand < ((int)config["attr"][3] / 10000f))
                        {
                            add = add + (int)config["attr"][2];
                        }
                    }
                    else
                    {
                        add = (int)config["attr"][2];
                    }
                }
                else if (attType == MenuFeaturesAttrType.PRICE && (int)config["attr"][1] == 2)
                {
                    rate = rate + (int)config["attr"][2];
                }
            }
        }

        /// <summary>
        /// The first MAX_COUNT feature decides the result and the method returns; with none, add
        /// keeps the caller's value. Sub type 1 gives value minus 1, so value 2 means one extra
        /// portion.
        /// </summary>
        public void GetFeatureCountAttr(MenuData menu, ref int add)
        {
            for (int i = 0; i < menu.featuresList.Count; i++)
            {
                IDictionary<string, JsonData> config = GetConfigData("data_menu_features", menu.featuresList[i].id);
                MenuFeaturesAttrType attType = (MenuFeaturesAttrType)(int)config["attr"][0];
                if (attType == MenuFeaturesAttrType.NULL)
                    continue;
                if (attType == MenuFeaturesAttrType.MAX_COUNT && (int)config["attr"][1] == 1)
                {
                    add = (int)config["attr"][2] - 1;
                    return;
                }
                if (attType == MenuFeaturesAttrType.MAX_COUNT && (int)config["attr"][1] == 2)
                {
                    // Sub type 2 rolls when the row has three entries, or four entries and the
                    // chance roll passes; int Random.Range excludes its upper bound, hence max +
                    // 1. For [MAX_COUNT,2,4] the draw is 2..4, giving 1..3 extra, and a failed
                    // chance gives 0.
                    float rand = UnityEngine.Random.Range(0f, 1f);
                    if ((config["attr"].Count == 3) || (config["attr"].Count == 4 && (rand) <= ((int)config["attr"][3] / 10000f)))
                    {
                        int min = (int)config["attr"][1];
                        int max = (int)config["attr"][2];
                        add = UnityEngine.Random.Range(min, max + 1) - 1;
                    }
                    else
                    {
                        add = 0;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Sums the value of every feature matching both type and sub type; two SPEED sub type 1
        /// features of 5 and 3 give 8. NULL-type features are skipped.
        /// </summary>
        public int GetFeaturesAttr(MenuData menu, MenuFeaturesAttrType attType, int sub_type)
        {
            int value = 0;
            for (int i = 0; i < menu.featuresList.Count; i++)
            {
                IDictionary<string, JsonData> config = GetConfigData("data_menu_features", menu.featuresList[i].id);
                MenuFeaturesAttrType atttype = (MenuFeaturesAttrType)(int)config["attr"][0];
                if (atttype == MenuFeaturesAttrType.NULL)
                    continue;
                if (atttype == attType && (int)config["attr"][1] == sub_type)
                {
                    value += (int)config["attr"][2];
                }
            }
            return value;
        }

        /// <summary>
        /// 得到物品属性
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetItemAttr(int itemId, AttrDicType type)
        {
            // Sums the second entry of each [type, value] pair in the item's effect_value whose
            // type matches; 0 when none does.
            IDictionary<string, JsonData> config = GetConfigData("data_item", itemId);

            int ret = 0;
            for (int i = 0; i < config["effect_value"].Count; i++)
            {
                if ((int)config["effect_value"][i][0] == (int)type)
                {
                    ret += (int)config["effect_value"][i][1];
                }
            }
            return ret;
        }

        /// <summary>
        /// An existing entry for the dish gets the new pos; otherwise a new entry is appended.
        /// MENU_MAIN_UPDATE is sent in both cases.
        /// </summary>
        public void SetMainMenu(int menuId, int pos)
        {
            if (menuList.mainList.Any(m => m.id == menuId))
            {
                foreach (TypePosInfo info in menuList.mainList)
                {
                    if (info.id == menuId)
                    {
                        info.pos = pos;
                        break;
                    }
                }
            }
            else
            {
                TypePosInfo info = new TypePosInfo();
                info.id = menuId;
                info.pos = pos;

                menuList.mainList.Add(info);
            }
            EventCenter.Send(EventType.MENU_MAIN_UPDATE);
        }

        /// <summary>
        /// The first active entry for the dish is zeroed rather than removed, so it stays in
        /// mainList as a cleared slot that GetMainNum and GetMainCount do not count.
        /// </summary>
        public void RemoveMainMenu(int menuId, int pos)
        {
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.id == menuId && info.pos != 0)
                {
                    info.id = 0;
                    info.pos = 0;
                    break;
                }
            }
            EventCenter.Send(EventType.MENU_MAIN_UPDATE);
        }

        private void FindNewMenu(int menuId, List<int> itemList, float cookAttr)
        {
            // Local helper for the open conditions below: true when id appears in itemList.
            bool hasItem(int id)
            {
                foreach (int tid in itemList)
                {
                    if (id == tid)
                        return true;
                }
                return false;
            }

            // Ids are collected in the enumeration order of data_menu_new; only the first one is
            // granted below.
            List<int> newIdList = new List<int>();
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> config in GetConfig("data_menu_new"))
            {
                JsonData condition = config.Value["open_condition"];
                bool isReady = true;
                for (int i = 0; i < condition.Count; i++)
                {
                    // A condition of type 1 fails when its value differs from menuId. A condition of
                    // type 2 fails when that item is not among itemList. An entry with an empty
                    // condition list always qualifies.
                    if (((int)condition[i][0] == 1 && (int)condition[i][1] != menuId) || ((int)condition[i][0] == 2 && (!hasItem((int)condition[i][1]))))
                    {
                        isReady = false;
                        break;
                    }
                }
                if (isReady)
                    newIdList.Add((int)config.Value["new_id"]);
            }

            if (newIdList.Count <= 0)
                return;
            //获取炒锅总和
            int starCount = 0;
            // Sums the config lv of every positive item id; ids of 0 or less are skipped.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] > 0)
                {
                    IDictionary<string, JsonData> item = GetConfigData("data_item", itemList[i]);
                    starCount += (int)item["lv"];
                }
            }
            // Star sum is capped at 10 and scaled to at most 0.4, with a floor of 0.1; a sum of 7
            // gives 0.28.
            starCount = starCount > 10 ? 10 : starCount;
            float r1 = (0.4f) * (starCount / 10f);
            r1 = r1 < 0.1f ? 0.1f : r1;

            // Cook attribute is capped at 200 and scaled to at most 0.3, with a floor of 0.1; 100
            // gives 0.15, so the total chance here would be 0.43 and always lies between 0.2 and
            // 0.7.
            cookAttr = cookAttr > 200 ? 200 : cookAttr;
            float r2 = (0.3f) * (cookAttr / 200f);
            r2 = r2 < 0.1f ? 0.1f : r2;

            if (UnityEngine.Random.Range(0f, 1f) < (r1 + r2))
            {
                // AddMenuItem returns false without effect when the recipe is already known.
                AddMenuItem(newIdList[0]);
            }
        }

        public string GetMenuIcon(int menuId)
        {
            // A missing config entry gives an empty icon name.
            IDictionary<string, JsonData> menudata = GameMgr.GameDataConfig.getConfigData("data_menu", menuId);
            if (menudata == null)
                return "";
            return (string)menudata["icon"];
        }

        //获取人气值
        public float GetPopular()
        {
            // Sum of add_popularity over every dish on sale.
            Dictionary<int, int> idlist = new Dictionary<int, int>();
            float num = 0;
            foreach (MenuData data in menuList.list)
            {
                IDictionary<string, JsonData> menudata = GetConfigData("data_menu", data.id);
                num += (int)menudata["add_popularity"];
            }
            return num;
        }

        public int GetFit(int menuId, int itemId)
        {
            // fit_high is checked first, so an item listed in both gives a perfect fit; an item in
            // neither gives 0.
            IDictionary<string, JsonData> config = GetConfigData("data_menu", menuId);
            for (int i = 0; i < config["fit_high"].Count; i++)
            {
                if (((int)config["fit_high"][i] == itemId))
                    return (int)FitType.FIT_PERFECT;
            }
            for (int i = 0; i < config["fit_low"].Count; i++)
            {
                if (((int)config["fit_low"][i] == itemId))
                    return (int)FitType.FIT_NORMAL;
            }
            return 0;
        }

        public int GetMainFoodScore()
        {
            // Uses the first dish on sale whose type is MAIN and sums its attribute values;
            // GetMenuAttr may build and store the list as a side effect.
            foreach (MenuData menu in menuList.list)
            {
                if (menu.type == (int)MenuType.MAIN)
                {
                    List<GameNetCenter.LocalDataType.AttrInfo> attrList = GetMenuAttr(menu.id);
                    int score = 0;
                    foreach (AttrInfo info in attrList)
                    {
                        score += info.value;
                    }
                    return score;
                }
            }
            return 0;
        }

        public int GetMainFoodPrice()
        {
            // Adds GetMenuPrice of every filled main slot, so random feature rolls can change the
            // total between calls.
            int price = 0;
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.pos != 0 && info.id > 0)
                {
                    price += GetMenuPrice(info.id);
                }
            }
            return price;
        }

        public int GetFoodScore()
        {
            // Sums attribute values over every dish on sale, building cached attribute lists as
            // needed.
            int score = 0;
            foreach (MenuData menu in menuList.list)
            {
                List<GameNetCenter.LocalDataType.AttrInfo> attrList = GetMenuAttr(menu.id);
                foreach (AttrInfo info in attrList)
                {
                    score += info.value;
                }
            }
            return score;
        }

        public int GetMenuStarCount(int star)
        {
            // Counts dishes on sale whose config star is at least star.
            int count = 0;
            foreach (MenuData menu in menuList.list)
            {
                IDictionary<string, JsonData> menudata = GetConfigData("data_menu", menu.id);
                if ((int)menudata["star"] >= star)
                    count++;
            }
            return count;
        }



        public List<int> GetMainIdList()
        {
            // Includes cleared entries, which contribute id 0.
            List<int> idList = new List<int>();
            foreach (TypePosInfo info in menuList.mainList)
            {
                idList.Add(info.id);
            }
            return idList;
        }

        public int GetMainNum()
        {
            // Counts entries with a nonzero pos; GetMainCount also requires a positive id. After
            // RemoveMainMenu both leave the entry out.
            int num = 0;
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.pos != 0)
                    num++;
            }
            return num;
        }

        public int GetMainCount()
        {
            // Filled slots only: nonzero pos and positive id, the same test GetMainFoodPrice uses.
            int num = 0;
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.pos != 0 && info.id > 0)
                    num++;
            }
            return num;
        }

        public TypePosInfo GetMainMenu(int id)
        {
            // First entry with the id; asking for 0 can return a cleared slot.
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.id == id)
                    return info;
            }
            return null;
        }

        public int GetMainMenuId(int pos)
        {
            // Id in the first entry at pos, or 0 when no entry has that pos.
            foreach (TypePosInfo info in menuList.mainList)
            {
                if (info.pos == pos)
                    return info.id;
            }
            return 0;
        }

        /// <summary>
        /// 获取菜谱信息列表
        /// </summary>
        /// <returns>(菜谱ID, 菜谱状态, 菜谱适合度)</returns>
        public List<int[]> GetRecipeIdAll()
        {
            // Each row is [id, state] or [id, state, fit]: state 2 is on sale (two entries only),
            // 0 is learned, 1 is not learned with fit 0. For learned recipes fit is 2 while being
            // researched, 1 when the bag holds every fit_high material and 0 otherwise.
            List<int[]> ret = new List<int[]>();

            Dictionary<int, Dictionary<string, JsonData>> dataMap = GameMgr.GameDataConfig.getConfig("data_menu");

            List<int> menuIdList = GetIdList();
            List<int> recipeIdList = GetRecipeIdList();
            ResearchData ResearchId = ResearchMenuData();

            foreach (KeyValuePair<int, Dictionary<string, JsonData>> iter in dataMap)
            {
                int id = (int)iter.Value["id"];
                if (menuIdList.Contains(id))  //已经上架
                {
                    ret.Add(new int[] { id, 2 });
                }
                else if (recipeIdList.Contains(id))   //已经获得
                {
                    int fit = 1;
                    if (ResearchId != null && ResearchId.id == id)
                    {
                        fit = 2;
                    }
                    else
                    {
                        JsonData fits = iter.Value["fit_high"];
                        int lastItemId = 0;
                        int c = 0;
                        // Repeated adjacent ids need more copies: for fit_high [7,7,9] the second
                        // 7 needs a bag count of at least 2. c resets on any different id, so only
                        // back-to-back repeats raise the need.
                        for (int i = 0; i < fits.Count; i++)
                        {
                            if (lastItemId == (int)fits[i])
                            {
                                c++;
                            }
                            else
                            {
                                c = 0;
                            }

                            if (BagCtrl.GetIntance().GetItemCount((int)fits[i]) - c < 1)
                            {
                                fit = 0;
                                break;
                            }
                            lastItemId = (int)fits[i];
                        }
                    }
                    ret.Add(new int[] { id, 0, fit});
                }
                else //还没有获得
                {
                    ret.Add(new int[] { id, 1, 0});
                }
            }

            // Orders by state ascending: learned, then not learned, then on sale. Learned rows are
            // sorted by fit descending, then id; other states by id. a[2] is read only when both
            // rows are state 0, which always have three entries.
            ret.Sort((a, b) =>
            {
                if(a[1] == b[1])
                {
                    if(a[1] == 2 || a[1] == 1)
                    {
                        return a[0] - b[0];
                    }
                }
                if(a[1]==b[1] && a[1]==0)
                {
                    if(a[2] == b[2])
                    {
                        return a[0] - b[0];
                    }
                    return b[2] - a[2];
                }
                return a[1] - b[1];

            });

            return ret;
        }

        public List<int> GetRecipeIdList()
        {
            // Ids in RecipeList order; this includes recipes that are also on sale.
            List<int> idList = new List<int>();
            foreach (MenuData menu in menuList.RecipeList)
            {
                idList.Add(menu.id);
            }
            return idList;
        }

        public MenuData GetRecipeMenu(int id)
        {
            // Returns the learned recipe object with the id, or null.
            foreach (MenuData menu in menuList.RecipeList)
            {
                if (menu.id == id)
                {
                    return menu;
                }
            }
            return null;
        }

        public bool isMainMenuPos(int pos)
        {
            // True when any entry has that pos; pos 0 matches a cleared slot too.
            return menuList.mainList.Any(p => p.pos == pos);
        }

        public List<GameUI.FoodSortData> GetFoodSortList()
        {
            List<GameUI.FoodSortData> ret = new List<FoodSortData>();

            for (int i = 0; i < menuList.list.Count; i++)
            {
                FoodSortData fsort = new FoodSortData();
                MenuData temp = menuList.list[i];
                fsort.id = temp.id;
                
                IDictionary<string, JsonData> config = GameMgr.GameDataConfig.getConfigData("data_menu", temp.id);

                fsort.star = (int)config["star"];
                // Price comes from GetPrice, so it includes the popular doubling but no feature or
                // chef bonus.
                fsort.price = GetPrice(temp.id);
                fsort.lv = temp.lv;

                ret.Add(fsort);
            }

            return ret;
        }

        public int GetMenuState(int id)
        {
            // The sale list is checked first because dishes on sale are also in RecipeList;
            // reversing the order would report them as only learned.
            foreach(MenuData temp in menuList.list)
            {
                if(temp.id == id)
                {
                    return (int)MenuState.STA_IN;
                }
            }
            foreach (MenuData temp in menuList.RecipeList)
            {
                if (temp.id == id)
                {
                    return (int)MenuState.STA_GET;
                }
            }
            return (int)MenuState.STA_LOCK;
        }

        public List<ShowData> GetMenuShowList()
        {
            List<ShowData> ret = new List<ShowData>();
            List<int> menuIdList = GetIdList();

            Dictionary<int, Dictionary<string, JsonData>> dataMap = GameMgr.GameDataConfig.getConfig("data_menu");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> iter in dataMap)
            {
                IDictionary<string, JsonData> temp = iter.Value;
                ShowData data = new ShowData();
                data.id = iter.Key;
                // isLock 1 marks dishes on sale; the sort puts those first, then higher star first
                // within each group.
                if(menuIdList.Contains(iter.Key))
                {
                    data.isLock = 1;
                }
                else
                {
                    data.isLock = 0;
                }
                data.star = (int)temp["star"];
                ret.Add(data);
            }
            ret.Sort((a, b) =>
            {
                if(a.isLock == b.isLock)
                {
                    return b.star - a.star;
                }
                return b.isLock - a.isLock;
            });
            return ret;
        }

        public void SetResearchData(int id, int chefId, double rate, string say, double time)
        {
            // An existing entry for the recipe is restarted with the new values; otherwise a new
            // entry is appended.
            foreach (ResearchData data in menuList.researchList)
            {
                if (data.id == id)
                {
                    data.sta = (int)ResearchState.Researching;
                    data.rate = rate;
                    data.chefId = chefId;
                    data.strSay = say;
                    // researchDay starts at -1, so UpdataResearchTime ignores the job until
                    // UpdataResearchDay has run once and raised it to 0.
                    data.researchDay = -1;
                    data.researchTime = 0;
                    data.totalTime = time;
                    return;
                }
            }

            ResearchData newData = new ResearchData();
            newData.id = id;
            newData.sta = (int)ResearchState.Researching;
            newData.rate = rate;
            newData.chefId = chefId;
            newData.strSay = say;
            newData.researchDay = -1;
            newData.researchTime = 0;
            newData.totalTime = time;
            menuList.researchList.Add(newData);
        }

        public void SetResearchSta(int id, int sta)
        {
            // Sets the state on every entry with the id, not just the first.
            foreach (ResearchData data in menuList.researchList)
            {
                if (data.id == id)
                {
                    data.sta = sta;
                }
            }
        }

        public ResearchData ResearchMenuData()
        {
            // First entry in Researching state, or null when none is.
            foreach (ResearchData data in menuList.researchList)
            {
                if (data.sta == (int)ResearchState.Researching)
                {
                    return data;
                }
            }
            return null;
        }

        public float UpdataResearchTime(double time)
        {
            // Advances the first researching job that has started its day count; with totalTime
            // 60, two calls of 15 return 0.5. Reaching totalTime calls researchFinish, and the
            // returned fraction can exceed 1. Returns -1 when no job qualifies.
            foreach (ResearchData data in menuList.researchList)
            {
                if (data.sta == (int)ResearchState.Researching && data.researchDay >= 0)
                {
                    data.researchTime += time;
                    if (data.researchTime >= data.totalTime)
                    {
                        researchFinish();
                    }
                    return Convert.ToSingle(data.researchTime / data.totalTime);
                }
            }
            return -1;
        }

        public void UpdataResearchDay()
        {
            // Every researching job gains one day, which also starts jobs still at -1.
            foreach (ResearchData data in menuList.researchList)
            {
                if (data.sta == (int)ResearchState.Researching)
                {
                    data.researchDay++;
                }
            }
        }

        public void researchFinish()
        {
            // Success when a 0..1 roll is below the job's rate, so rate acts as a probability.
            double ratio = UnityEngine.Random.Range(0f, 1f);
            ResearchData data = ResearchMenuData();
            if (ratio < data.rate)
            {
                //数据表获取菜单信息
                IDictionary<string, JsonData> menu = GetConfigData("data_menu", data.id);
                //数据表获取员工信息
                IDictionary<string, JsonData> clerkInfo = GetConfigData("data_clerk", data.chefId);
                int num = 0;
                // A price bonus is granted when the dish's base_type equals the chef's good_id or
                // the good_id is 9; otherwise the bonus is 0.
                if ((((int)menu["base_type"]) == ((int)clerkInfo["good_id"])) || (((int)clerkInfo["good_id"]) == 9))
                {
                    num = UnityEngine.Random.Range(1, 6); //1-5
                }

                // AddMenu puts the recipe on sale only if it is in RecipeList; the result of
                // MENU_FIT_FINISH carries 1 and a perfect fit on success.
                AddMenu(data.id, num);
                EventCenter.Send<int, int, int>(EventType.MENU_FIT_FINISH, data.id, 1, (int)FitType.FIT_PERFECT);
                //add task finish action
                TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.RESEARCH_FOOD, 0, 1);               
            }
            else
            {
                // Failure sends 0 for both result and fit.
                EventCenter.Send<int, int, int>(EventType.MENU_FIT_FINISH, data.id, 0, 0);
            }
        }

        public int GetResearchCount
        {
            // Counts every research entry, whatever its state.
            get { return menuList.researchList.Count; }
        }

        public void RefreshMenuFeatures(int id, int pos)
        {
            // Rerolls the feature at index pos of the dish. The max pool is used when that
            // feature's unlock level reaches the dish's maximum level; owned ids, including the
            // current one, are excluded, so a new id differs. A roll of 0 leaves the feature
            // unchanged.
            foreach (MenuData menu in menuList.list)
            {
                if (menu.id == id)
                {
                    //重置菜谱成长目前任意位置都可以重置
                    int max = GetMaxLv(id);
                    bool bMax = (menu.featuresList[pos].lv >= max);
                    int newFeatureId = RandomFeatures(bMax, menu.id, menu.featuresList);
                    if (newFeatureId != 0)
                    {
                        menu.featuresList[pos].id = newFeatureId;
                        EventCenter.Send(EventType.MENU_NEW_FEATURES, newFeatureId);
                        TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.REFRESH_FOOD_FEATURE, 0, 1);
                    }
                }
            }
        }

        public bool FeaturesMaterial(int menuId)
        {
            // Checks materials with the same back-to-back repeat rule as GetRecipeIdAll, then
            // requires money of at least ten times the price: a price of 163 needs 1630. Nothing
            // is consumed, and a dish not on sale returns true.
            foreach (MenuData menu in menuList.list)
            {
                if (menu.id == menuId)
                {
                    //所需材料
                    int lastId = 0;
                    int c = 0;
                    IDictionary<string, JsonData> config = GameMgr.GameDataConfig.getConfigData("data_menu", menuId);
                    JsonData fits = config["fit_high"];
                    for (int i = 0; i < fits.Count; i++)
                    {
                        int id = (int)fits[i];
                        int count = BagCtrl.GetIntance().GetItemCount(id);
                        if (lastId == id)
                        {
                            c++;
                        }
                        else 
                        {
                            c = 0;
                        }
                        if(count - c < 1)
                        {
                            EventCenter.Send<string>(EventType.UI_TIP, "材料不足");
                            return false;
                        }
                        lastId = id;
                    }

                    //铜钱
                    if (PlayerCtrl.GetIntance().GetMoney() < menu.price * 10)
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                        return false;
                    }
                }
            }

            return true;
        }

        public void SetLuckNum(int num)
        {
            // Positive amounts add to the counter with a cap of 100, so 95 plus 10 gives 100; zero
            // or a negative amount resets it to 0.
            if(num > 0) 
            {
                menuList.LuckNum += num;
                if (menuList.LuckNum >= 100)
                {
                    menuList.LuckNum = 100;
                    return;
                }
            }
            else
                menuList.LuckNum = 0;
        }

        public int GetLuckNum
        {
            get
            {
                // Current luck counter, between 0 and 100 when changed only through SetLuckNum.
                return menuList.LuckNum;
            }
        }


        public int GetPopularMenu()
        {
            // Id of the dish whose base price is doubled in GetPrice and GetMenuPrice.
            return menuList.popularMenu;
        }

        public bool ResetPopularMenu(bool force)
        {
            // Runs only in game months 1, 4, 7 and 10 unless forced.
            int month = TimeMgr.GetIntance().GetGameTime().mon;
            if (month == 1 || month == 4 || month == 7 || month == 10 || force)
            {
                int oldId = menuList.popularMenu;
                // No change when nothing is on sale or the single dish on sale is already the
                // popular one; this check keeps the loop below from spinning forever in those two
                // cases.
                if (MenuCount == 0 || (MenuCount == 1 && menuList.list[0].id == oldId))
                    return false;
                while (true)
                {
                    // Random.Range with ints excludes MenuCount, so the index covers the whole
                    // sale list; draws repeat until an id differing from the old popular dish
                    // comes up.
                    int index = UnityEngine.Random.Range(0, MenuCount);
                    int newId = menuList.list[index].id;
                    if (newId != oldId)
                    {
                        menuList.popularMenu = newId;
                        return true;
                    }
                }
          }

          return false;
        }
    }
}
