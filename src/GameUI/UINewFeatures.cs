/*
 * Plays the same slowing reel for dish features. initData is a List<int> holding a food id and
 * then a feature id, and the reel stops on that feature. keyList holds every key of
 * data_menu_features in the order the config dictionary enumerates them. SetFoodInfo shows the
 * dish's name, icon and star background from data_menu. When the target cell reaches the centre,
 * EndAni shows the feature's description and sends MENU_FEATURES_UPDATE.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Control;
using LitJson;


namespace GameUI
{
    public class UINewFeatures : DlgBase
    {
        private List<GameObject> cellList;
        private float speed = 500;
        private float cellH = 50;
        /// <summary>
        /// Start overwrites this with 5 before it is used.
        /// </summary>
        private float count = 30;
        private float smooth = 1;
        public Button btnClose;
        public Button btnPause;
        public GameObject cell;
        List<int> keyList = new List<int>();
        public GameObject cellParent;
        public Text txtDesc;
        protected override void Awake()
        {
            btnClose.onClick.AddListener(OnBtnStart);
            btnPause.onClick.AddListener(OnBtnPause);
            btnClose.gameObject.SetActive(false); 

        }
        protected override void Start()
        {

            base.Start();
            // The list must hold at least two ints: the food id at [0] and the feature id at [1].
            List<int> dataList=(List<int>)initData;
            foodId=dataList[0];
            featuresId=dataList[1];
            cellList = new List<GameObject>();
            Dictionary<int, Dictionary<string, JsonData>> all= GetConfig("data_menu_features");
            count = 5;
            // As in the clerk reel, 5 cells of height 50 give start positions from 100 down to
            // -100 and a recycle point of minY = -150.
            int halfNum=Mathf.CeilToInt(count/2);
            float initMinPos=(count - halfNum) * cellH;
            minY=initMinPos-count * cellH;
            int indexList=0;
            foreach(KeyValuePair<int, Dictionary<string, JsonData>> kv in all)
             {
                keyList.Add(kv.Key);
                // targetIndex is featuresId's position in the enumeration order. It stays 0 if the
                // id is not a key.
                if(kv.Key==featuresId)
                {
                    targetIndex=indexList;
                }
                indexList++;
            }

            for (int i = 0; i < count; i++)
            {
                int num =  Random.Range(0,keyList.Count);
                Dictionary<string, JsonData> skilldata = GetConfigData("data_menu_features", keyList[num]);
                GameObject obj = CreateObj((string)skilldata["name"],(int)skilldata["lv"]);
                cellList.Add(obj); 
		        obj.GetComponent<RectTransform>().localPosition = new Vector3(0, initMinPos-i * cellH, 0);
            }
            startMove=false;
            // PlayAni runs by name after one second and sets startMove. Until then Update returns
            // at once.
            Invoke("PlayAni",1);

            SetFoodInfo();
        }
        void SetFoodInfo()
        {
            GameObject parentObj=FindObj("nodeFood");
            Text textName= FindComp<Text>(parentObj, "txtName");
            Image imgIcon= FindComp<Image>(parentObj, "imgIcon");
            Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_menu", foodId);
            textName.text = (string)data["name"];
            imgIcon.sprite =GameMgr.TextrueManager.GetUISpr("ItemIcon-"+(string)data["icon"]) ; 
            // Resizes the icon to the sprite's own pixel size.
            imgIcon.SetNativeSize();
            Image lvType= FindComp<Image>(parentObj, "imgLvType");
            Dictionary<string, JsonData> menuTypeData = GetConfigData("data_menu_star_type", (int)data["star"]);
            lvType.sprite =GameBase.Common.GetFoodLvSprBg((int)data["star"]) ;
        }

        int targetIndex;
        int foodId;
        int featuresId;
        GameObject targetCell;
        bool isPause;
        GameObject CreateObj(string name,int lv)
        {
            GameObject obj=Object.Instantiate(cell);
            obj.transform.SetParent(cellParent.transform);
            obj.transform.localEulerAngles=Vector3.zero;
            obj.transform.localScale=Vector3.one;
            int featuesLv=lv;
            obj.transform.Find("txtName").GetComponent<Text>().text=name;
            obj.transform.Find("txtName").GetComponent<Text>().color=GameBase.Constant.GetFeaturesColor(featuesLv);

            return obj;
        }
        public override void OnBtnSide()
        {
           
        }
        /// <summary>
        /// Wired to btnClose, which stays hidden until EndAni, so the window cannot be closed while
        /// the reel spins.
        /// </summary>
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
        /// Reached only through StopCheck. It marks the reel paused, shows the close button and the
        /// description, and notifies listeners through MENU_FEATURES_UPDATE.
        /// </summary>
        void EndAni()
        {
            isPause=true;
            this.btnClose.gameObject.SetActive(true);
            GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.SUCESS);
            EventCenter.Send(EventType.UI_TIP,"获得新的菜品特色");
            Dictionary<string, JsonData> clerkAll = GetConfigData("data_menu_features", featuresId);
            txtDesc.text=(string)clerkAll["desc"];

            EventCenter.Send(EventType.MENU_FEATURES_UPDATE);
        }

        protected override void Update()
        {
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
                
                cellList[i].transform.Translate(Vector3.down*Time.deltaTime*speed);
            }

            PositionCheck();
        } 

        void PositionCheck()
        {

            for(int i=0;i<cellList.Count;i++)
		    {
                // When cell i drops past minY, cell i + 1 (wrapping to 0) is the topmost, because
                // cells leave in reverse index order. Cell i is stacked one cellH above it and
                // given a new random feature.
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
                    // The target feature goes to the next recycled cell once the reel is paused
                    // and slower than 200, or, in any case, once it is slower than 130; the second
                    // case also hides the pause button.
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
                    Dictionary<string, JsonData> skilldata = GetConfigData("data_menu_features", keyList[ranDom]);
                    cellList[i].transform.Find("txtName").GetComponent<Text>().text=(string)skilldata["name"];
                    cellList[i].transform.Find("txtName").GetComponent<Text>().color=GameBase.Constant.GetFeaturesColor((int)skilldata["lv"]);
                    
                }
            }

        }
		
        void StopCheck()
        {
            // Stops when the target cell reaches or passes y 0, the middle slot of the starting
            // layout.
            if(targetCell.transform.localPosition.y<=0)
            {
               
                startMove=false;
                this.EndAni();
                
            }
        }
        void UpdateSpeed()
        {
            // After the target is chosen the speed falls by 1 per frame, never below 40. Before
            // that, a paused reel loses 3 per frame while above 150, and otherwise loses 1 per
            // frame.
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
            isPause=true;
            this.btnPause.gameObject.SetActive(false);
        }
	}
}
