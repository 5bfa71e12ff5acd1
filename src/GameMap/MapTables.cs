/*
 * Places one table on the tile map and manages its seats, sprites, draw order and attributes. Two
 * shared static layouts, one per table direction, hold seat numbers and local offsets for the
 * desk, rug, seats and food, and Awake builds them once. InitTable stores the table id and calls
 * RefreshTable, whose SetTableInfo reads the map and level configs, picks the layout by direction,
 * shows or hides the four child seats, places the table on its grid cell, then sets draw order and
 * buffs. A level change from no table to a built table starts a build effect first, and
 * TableBuildEnd later finishes the rebuild. Tick forwards time to the seats and the buff manager,
 * and the query methods answer seat occupancy and clicks against the table's cells.
 */
using Control;
using GameBase;
using GameBase.Type;
using GameNetCenter.LocalDataType;
using GameUI;
using GameUI.Comp;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace GameMap
{
    public class MapTables : MonoBehaviour
    {
        /// <summary>
        /// 桌子坐标关系
        /// </summary>
        public static int[][] seatOrderList;
        /// <summary>
        /// Shared by every direction-1 table and built once by InitSeatPostList. Index 0 is the
        /// desk, 1 the rug, 2–5 seats and 6–9 food for two-seat tables, and 10–13 seats and 14–17
        /// food for four-seat tables.
        /// </summary>
        public static List<float[]> seatPosList; //各种位置

        /// <summary>
        /// Same shape as seatOrderList, used when the table direction is anything other than 1.
        /// </summary>
        public static int[][] seatOrderList2;
        /// <summary>
        /// Same index layout as seatPosList, with the values for the other direction.
        /// </summary>
        public static List<float[]> seatPosList2; //各种位置

        /// <summary>
        /// World anchor for the payment popup shown by ShowPay.
        /// </summary>
        public GameObject objHead;
        public GameObject objDesktop;   //桌子
        /// <summary>
        /// Carries the SortingGroup whose order updateOrder sets.
        /// </summary>
        public GameObject nodeTable;    //桌子排序节点
        /// <summary>
        /// Placeholder shown only while the table has no level (resLv 0); hidden once built or when
        /// a build starts.
        /// </summary>
        public GameObject sprAni;
        /// <summary>
        /// Rug sprite, chosen by UpdateRugRes, then flipped and placed from index 1 of the layout.
        /// </summary>
        public GameObject sprRug;
        /// <summary>
        /// Seats in use, in seat index order; SetTableInfo rebuilds the list only when its count
        /// differs from the level's seat_num.
        /// </summary>
        private List<MapSeat> seatList;
        private int tableId;
        /// <summary>
        /// Key into data_map_res_lv for the current level.
        /// </summary>
        private int resId;   //对应的tableData tableType
        /// <summary>
        /// Star value read from the level config; 0 means the spot has no table yet.
        /// </summary>
        private int resLv;    //对应的tableLv
        private int layer = 1; //层数
        /// <summary>
        /// 1 selects the first layout; any other value selects the second.
        /// </summary>
        private int tableDir = 1;  //方向
        /// <summary>
        /// Grid cell the table is anchored on, read from TableCtrl.
        /// </summary>
        private Vector3Int cellPos = Vector3Int.zero;   //格子坐标

        private RoleBuff buffMgr;
        /// <summary>
        /// Millisecond time set in InitTable and on every Tick; used as the start time of buffs
        /// added by _addBuff.
        /// </summary>
        private double now;  //时间
        /// <summary>
        /// Last seconds value seen, so the buff manager runs once per change of that value.
        /// </summary>
        private double nowSeconds;  //时间
        /// <summary>
        /// Table attributes rebuilt by ResetAttr and read by likeAttr.
        /// </summary>
        protected Dictionary<string, float> roleAttr;

        /// <summary>
        /// Set by ShowBuild and cleared after the next SetTableInfo in RefreshTable, RefreshTableLv
        /// or TableBuildEnd; while set, Click does nothing.
        /// </summary>
        private bool InBuild;

        /// <summary>
        /// 根据桌子方向创建描述
        /// </summary>
        public static void InitSeatOrderList()
        {
            // The static rows are filled once and shared by every table; later calls only make
            // sure the position list exists too.
            if (seatOrderList == null)
            {
                seatOrderList = new int[4][];
                seatOrderList[0] = new int[4] { -1, 0, 5, 1 };
                seatOrderList[1] = new int[4] { 2, 0, 0, 1 };
                seatOrderList[2] = new int[4] { -1, 1, 0, 1 };
                seatOrderList[3] = new int[4] { 2, 1, 5, 1 };

              
            }
            InitSeatPostList();
        }

        /// <summary>
        /// 所有桌子一样
        /// </summary>
        public static void InitSeatPostList()
        {
            // Values are taken from the grid size at the first call and kept for all tables
            // afterwards, so MapMaskTile's grid size must be set before the first table wakes.
            if (seatPosList != null) return;

            float gridW = MapMaskTile.grideWidth;
            float gridH = MapMaskTile.grideHeight;
            // Food offsets use 40% of a cell; with a cell 1.0 wide this is 0.4, and the factor 0.5
            // below gives x offsets of ±0.2.
            float gridQW = gridW * 0.4f;
            float gridQH = gridH * 0.4f;

            seatPosList = new List<float[]>();

            // Desk and rug offsets are fixed numbers, not scaled by the grid size.
            float[] desPos = new float[] { 0.039f, 0.143f };
            float[] spritePos = new float[] { 0.028f, -0.05f };

            // Two-seat layout: seat offsets at three quarters of a cell, so with a 1.0 by 0.5 cell
            // the first is (-0.75, -0.375).
            float[] head1Pos = new float[] { gridW * -0.75f, gridH * -0.75f };
            float[] head2Pos = new float[] { gridW * 0.75f, gridH * 0.75f };
            float[] head3Pos = new float[] { gridW * 0.75f, gridH * 0.75f };
            float[] head4Pos = new float[] { gridW * 0.75f, gridH * 0.75f };

            float else1Pos = 0.5f;
            float[] foodPos1Pos = new float[] { gridQW * -else1Pos, gridQH * -else1Pos };
            float[] foodPos2Pos = new float[] { gridQW * else1Pos, gridQH * else1Pos };
            float[] foodPos3Pos = new float[] { gridQW * -else1Pos, gridQH * -else1Pos };
            float[] foodPos4Pos = new float[] { gridQW * -else1Pos, gridQH * -else1Pos };



            // The order of these Add calls fixes the indices SetTableInfo reads, so any new entry
            // must keep this sequence.
            seatPosList.Add(desPos);
            seatPosList.Add(spritePos);

            seatPosList.Add(head1Pos);
            seatPosList.Add(head2Pos);
            seatPosList.Add(head3Pos);
            seatPosList.Add(head4Pos);

            seatPosList.Add(foodPos1Pos);
            seatPosList.Add(foodPos2Pos);
            seatPosList.Add(foodPos3Pos);
            seatPosList.Add(foodPos4Pos);

            // Four-seat layout, stored at indices 10–13; for example the second seat sits at
            // (0.375·W, 1.125·H).
            float[] head21Pos = new float[] { gridW * -1.125f, gridH * -0.375f };
            float[] head22Pos = new float[] { gridW * 0.375f, gridH * 1.125f };
            float[] head23Pos = new float[] { gridW * -0.375f, gridH * -1.125f };
            float[] head24Pos = new float[] { gridW * 1.125f, gridH * 0.375f };
            // These factors place four-seat food at 1.25 and -0.25 of the 40% cell; foodPos21Pos
            // works out to (-0.5·W, 0.1·H).
            float else21Pos = 5f / 4f;
            float else22Pos = -1f / 4f;
            float[] foodPos21Pos = new float[] { gridQW * -else21Pos, gridQH * -else22Pos };
            float[] foodPos22Pos = new float[] { gridQW * else22Pos, gridQH * else21Pos };
            float[] foodPos23Pos = new float[] { gridQW * -else22Pos, gridQH * -else21Pos };
            float[] foodPos24Pos = new float[] { gridQW * else21Pos, gridQH * else22Pos };

            seatPosList.Add(head21Pos);
            seatPosList.Add(head22Pos);
            seatPosList.Add(head23Pos);
            seatPosList.Add(head24Pos);

            seatPosList.Add(foodPos21Pos);
            seatPosList.Add(foodPos22Pos);
            seatPosList.Add(foodPos23Pos);
            seatPosList.Add(foodPos24Pos);


        }

        /// <summary>
        /// Same as InitSeatOrderList for the second direction, and likewise fills its position
        /// list.
        /// </summary>
        public static void InitSeatOrderList2()
        {
            if (seatOrderList2 == null)
            {
                seatOrderList2 = new int[4][];
                seatOrderList2[0] = new int[4] { 0, -2, 5, 1 };
                seatOrderList2[1] = new int[4] { 0, 1, 0, 1 };
                seatOrderList2[2] = new int[4] { 1, -2, 0, 1 };
                seatOrderList2[3] = new int[4] { 1, 1, 5, 1 };
            }
            InitSeatPostList2();
        }

        public static void InitSeatPostList2()
        {
            // Built once like seatPosList; compared with it, many y signs are flipped.
            if (seatPosList2 != null) return;

            float gridW = MapMaskTile.grideWidth;
            float gridH = MapMaskTile.grideHeight;
            float gridQW = gridW * 0.4f;
            float gridQH = gridH * 0.4f;

            seatPosList2 = new List<float[]>();

            // Desk offset differs slightly from the first layout; the rug offset is the same.
            float[] desPos = new float[] { 0.029f, 0.128f };
            float[] spritePos = new float[] { 0.028f, -0.05f };

            float[] head1Pos = new float[] { gridW * -0.75f , gridH * 0.75f};
            float[] head2Pos = new float[] { gridW * 0.75f, gridH * -0.75f };
            float[] head3Pos = new float[] { gridW * -0.75f, gridH * 0.75f };
            float[] head4Pos = new float[] { gridW * 0.75f, gridH * -0.75f };


            float else12Pos = 0.5f;
            float else11Pos = 0.5f;
            float[] foodPos1Pos = new float[] { gridQW * -else11Pos, gridQH * else11Pos };
            float[] foodPos2Pos = new float[] { gridQW * else12Pos, gridQH * -else12Pos };
            float[] foodPos3Pos = new float[] { gridQW * -else11Pos, gridQH * -else11Pos };
            float[] foodPos4Pos = new float[] { gridQW * -else11Pos , gridQH * -else11Pos };



            seatPosList2.Add(desPos);
            seatPosList2.Add(spritePos);
                
            seatPosList2.Add(head1Pos);
            seatPosList2.Add(head2Pos);
            seatPosList2.Add(head3Pos);
            seatPosList2.Add(head4Pos);

            seatPosList2.Add(foodPos1Pos);
            seatPosList2.Add(foodPos2Pos);
            seatPosList2.Add(foodPos3Pos);
            seatPosList2.Add(foodPos4Pos);

            float[] head21Pos = new float[] { gridW * -1.125f, gridH * 0.375f };
            float[] head22Pos = new float[] { gridW * 0.375f, gridH * -1.125f };
            float[] head23Pos = new float[] { gridW * -0.375f,  gridH * 1.125f};
            float[] head24Pos = new float[] { gridW * 1.125f , gridH * -0.375f};
            float else21Pos = 5f / 4f;
            float else22Pos = -1f / 4f;
            // Example: foodPos21Pos is (-0.5·W, -0.1·H), the y mirror of the first layout's entry.
            float[] foodPos21Pos = new float[] { gridQW * -else21Pos, gridQH * else22Pos };
            float[] foodPos22Pos = new float[] { gridQW * else22Pos, gridQH * -else21Pos };
            float[] foodPos23Pos = new float[] { gridQW * -else22Pos, gridQH * else21Pos };
            float[] foodPos24Pos = new float[] { gridQW * else21Pos, gridQH * -else22Pos };

            seatPosList2.Add(head21Pos);
            seatPosList2.Add(head22Pos);
            seatPosList2.Add(head23Pos);
            seatPosList2.Add(head24Pos);

            seatPosList2.Add(foodPos21Pos);
            seatPosList2.Add(foodPos22Pos);
            seatPosList2.Add(foodPos23Pos);
            seatPosList2.Add(foodPos24Pos);


        }


        /// <summary>
        /// Shared layouts are created before any table is set up, so SetTableInfo can index them;
        /// the null check keeps a seat list that already exists.
        /// </summary>
        private void Awake()
        {
            InitSeatOrderList();
            InitSeatOrderList2();
            buffMgr = new RoleBuff();
            roleAttr = new Dictionary<string, float>();

            if (seatList == null)
                seatList = new List<MapSeat>();
        }

        /// <summary>
        /// tableId must be set before RefreshTable, because SetTableInfo looks up the map config
        /// and the grid position by it.
        /// </summary>
        public void InitTable(TableData data)
        {
            now = TimeMgr.GetIntance().NowMilliseconds();
            nowSeconds = TimeMgr.GetIntance().GetTick();
            tableId = data.id;
            RefreshTable(data.res_id);
        }

        /// <summary>
        /// Seats tick every frame with the scene time; the buff manager ticks only when now_seconds
        /// changes, so at most once per distinct seconds value.
        /// </summary>
        public void Tick(double now, double now_seconds, double scene_time)
        {
            this.now = now;
            foreach (var item in seatList)
            {
                item.Tick(scene_time);
            }
            if (nowSeconds != now_seconds)
            {
                nowSeconds = now_seconds;
                if (buffMgr != null)
                    buffMgr.Tick(now);
            }
        }

        public void Clear()
        {

        }

        /// <summary>
        /// Each seat writes its own entry into the shared dictionary; only seats in seatList are
        /// saved.
        /// </summary>
        public void SaveData(Dictionary<string, SeatData> seatData)
        {
            foreach (var item in seatList)
            {
                item.SaveData(seatData);
            }
        }

        /// <summary>
        /// Each seat restores itself from the same dictionary; seats not in seatList are left
        /// alone.
        /// </summary>
        public void ResetData(Dictionary<string, SeatData> seatData)
        {
            foreach (var item in seatList)
            {
                item.ResetData(seatData);
            }
        }

        /// <summary>
        /// 刷新桌子 
        /// </summary>
        /// <param name="resId"></param>
        public bool RefreshTable(int resId)
        {

            // Rebuilds everything from the level and clears any build in progress; the result is
            // always true.
            this.resId = resId;

            SetTableInfo(resId);
            InBuild = false;
            return true;
        }


        /// <summary>
        /// Returns false when the table goes from no level to a level above 0. It then only hides
        /// the placeholder, stores the new star and starts the build effect, leaving the visual
        /// rebuild to TableBuildEnd. Every other change rebuilds at once and returns true.
        /// </summary>
        public bool RefreshTableLv(int resId)
        {
            this.resId = resId;
            Dictionary<string, JsonData> resInfo = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", this.resId);

            int star = (int)resInfo["star"];
            if (resLv == 0 && star > 0)
            {           
                sprAni.gameObject.SetActive(false);
                this.resLv = star;
                this.ShowBuild();
                return false;
            }

            SetTableInfo(resId);
            InBuild = false;
            return true;
        }


        /// <summary>
        /// Finishes a deferred upgrade using the resId stored by RefreshTableLv, then clears
        /// InBuild.
        /// </summary>
        public void TableBuildEnd()
        {
            SetTableInfo(resId);
            InBuild = false;
        }

        /// <summary>
        /// Reads the direction from the map config by tableId and everything else from the level
        /// config by resId, so both ids must be set first.
        /// </summary>
        private void SetTableInfo(int resId)
        {
            Dictionary<string, JsonData> mapInfo = GameMgr.GameDataConfig.getConfigData("data_map_res", tableId);
            Dictionary<string, JsonData> resInfo = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", resId);

            int star = (int)resInfo["star"];
            resLv = star;
            int[] pos = TableCtrl.GetIntance().GetTablePos(tableId);
            tableDir = (int)mapInfo["dir"];
            int[][] orderList;
            List<float[]> posList;
            if (tableDir == 1)
            {
                orderList = seatOrderList;
                posList = seatPosList;
            }
            else
            {
                orderList = seatOrderList2;
                posList = seatPosList2;
            }

            cellPos.x = pos[0];
            if (tableDir == 1)
                cellPos.y = pos[1];
            else
                cellPos.y = pos[1];

            // No level: show the placeholder at a fixed world position, mirrored for the second
            // direction, and load the desk sprite named empty.
            if (resLv == 0)
            {
                sprAni.SetActive(true);
                if (tableDir == 1)
                {
                    sprAni.GetComponent<SpriteRenderer>().flipX = false;
                    sprAni.transform.position = new Vector3(0.015f, -0.015f, 0);
                }
                else
                {
                    sprAni.GetComponent<SpriteRenderer>().flipX = true;
                    sprAni.transform.position = new Vector3(-0.043f, -0.066f, 0);
                }
                CreateDesktop("empty", posList[0]);
            }
            else
            {
                sprAni.SetActive(false);
                CreateDesktop((string)resInfo["table_name"], posList[0]);
                if (tableDir == 1)
                {
                    objDesktop.GetComponent<SpriteRenderer>().flipX = false;
                }
                else
                {
                    objDesktop.GetComponent<SpriteRenderer>().flipX = true;
                }
            }
            // Rug sprite first, then it is flipped and placed from index 1 of the chosen layout.
            UpdateRugRes();
            if (tableDir == 1)
            {
                sprRug.GetComponent<SpriteRenderer>().flipX = false;
            }
            else
            {
                sprRug.GetComponent<SpriteRenderer>().flipX = true;
            }
            sprRug.transform.localPosition = new Vector3(posList[1][0], posList[1][1], 0);


            int[] seatIndex;
            // Only 2 and 4 give seats; any other seat_num leaves seatIndex empty.
            int seatNum = (int)resInfo["seat_num"];
            if (seatNum == 2)
            {
                seatIndex = new int[2] { 0, 1 };
            }
            else if (seatNum == 4)
            {
                seatIndex = new int[4] { 0, 1, 2, 3 };
            }
            else
            {
                seatIndex = new int[0] { };
            }

            // Seat j uses layout index postOffstIndex + j, and its food uses postOffstIndex + j +
            // 4; with four seats, seat 2 uses 12 and 16.
            int postOffstIndex = 2;
            if (seatNum == 4)
                postOffstIndex = 10;
            // Seats are rebuilt only when the count changes. The children sprSeat0 to sprSeat3
            // must exist with a MapSeat; all four are hidden and placed, then those in seatIndex
            // are added and shown. A seat_num such as 3 hides all of them and leaves the list
            // empty.
            if (seatList == null || seatList.Count != seatNum)
            {

                if (seatList == null)
                    seatList = new List<MapSeat>();
                seatList.Clear();

                for (int j = 0; j < 4; j++)
                {
                    GameObject seat = this.transform.Find("sprSeat" + j).gameObject;
                    seat.SetActive(false);
                    var nseat = seat.GetComponent<MapSeat>();
                    nseat.SetFoodLocalPos(posList[postOffstIndex + j + 4][0], posList[postOffstIndex + j + 4][1], 0);
                    nseat.SetLoclPos(posList[postOffstIndex + j][0], posList[postOffstIndex + j][1], 0);

                }

                for (int j = 0; j < seatIndex.Length; j++)
                {
                    int index = seatIndex[j];
                    GameObject seat = this.transform.Find("sprSeat" + index).gameObject;
                    seatList.Add(seat.GetComponent<MapSeat>());
                    seat.SetActive(true);
                }
            }
            else if (seatNum == 0)
            {
                // Count is already 0 and seat_num is 0: make sure all four children are hidden.
                for (int j = 0; j < 4; j++)
                {
                    this.transform.Find("sprSeat" + j).gameObject.SetActive(false);
                }
            }
            // Runs on every call, even when the list was kept, so a direction or cell change still
            // reaches the seats; seatList[j] matches seatIndex[j] because both were filled in the
            // same order.
            for (int j = 0; j < seatIndex.Length; j++)
            {
                int index = seatIndex[j];
                seatList[j].InitInfo(
                    index,
                    tableDir, orderList[index][0], orderList[index][1], this.cellPos.x, this.cellPos.y,
                   (string)resInfo["seat_name"], tableId
                    
                    );

                seatList[j].DefaulPos(posList[postOffstIndex + j][0], posList[postOffstIndex + j][1]);
            }


            // The table sits a quarter cell off its cell's grid position: right for direction 1,
            // left otherwise, and up in both. With a grid position of (2, 1) and a 0.5 by 0.25
            // cell, direction 1 gives (2.125, 1.0625).
            Vector3 pos2 = MapMain.GetIntance().GetTileMap().GetGridPos(cellPos);
            if (tableDir == 1)
                this.transform.position = new Vector3(pos2.x + MapMaskTile.grideWidth / 4, pos2.y + MapMaskTile.grideHeight / 4, 0);
            else
                this.transform.position = new Vector3(pos2.x - MapMaskTile.grideWidth / 4, pos2.y + MapMaskTile.grideHeight / 4, 0);

            // Sorting and buffs depend on the cell and tableId set above, so they run last.
            updateOrder();
            InitBuff();
        }

        /// <summary>
        /// Draw order grows with the cell's y and falls with its x; with a max width of 40 and cell
        /// (10, 5) the order is 35. Seats get the same base order and then compute their own.
        /// </summary>
        private void updateOrder()
        {
            int[][] orderList;
            if (tableDir == 1)
            {
                orderList = seatOrderList;
            }
            else
            {
                orderList = seatOrderList2;
            }

            SortingGroup nodeTable = this.nodeTable.GetComponent<SortingGroup>();
            int maxW = MapMain.GetIntance().GetTileMap().GetTileMaxW();
            int index = 0;
            if (tableDir == 1)
            {
                index = this.cellPos.y + (maxW - this.cellPos.x);
            }
            else
            {
                index = this.cellPos.y + (maxW - this.cellPos.x);
            }
            nodeTable.sortingOrder = index;
            for (int i = 0; i < seatList.Count; i++)
            {
                seatList[i].defaultOrder = index;
                seatList[i].updateOrder();
            }
        }

        /// <summary>
        /// Repositions after the table's cell changes, keeping the direction, sprites and seat list
        /// from the last SetTableInfo. It indexes seatList by seat_num, so the list must already be
        /// built for the same resId.
        /// </summary>
        public void ResetTablePost()
        {
            Dictionary<string, JsonData> resInfo = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", resId);
            int[] pos = TableCtrl.GetIntance().GetTablePos(tableId);
            int[][] orderList;
            List<float[]> posList;
            if (tableDir == 1)
            {
                orderList = seatOrderList;
                posList = seatPosList;
            }
            else
            {
                orderList = seatOrderList2;
                posList = seatPosList2;
            }

            cellPos.x = pos[0];
            if (tableDir == 1)
                cellPos.y = pos[1];
            else
                cellPos.y = pos[1];
            int[] seatIndex;
            int seatNum = (int)resInfo["seat_num"];
            if (seatNum == 2)
            {
                seatIndex = new int[2] { 0, 1 };
            }
            else if (seatNum == 4)
            {
                seatIndex = new int[4] { 0, 1, 2, 3 };
            }
            else
            {
                seatIndex = new int[0] { };
            }

            int postOffstIndex = 2;
            if (seatNum == 4)
                postOffstIndex = 10;
            for (int j = 0; j < seatIndex.Length; j++)
            {
                int index = seatIndex[j];

                seatList[j].InitPosInfo(index, orderList[index][0], orderList[index][1], this.cellPos.x, this.cellPos.y);

                seatList[j].DefaulPos(posList[postOffstIndex + j][0], posList[postOffstIndex + j][1]);
            }


            Vector3 pos2 = MapMain.GetIntance().GetTileMap().GetGridPos(cellPos);
            if (tableDir == 1)
                this.transform.position = new Vector3(pos2.x + MapMaskTile.grideWidth / 4, pos2.y + MapMaskTile.grideHeight / 4, 0);
            else
                this.transform.position = new Vector3(pos2.x - MapMaskTile.grideWidth / 4, pos2.y + MapMaskTile.grideHeight / 4, 0);

            updateOrder();
        }


        /// <summary>
        /// 创建桌子
        /// </summary>
        private void CreateDesktop(string res, float[] pos)
        {
            this.objDesktop.transform.localPosition = new Vector3(pos[0], pos[1], 0);
            // An empty name keeps the current sprite, and only the position and object name are
            // updated.
            if (res != "")
            {
                Sprite spr = Common.GetTableSpr(res);
                this.objDesktop.GetComponent<SpriteRenderer>().sprite = spr;
            }
            // The object name is the same string used to tag this table's buffs.
            this.gameObject.name = "table_" + tableId;
        }

        /// <summary>
        /// Uses rug_name from the level config; when it is empty, game levels 1 and 2 get one
        /// default rug and every other level the second.
        /// </summary>
        public void UpdateRugRes()
        {
            var resInfo = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", resId);
            //修改成配置表读取
            string rugRes = (string)resInfo["rug_name"];
            Sprite spr;
            if (rugRes == "")
            {
                int lv = PlayerCtrl.GetIntance().GetGameLv();
                if (lv == 1 || lv == 2)
                {
                    rugRes = "dianzi1";
                }
                else
                {
                    rugRes = "dianzi2";
                }
            }

            spr = Common.GetRugSpr(rugRes);
            sprRug.GetComponent<SpriteRenderer>().sprite = spr;
        }

        public bool IsTable(int id)
        {
            return tableId == id;
        }

        /// <summary>
        /// True when the spot is unbuilt, has no seats, or is building; while building, IsNotNone
        /// is also true, so the two are not opposites.
        /// </summary>
        public bool IsNone()
        {
            return resLv == 0 || seatList.Count == 0 || InBuild;
        }

        public bool IsNotNone()
        {
            return (resLv > 0 && seatList.Count > 0) || InBuild;
        }

        public bool IsInBuild()
        {
            return InBuild;
        }

        /// <summary>
        /// The table covers a 3 by 2 block: x from one left to one right of the anchor, and y from
        /// one below up to the anchor. For cell (10, 5) that is x 9–11, y 4–5; seat cells count
        /// too.
        /// </summary>
        public bool InCell(Vector3Int pos)
        {
            if (pos.x >= cellPos.x - 1 && pos.x <= cellPos.x + 1
                && pos.y >= cellPos.y - 1 && pos.y <= cellPos.y)
            {
                return true;
            }

            foreach (var item in seatList)
            {
                if (item.InCell(pos))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignored while building. The table block is checked before the seats, so a click there
        /// never reaches a seat.
        /// </summary>
        public void Click(Vector3Int pos)
        {
            if (InBuild)
                return;

            if (pos.x >= cellPos.x - 1 && pos.x <= cellPos.x + 1
                && pos.y >= cellPos.y - 1 && pos.y <= cellPos.y)
            {
                // An unbuilt spot opens the change popup unless MapOptManager reports the
                // second-table case, which instead shows a tip asking to wait for the first
                // table's build.
                if (resLv == 0)
                {
                    if (MapOptManager.GetIntance().SencondTableCheck())
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "等待第一张桌子建造完成");
                        return;
                    }
                   
                    UIMgr.PopupUI("UITableChange", tableId);
                }
                else
                {
                    UIMgr.PopupUI("UITable", tableId);
                }
                return;
            }

            // Only the first seat whose cells contain the point receives the click.
            foreach (var item in seatList)
            {
                if (item.InCell(pos))
                {
                    item.Click(tableId);
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// False for unusable tables. Parties of 1 or 2 need that many empty seats, and any larger
        /// party needs 4, so a party of 3 at a four-seat table with 3 free seats gets false.
        /// </summary>
        public bool IsEmpty(int count)
        {
            if (IsNone())
                return false;
            int currCount = GetEmptySeatCount();
            if (count <= 2)
            {
                return currCount >= count;
            }
            return currCount >= 4;
        }

        /// <summary>
        /// Both this and IsNotEmpty return false when IsNone is true, so they are not complements
        /// either.
        /// </summary>
        public bool IsEmptyAll()
        {
            if (IsNone())
                return false;
            foreach (var item in seatList)
            {
                if (!item.isEmpty)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsNotEmpty()
        {
            if (IsNone())
                return false;
            foreach (var item in seatList)
            {
                if (!item.isEmpty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// First empty seat in seat index order, or null; unlike IsEmpty it does not check IsNone.
        /// </summary>
        public MapSeat GetEmptySeat()
        {
            foreach (var item in seatList)
            {
                if (item.isEmpty)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by customer id, while GetSeatByCustomer matches by customer index.
        /// </summary>
        public bool customerCheck(int customerId)
        {
            for (int i = 0; i < seatList.Count; i++)
            {
                if (seatList[i].GetCustomerId() == customerId)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetEmptySeatCount()
        {
            int result = 0;
            foreach (var item in seatList)
            {
                if (item.isEmpty)
                {
                    result++;
                }
            }
            return result;
        }

        public int GetMaxSeat()
        {
            return seatList.Count;
        }

        public MapSeat GetSeat(string seatId)
        {
            foreach (var item in seatList)
            {
                if (item.seatId == seatId)
                {
                    return item;
                }
            }
            return null;
        }

        public MapSeat GetSeatByCustomer(int customerIndex)
        {
            foreach (var item in seatList)
            {
                if (item.GetCustomerIndex() == customerIndex)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns this table's id if one of its seats has seatId, else 0.
        /// </summary>
        public int GetTableId(string seatId)
        {
            foreach (var item in seatList)
            {
                if (item.seatId == seatId)
                {
                    return tableId;
                }
            }
            return 0;
        }

        public void ClearSeat()
        {
            foreach (var item in seatList)
            {
                item.UpdateStatus(SeatStatus.EMPTY);
            }
        }

        /// <summary>
        /// The food cell is two rows below the anchor for direction 1 and two columns left
        /// otherwise; for cell (10, 5) that is (10, 3) or (8, 5).
        /// </summary>
        public Vector3Int OnFoodPos()
        {
            if (tableDir == 1)
                return new Vector3Int(cellPos.x, cellPos.y - 2, 0);
            return new Vector3Int(cellPos.x - 2, cellPos.y, 0);
        }

        public RoleDirect OnFoodDir()
        {
            if (tableDir == 1)
                return RoleDirect.BOTTOM_RIGHT;
            return RoleDirect.TOP_RIGHT;
        }


        #region buff
        /// <summary>
        /// Removes buffs tagged with this table, then sets the buff manager's type to customer with
        /// this table id; SetTableInfo calls it last.
        /// </summary>
        public void InitBuff()
        {
            if (buffMgr == null)
            {
                buffMgr = new RoleBuff();
            }
            ClearBuff();
            buffMgr.SetTypeInfo((int)RoleType.CUSTOMER, tableId);
            var tableData = GameMgr.GameDataConfig.getConfigData("data_map_res_lv", resId);
        }

        /// <summary>
        /// Each id in the JSON list is added at the current time under the tag table_&lt;id&gt;,
        /// which ClearBuff removes.
        /// </summary>
        private void _addBuff(JsonData list)
        {
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int buffId = (int)list[i];
                    buffMgr.AddBuffTable(buffId, now, "table_" + tableId);
                }
            }
        }
        private void ClearBuff()
        {
            buffMgr.ClearBuff("table_" + tableId);
        }
        #endregion

        /// <summary>
        /// Starts from the table's base attributes, then applies buffs for four scopes in this
        /// order: this table, nearby, table type, all.
        /// </summary>
        public void ResetAttr()
        {
            roleAttr.Clear();
            Common.AddAttr(TableCtrl.GetIntance().GetTableAttr(tableId), roleAttr);
            ResetTablekAttrBuff(tableId, BuffTargetType.TABLE_ID, roleAttr);
            ResetTablekAttrBuff(tableId, BuffTargetType.NEAR, roleAttr);
            ResetTablekAttrBuff(tableId, BuffTargetType.TABLE_TYPE, roleAttr);
            ResetTablekAttrBuff(tableId, BuffTargetType.ALL, roleAttr);
        }

        /// <summary>
        /// For one scope, adds flat bonuses from the global and clerk buff sets, then passes their
        /// summed rates divided by 100 to SacleAttr, so rates 10 and 5 give 0.15. The scaling acts
        /// on the whole dictionary built so far, including earlier scopes.
        /// </summary>
        private void ResetTablekAttrBuff(int id, BuffTargetType type, Dictionary<string, float> attrInfo)
        {
            Common.AddAttr(MapOptManager.GetIntance().GetGlobalBuff().GetTableAttrBuff(id, type), attrInfo);
            Common.AddAttr(ClerkCtrl.GetIntance().GetGameBuff().GetTableAttrBuff(id, type), attrInfo);
            int rate = MapOptManager.GetIntance().GetGlobalBuff().GetTableAttrRateBuff(id, type);
            int rate1 = ClerkCtrl.GetIntance().GetGameBuff().GetTableAttrRateBuff(id, type);
            Common.SacleAttr((rate + rate1) / 100.0f, attrInfo);
        }

        /// <summary>
        /// Returns 0 for keys not set; the dictionary is filled only by ResetAttr.
        /// </summary>
        public float likeAttr(string key)
        {
            if (roleAttr.ContainsKey(key))
                return roleAttr[key];
            return 0;
        }

        public void ShowPay(int value)
        {
            UIMapLayer.GetIntance().ShowPay(this.objHead.transform.position, value);
        }

        /// <summary>
        /// Sets InBuild before the effect exists, so clicks are blocked at once; the effect is
        /// parented to the table, its local transform is reset, and it receives tableId.
        /// </summary>
        public void ShowBuild()
        {
            this.InBuild = true;

            GameObject gameEffect = GameObject.Instantiate(GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "EffectTable"));
            gameEffect.transform.SetParent(this.transform);
            gameEffect.transform.localPosition = new Vector3(0, 0, 0);
            gameEffect.transform.localEulerAngles = Vector3.zero;
            gameEffect.transform.localScale = Vector3.one;
            gameEffect.GetComponent<TableBuildEffect>().SetBuildId(tableId);
        }
    }
}
