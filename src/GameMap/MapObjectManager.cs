/*
 * Builds, updates and tears down the map scene's placed objects: building items, cook stations,
 * touchable event items, tables, clerks and customers. An outside caller drives Tick, which
 * updates roles and tables, runs role behavior on every second call, and then recovers roles
 * flagged canRemove. Map contents are created by the LoadMapItem coroutine, started from
 * OnTileMapReady or ReloadMapItem, and are released to the shared object pool by DestroyMapItem.
 * The current night state is stored so that a reload recolors the newly created items. A static
 * field set in Awake exposes the single instance, and the protobuf contract classes at the end
 * carry customer creation data.
 */
using System.Collections;
using System.Collections.Generic;
using Control;
using GameBase;
using GameMgr;
using LitJson;
using UnityEngine;
using ProtoBuf;

namespace GameMap
{
    public class MapObjectManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and reset to null in OnDestroy, so GetIntance returns null before the
        /// component wakes and after it is destroyed.
        /// </summary>
        public static MapObjectManager _intance;
        /// <summary>
        /// Parent transform for the building items, cook items, event items and tables created
        /// here, and the parent handed to each role.
        /// </summary>
        public GameObject layerObj;
        public GameObject poolObj;

        /// <summary>
        /// Building items keyed by cell as "cx_cy", for example cell (3,12) becomes "3_12". The
        /// separator keeps (1,23) and (12,3) on different keys.
        /// </summary>
        private Dictionary<string, MapBuildItem> mapItemList;
        /// <summary>
        /// Second set of building items that uses the same cell key scheme but is kept apart from
        /// mapItemList, so the same cell can hold one item in each.
        /// </summary>
        private Dictionary<string, MapBuildItem> topItemList;
        /// <summary>
        /// The item named "mapnew-room-build-men1" from the last load. OpenBackDoor and
        /// CloseBackDoor do nothing while it is null.
        /// </summary>
        private MapBuildItem nodeDoor;

        private List<RoleClerk> clerkList;
        private List<RoleCustomer> customerList;

        private List<MapTables> tableList;
        /// <summary>
        /// Cook items built from the "cook_do_pos" config, addressed by index in PlayCookAni and
        /// StopCookAni.
        /// </summary>
        private List<MapBuildItem> cookTableList;
        /// <summary>
        /// Cook items built from the "cook_do_pos2" config; their animation is started as soon as
        /// they are created.
        /// </summary>
        private List<MapBuildItem> cookTableList2;
        private List<MapTouchItem> eventItemList;
        /// <summary>
        /// Last value passed to ChangeRoomNight. LoadMapItem reapplies it at the end so items
        /// created later get the same color.
        /// </summary>
        private bool IsRoomNight { get; set; }
        /// <summary>
        /// Counts calls to BehaviorTick so role behavior runs on alternate calls.
        /// </summary>
        private int frame = 0;
        public static MapObjectManager GetIntance()
        {
            return _intance;
        }
        private void OnDestroy()
        {
            _intance = null;
        }
        private void Awake()
        {
            _intance = this;

            clerkList = new List<RoleClerk>();
            customerList = new List<RoleCustomer>();

            tableList = new List<MapTables>();
            mapItemList = new Dictionary<string, MapBuildItem>();
            topItemList = new Dictionary<string, MapBuildItem>();
            cookTableList = new List<MapBuildItem>();
            cookTableList2 = new List<MapBuildItem>();
            eventItemList = new List<MapTouchItem>();
        }
        private void Start()
        {
        }
        private void Update()
        {
        }

        /// <summary>
        /// Order matters: every clerk, customer and table ticks first, then behavior runs, and only
        /// then are flagged roles removed. Removal therefore never happens while the foreach loops
        /// above are enumerating the lists, which would throw.
        /// </summary>
        public void Tick(double now, double now_seconds, double scene_now)
        {
            foreach (RoleClerk role in clerkList)
            {
                role.Tick(now, now_seconds, scene_now);
            }

            foreach (RoleCustomer role in customerList)
            {
                role.Tick(now, now_seconds, scene_now);
            }

            foreach (MapTables table in tableList)
            {
                table.Tick(now, now_seconds, scene_now);
            }
            BehaviorTick(now);
            removeObj();
        }

