/*
 * Runs the chef hall screen: it lists the masters from the "data_chef_master" config, shows the
 * selected master's recipes in a circular scroll view, and shows the player's cook score and the
 * master's challenge cost. Start loads the master keys and selects the first one, which fills
 * menuList and the cost panel. After that, selectChef (a 1-based position in masteList) is the
 * shared state every handler reads. The start button checks the cook score, then sets fightSta
 * from how many of the menu's recipes are owned, and in states 0 and 1 also checks the item count
 * before showing the talk panel. The next button opens the game dialog chosen by "game_type",
 * passing masterId, calls OnBtnClose and moves the CHEF_PLACE open time forward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using CircularScrollView;

namespace GameUI{
    public class UIChefPlace : DlgBase{
        /// <summary>
        /// Grid of the selected master's recipes; Awake sets three rows before Init.
        /// </summary>
        public UICircularScrollView menuListView;

        public GameObject nodeChefList;
        public GameObject nodeMy;
        public GameObject nodeChef;
        public Button btnStart;
        public GameObject nodeItem;
        public GameObject nodeItemCost;
        public GameObject nodeTalk;
        public Button btnNext;
        public GameObject nodeInfo;


        /// <summary>
        /// Keys of "data_chef_master" in dictionary enumeration order; position i-1 here is shown
        /// in child object "Cell"+i.
        /// </summary>
        private List<int> masteList;
        private List<int> menuList;
        /// <summary>
        /// 1-based position in masteList of the selected master, matching the Cell1..CellN names
        /// and the 1-based scroll-view index, hence every masteList[selectChef-1] lookup.
        /// </summary>
        int selectChef=1;


        protected override void Awake()
        {
            masteList=new List<int>();
            menuList=new List<int>();
            menuListView.m_Row = 3;
            btnStart.onClick.AddListener(OnBtnStart);
            btnNext.onClick.AddListener(OnBtnNext);

            // Registers RefreshMenuView as the cell fill callback and OnBtnMenu as the click
            // callback, both given a 1-based index; this must happen before Start calls ShowList
            // through SetMaterList.
            menuListView.Init(RefreshMenuView,OnBtnMenu);
        }

        protected override void Start()
        {
            SetMaterList();                //设置厨师基础信息
            SetItemInfo();
            SetCookInfo();

            nodeTalk.SetActive(false);
            // Sends CHEF_PLACE_SHOW to TaskCtrl each time this dialog starts.
            Control.ControlBase<Control.TaskCtrl>.GetIntance().AddTask(GameBase.Constant.CHEF_PLACE_SHOW);
        }
        void SetMaterList()
        {

            masteList.Clear();
            foreach(KeyValuePair<int, Dictionary<string, JsonData>> kv in GetConfig("data_chef_master")) 
            {
                masteList.Add(kv.Key);             
            }

            RefreshMasterView();
            // Selects the first master, which fills the recipe list and the cost panel and redraws
            // the cells; this needs at least one entry in the config.
            OnBtnMaster(1);
        }
        void RefreshMasterView()
        {
            // Each pass clears the runtime click listeners on the button before adding one, so
            // one click calls OnBtnMaster once.
            for(int i=1;i<=masteList.Count;i++)
            {
                GameObject cell=FindObj(nodeChefList,"Cell"+i);
                RefreshMasterView(cell,i);
                // Copies i so each lambda captures its own value; a C# for-loop variable is shared
                // across iterations, so capturing i directly would make every cell pass
                // masteList.Count+1.
                int type=i;
                FindComp<Button>(cell).onClick.RemoveAllListeners();
                FindComp<Button>(cell).onClick.AddListener(()=>{
                    OnBtnMaster(type);
                });
            }
        }

        /// <summary>
        /// Fills one master cell: it highlights the cell when index equals selectChef, and it shows
        /// imgComplete only when MenuCtrl has every recipe in "menu_list". The loop stops at the
        /// first missing recipe, and an empty menu_list leaves isfull true.
        /// </summary>
        void RefreshMasterView(GameObject cell,int index)
        {
            Image head=FindComp<Image>(cell,"imgHead");
            Text txtName=FindComp<Text>(cell,"txtName");
            Image imgComplete=FindComp<Image>(cell,"imgComplete");

            FindObj(cell,"imgSelect").SetActive(index==selectChef);

            int id=masteList[index-1];
            Dictionary<string, JsonData> config=GetConfigData("data_chef_master",id);

            txtName.text=(string)config["name"];
            head.sprite=GetUISpr("Out-ChuShenDian-"+(string)config["head"]);

            // Resizes the image to its sprite so heads of different sizes keep their own pixel
            // size.
            head.SetNativeSize();

            bool isfull=true;
            for(int j=0;j<config["menu_list"].Count;j++)
            {
                int menuId=(int)config["menu_list"][j];
                if(Control.ControlBase<Control.MenuCtrl>.GetIntance().GetRecipeMenu(menuId)==null)
                {
                    isfull=false;
                    break;
                }
            }

            imgComplete.gameObject.SetActive(isfull);
        }

        /// <summary>
        /// selectChef must change first, because SetMenuList and SetCostInfo read it;
        /// RefreshMasterView runs last so the highlight moves to the new cell.
        /// </summary>
        void OnBtnMaster(int index)
        {
            selectChef=index;
            SetMenuList();
            SetCostInfo();

            RefreshMasterView();
        }

        void SetMenuList()
        {
            int id=masteList[selectChef-1];
            Dictionary<string, JsonData> config=GetConfigData("data_chef_master",id);

            FindComp<Text>(nodeChef,"txtMasterName").text=(string)config["name"];
            FindComp<Text>(nodeChef,"txtCook").text=((int)config["cook"]).ToString();

            //菜单列表
            menuList.Clear();
            for(int j=0;j<config["menu_list"].Count;j++)
            {
                menuList.Add((int)config["menu_list"][j]);
            }

            // Rebuilds the grid for the new count, and the cells are then filled through
            // RefreshMenuView.
            menuListView.ShowList(menuList.Count);
        }

        void RefreshMenuView(GameObject cell,int index)
        {
            GameUI.Comp.NodeFood nodeFood=FindComp<GameUI.Comp.NodeFood>(cell,"NodeFood");

            int id=menuList[index-1];
            nodeFood.SetConfigFoodInfo(id);
            //已经解锁的菜谱出现标志
            FindComp<Image>(cell,"imgHave").gameObject.SetActive(Control.ControlBase<Control.MenuCtrl>.GetIntance().GetRecipeMenu(id)!=null);
        }
        /// <summary>
        /// Opens UIFood for the recipe, in MAIN mode when MenuCtrl.GetMenuInfo returns an entry and
        /// in SHOP mode otherwise.
        /// </summary>
        void OnBtnMenu(GameObject cell,int index)
        {
            int id=menuList[index-1];
            FoodInfoData foodData=new FoodInfoData();
            foodData.foodId=id;
            if(Control.ControlBase<Control.MenuCtrl>.GetIntance().GetMenuInfo(id)!=null)
            {
                foodData.showType=DlgShowType.MAIN;
            }
            else
            {
                foodData.showType=DlgShowType.SHOP;;
            }
            UIMgr.PopupUI("UIFood",foodData);
        }


        void SetCookInfo()
        {
            // Same ClerkCtrl score that OnBtnStart compares against the master's "cook"
            // requirement.
            int score=Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetCookerScore();
            FindComp<Text>(nodeMy,"txtCook").text=score.ToString();
        }
        void SetItemInfo()
        {
            FindComp<Text>(nodeItem,"txtValue").text=Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(GameBase.Constant.CUSTOMER_WISHBOX_ID).ToString();
            Image icon=FindComp<Image>(nodeItem,"Image");
            Dictionary<string, JsonData> config=GetConfigData("data_item",GameBase.Constant.CUSTOMER_WISHBOX_ID);
            icon.sprite=GetUISpr("ItemIcon-"+(string)config["icon"]);
        }
        void SetCostInfo()
        {
            int id=masteList[selectChef-1];
            Dictionary<string, JsonData> temp=GetConfigData("data_chef_master",id);

            // "cost" is a two-element array: [1] is the amount shown here, and [0] is the item id
            // whose icon is loaded below.
            FindComp<Text>(nodeItemCost,"txtValue").text=((int)temp["cost"][1]).ToString();
            Image icon=FindComp<Image>(nodeItemCost);
            Dictionary<string, JsonData> config=GetConfigData("data_item",(int)temp["cost"][0]);
            icon.sprite=GetUISpr("ItemIcon-"+(string)config["icon"]);
        }


        /// <summary>
        /// Checks run in this order: the cook score first, then the recipe state. A player who owns
        /// none or only some of the recipes (fightSta 0 or 1) must hold at least cost[1] of the
        /// CUSTOMER_WISHBOX_ID item, while fightSta 2 skips the item check. No item is deducted
        /// here.
        /// </summary>
        void OnBtnStart()
        {
            int masterId=masteList[selectChef-1];
            Dictionary<string, JsonData> config=GetConfigData("data_chef_master",masterId);

            //厨艺未达到
            if(Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetCookerScore() < (int)config["cook"])
            {
                EventCenter.Send<string>(EventType.UI_TIP, "你还不够资格进行挑战，请努力提升厨师的厨艺吧！");
                return;
            }
            // Stored in a field so ShowTalk and OnBtnNext read the same state the check used.
            fightSta=GetFightSta();
            if(fightSta==0||fightSta==1)
            {
                //检查消耗
                int itemCount=Control.ControlBase<Control.BagCtrl>.GetIntance().GetItemCount(GameBase.Constant.CUSTOMER_WISHBOX_ID);
                int cost=(int)config["cost"][1];
                if(itemCount >= cost)
                {
                    ShowTalk(masterId);
                }
                else
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "道具数量不足");
                }
            }
            else
            {
                ShowTalk(masterId);
            }
        }
        /// <summary>
        /// Picks "talk1", "talk2" or "talk3" for fightSta 0, 1 or 2 and shows it with the master's
        /// name and head in nodeTalk.
        /// </summary>
        void ShowTalk(int id)
        {
            Dictionary<string, JsonData> config=GetConfigData("data_chef_master",id);
            string content="";
            if(fightSta==0)
            {
                content=(string)config["talk1"];
            }
            else if(fightSta==1)
            {
                content=(string)config["talk2"];
            }
            else if(fightSta==2)
            {
                content=(string)config["talk3"];
            }

            nodeTalk.gameObject.SetActive(true);
            Text content_txt=FindComp<Text>(nodeTalk,"nodeContent","txtChat");
            Text name_txt=FindComp<Text>(nodeTalk,"nodeContent","txtName");
            Image head=FindComp<Image>(nodeTalk,"nodeContent","imgHead");
            content_txt.text=content;
            name_txt.text=(string)config["name"];
            head.sprite=GetUISpr("Out-ChuShenDian-"+(string)config["head"]);
            head.SetNativeSize();
        }
        /// <summary>
        /// With fightSta 2 it only hides the talk panel and shows a tip. Otherwise it opens game
        /// dialog 1 or 2 with masterId as init data, which the game dialogs cast back to int. Any
        /// other game_type opens nothing, but the dialog still closes and the open time is still
        /// updated.
        /// </summary>
        void OnBtnNext()
        {
            nodeTalk.SetActive(false);
            if(fightSta==2)
            {
                EventCenter.Send<string>(EventType.UI_TIP, "请重新选择挑战的对手");
                return;
            }

            int masterId=masteList[selectChef-1];
            int game_type=(int)GetConfigData("data_chef_master",masterId)["game_type"];
            if(game_type==1)
            {
                UIMgr.PopupUI("UIChefPlaceGame1",masterId);
            }
            else if(game_type==2)
            {
                UIMgr.PopupUI("UIChefPlaceGame2",masterId);
            }

            OnBtnClose();

            // Current game tick plus _monUnit*1000, handed to FuncCtrl as the next open time of
            // CHEF_PLACE.
            double openTime=GameMap.TimeMgr.GetIntance().GetGameTime().dTick+GameBase.Constant._monUnit*1000;
            Control.ControlBase<Control.FuncCtrl>.GetIntance().UpdateFuncOpenTime(Control.FuncType.CHEF_PLACE,openTime);
        }

        int fightSta;
        /// <summary>
        /// Counts how many menuList recipes MenuCtrl returns. It returns 0 for none, 2 for all, and
        /// 1 otherwise; for example, owning 1 of 4 gives 1 and owning 4 of 4 gives 2. An empty menu
        /// gives 0, because the zero check runs first.
        /// </summary>
        int GetFightSta()
        {
            int haveMenu=0;
            for(int i=0;i<menuList.Count;i++)
            {
                if(Control.ControlBase<Control.MenuCtrl>.GetIntance().GetRecipeMenu(menuList[i])!=null)
                {
                    haveMenu++;
                }
            }
            if(haveMenu==0)
            {
                return 0;
            }

            if(haveMenu == menuList.Count)
            {
                return 2;
            }
            return 1;
        }
    }
}
