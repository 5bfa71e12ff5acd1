/*
 * Runs a timed recipe-matching game. After a rule screen, a three-step countdown calls StartGame,
 * which draws a random recipe from "data_chef_game1", shows up to six ingredient slots and builds
 * a 16-item grid of those ingredients mixed with random other items. The player must tap the
 * ingredients in recipe order; a correct tap marks it, and a wrong tap removes 1000 ms. Update
 * drains totalTime while gameStart is true; completing maxCount recipes wins, and reaching zero
 * time ends the round. Quitting opens UIChefPlaceGameEnd with masterId only after a win.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using CircularScrollView;
using DG.Tweening;



namespace GameUI{
    public class UIChefPlaceGame1 : DlgBase{
        public UICircularScrollView itemListView;
        public GameObject nodeMenu;
        public GameObject menuFoodList;
        
        public Text txtEndTime;
        public Text txtCompleteCount;
        public Slider timePro;

        public GameObject nodeStart;
        public Button btnStart;

        public GameObject nodeRule;
        public GameObject nodeResult;
        public Button btnGo;
        public Button btnQuit;

        List<int> itemList;
        //菜单中食材列表[item, 是否点中]
        List<int[]> foodItemList;
        //下一个顺序食材索引
        int nextIndex;
        //当前完成次数
        int completeCount;
        //最大完成次数
        int maxCount;
        
        /// <summary>
        /// Milliseconds; this default is used until ResetMenu loads the recipe's "time", and it is
        /// the divisor for the progress slider.
        /// </summary>
        double maxTime=10000;
        /// <summary>
        /// Remaining milliseconds of the current recipe.
        /// </summary>
        double totalTime;

        /// <summary>
        /// Gates both Update's countdown and grid clicks; it is false before the countdown ends and
        /// between or after rounds.
        /// </summary>
        bool gameStart;
        bool resultSucess;

        int masterId;
        protected override void Awake()
        {
            itemList=new List<int>();
            foodItemList=new List<int[]>();

            itemListView.Init(RefreshItemListView,ClickItemCheck);
            itemListView.m_Row=4;
            btnStart.onClick.AddListener(OnBtnStart);
            btnQuit.onClick.AddListener(OnBtnQuit);
            btnGo.onClick.AddListener(OnBtnGo);

            completeCount=0;
            // Two recipes must be finished to win.
            maxCount=2;

            // Shows the default full time before any recipe is loaded.
            ResetTime();
        }

        protected override void Start()
        {
            // Master id passed by UIChefPlace.OnBtnNext, kept for the end dialog.
            masterId=(int)initData;
            SetStartInfo();
            nodeResult.SetActive(false);
        }
        /// <summary>
        /// Empty override, so DlgBase's side handling does not run for this dialog.
        /// </summary>
        public override void OnBtnSide()
        {
            
        }
        void SetStartInfo()
        {
            nodeStart.SetActive(true);
            RectTransform nodeTr=nodeStart.GetComponent<RectTransform>();
            RectTransform parentTr=(RectTransform)this.transform.parent;

            // Stretches the start overlay to the parent's rect; the parent must be a RectTransform
            // for the cast to succeed.
            nodeTr.sizeDelta=new Vector2(parentTr.rect.width,parentTr.rect.height);
        }

        void OnBtnStart()
        {
            // The rule panel is hidden right below, so a second press during the countdown returns
            // here and does not start another timer.
            if(!nodeRule.activeInHierarchy)
                return;
            nodeRule.SetActive(false);

            //倒计时
            int num=3;
            Text txtNum=FindComp<Text>(nodeStart,"txtNum");
            txtNum.gameObject.SetActive(true);
            txtNum.text=num.ToString();
            // The closure shares num. Traced with num starting at 3, the first two calls show 2
            // and 1, and the third brings num to 0 and calls StartGame.
            GTimer.GetIntance().AddTimeTask(delegate {
                num-=1;
                if(num<=0)
                {
                    StartGame();
                }
                else
                {
                    txtNum.text=num.ToString();
                }
            }, 1000, PETimeUnit.Millisecond, 3);
            
        }

        void StartGame()
        {
            nodeStart.SetActive(false);
            ResetMenu();
            txtCompleteCount.text=completeCount+"/"+maxCount;
        }
        /// <summary>
        /// Loads a new recipe. foodItemList is filled before the slot loop and before
        /// ResetMenuList, which excludes those ids from the filler items. ResetTime runs after
        /// maxTime is set so the bar starts full, and gameStart is set last so clicks count only
        /// once the board is ready.
        /// </summary>
        void ResetMenu()
        {
            int id=RandomMenu();
            Dictionary<string, JsonData> config=GetConfigData("data_chef_game1",id);

            Text nameText=FindComp<Text>(nodeMenu,"txtMenuName");
            Image icon=FindComp<Image>(nodeMenu,"imgMenuIcon");
            nameText.text=(string)config["name"];
            icon.sprite=GetUISpr("ItemIcon-"+(string)config["icon"]);


            // Read as an int and used in the same millisecond units as totalTime.
            maxTime=Convert.ToDouble((int)config["time"]);
            JsonData temp=config["item_list"];
            foodItemList.Clear();
            for (int i=0;i<temp.Count;i++)
            {
                foodItemList.Add(new int[2]{(int)temp[i],0});
            }
            //显示
            for(int i=0;i<6;i++)
            {
                GameObject node=FindObj(menuFoodList,"node"+(i+1));
                if(i >= foodItemList.Count)
                {
                    node.gameObject.SetActive(false);
                }
                else
                {
                    node.gameObject.SetActive(true);

                    Dictionary<string, JsonData> itemConfig=GetConfigData("data_chef_game1_item",foodItemList[i][0]);
                    Image icon1=FindComp<Image>(node,"icon");
                    FindObj(node,"imgOk").SetActive(false);
                    icon1.sprite=GetUISpr("ItemIcon-"+(string)itemConfig["icon"]);
                }
            }
            nextIndex=0;
            ResetMenuList();
            ResetTime();
            gameStart=true;
        }
        int RandomMenu()
        {
            List<int> list=new List<int>();
            foreach(KeyValuePair<int, Dictionary<string, JsonData>> kv in GetConfig("data_chef_game1")) 
            {
                list.Add(kv.Key);
            }
            // Random.Range with ints excludes the upper bound, so the index stays within the list.
            int random=UnityEngine.Random.Range(0,list.Count);
            return list[random];
        }
        /// <summary>
        /// Only toggles the imgOk marks; the icons were set in ResetMenu.
        /// </summary>
        void RefreshFoodItemList()
        {
            for(int i=0;i<6;i++)
            {
                GameObject node=FindObj(menuFoodList,"node"+(i+1));
                if(i >= foodItemList.Count)
                {
                    node.gameObject.SetActive(false);
                }
                else
                {
                    node.gameObject.SetActive(true);

                    Dictionary<string, JsonData> itemConfig=GetConfigData("data_chef_game1_item",foodItemList[i][0]);
                    FindObj(node,"imgOk").SetActive(foodItemList[i][1]==1);
                }
            }
        }

            /// <summary>
            /// Builds the 16-cell grid. It draws 16 minus n distinct non-recipe items without
            /// replacement, then inserts each of the n recipe ingredients at a random position; for
            /// example, 4 ingredients give 12 fillers, and the inserts bring the total to 16. The
            /// config needs at least 16 minus n non-recipe items.
            /// </summary>
            void ResetMenuList()
            {
                itemList.Clear();

                //非菜单食材列表
                List<int> noFoodList=new List<int>();
                foreach(KeyValuePair<int, Dictionary<string, JsonData>> kv in GetConfig("data_chef_game1_item")) 
                {
                    if(!IsfoodItem(kv.Key))
                    {
                        noFoodList.Add(kv.Key);
                    }
                }
                //食材表组合
                int count=16-foodItemList.Count;
                for(int i=0;i<count;i++)
                {
                    int random=UnityEngine.Random.Range(0,noFoodList.Count);
                    itemList.Add(noFoodList[random]);
                    noFoodList.RemoveAt(random);
                }
                for(int i=0;i<foodItemList.Count;i++)
                {
                    // Count+1 lets an ingredient also be appended after the last item.
                    int random=UnityEngine.Random.Range(0,itemList.Count+1);
                    itemList.Insert(random,foodItemList[i][0]);
                }
                itemListView.ShowList(itemList.Count);
                //判断是否为配方食材
                bool IsfoodItem(int itemId)
                {
                    for(int i=0;i<foodItemList.Count;i++)
                    {
                        if(foodItemList[i][0]==itemId)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                
            }
            void RefreshItemListView(GameObject cell,int index)
            {
                GameObject select=FindObj(cell,"imgSelect");
                Image icon=FindComp<Image>(cell,"icon");

                int itemId=itemList[index-1];
                // Highlights grid cells whose recipe ingredient has already been picked.
                select.SetActive(foodCheck(itemId));

                Dictionary<string, JsonData> itemConfig=GetConfigData("data_chef_game1_item",itemId);
                icon.sprite=GetUISpr("ItemIcon-"+(string)itemConfig["icon"]);
            }
            /// <summary>
            /// Only foodItemList[nextIndex] counts as correct, so ingredients must be tapped in
            /// recipe order. Taps on already-picked ingredients are ignored, and any other wrong
            /// tap costs 1000 ms.
            /// </summary>
            void ClickItemCheck(GameObject cell,int index)
            {
                if(!gameStart)
                    return;
                int itemId=itemList[index-1];
                //判断是否已经选择
                if(foodCheck(itemId))
                {
                    return;
                }

                int[] maxNext=foodItemList[nextIndex];
                if(maxNext[0]==itemId)
                {
                    maxNext[1]=1;  //改观点击状态
                    nextIndex++;
                    // CompleteCheck runs before the refresh: if it loaded a new recipe, the
                    // refresh shows that recipe's cleared marks, and nextIndex has already been
                    // reset to 0.
                    CompleteCheck();
                    RefreshFoodItemList();
                }
                else
                {
                    //计时器减少1秒
                    totalTime-=1000;
                    // Applies the penalty right away, so the display updates and a drop to zero
                    // ends the round now rather than on the next frame.
                    timeUpdate();
                    GameUI.Comp.NodeNumAni.ShowNumAni(txtEndTime.gameObject,-1);
                }
                // Redraws the grid so imgSelect matches the new picks.
                itemListView.UpdateList();
                
                GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.CLICK); 
            }
            bool foodCheck(int itemId)
            {
                for(int i=0;i<foodItemList.Count;i++)
                {
                    if(foodItemList[i][0]==itemId && foodItemList[i][1]==1)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// When every ingredient is marked, it stops the clock and adds one to completeCount.
            /// With maxCount 2, the first finish shows 1/2 and loads a new recipe with full time,
            /// and the second finish ends the game as a win.
            /// </summary>
            void CompleteCheck()
            {
                bool complete=true;
                for(int i=0;i<foodItemList.Count;i++)
                {
                    if(foodItemList[i][1]==0)
                    {
                        complete=false;
                    }
                }

                if(complete)
                {
                    //暂停计时器
                    GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.HUODE);
                    gameStart=false;
                    completeCount++;
                    if(completeCount>=maxCount)
                    {
                        EndGame(true);
                    }
                    else
                    {
                        ResetMenu();
                    }
                   
                    txtCompleteCount.text=completeCount+"/"+maxCount;
                }
            }
            /// <summary>
            /// CompleteCheck already ends the game at maxCount, so a timeout reached during play
            /// passes false.
            /// </summary>
            void TimeEndCheck()
            {
                gameStart=false;
                EndGame(completeCount==maxCount);
            }
        /// <summary>
        /// Stores the result for OnBtnQuit and sets one of the two result images. The result panel
        /// grows from scale 0 to 1 over 0.3 s with an OutBack ease after a 1 s delay.
        /// </summary>
        void EndGame(bool b)
        {
            resultSucess=b;
            nodeResult.SetActive(true);
            nodeResult.transform.localScale=Vector3.zero;
            nodeResult.transform.DOScale(new Vector3(1,1,1),0.3f).OnComplete(()=>{
                
            }).SetEase(Ease.OutBack).SetDelay(1);

            GameObject sucess=FindObj(nodeResult,"imgSucess");
            GameObject fail=FindObj(nodeResult,"imgFail");
            if(b)
            {
                sucess.SetActive(true);
                fail.SetActive(false);
            }
            else
            {
                sucess.SetActive(false);
                fail.SetActive(true);
            }
        }

        void OnBtnGo()
        {
            OnBtnQuit();
        }
        /// <summary>
        /// Go and Quit share this path; the end dialog opens only after a win.
        /// </summary>
        void OnBtnQuit()
        {
            OnBtnClose();

            if(resultSucess)
            {
                UIMgr.PopupUI("UIChefPlaceGameEnd",masterId);
            }
        }

        /// <summary>
        /// Shows seconds and a three-digit millisecond part; for example, 10000 gives "10:000" and
        /// 7250 gives "7:250".
        /// </summary>
        void ResetTime()
        {
            totalTime=maxTime;
            int sec=(int)(totalTime/1000);
            txtEndTime.text=sec+":"+string.Format("{0:000}",totalTime-sec*1000);
            timePro.value=1;
        }

        protected override void Update()
        {
            if(gameStart)
            {
                timeUpdate();
            }
        }
        /// <summary>
        /// Subtracts the frame time in milliseconds, clamps at zero and ends the round there. It
        /// then updates the text and the slider and turns the bar red below 3000 ms. For example,
        /// 2500 ms left of 10000 gives "2:500", a slider value of 0.25 and a red bar.
        /// </summary>
        void timeUpdate()
        {
            totalTime-=Time.deltaTime*1000;
            if(totalTime<=0)
            {
                totalTime=0;
                TimeEndCheck();
            }
            int sec=(int)(totalTime/1000);
            txtEndTime.text=sec+":"+string.Format("{0:000}",totalTime-sec*1000);
            timePro.value=(float)(totalTime/maxTime);
            if(totalTime<3000)
            {
                FindComp<Image>(timePro.gameObject,"Image").color=GameBase.Constant.ColorRed;
            }
        }
    }
}