        void BehaviorTick(double now)
        {
            // frame becomes 1, 2, 3, 4 on successive calls, so behavior runs on the second, fourth
            // and so on, at half the Tick rate.
            frame++;
            if (frame % 2 == 0)
            {
                foreach (RoleClerk role in clerkList)
                {
                    role.BehaviorTick(now);
                }

                foreach (RoleCustomer role in customerList)
                {
                    role.BehaviorTick(now);
                }
            }
        }

        void removeObj()
        {
            // Walks backwards because RecoverCustomer removes the entry from customerList. Indices
            // below i stay valid after each removal, so no element is skipped.
            for (int i = customerList.Count - 1; i >= 0; i--)
            {
                if (customerList[i].canRemove)
                {
                    RecoverCustomer(customerList[i]);
                }
            }

            for (int i = clerkList.Count - 1; i >= 0; i--)
            {
                if (clerkList[i].canRemove)
                {
                    RecoverClerk(clerkList[i]);
                }
            }
        }

        /// <summary>
        /// Handles clicks given as a cell: active tables are tested before event items, and the
        /// first one that reports a hit consumes the click. Returns false without testing anything
        /// while TimeMgr is missing or stopped.
        /// </summary>
        public bool OnClickMap(Vector3Int pos)
        {
            TimeMgr timeMgr = GameMap.TimeMgr.GetIntance();
            if (timeMgr == null || timeMgr.isStop == true)
            {
                return false;
            }

            foreach (MapTables table in tableList)
            {
                // Tables kept in the list but inactive in the hierarchy cannot take clicks.
                if (table.gameObject.activeInHierarchy == true)
                {
                    if (table.InCell(pos))
                    {
                        table.Click(pos);
                        return true;
                    }
                }
            }

            for (int i = 0; i < this.eventItemList.Count; i++)
            {
                if (this.eventItemList[i].OnClick(pos.x,pos.y))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Handles clicks given as a position: clerks are tested before customers, so a clerk
        /// overlapping a customer receives the click. Like the cell overload, it refuses input
        /// while time is stopped.
        /// </summary>
        public bool OnClickMap(float x,float y)
        {
            TimeMgr timeMgr = GameMap.TimeMgr.GetIntance();
            if (timeMgr == null || timeMgr.isStop == true)
            {
                return false;
            }

            foreach (RoleClerk role in clerkList)
            {
                if (role.InCell(x, y))
                {
                    role.Click();
                    return true;
                }
            }

            foreach (RoleCustomer role in customerList)
            {
                if (role.InCell(x, y))
                {
                    role.Click();
                    return true;
                }
            }

            return false;
        }

        public void OnTileMapReady()
        {
            // StartCoroutine runs LoadMapItem only up to its first yield, so OBJECT_READY is sent
            // while most items are still loading one per frame.
            StartCoroutine(LoadMapItem());
            EventCenter.Send(EventType.OBJECT_READY);
        }

        public void ReloadMapItem()
        {
            // Pauses the game before the reload starts. LoadMapItem does not clear existing items,
            // and a cell already in mapItemList returns its existing item, which then gets AddItem
            // again.
            GameMap.TimeMgr.GetIntance().pauseGame();
            StartCoroutine(LoadMapItem());
        }

        public void DestroyMapItem()
        {
            foreach (KeyValuePair<string, MapBuildItem> item in this.mapItemList)
            {
                item.Value.Clear();
                // Each item is detached from layerObj before it goes back to the "mapItem" pool,
                // so pooled objects do not stay under the map layer.
                item.Value.transform.SetParent(null);
                GameMgr.GamePoolManger.GetIntance().RecoverObject("mapItem", item.Value.gameObject);
            }
            this.mapItemList.Clear();

            foreach (KeyValuePair<string, MapBuildItem> item in this.topItemList)
            {
                item.Value.Clear();
                item.Value.transform.SetParent(null);
                GameMgr.GamePoolManger.GetIntance().RecoverObject("mapItem", item.Value.gameObject);
            }
            this.topItemList.Clear();

            // Dropping the door reference makes the back door methods no-ops until a later load
            // finds the door again.
            nodeDoor = null;
            ClearkCookTop();
            ClearEventItem();
        }

        /// <summary>
        /// Returns the existing item when the cell key is already used, so repeated calls for one
        /// cell create only one object. The name uses the count before the add, so the first item
        /// is mapBuildItem_0.
        /// </summary>
        public MapBuildItem AddMapBuildItem(int cx, int cy,float x, float y, GameObject itemObj)
        {
            string key = cx + "_" + cy;
            if (this.mapItemList.ContainsKey(key))
            {
                return this.mapItemList[key];
            }

            GameObject obj = GameMgr.GamePoolManger.GetIntance().getObject("mapItem", itemObj);
            obj.name = "mapBuildItem_" + this.mapItemList.Count;
            obj.transform.SetParent(this.layerObj.transform);

            MapBuildItem item = obj.GetComponent<MapBuildItem>();
            this.mapItemList.Add(key, item);
            // Centers the item in its cell. The given x, y is shifted right by half a cell width
            // and down by half a cell height.
            item.transform.position = new Vector3(x + MapMaskTile.grideWidth * 0.5f, y - MapMaskTile.grideHeight * 0.5f, 0);
            return item;
        }

        public MapBuildItem AddTopMapBuildItem(int cx, int cy,float x, float y, GameObject itemObj)
        {
            string key = cx + "_" + cy;
            if (this.topItemList.ContainsKey(key))
            {
                return this.topItemList[key];
            }

            GameObject obj = GameMgr.GamePoolManger.GetIntance().getObject("mapItem", itemObj);
            // Uses the same "mapBuildItem_" prefix and its own count, so names can repeat between
            // this dictionary and mapItemList.
            obj.name = "mapBuildItem_" + this.topItemList.Count;
            obj.transform.SetParent(this.layerObj.transform);

            MapBuildItem item = obj.GetComponent<MapBuildItem>();
            this.topItemList.Add(key, item);
            item.transform.position = new Vector3(x + MapMaskTile.grideWidth * 0.5f, y - MapMaskTile.grideHeight * 0.5f, 0);
            return item;
        }


        /// <summary>
        /// Yields one frame after each building item so large maps load over several frames. It
        /// places the base list first, then each room's list, and then builds cook items and event
        /// items and applies the night color within the same frame.
        /// </summary>
        IEnumerator LoadMapItem()
        {
            MapTileManager tileMap = MapMain.GetIntance().GetTileMap();
            // The same bundle object is handed to every AddMapBuildItem call as the source for
            // pooled "mapItem" instances.
            GameObject maprole = GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "MapImage");
            var buildItemList = tileMap.GetBuildItemList();
            if (buildItemList != null)
            {
                foreach (MapItemData dt in buildItemList)
                {
                    MapBuildItem item = AddMapBuildItem(dt.cellx, dt.celly,dt.x, dt.y, maprole);
                    item.AddItem(dt);
                    item.sortGroup.sortingOrder = dt.order;
                    yield return null;
                }
            }

            var roomBuildItem = tileMap.GetLvBuildItemList();
            if (roomBuildItem != null)
            {
                for (int i = 0; i < roomBuildItem.Count; i++)
                {
                    var buildList = roomBuildItem[i];
                    foreach (MapItemData dt in buildList)
                    {
                        MapBuildItem item = AddMapBuildItem(dt.cellx,dt.celly, dt.x, dt.y, maprole);
                        item.AddItem(dt);
                        item.sortGroup.sortingOrder = dt.order;

                        // If several entries carry this name, the last one loaded becomes
                        // nodeDoor.
                        if (dt.name == "mapnew-room-build-men1")
                        {
                            nodeDoor = item;
                        }

                        yield return null;
                    }
                }
            }

            if (nodeDoor != null)
            {
                // Runs only when a door item was found in this load.
                MapOptManager.GetIntance().CloseDoorCheck();
            }

            AddCookTop();
            AddEventItem();

            // Done last so that items created by this load, cook and event items included, take
            // the current day or night color.
            ChangeRoomNight(IsRoomNight);
        }

        /// <summary>
        /// Returns both kinds of cook items to the same "mapItem" pool used for building items,
        /// detaching each from layerObj first.
        /// </summary>
        private void ClearkCookTop()
        {
            foreach (MapBuildItem item in this.cookTableList)
            {
                item.Clear();
                item.transform.SetParent(null);
                GameMgr.GamePoolManger.GetIntance().RecoverObject("mapItem", item.gameObject);
            }
            this.cookTableList.Clear();

            foreach (MapBuildItem item in this.cookTableList2)
            {
                item.Clear();
                item.transform.SetParent(null);
                GameMgr.GamePoolManger.GetIntance().RecoverObject("mapItem", item.gameObject);
            }
            this.cookTableList2.Clear();
        }

        /// <summary>
        /// Cook items are not keyed by cell, so calling this twice for the same spot creates two
        /// objects.
        /// </summary>
        public MapBuildItem AddCookItem(float x, float y, GameObject itemObj)
        {
            GameObject obj = GameMgr.GamePoolManger.GetIntance().getObject("mapItem", itemObj);
            obj.name = "mapCookItem_" + this.cookTableList.Count;
            obj.transform.SetParent(this.layerObj.transform);

            MapBuildItem item = obj.GetComponent<MapBuildItem>();

            item.transform.position = new Vector3(x + MapMaskTile.grideWidth * 0.5f, y - MapMaskTile.grideHeight * 0.5f, 0);
            this.cookTableList.Add(item);
            return item;
        }

        public MapBuildItem AddCookItem2(float x, float y, GameObject itemObj)
        {
            GameObject obj = GameMgr.GamePoolManger.GetIntance().getObject("mapItem", itemObj);
            obj.name = "mapCookItem2_" + this.cookTableList2.Count;
            obj.transform.SetParent(this.layerObj.transform);

            MapBuildItem item = obj.GetComponent<MapBuildItem>();

            cookTableList2.Add(item);
            item.transform.position = new Vector3(x + MapMaskTile.grideWidth * 0.5f, y - MapMaskTile.grideHeight * 0.5f, 0);
            return item;
        }

        private void AddCookTop()
        {
            MapTileManager tileMap = MapMain.GetIntance().GetTileMap();
            GameObject maprole = GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "MapImage");

            // The player's current level selects which "data_map_lv" row supplies the cook
            // positions.
            int level = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();

            var configData = GameMgr.GameDataConfig.getConfigData("data_map_lv", (int)level);

            for (int i = 0; i < configData["cook_do_pos"].Count; i++)
            {
                // Config positions are shifted down one row: a config entry [3,5] becomes cell
                // (3,4).
                var pos = new Vector3Int((int)configData["cook_do_pos"][i][0] , (int)configData["cook_do_pos"][i][1] -1, 0);
                MapItemData dt = new MapItemData();
                dt.cellx = pos.x;
                dt.celly = pos.y;
                dt.name = "mapnew-room-build-tieguo";
                // Sorting order grows with y and falls with x. Cells (2,4) and (3,4) get MaxW+2
                // and MaxW+1, so the left one draws above the right.
                dt.order = pos.y + MapMaskTile.MaxW - pos.x;
                var  wpos = tileMap.GetGridPos(pos);
                // Half a cell width is subtracted here and added back by AddCookItem, so the final
                // x is wpos.x and the final y is wpos.y minus half a cell height.
                dt.x = wpos.x - MapMaskTile.grideWidth * 0.5f;
                dt.y = wpos.y;

                MapBuildItem item = AddCookItem(dt.x, dt.y, maprole);
                item.AddItem(dt);
                item.sortGroup.sortingOrder = dt.order;
            }


            for (int i = 0; i < configData["cook_do_pos2"].Count; i++)
            {
                var pos = new Vector3Int((int)configData["cook_do_pos2"][i][0], (int)configData["cook_do_pos2"][i][1] - 1, 0);
                MapItemData dt = new MapItemData();
                dt.cellx = pos.x;
                dt.celly = pos.y;
                dt.name = "mapnew-room-build-zhenglong";
                dt.order = pos.y + MapMaskTile.MaxW - pos.x;
                var wpos = tileMap.GetGridPos(pos);
                dt.x = wpos.x - MapMaskTile.grideWidth * 0.5f;
                dt.y = wpos.y;

                MapBuildItem item = AddCookItem2(dt.x, dt.y, maprole);
                item.AddItem(dt);
                item.sortGroup.sortingOrder = dt.order;

                // Second-kind cook items start their animation as soon as they are created;
                // first-kind ones wait for PlayCookAni.
                PlayCookAni2(item);
            }
        }

