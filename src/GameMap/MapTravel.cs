/*
 * Runs the travel board: InitTravel collects the Step1–Step26 markers into roadList, gives each
 * one an icon for the current travel state, and creates the travelling role. TRAVEL_MV advances
 * the target step with wrap-around, and TRAVEL_MV_END commits it and asks TravelCtrl what happens
 * there. curPos holds the committed step, while nextPos holds the step being moved to.
 */
using GameBase;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using Control;
using UnityEngine.Tilemaps;
using GameMgr;

namespace GameMap
{
    public class MapTravel : MapTileBase
    {
        public GameObject roleLayer;
        private RoleTravel role;
        public List<Vector3> roadList;

        private int curPos;//当前的位置
        private int nextPos;//预期的位置

        /// <summary>
        /// These handlers are removed in OnDestroy.
        /// </summary>
        public override void Start()
        {

            base.Start();
            EventCenter.On<int>(EventType.TRAVEL_MV, mv);
            EventCenter.On(EventType.TRAVEL_MV_END, mvEnd);
        }

        void OnDestroy()
        {
            //销毁层级
            if (role != null)
            {
                role.Dispose();
            }
            roleLayer = null;
            roadList = null;

            EventCenter.Off<int>(EventType.TRAVEL_MV, mv);
            EventCenter.Off(EventType.TRAVEL_MV_END, mvEnd);
        }

        void Update()
        {
            if (role != null)
            {
                // The role is ticked every frame with zero arguments.
                role.Tick(0,0,0);
                role.BehaviorTick(0);
            }
        }

        public override void OnClickMap(float x, float y)
        {
        }

        public override void ClickObj(int index)
        {
        }

        public override Vector3Int GetGridCell(Vector3 p)
        {
            // Returns (1,1,1) for any point.
            return Vector3Int.one;
        }

        /// <summary>
        /// Appends roadList points to the caller's list, from curPos up to but not including tPos,
        /// and wraps past the end when tPos is not ahead. For example, with 26 points, curPos 24
        /// and tPos 3, it adds indices 24, 25, 0, 1 and 2. A tPos equal to curPos gives a full lap.
        /// </summary>
        public List<Vector3> FindTravelPath(int tPos, List<Vector3> pathList)
        {
            if (tPos > curPos)
            {
                for (int i = curPos; i < tPos; i++)
                {
                    pathList.Add(roadList[i]);
                }
            }
            else
            {
                for (int i = curPos; i < roadList.Count; i++)
                {
                    pathList.Add(roadList[i]);
                }
                for (int i = 0; i < tPos; i++)
                {
                    pathList.Add(roadList[i]);
                }
            }
            
            return pathList;
        }

        public void InitTravel()
        {
            TravelData data = TravelCtrl.GetIntance().CreateTravel();

            curPos = 1;
            nextPos = 1;
            // Markers are looked up as Step1 to Step26, and missing ones are skipped.
            for (int i = 1; i <= 26; i++)
            {
                Transform step = this.transform.Find("Step" + i);
                if (step == null)
                {
                    continue;
                }
                roadList.Add(step.transform.position);

                Dictionary<string, JsonData> config = GameDataConfig.getConfigData("data_travel_map", i);
                JsonData colors = null;
                // Travel state 1–4 picks the type_N array for this step; its first element selects
                // the data_travel_type row whose icon, prefixed with "Out-", becomes the step's
                // sprite.
                if(data.state==1)
                {
                    colors = config["type_1"];
                }
                else if (data.state == 2)
                {
                    colors = config["type_2"];
                }
                else if (data.state == 3)
                {
                    colors = config["type_3"];
                }
                else if (data.state == 4)
                {
                    colors = config["type_4"];
                }
                Dictionary<string, JsonData> tconfig = GameDataConfig.getConfigData("data_travel_type", (int)colors[0]);
                string spritename = "Out-" + (string)tconfig["icon"];
                SpriteRenderer render = step.gameObject.AddComponent<SpriteRenderer>();
                render.sprite = TextrueManager.GetUISpr(spritename);
                render.sortingOrder = 1;
            }

            role = new RoleTravel();

            role.parent = roleLayer;
            role.tileMap = this;
            role.InitRoleInfo(TravelCtrl.GetIntance().GetTeamLeader());
        }

        public void mv(int n)
        {
            // Wraps once past the end: with 26 points, nextPos 24 and n 5 gives 29, then 3. The
            // result stays within 1 to the point count while n is no larger than that count.
            nextPos+= n;
            if(nextPos>roadList.Count)
            {
                nextPos -= roadList.Count;
            }
            role.SetOrder(nextPos);
        }

        private void mvEnd()
        {
            // Commits the move. When ResetPos returns 0, the move is finished with a tip;
            // otherwise the travel event for that step is opened.
            curPos = nextPos;
            if(TravelCtrl.GetIntance().ResetPos(curPos)==0)
            {
                TravelCtrl.GetIntance().UpdatePosDone();
                EventCenter.Send<string>(EventType.UI_TIP, "这里很空旷什么也没有");
                return;
            }
            TravelCtrl.GetIntance().OpenTravelType();
        }

        public Vector3 GetRebornPos()
        {
            // Returns the first road point.
            return roadList[0];
        }

    }
}
