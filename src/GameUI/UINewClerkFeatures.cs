/*
 * Plays a slot-machine reel of clerk trait names that stops on the trait given in
 * ClerkFeaturesData, for a promotion (type 1) or for a trait reset (any other type). Start reads
 * initData, fills the header and panels, and collects into keyList the trait ids that data_clerk
 * lists for the target post level, noting where the target trait sits. It then lays out five cells
 * with random traits. One second later Update starts moving the cells down, recycling any cell
 * that falls past minY to the top with a new random name, and lowering the speed every frame. Once
 * a recycled cell is given the target trait, the reel stops when that cell reaches y 0, and EndAni
 * shows the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Control;


namespace GameUI
{
    /// <summary>
    /// Passed to UINewClerkFeatures as initData. Setting type to 1 selects the promotion layout
    /// with the attribute panel, and any other value selects the reset layout.
    /// </summary>
    public class ClerkFeaturesData
    {
        /// <summary>
        /// 员工id
        /// </summary>
        public int clerkId;
        /// <summary>
        /// 刷新后的特质id
        /// </summary>
        public int featuresId;
        /// <summary>
        /// 重置类型  1 升职  2 刷新
        /// </summary>
        public int type;
        /// <summary>
        /// 升职后岗位id
        /// </summary>
        public int postLv;
    }

    public class UINewClerkFeatures : DlgBase
    {
        private List<GameObject> cellList;
        /// <summary>
        /// The reel's speed in units per second, used as the Translate distance scale. UpdateSpeed
        /// lowers it by a fixed step every frame, not every second.
        /// </summary>
        private float speed = 500;
        /// <summary>
        /// The spacing between cells, and the step used to stack a recycled cell above the top
        /// cell.
        /// </summary>
        private float cellH = 50;
        /// <summary>
        /// Start overwrites this with 5 before it is used.
        /// </summary>
        private float count = 30;
        private float smooth = 1;
        /// <summary>
        /// Trait ids in config order. Both the random picks and targetIndex index into this list,
        /// so it must not be empty.
        /// </summary>
        private List<int> keyList = new List<int>();
        public Text title;
        private ClerkFeaturesData clerkData;
        public Text txtDesc;
        public GameObject cellFeatures;
        public Button btnClose;
        public GameObject cellParent;
        public Button btnPause;
        protected override void Awake()
        {
            btnClose.onClick.AddListener(OnBtnClose);
            btnPause.onClick.AddListener(OnBtnPause);

            btnClose.gameObject.SetActive(false); 
        }
        protected override void Start()
        {

            base.Start();
            // initData must be a ClerkFeaturesData, or this cast throws InvalidCastException.
            clerkData = (ClerkFeaturesData)initData;
            SetFeatures();
            FeaturesType();
            cellList = new List<GameObject>();
            Dictionary<string, JsonData> clerkConfigAll = GetConfigData("data_clerk", clerkData.clerkId);
            Dictionary<int, Dictionary<string, JsonData>> buffConfigAll = GetConfig("data_buff");
            JsonData postLvFeatures = clerkConfigAll["skill_list"];
            for (int i = 0; i < postLvFeatures.Count; i++)
            {
                // Each skill_list entry is a pair of a post level and a list of trait ids, and
                // only entries whose level equals postLv add ids. If featuresId is not found,
                // targetIndex keeps its default of 0.
                if ((int)postLvFeatures[i][0] == clerkData.postLv)
                {
                    JsonData featuresList = postLvFeatures[i][1];
                    int indexList=0;
                    for (int j = 0; j < featuresList.Count; j++)
                    {
                        int id=(int)featuresList[j];
                        keyList.Add(id);
                        if(id==clerkData.featuresId)
                        {
                            targetIndex=indexList;
                        }
                        indexList++;
                    }
                }
            }
            // With 5 cells, halfNum = CeilToInt(2.5) = 3 and initMinPos = (5 - 3) * 50 = 100,
            // which puts the cells at 100, 50, 0, -50 and -100 from top to bottom. minY = 100 - 5
            // * 50 = -150, the point where a cell is recycled.
            count = 5;
            int halfNum=Mathf.CeilToInt(count/2);
            float initMinPos=(count - halfNum) * cellH;
            minY=initMinPos-count * cellH;
            for (int i = 0; i < count; i++)
            {
                int ranDom =  Random.Range(0,keyList.Count);
                Dictionary<string, JsonData> buffData = GetConfigData("data_buff", keyList[ranDom]);


                GameObject obj = CreateObj((string)buffData["name"],(int)buffData["lv"]);
                cellList.Add(obj); 
		        obj.GetComponent<RectTransform>().localPosition = new Vector3(0, initMinPos-i * cellH, 0);
            }
            //第一步弹出动画后才开始增长
            startMove=false;
            // Invoke calls PlayAni by name after one second, and PlayAni sets startMove so that
            // Update begins moving the reel.
            Invoke("PlayAni",1);
        }

        void FeaturesType()
        {
            // A promotion shows the attribute comparison panel. Any other type retitles the window
            // and shows the new-trait text instead.
            if(clerkData.type==1)
            {
                FindObj("panelCenter","PanelAttr").SetActive(true);
                FindObj("txtNewSkill").SetActive(false);
                SetAttr();
            }else
            {
                FindComp<Text>("imgTitle","Text").text="重置特质";
                FindObj("panelCenter","PanelAttr").SetActive(false);
                FindObj("txtNewSkill").SetActive(true);
            }
        }

        void SetFeatures()
        {
            Dictionary<string, JsonData> clerkConfigAll = GetConfigData("data_clerk", clerkData.clerkId);
            Dictionary<string, JsonData> clerkAll = GetConfigData("data_buff", clerkData.featuresId);
            Dictionary<string, JsonData> clerkPostAll = GetConfigData("data_clerk_post_lv",clerkData.postLv);
            title.text =GameBase.Common.ColorText("green", ((string)clerkConfigAll["name"] ))+"升职为"+GameBase.Common.ColorText("green", ((string)clerkPostAll["name"] ));
            FindComp<Text>(cellFeatures,"txtName").text=(string)clerkAll["name"];
        }
        void RefreshFeatures()
        {

            Text txtDetailDesc=FindComp<Text>("txtNewSkill");
            Dictionary<string, JsonData> cellFeatureData=GameMgr.GameDataConfig.getConfigData("data_buff",clerkData.featuresId);
            txtDetailDesc.text="重置成功，获得新特质;";
            
        }

        /// <summary>
        /// Builds the clerk's current attributes merged with the buffs at postLv, and the
        /// attributes and buffs one post level lower. RefreshAttr3 receives the lower-level list
        /// first, then the current list.
        /// </summary>
        void SetAttr()
        {
            GameObject attrPanel=FindObj("panelCenter","PanelAttr");
            GameNetCenter.LocalDataType.ClerkData cldata=ClerkCtrl.GetIntance().GetClerkInfo(clerkData.clerkId);
            List<GameNetCenter.LocalDataType.AttrInfo> list =ClerkCtrl.GetIntance().GetClerkAttr(clerkData.clerkId);
            List<GameNetCenter.LocalDataType.AttrInfo> clerkSkillList =ClerkCtrl.GetIntance().GetBuffAttr(clerkData.clerkId,clerkData.postLv);
            ClerkCtrl.GetIntance().combineAttr(list,clerkSkillList,1);

            List<GameNetCenter.LocalDataType.AttrInfo> lastList =ClerkCtrl.GetIntance().NewAttrList(clerkData.clerkId,cldata.lv,clerkData.postLv-1);
            List<GameNetCenter.LocalDataType.AttrInfo> clerkLastSkillList =ClerkCtrl.GetIntance().GetBuffAttr(clerkData.clerkId,clerkData.postLv-1);
            ClerkCtrl.GetIntance().combineAttr(lastList,clerkLastSkillList,1);

            attrPanel.GetComponent<GameUI.Comp.NodeAttr>().RefreshAttr3(lastList,list);
        }
        /// <summary>
        /// Reveals the txtNow and img children of panel cells cell_0, cell_1 and so on, one cell
        /// per attribute that ISClerkBaseAttr accepts. The cell number advances only on those
        /// attributes, so for the attributes [base, other, base] only cell_0 and cell_1 are shown.
        /// </summary>
        void SetAttrAdd()
        {
            GameObject attrPanel=FindObj("panelCenter","PanelAttr"); 
            List<GameNetCenter.LocalDataType.AttrInfo> list =ClerkCtrl.GetIntance().GetClerkAttr(clerkData.clerkId);
            int count=0;
            for(int i=0;i<list.Count;i++)
            {
                int typeId=list[i].id;
                bool ishave=ClerkCtrl.GetIntance().ISClerkBaseAttr((GameBase.Type.AttrDicType)typeId);
                if(ishave==true)
                {

                    GameObject txtnow=FindObj(attrPanel,"cell_"+count,"txtNow");
                    GameObject imgnow=FindObj(attrPanel,"cell_"+count,"img");
                    txtnow.SetActive(true);
                    imgnow.SetActive(true);
                    count++;
                }
            }
        }
        /// <summary>
        /// The position in keyList of the trait the reel must stop on.
        /// </summary>
        int targetIndex;
        /// <summary>
        /// Stays null until a recycled cell is given the target trait. Once it is set, UpdateSpeed
        /// starts the stop check.
        /// </summary>
        GameObject targetCell;
        /// <summary>
        /// Set by the pause button and by EndAni. It makes the reel slow down three times faster
        /// above speed 150 and lets the target be chosen below speed 200 instead of 130.
        /// </summary>
        bool isPause;
        GameObject CreateObj(string name,int lv)
        {
            // Clones the cellFeatures template under cellParent, resets its rotation and scale,
            // then shows the trait name in the colour for its level.
            GameObject obj=Object.Instantiate(cellFeatures);
            obj.transform.SetParent(cellParent.transform);
            obj.transform.localEulerAngles=Vector3.zero;
            obj.transform.localScale=Vector3.one;
            obj.transform.Find("txtName").GetComponent<Text>().text=name;
            obj.transform.Find("txtName").GetComponent<Text>().color=GameBase.Constant.GetFeaturesColor(lv);

            return obj;
        }
        void OnBtnStart()
        {

            OnBtnClose();
        }

        bool startMove=false;
        float minY;
        float dis;
        void PlayAni()
        {
            startMove=true;

        }

        /// <summary>
        /// Runs once, when StopCheck finds the target cell at or below y 0. For a promotion it also
        /// reveals the attribute markers; otherwise it shows the reset text.
        /// </summary>
        void EndAni()
        {
            isPause=true;
            this.btnClose.gameObject.SetActive(true);
            GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.SUCESS);
            EventCenter.Send(EventType.UI_TIP,"获得新的特质");

            Dictionary<string, JsonData> clerkAll = GetConfigData("data_buff", clerkData.featuresId);
            this.txtDesc.text=(string)clerkAll["name"]+"\n"+(string)clerkAll["item_desc"];
            this.txtDesc.color=GameBase.Constant.GetFeaturesColor((int)clerkAll["lv"]);

            if(clerkData.type==1)
            {
                SetAttrAdd();
            }else
            {
                RefreshFeatures();
            }
            
        }

        protected override void Update(){
            // Nothing moves until PlayAni has run.
            if(startMove==false)
            {
                return;
            }
            CellMove();
            UpdateSpeed();
        }
        void CellMove()
        {
            
            for(int i=0;i<cellList.Count;i++)
		    {
                
                // Translate uses local space by default. At speed 500 and 60 frames per second,
                // each cell moves about 8.3 units per frame.
                cellList[i].transform.Translate(Vector3.down*Time.deltaTime*speed);
            }

            PositionCheck();
        } 

        void PositionCheck()
        {

            for(int i=0;i<cellList.Count;i++)
		    {
                // Cells fall off in the order 4, 3, 2, 1, 0, 4 and so on, so when cell i drops
                // past minY, cell i + 1 (wrapping to 0) is the topmost. Cell i is stacked one
                // cellH above it.
                if(cellList[i].transform.localPosition.y<=minY)
                {
                    //复用显示
                    GameObject otherObj=null;
                    if(i==cellList.Count-1)
                    {
                        otherObj=cellList[0];
                    }else
                    {
                        otherObj=cellList[i+1];
                    }
                    cellList[i].transform.localPosition=new Vector3(0,otherObj.transform.localPosition.y+cellH,0);

                    int ranDom =  UnityEngine.Random.Range(0,keyList.Count);
                    // The target trait goes to the next recycled cell when the reel is paused and
                    // slower than 200, or, in any case, once it is slower than 130. Unpaused from
                    // 500 at 1 per frame, that happens after about 371 frames, and the pause
                    // button is hidden then.
                    if(speed<200&&targetCell==null&&isPause==true)
                    {
                        ranDom=targetIndex;
                        targetCell=cellList[i];
                    }
                    if(speed<130&&targetCell==null)
                    {
                        ranDom=targetIndex;
                        targetCell=cellList[i];
                        this.btnPause.gameObject.SetActive(false);
                    }
                    Dictionary<string, JsonData> skilldata = GetConfigData("data_buff", keyList[ranDom]);
                    cellList[i].transform.Find("txtName").GetComponent<Text>().text=(string)skilldata["name"];
                    cellList[i].transform.Find("txtName").GetComponent<Text>().color=GameBase.Constant.GetFeaturesColor((int)skilldata["lv"]);
                    
                }
            }

        }

        void StopCheck()
        {
            // y 0 is the middle row of the initial layout, so the reel stops with the target cell
            // at or just below the centre.
            if(targetCell.transform.localPosition.y<=0)
            {
               
                startMove=false;
                this.EndAni();
                
            }
        }
        void UpdateSpeed()
        {
            // After the target is chosen the speed falls by 1 per frame, but never below 40, so
            // the target cell always keeps moving until it reaches the stop point.
            if(targetCell!=null)
            {
                StopCheck();
                speed--;
                if(speed<40)
                {
                    speed=40;
                }
            }else
            {
                if(isPause==true&&speed>150)
                {
                    speed-=3;
                }else
                {
                    speed--;
                }
                
            }
        }
        void OnBtnPause()
        {
            // Hides the pause button so that the pause can only be triggered once.
            isPause=true;
            this.btnPause.gameObject.SetActive(false);
        }
        public override void OnBtnSide()
        {
           
        }

		
	}
}