        /// <summary>
        /// Ignores indexes outside cookTableList. An existing animation object is only reactivated;
        /// "EffCook1" is added only the first time.
        /// </summary>
        public void PlayCookAni(int index)
        {
            if (index >= this.cookTableList.Count || index < 0)
            {
                return;
            }

            MapBuildItem item = this.cookTableList[index];

            if (item == null)
            {
                return;
            }

            if (item.GetCookAni() != null)
            {
                item.GetCookAni().SetActive(true);
                return;
            }

            item.AddCookAni("EffCook1");
        }

        /// <summary>
        /// Only deactivates the animation object and keeps it on the item, so a later PlayCookAni
        /// reactivates the same object.
        /// </summary>
        public void StopCookAni(int index)
        {
            if (index >= this.cookTableList.Count)
            {
                return;
            }

            MapBuildItem item = this.cookTableList[index];

            if (item == null)
            {
                return;
            }

            if (item.GetCookAni() !=null)
            {
                item.GetCookAni().SetActive(false);
            }
        }

        /// <summary>
        /// Same reuse rule as PlayCookAni, but it takes the item directly and adds "EffCook2" when
        /// none exists.
        /// </summary>
        public  void PlayCookAni2(MapBuildItem obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj.GetCookAni() != null)
            {
                obj.GetCookAni().SetActive(true);
                return;
            }

