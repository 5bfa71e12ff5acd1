/*
 * Loads the level map prefab that matches the player's level, recolours its tilemaps for day,
 * night and indoor darkness, swaps tile sprites to the current season's variants, and publishes
 * the level's fixed grid points through static fields. Start applies the current season first,
 * then builds the map and its points, subscribes to SEASON_UPDATE and finally sends TILEMAP_READY,
 * so listeners only hear once a map exists. The instantiated map (MapNode) and its hidden Build
 * layers (buildList) are shared by the loading, recolouring and tile-export methods, so LoadMapLv
 * or ReloadMapLv must run before the export methods can return level data. InitMapLvPos is static
 * and reads the same level config row as the loaders.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Control;
using UnityEngine;
using UnityEngine.Tilemaps;
using GameMgr;
using GameBase;

namespace GameMap
{
	public class MapTileManager : MapTileBase
    {
        /// <summary>
        /// UpdateNight recolours curFloor, MapItem, floorList and RoadList only when curFloor is
        /// assigned; curFloor and every floorList layer also get their season sprites swapped by
        /// ResetSeason.
        /// </summary>
        public Tilemap curFloor;
        public List<Tilemap> floorList;
        public List<Tilemap> RoadList;
        public Tilemap MapItem;
        public GameObject effRain;
        public GameObject effSnow;
        /// <summary>
        /// Holds the Build0–Build3 tilemaps found under Grid1 of the current map, hidden on load
        /// and read back by GetLvBuildItemList; it is cleared whenever the map is replaced, so it
        /// never points into a destroyed map.
        /// </summary>
        private List<Tilemap> buildList;

        /// <summary>
        /// Cache for GetAniTile; stays null until the first call.
        /// </summary>
        private AnimatedTile aniTile;
        private GameObject MapNode; //现在的地图
        /// <summary>
        /// Starts at 0, so the first UpdateSeason call applies the game season unless that season
        /// is also 0.
        /// </summary>
        private int season; //季节
        /// <summary>
        /// Read by UpdateNight; only ChangeNight changes it.
        /// </summary>
        private bool isNightTime;//是否为夜晚
        // 门口的坐标
        static public Vector3Int DoorPos;

        // 柜台前的坐标
        static public Vector3Int FlagPos;

        // 柜台前的坐标  2021-10-25 update 
        static public List<Vector3Int> WaitPos;

        // 掌柜坐标
        static public Vector3Int MasterPos;

        // 付款坐标
        static public Vector3Int PayPos;

        // 付款坐标    2021-10-29
        static public List<Vector3Int> PayWaitPos;

        // 伙伴付款
        static public Vector3Int FriendPayPos;

        // 后门的坐标
        static public Vector3Int BackDoorPos;

        // 后厨的坐标
        static public Vector3Int FoodPos;

        // 后厨锅台的坐标列表
        static public List<Vector3Int> CookDoPostList;

        // 后厨闲置的坐标列表
        static public List<Vector3Int> CookFreePos;

        // 散座区域
        static public List<Vector3Int> FreePos;

        /// <summary>
        /// Removes the handler that Start registered, so a destroyed manager gets no more season
        /// events.
        /// </summary>
        void OnDestroy()
        {
            EventCenter.Off(EventType.SEASON_UPDATE, UpdateSeason);
        }

        /// <summary>
        /// The list is created here because Start's LoadMapLv adds to it, and Awake runs before
        /// Start.
        /// </summary>
        public void Awake()
        {
            buildList = new List<Tilemap>();
        }

        /// <summary>
        /// UpdateSeason runs before any map exists: its UpdateNight stops after the scene layers,
        /// and its coroutine reaches MapNode only after a one-frame yield, by which point the
        /// LoadMapLv call below has built the map.
        /// </summary>
        public override void Start()
        {
            UpdateSeason();
            LoadMapLv();

            // Called only after the map and the static positions have been set up.
            RoleCustomer.InitMapOutPosList();

            EventCenter.On(EventType.SEASON_UPDATE, UpdateSeason);

            // Sent last, after the positions are filled and the season handler is registered.
            EventCenter.Send(EventType.TILEMAP_READY);
        }

        public override void Tick()
        {
            
        }

        /// <summary>
        /// Destroys the instantiated level map before the base class clears its own state.
        /// </summary>
        public override void Clear()
        {
            if(MapNode)
            {
                Destroy(MapNode);
            }

            base.Clear();
        }

        public override void OnClickMap(float x, float y)
        {
        }
        
        /// <summary>
        /// On the first call, builds one AnimatedTile from six bundle sprites (role1_10 to
        /// role1_15) and caches it; later calls return that same instance. Equal minimum and
        /// maximum speeds of 1 give a fixed playback rate, and the tile uses sprite-shaped
        /// colliders.
        /// </summary>
        AnimatedTile GetAniTile()
        {
            if (aniTile == null)
            {
                aniTile = ScriptableObject.CreateInstance<AnimatedTile>();
                aniTile.m_AnimatedSprites = new Sprite[6];
                aniTile.m_AnimatedSprites[0] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_10");
                aniTile.m_AnimatedSprites[1] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_11");
                aniTile.m_AnimatedSprites[2] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_12");
                aniTile.m_AnimatedSprites[3] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_13");
                aniTile.m_AnimatedSprites[4] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_14");
                aniTile.m_AnimatedSprites[5] = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "role1_15");
                aniTile.m_MinSpeed = 1f;
                aniTile.m_MaxSpeed = 1f;
                aniTile.m_AnimationStartTime = 0;
                aniTile.m_TileColliderType = Tile.ColliderType.Sprite;
                aniTile.name = "buildAni";
            }

            return aniTile;
        }
        #region switch color 
        #region 夜晚 
        /// <summary>
        /// Returns early when the requested state equals the stored one, so repeated calls with the
        /// same value cause no recolouring.
        /// </summary>
        public void ChangeNight(bool b)
        {
            if (isNightTime == b)
            {
                return;
            }
            isNightTime = b;
            UpdateNight();
        }
        /// <summary>
        /// Picks the day or night colour from isNightTime and applies it in stages. The scene
        /// layers are coloured only when curFloor is set. Then, if a map is loaded, its
        /// season_floor layer is coloured and its Effect node is shown only at night. A missing
        /// MapNode or Effect node ends the method quietly.
        /// </summary>
        private void UpdateNight()
        {
            var color = Constant.dayColor;
            if(isNightTime)
            {
                color = Constant.nightColor;
            }
            //切换大地图
            if (curFloor)
            {
                //修改
                MapItem.GetComponent<Tilemap>().color = color;
                for (int k = 0; k < floorList.Count; k++)
                {
                    floorList[k].GetComponent<Tilemap>().color = color;
                }

                for (int k = 0; k < RoadList.Count; k++)
                {
                    RoadList[k].GetComponent<Tilemap>().color = color;
                }
                curFloor.color = color;
            }


            // Before any level is loaded, only the scene layers above get coloured; LoadMapLv
            // calls this method again once MapNode exists.
            if (MapNode == null)
                return;

            //切换关卡建筑颜色
            Transform seasonFloor = MapNode.transform.Find("Grid1").Find("season_floor");
            Tilemap tmp = seasonFloor != null ? seasonFloor.gameObject.GetComponent<Tilemap>() : null;
            if (tmp != null)
            {
                tmp.color = color;
            }
            //夜晚灯
            Transform tmpObj = MapNode.transform.Find("Effect");
            if (tmpObj == null)
            {
                return;
            }
            // The Effect node is active exactly when it is night.
            tmpObj.gameObject.SetActive(isNightTime);
        }
        #endregion 夜晚

        #region 室内 

        /// <summary>
        /// 切换是否为暗夜
        /// </summary>
        /// <param name="b"></param>
        public void ChangeRoomNight(bool b)
        {
            // Unlike ChangeNight, it neither stores the state in isNightTime nor skips unchanged
            // calls, so every call recolours. It tints the sprite renderers under Top1 and every
            // active Grid1 tilemap except season_floor, then Floor0–Floor3, and toggles the Effect
            // node.
            var color = Constant.dayColor;
            if (b)
            {
                color = Constant.nightColor;
            }

            if (MapNode == null)
                return;

            // GetComponentsInChildren without includeInactive returns only active objects, and the
            // list includes Top1 itself.
            foreach (Transform child in MapNode.transform.Find("Top1").GetComponentsInChildren<Transform>())
            {
                SpriteRenderer tmp = child.gameObject.GetComponent<SpriteRenderer>();
                if (tmp != null)
                {
                    tmp.color = color;
                }
            }
            //切换建筑颜色
            Transform buildRoot = MapNode.transform.Find("Grid1");
            foreach (Transform child in buildRoot.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    // season_floor is skipped here, so it keeps the colour UpdateNight gave it.
                    if (child.gameObject.name == "season_floor")
                    {
                        continue;
                    }
                    Tilemap tmp = child.gameObject.GetComponent<Tilemap>();
                    if (tmp != null)
                    {
                        tmp.color = color;
                    }
                }
            }
            // The Grid1 walk above reaches only active children, so Floor0–Floor3 are coloured
            // here by name; this also covers any of them that are inactive right now.
            for (int k = 0; k < 4; k++)
            {
                Transform ftmp = buildRoot.transform.Find("Floor" + k);
                if (ftmp != null)
                {
                    Tilemap tmp = ftmp.gameObject.GetComponent<Tilemap>();
                    if (tmp != null)
                    {
                        tmp.color = color;
                    }
                }
            }
            Transform tmpObj = MapNode.transform.Find("Effect");
            if (tmpObj == null)
            {
                return;
            }
            tmpObj.gameObject.SetActive(b);
        }
        #endregion 室内

        #region season 季节切换
        /// <summary>
        /// For each occupied cell whose sprite name contains "season", it keeps the name after its
        /// first 14 characters and prefixes "mapnew-seasonN" for the current season. For example,
        /// in season 3 a name whose remainder is "_grass" becomes "mapnew-season3_grass". That
        /// sprite is then loaded from the bundle and written back. Names that already match are
        /// skipped. A season outside 1–4 gives "mapnew-" plus the remainder.
        /// </summary>
        private void RefreshTiles(Tilemap floor)
        {
            int width = this.GetTileMaxW();
            BoundsInt bounds = floor.cellBounds;
            int index = 0;
            string path = "";
            foreach (var pos in bounds.allPositionsWithin)
            {
                if (floor.HasTile(pos))
                {
                    Tile tmptile = (Tile)floor.GetTile<Tile>(pos);
                    string spritename = tmptile.sprite.name;
                    if (spritename.IndexOf("season") < 0)
                    {
                        continue;
                    }
                    path = spritename.Substring(14);
                    if (season == 1)
                    {
                        path = "season1" + path;
                    }
                    else if (season == 2)
                    {
                        path = "season2" + path;
                    }
                    else if (season == 3)
                    {
                        path = "season3" + path;
                    }
                    else if (season == 4)
                    {
                        path = "season4" + path;
                    }
                    path = "mapnew-" + path;

                    if (spritename == path)
                    {
                        continue;
                    }
                    tmptile.sprite = TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", path);
                    floor.SetTile(pos, tmptile);
                    
                }
                if (index > width)
                {
                    index = 0;
                }
                index++;
            }
            // Makes the tilemap redraw with the changed sprites.
            floor.RefreshAllTiles();
        }
        /// <summary>
        /// Spreads the refresh over frames: curFloor now, season_floor on the next frame, then one
        /// floorList layer per frame. RefreshTiles reads the season field, not this parameter.
        /// </summary>
        private IEnumerator ResetSeason(int season)
        {
            this.RefreshTiles(curFloor);

            yield return null;
            // This first touch of MapNode comes after a yield, which is what lets Start call
            // UpdateSeason before LoadMapLv.
            Transform seasonfloor = MapNode.transform.Find("Grid1").gameObject.transform.Find("season_floor");

            if (seasonfloor != null)
            {
                RefreshTiles(seasonfloor.gameObject.GetComponent<Tilemap>());
                yield return null;
            }

            for (int k = 0; k < floorList.Count; k++)
            {
                RefreshTiles(floorList[k]);
                yield return null;
            }
            yield return null;
        }
        /// <summary>
        /// Reads the game season and does nothing if it matches the stored one, so duplicate
        /// SEASON_UPDATE events are harmless. On a change it recolours, starts the staged tile
        /// refresh and switches the weather particles.
        /// </summary>
        private void UpdateSeason()
        {
            int nextSeason = TimeMgr.GetIntance().GetGameTime().season;
            if (nextSeason == season)
            {
                return;
            }
            season = nextSeason;
            UpdateNight();
            //切换大地图

            //全部重置
            StartCoroutine(ResetSeason(season));
               
            bool isChange = false;
            // Season 4 plays snow and season 2 plays rain; any other season stops both particle
            // systems.
            if (season == 4)
            {
                effSnow.GetComponent<ParticleSystem>().Play();
                effSnow.SetActive(true);
                isChange = true;
            }
            else if (season == 2)
            {
                effRain.GetComponent<ParticleSystem>().Play();
                effRain.SetActive(true);
                isChange = true;
            }
            else
            {
                if (effSnow == null)
                {
                    return;
                }
                effRain.GetComponent<ParticleSystem>().Stop();
                effSnow.GetComponent<ParticleSystem>().Stop();
            }
            // For snow or rain, a one-shot timer stops both systems 20 seconds later. The check on
            // effSnow returns early if that object compares equal to null by then, as a destroyed
            // Unity object does.
            if (isChange)
            {
                GTimer.GetIntance().AddTimeTask(() =>
                {
                    if (effSnow == null)
                    {
                        return;
                    }
                    effRain.GetComponent<ParticleSystem>().Stop();
                    effSnow.GetComponent<ParticleSystem>().Stop();
                }, 20, PETimeUnit.Second, 1);
            }
        }
        #endregion season

        #endregion switch color

        /// <summary>
        /// 按照等级加载不同的地图 1~10
        /// </summary>
        public void LoadMapLv()
        {
            // The map is placed under this manager's parent, so it sits beside the manager rather
            // than inside it.
            Transform parent = this.transform.parent;
            int curLv = PlayerCtrl.GetIntance().GetGameLv();
            // The config row for the level names the prefab in map_res.
            Dictionary<string, JsonData> config = GameDataConfig.getConfigData("data_map_lv", curLv);

            GameObject res = TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", (string)config["map_res"]);
            // If the prefab is missing, the current map stays in place.
            if (res == null)
            {
                return;
            }
            // The old map is destroyed and buildList cleared, so no layer from the destroyed map
            // is read later.
            if (MapNode != null)
            {
                buildList.Clear();
                Destroy(MapNode);
            }
            MapNode = GameObject.Instantiate(res);
            MapNode.name = "mapLv";
            // Setting localPosition before SetParent, while the object is still a root, puts the
            // map at the world origin; SetParent keeps world position by default.
            MapNode.transform.localPosition = new Vector3(0, 0, 0);
            MapNode.transform.localScale = Vector3.one;
            MapNode.transform.SetParent(parent.transform);
            MapNode.SetActive(true);

            GameObject buildRoot = MapNode.transform.Find("Grid1").gameObject;
            // Looks up Build0–Build3 and skips any that are missing, so buildList can hold fewer
            // than four layers, kept in name order. Each layer is hidden and kept only as a source
            // of tile data.
            for (int j = 0; j < 4; j++)
            {
                Transform buildTmp = buildRoot.transform.Find("Build" + j);
                if (buildTmp != null)
                {
                    Tilemap tmp = buildTmp.gameObject.GetComponent<Tilemap>();
                    tmp.gameObject.SetActive(false);
                    buildList.Add(tmp);
                }
            }
            // Positions are refreshed for the same level whose map was just built.
            ResetGrid(curLv);
            InitMapLvPos(curLv);

            // Gives the new map's tilemaps the current day or night colour.
            UpdateNight();
        }

        /// <summary>
        /// 2021-10-11 重新创建NPC时重新加载地图
        /// </summary>
        public void ReloadMapLv()
        {
            // Repeats LoadMapLv's loading steps but does not reapply the day or night colour at
            // the end.
            Transform parent = this.transform.parent;
            int curLv = PlayerCtrl.GetIntance().GetGameLv();
            Dictionary<string, JsonData> config = GameDataConfig.getConfigData("data_map_lv", curLv);

            GameObject res = TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", (string)config["map_res"]);
            if (res == null)
            {
                return;
            }
            buildList.Clear();
            Destroy(MapNode);
            MapNode = GameObject.Instantiate(res);
            MapNode.name = "mapLv";
            MapNode.transform.localPosition = new Vector3(0, 0, 0);
            MapNode.transform.localScale = Vector3.one;
            MapNode.transform.SetParent(parent.transform);
            MapNode.SetActive(true);

            GameObject buildRoot = MapNode.transform.Find("Grid1").gameObject;
            for (int j = 0; j < 4; j++)
            {
                Transform buildTmp = buildRoot.transform.Find("Build" + j);
                if (buildTmp != null)
                {
                    Tilemap tmp = buildTmp.gameObject.GetComponent<Tilemap>();
                    tmp.gameObject.SetActive(false);
                    buildList.Add(tmp);
                }
            }
            ResetGrid(curLv);
            InitMapLvPos(curLv);
        }

        /// <summary>
        /// Returns null when MapItem is unassigned. Otherwise each occupied cell becomes a
        /// MapItemData holding the sprite name, the cell's world origin from CellToWorld, the cell
        /// coordinates, and a flip flag that is true only when the tile's x scale is exactly -1.
        /// </summary>
        public List<MapItemData> GetBuildItemList()
        {
            if(MapItem == null)
            {
                return null;
            }
            List<MapItemData> ret = new List<MapItemData>();
            BoundsInt bounds = MapItem.cellBounds;
            foreach (var pos in bounds.allPositionsWithin)
            {
                if (MapItem.HasTile(pos))
                {
                    Vector3 worldPos = MapItem.CellToWorld(pos);
                    Tile tmptile = (Tile)MapItem.GetTile<Tile>(pos);
                    // order equals y + MapMaskTile.MaxW - x, so one step up raises it by 1 and one
                    // step right lowers it by 1. For example, cell (5,7) sorts one below (4,7),
                    // and (4,8) sorts one above (4,7).
                    MapItemData map = new MapItemData
                    {
                        name = tmptile.sprite.name,
                        x = worldPos.x,
                        y = worldPos.y,
                        cellx = pos.x,
                        celly = pos.y,
                        bFlip = tmptile.transform.lossyScale.x == -1,
                        order = pos.y + MapMaskTile.MaxW - pos.x,
                    };
                    ret.Add(map);
                }
            }
            // The layer is hidden once its tiles have been read.
            MapItem.gameObject.SetActive(false);
            return ret;
        }

        //2021-10-13
        public List<List<MapItemData>> GetLvBuildItemList()
        {
            // Builds one inner list per buildList layer, in the same order, using the same fields
            // and order formula as GetBuildItemList. Cells whose tile has no sprite are skipped,
            // and each layer is set inactive after reading. With no Build layers the outer list is
            // empty.
            List<List<MapItemData>> ret = new List<List<MapItemData>>();
            for (int i = 0; i < buildList.Count; i++)
            {
                //层
                List<MapItemData> mapItemList = new List<MapItemData>();
                Tilemap buildtmp = buildList[i];
                BoundsInt bounds = buildtmp.cellBounds;
                foreach (var pos in bounds.allPositionsWithin)
                {
                    if (buildtmp.HasTile(pos))
                    {
                        Vector3 worldPos = buildtmp.CellToWorld(pos);
                        Tile tmptile = (Tile)buildtmp.GetTile<Tile>(pos);
                        if (tmptile.sprite == null)
                        {
                            continue;
                        }
                        MapItemData map = new MapItemData
                        {
                            name = tmptile.sprite.name,
                            x = worldPos.x,
                            y = worldPos.y,
                            cellx = pos.x,
                            celly = pos.y,
                            bFlip = tmptile.transform.lossyScale.x == -1,
                            order = pos.y + MapMaskTile.MaxW - pos.x,
                        };
                        mapItemList.Add(map);
                    }
                }
                ret.Add(mapItemList);
                buildList[i].gameObject.SetActive(false);
            }
            return ret;
        }

        /// <summary>
        /// Returns null before any map is loaded. Otherwise it exports Top1's tiles with the same
        /// fields, and unlike the other exporters it leaves Top1 visible.
        /// </summary>
        public List<MapItemData> GetBuildTopItemList()
        {
            if (MapNode == null)
            {
                return null;
            }
            List<MapItemData> ret = new List<MapItemData>();
            GameObject buildTopTmp = MapNode.transform.Find("Top1").gameObject;
            Tilemap topTmp = buildTopTmp.GetComponent<Tilemap>();
            BoundsInt bounds = topTmp.cellBounds;
            foreach (var pos in bounds.allPositionsWithin)
            {
                if (topTmp.HasTile(pos))
                {
                    Vector3 worldPos = topTmp.CellToWorld(pos);
                    Tile tmptile = (Tile)topTmp.GetTile<Tile>(pos);
                    MapItemData map = new MapItemData
                    {
                        name = tmptile.sprite.name,
                        x = worldPos.x,
                        y = worldPos.y,
                        cellx = pos.x,
                        celly = pos.y,
                        bFlip = tmptile.transform.lossyScale.x == -1,
                        order = pos.y + MapMaskTile.MaxW - pos.x,
                    };
                    ret.Add(map);
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills every static position from the level's config row. master_pos anchors several of
        /// them: with master_pos [10,20], MasterPos is (10,19), PayPos (10,21) and FriendPayPos
        /// (11,21).
        /// </summary>
        public static void InitMapLvPos(int lv)
        {
            Dictionary<string, JsonData> config = GameDataConfig.getConfigData("data_map_lv", lv);

            // 门口的坐标
            DoorPos = new Vector3Int(((int)config["door_pos"][0]), ((int)config["door_pos"][1]), 0);

            // 柜台前的坐标
            FlagPos = new Vector3Int(((int)config["front_pos"][0]), ((int)config["front_pos"][1]), 0);

            // 掌柜坐标
            MasterPos = new Vector3Int(((int)config["master_pos"][0]), ((int)config["master_pos"][1]) - 1, 0);

            // 付款坐标
            PayPos = new Vector3Int(((int)config["master_pos"][0]), ((int)config["master_pos"][1]) + 1, 0);

            // 伙伴付款
            FriendPayPos = new Vector3Int(((int)config["master_pos"][0])+1, ((int)config["master_pos"][1]) + 1, 0);

            // 后门的坐标
            BackDoorPos = new Vector3Int(((int)config["back_door_pos"][0]), ((int)config["back_door_pos"][1]), 0);

            // 后厨的坐标
            FoodPos = new Vector3Int(((int)config["food_pos"][0]), ((int)config["food_pos"][1]), 0);

            // 后厨锅台的坐标列表
            CookDoPostList = new List<Vector3Int>();
            // Adds one point per [x,y] pair in cook_do_pos; an empty array gives an empty list.
            for (int i = 0; i < config["cook_do_pos"].Count; i++)
            {
                CookDoPostList.Add(new Vector3Int(((int)config["cook_do_pos"][i][0]), ((int)config["cook_do_pos"][i][1]), 0));
            }

            // cook_free_pos is read as [startX, endX, startY, endY] with both ends inclusive. For
            // example, [2,3,5,6] gives (2,5), (2,6), (3,5) and (3,6). A start greater than its end
            // gives no points.
            int curX, endX, curY, endY; ;
            curX = (int)config["cook_free_pos"][0];
            endX = (int)config["cook_free_pos"][1];
            curY = (int)config["cook_free_pos"][2];
            endY = (int)config["cook_free_pos"][3];
            // 后厨闲置的坐标列表
            CookFreePos = new List<Vector3Int>();

            for (int i = curX; i <= endX; i++)
            {
                for (int j = curY; j <= endY; j++)
                {
                    CookFreePos.Add(new Vector3Int(i, j, 0));
                }
            }

            // 店内散座
            FreePos = new List<Vector3Int>();
            // free_pos uses the same inclusive [startX, endX, startY, endY] layout.
            curX = (int)config["free_pos"][0];
            endX = (int)config["free_pos"][1];
            curY = (int)config["free_pos"][2];
            endY = (int)config["free_pos"][3];

            for (int i = curX; i <= endX; i++)
            {
                for (int j = curY; j <= endY; j++)
                {
                    FreePos.Add(new Vector3Int(i, j, 0));
                }
            }


            //2021-10-25 range change
            // 门口等候处的坐标
            if (WaitPos == null)
            {
                // WaitPos and PayWaitPos are created once and then cleared in place, so a
                // reference someone holds sees the new level's points. CookDoPostList, CookFreePos
                // and FreePos get new list objects on every call instead.
                WaitPos = new List<Vector3Int>();
            }
            WaitPos.Clear();
            // Adds 15 cells straight up from wait_pos; for example, wait_pos [5,8] gives (5,9)
            // through (5,23).
            for (int i = 1; i <= 15; i++)
            {
                WaitPos.Add(new Vector3Int(((int)config["wait_pos"][0]), ((int)config["wait_pos"][1]) + i, 0));
            }

            //2021-10-29 付款排队坐标
            if (PayWaitPos == null)
            {
                PayWaitPos = new List<Vector3Int>();
            }
            PayWaitPos.Clear();
            // With master_pos [10,20], the queue is (10,22), (10,23) and (9,23), then the loop
            // adds (9,24) through (9,32), giving 12 points in all.
            PayWaitPos.Add(new Vector3Int(((int)config["master_pos"][0]), ((int)config["master_pos"][1]) + 2, 0));
            PayWaitPos.Add(new Vector3Int(((int)config["master_pos"][0]), ((int)config["master_pos"][1]) + 3, 0));
            PayWaitPos.Add(new Vector3Int(((int)config["master_pos"][0])-1, ((int)config["master_pos"][1]) + 3, 0));
            for (int i = 1; i < 10; i++)
            {
                PayWaitPos.Add(new Vector3Int(((int)config["master_pos"][0])-1, ((int)config["master_pos"][1]) + 3 + i, 0));
            }

        }
    }
}