            obj.AddCookAni2("EffCook2");
        }

        /// <summary>
        /// Creates one touch item per "pos" entry of every row in "data_map_event", pooled under
        /// "MapTouchItem", and registers each in eventItemList for click routing.
        /// </summary>
        public void AddEventItem()
        {
            MapTileManager tileMap = MapMain.GetIntance().GetTileMap();
            GameObject maprole = GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "MapTouchItem");

            int level = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            var lv_dic = GameDataConfig.getConfig("data_map_event");

            foreach (var lvit in lv_dic)
            {
                for (int i = 0; i < lvit.Value["pos"].Count; i++)
                {
                    // The config row is shifted down one as for cook items. For the row keyed 5,
                    // the config position is replaced by MapTileManager.FlagPos.
                    var pos = new Vector3Int((int)lvit.Value["pos"][i][0], (int)lvit.Value["pos"][i][1] - 1, 0);
                    if (lvit.Key == 5)
                    {
                        pos = MapTileManager.FlagPos;
                    }
                    GameObject obj = GamePoolManger.GetIntance().getObject("MapTouchItem", maprole) as GameObject;
                    obj.transform.SetParent(this.layerObj.transform);
                    var wpos = tileMap.GetGridPos(pos);
                    // Placed at the cell's grid x and half a cell height below its grid y, the
                    // same final spot cook items end up at.
                    obj.transform.position = new Vector3(wpos.x, wpos.y- MapMaskTile.grideHeight * 0.5f, 0.0f);
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    // The name only carries the index within the row, so items from different rows
                    // can share a name.
                    obj.name = "EventItem" + i;
                    var sp = obj.GetComponent<SpriteRenderer>();
                    // An empty "res" clears the sprite, so a reused pooled object does not keep a
                    // sprite from an earlier use.
                    string res = (string)lvit.Value["res"];
                    if (res != "")
                    {
                        var clo = GameMgr.TextrueManager.getInstance().LoadBundleSprite("mapscene.unity3d", "season1-" + res);
                        sp.sprite = clo;
                    }
                    else
                    {
                        sp.sprite = null;
                    }

                    var item = obj.GetComponent<MapTouchItem>();
                    // The row key and the cell are handed to the item, and OnClick later gets
                    // cells from OnClickMap to test against.
                    item.InitNode(lvit.Key, pos.x, pos.y);
                    this.eventItemList.Add(item);
                }


            }
        }

        /// <summary>
        /// Event items are destroyed here rather than returned to the "MapTouchItem" pool they came
        /// from.
        /// </summary>
        private void ClearEventItem()
        {
            for (int i = 0; i < this.eventItemList.Count; i++)
            {
                this.eventItemList[i].Clear();
                GameObject.Destroy(this.eventItemList[i].gameObject);
            }

            this.eventItemList.Clear();
        }

        public void OpenBackDoor()
        {
            if (this.nodeDoor == null)
            {
                return;
            }
            this.nodeDoor.OpenDoor();
        }

        public void CloseBackDoor()
        {
            if (this.nodeDoor == null)
            {
                return;
            }

            this.nodeDoor.CloseDoor();
        }

        /// <summary>
        /// Tables and the "Bottom1" child are recolored by setting every SpriteRenderer under them,
        /// the root included. GetComponentsInChildren skips inactive objects by default, so
        /// children inactive at the switch keep their old color.
        /// </summary>
        public void ChangeRoomNight(bool b)
        {
            IsRoomNight = b;
            Color color = Constant.dayColor;
            if (b)
            {
                color = Constant.nightColor;
            }

            foreach (var item in mapItemList)
            {
                item.Value.UpdateColor(color);
            }

            foreach (var item in topItemList)
            {
                item.Value.UpdateColor(color);
            }

            foreach (var item in cookTableList)
            {
                item.UpdateColor(color);
            }

            foreach (var item in cookTableList2)
            {
                item.UpdateColor(color);
            }
            foreach (var item in tableList)
            {
                Transform[] tranArr = item.GetComponentsInChildren<Transform>();
                foreach (var comp in tranArr)
                {
                    var renderer = comp.gameObject.GetComponent<SpriteRenderer>();
                    if (renderer != null)
                    {
                        renderer.color = color;
                    }
                }
            }

            // Transform.Find with a plain name only searches the direct children of this manager.
            var tf = transform.Find("Bottom1");
            if (tf != null)
            {
                Transform[] tranArr = tf.GetComponentsInChildren<Transform>();
                foreach (var comp in tranArr)
                {
                    var renderer = comp.gameObject.GetComponent<SpriteRenderer>();
                    if (renderer != null)
                    {
                        renderer.color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Takes an instance from the "table" pool and resets its local rotation and scale, because
        /// a reused object may carry old transform values.
        /// </summary>
        public MapTables AddTable()
        {
            GameObject obj = GameMgr.TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "MapTable");
            obj = GameMgr.GamePoolManger.GetIntance().getObject("table", obj);

            obj.transform.SetParent(this.layerObj.transform);
            obj.transform.localEulerAngles = UnityEngine.Vector3.zero;
            obj.transform.localScale = UnityEngine.Vector3.one;

            var item = obj.GetComponent<MapTables>();
            tableList.Add(item);

            return item;
        }

        /// <summary>
        /// Each table is cleared before it goes back to the pool, and the list is emptied after the
        /// loop so it is not changed while being enumerated.
        /// </summary>
        public void ClearTable()
        {
            foreach (var item in tableList)
            {
                item.Clear();
                GameMgr.GamePoolManger.GetIntance().RecoverObject("table", item.gameObject);
            }
            tableList.Clear();
        }

        public void ResetTablePos()
        {
            foreach (var item in tableList)
            {
                item.ResetTablePost();
                item.UpdateRugRes();
            }
        }

        /// <summary>
        /// Takes a role from the customer pool and resets its flags. isRandomCustomer comes from
        /// data.isCustomer while isCustomer is set to false, and stressId always starts at 0.
        /// </summary>
        public RoleCustomer AddCustomer(CustomerCreateData data)
        {
            RoleCustomer role = RoleCustomer.GetRole();
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;

            role.isCustomer = false;
            role.isFriend = false;
            role.isRandomCustomer = data.isCustomer;
            role.stressId = 0;

            role.InitRoleInfo(data.customerId);

            customerList.Add(role);
            return role;
        }

        /// <summary>
        /// Registers a role built elsewhere and only sets its parent and pool objects, leaving its
        /// flags as they are.
        /// </summary>
        public void AddCustomer(RoleCustomer role)
        {
            customerList.Add(role);
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;
        }

        /// <summary>
        /// Friends go back to the friend pool and others to the role pool, matching GetFriend and
        /// GetRole. The role is then removed from customerList by index.
        /// </summary>
        public void RecoverCustomer(RoleCustomer role)
        {
            role.Clear();
            if (role.isFriend == true)
            {
                RoleCustomer.RecoverFriend(role);
            }
            else
            {
                RoleCustomer.RecoverRole(role);
            }

            int index = customerList.IndexOf(role);
            customerList.RemoveAt(index);
        }

        /// <summary>
        /// Every role is returned while the list is only read, and the list is cleared once at the
        /// end.
        /// </summary>
        public void RecoverAllCustomer()
        {

            foreach (RoleCustomer role in customerList)
            {
                role.Clear();
                if (role.isFriend == true)
                {
                    RoleCustomer.RecoverFriend(role);
                }
                else
                {
                    RoleCustomer.RecoverRole(role);
                }
            }
            customerList.Clear();
        }

        /// <summary>
        /// Same setup as AddCustomer, but the role comes from the friend pool with isFriend set, so
        /// RecoverCustomer later returns it to that pool.
        /// </summary>
        public RoleCustomer AddCustomerFriend(int customerId)
        {
            RoleCustomer role = RoleCustomer.GetFriend();
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;
            role.isFriend = true;

            role.isCustomer = false;
            role.isRandomCustomer = false;
            role.stressId = 0;

            role.InitRoleInfo(customerId);

            customerList.Add(role);

            return role;
        }

        public void AddCustomerFriend(RoleCustomer role)
        {
            customerList.Add(role);
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;
        }

        /// <summary>
        /// Returns null when a clerk with the same id is already on the map, so each id has at most
        /// one clerk. Callers must handle null.
        /// </summary>
        public RoleClerk AddClerk(int id)
        {
            foreach (var item in this.clerkList)
            {
                if (item.clerkId == id)
                {
                    return null;
                }
            }

            RoleClerk role = RoleClerk.GetRole();
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;
            role.InitRoleInfo(id);
            clerkList.Add(role);

            return role;
        }

        public void AddClerk(RoleClerk role)
        {
            clerkList.Add(role);
            role.parent = this.layerObj;
            role.poolObj = this.poolObj;
        }

        /// <summary>
        /// Unlike RecoverCustomer, this removes by reference, and a role that is not in the list
        /// leaves the list unchanged.
        /// </summary>
        public void RecoverClerk(RoleClerk role)
        {
            role.Clear();
            RoleClerk.RecoverRole(role);

            clerkList.Remove(role);
        }

        public void RecoverAllClerk()
        {
            foreach (RoleClerk role in clerkList)
            {
                role.Clear();
                RoleClerk.RecoverRole(role);
            }
            clerkList.Clear();
        }

        public Transform GetWorldParent()
        {
            return this.layerObj.transform;
        }
    }

    /// <summary>
    /// Protobuf contract for customer creation. The ProtoMember numbers are the wire tags, so
    /// changing them stops earlier data from reading back into the same fields. AddCustomer reads
    /// only customerId and isCustomer.
    /// </summary>
    [ProtoContract]
    [System.Serializable]
    public class CustomerCreateData
    {
        [ProtoMember(1)]
        public int customerId;
        [ProtoMember(2)]
        public int type;
        [ProtoMember(3)]
        public int stressId;
        [ProtoMember(4)]
        public bool isCustomer;
        [ProtoMember(5)]
        public int parentIndex;
    }

    /// <summary>
    /// Protobuf entry describing one random customer. The two-argument constructor sets type and
    /// isCustomer and leaves id, time and created at their defaults.
    /// </summary>
    [ProtoContract]
    [System.Serializable]
    public class RandomCustomerData
    {
        [ProtoMember(1)]
        public int type;

        [ProtoMember(2)]
        public int id;

        [ProtoMember(3)]
        public bool isCustomer;

        [ProtoMember(4)]
        public double time;

        [ProtoMember(5)]
        public bool created;

        /// <summary>
        /// Parameterless constructor for protobuf-net, which creates instances through it by
        /// default.
        /// </summary>
        public RandomCustomerData() { }

        public RandomCustomerData(int type,bool b)
        {
            this.type = type;
            this.isCustomer = b;
        }

    }

    [ProtoContract]
    [System.Serializable]
    public class SecondCustomerData
    {
        /// <summary>
        /// Initialized at construction so the list is never null on a newly built object.
        /// </summary>
        [ProtoMember(1)]
        public List<RandomCustomerData> list = new List<RandomCustomerData>();
    }
}
