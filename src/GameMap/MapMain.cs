/*
 * Runs the playable map: it loads the main map's tile and object layers from the
 * "mapscene.unity3d" bundle, switches between the main, city and travel views, and ticks the
 * object and operation managers each frame while ticking is enabled. EventCenter events drive it:
 * tile and object readiness, clicks, tick toggles and hourly time updates. The time updates fire
 * the shop's daily schedule and switch day and night. A one-shot GTimer task chain shows play-time
 * notices and can slow game speed. StartMap must run before the time and ready events, because
 * those handlers use the managers it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

using GameMgr;
using GameUI;
using Control;

namespace GameMap
{
    public class MapMain : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so GetIntance returns null until this component has woken.
        /// </summary>
        private static MapMain _intance;
        public static MapMain GetIntance()
        {
            return _intance;
        }

        public GameObject mainMap;
        /// <summary>
        /// Chooses where OnClickMap sends clicks, and lets ResumeGame restart time only on the main
        /// map.
        /// </summary>
        public MapType mapType;

        TimeMgr timeMgr;
        private MapTileManager curTileMap;         //当前地图.

        //局内对象.
        private MapOptManager optMgr;

        private MapObjectManager curObjectMap;        //角色,对象.

        MapCity cityMap;       //芙蓉城.
        MapTravel travelMap;   //游历.

        /// <summary>
        /// Id of the most recently scheduled notice task; it stays -1 until InitStartTime schedules
        /// one, and StopNoticeTime cancels only ids above 0.
        /// </summary>
        int noticeTimeId = -1;
        /// <summary>
        /// Values are seconds, because every AddTimeTask call passes PETimeUnit.Second: 3600 for
        /// the first two notices and 1800 for each repeat.
        /// </summary>
        private static double OneHourTime = 60 * 60;
        private static double HalfHourTime = 30 * 60;

        /// <summary>
        /// Set only by TICK_CHANGE events and by StartMap and QuitMap; Update does nothing while it
        /// is false.
        /// </summary>
        private bool isTick;                            //是否开启时间tick更新.
        private bool loading;
        /// <summary>
        /// Makes InitStartTime schedule the notice chain once per component lifetime, even if the
        /// main map is opened again.
        /// </summary>
        private bool firstStart;                        //游戏开始信息.
        private DateTime startGameTime;

        private void Awake()
        {
            _intance = this;
            // Each handler registered here is removed in OnDestroy with the same event type and
            // signature, so the destroyed component gets no more events.
            EventCenter.On(EventType.OBJECT_READY, OnObjectReady);
            EventCenter.On(EventType.TILEMAP_READY, OnTileMapReady);
            EventCenter.On<Vector3>(EventType.CLICK_MAP, OnClickMap);
            EventCenter.On<bool>(EventType.TICK_CHANGE, _onTickChange);
            EventCenter.On(EventType.DAY_UPDATE, _onDayChange);
            EventCenter.On(EventType.TIME_UPDATE, _onTimeChange);
            EventCenter.On(EventType.GAME_LVUP_END, OnUpdateMapLv);
        }

        private void OnDestroy()
        {
            EventCenter.Off(EventType.OBJECT_READY, OnObjectReady);
            EventCenter.Off(EventType.TILEMAP_READY, OnTileMapReady);
            EventCenter.Off<bool>(EventType.TICK_CHANGE, _onTickChange);
            EventCenter.Off(EventType.DAY_UPDATE, _onDayChange);
            EventCenter.Off(EventType.TIME_UPDATE, _onTimeChange);
            EventCenter.Off<Vector3>(EventType.CLICK_MAP, OnClickMap);
            EventCenter.Off(EventType.GAME_LVUP_END, OnUpdateMapLv);
        }

        public void OpenMainMap()
        {
            // mapType is set before StartMap, because StartMap sends TIME_UPDATE, and the handlers
            // and the ResumeGame check read the map type.
            mapType = MapType.MAIN_MAP;
            StartMap();
            EventCenter.Send(EventType.MAP_TYPE_UPDATE);

            TouchLayer.GetIntane().ResetCamera();
            AudioMgr.GetIntance().playBg(AudioBgType.WORLD);
        }

        //返回主地图.
        public void BackMainMap()
        {
            mapType = MapType.MAIN_MAP;

            mainMap.SetActive(true);
            UIMapLayer.GetIntance().gameObject.SetActive(true);
            if (cityMap != null)
            {
                cityMap.gameObject.SetActive(false);
            }
            if (travelMap != null)
            {
                travelMap.gameObject.SetActive(false);
                // The city map is only hidden and is reused later, but the travel map is
                // destroyed. Unity's null check then reports it as gone, and the next
                // OpenTravelMap builds a fresh one from the current travel state.
                Destroy(travelMap.gameObject);
            }
            // ResumeGame returns early unless mapType is MAIN_MAP, so the type must be reset above
            // before this call.
            ResumeGame();
            EventCenter.Send(EventType.MAP_TYPE_UPDATE);

            TouchLayer.GetIntane().ResetCamera();
            AudioMgr.GetIntance().playBg(AudioBgType.WORLD);
        }

        //打开芙蓉城.
        public void OpenCityMap()
        {
            mapType = MapType.CITY_MAP;
            // The city prefab is instantiated only on the first visit; later visits reactivate the
            // same instance.
            if (cityMap == null)
            {
                GameObject go = Instantiate(TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "MapOut"));
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = Vector3.one;
                go.transform.SetParent(this.transform);

                cityMap = go.GetComponent<MapCity>();
            }
            // Opening the city hides the main map and its UI layer and pauses game time until
            // BackMainMap resumes it.
            cityMap.gameObject.SetActive(true);
            //关闭主地图.
            mainMap.SetActive(false);
            UIMapLayer.GetIntance().gameObject.SetActive(false);
            PauseMap();
            EventCenter.Send(EventType.MAP_TYPE_UPDATE);

            TouchLayer.GetIntane().ResetCamera();
        }

        public void OpenTravelMap()
        {
            mapType = MapType.TRAVEL_MAP;
            if (travelMap == null)
            {
                // CreateTravel is called only when no travel map exists; its state picks the
                // prefab, so state 2 loads "TravelState2".
                TravelData data = ControlBase<TravelCtrl>.GetIntance().CreateTravel();
                string tPrefb = "";
                if (data.state == 1)
                {
                    tPrefb = "TravelState1";
                }
                else if (data.state == 2)
                {
                    tPrefb = "TravelState2";
                }
                else if (data.state == 3)
                {
                    tPrefb = "TravelState3";
                }
                else if (data.state == 4)
                {
                    tPrefb = "TravelState4";
                }

                GameObject go = Instantiate(TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", tPrefb));

                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = Vector3.one;
                go.transform.SetParent(this.transform);

                travelMap = go.GetComponent<MapTravel>();
            }
            travelMap.gameObject.SetActive(true);
            // InitTravel runs on every open, including when an existing travel map is reused.
            travelMap.InitTravel();

            mainMap.SetActive(false);
            UIMapLayer.GetIntance().gameObject.SetActive(false);
            PauseMap();

            EventCenter.Send(EventType.MAP_TYPE_UPDATE);

            TouchLayer.GetIntane().ResetCamera();

            AudioMgr.GetIntance().playBg(AudioBgType.TRAVEL);
        }

        void Update()
        {
            // The time values are read once per frame and given to both managers, so the object
            // map and the operation manager see the same instant; the objects tick first.
            if (!isTick)
            {
                return;
            }
            double milliseconds = TimeMgr.GetIntance().NowMilliseconds();
            double milliStamp = TimeMgr.GetIntance().NowStampMilliseconds();
            double tick = TimeMgr.GetIntance().GetTick();

            //角色的更新..
            curObjectMap.Tick(milliseconds, tick, milliStamp);
            //局内操作更新.
            optMgr.Tick(milliseconds, tick, milliStamp);
        }

        void _onTickChange(bool isTick)
        {
            this.isTick = isTick;
        }

        void _onDayChange()
        {
        }

        void _onTimeChange()
        {
            // Each TIME_UPDATE checks the current game hour, and each branch below runs when the
            // clock reads that hour. At 6 the day starts: speed returns to day speed, the room
            // leaves night mode, and work and orders begin.
            GameTimeData timeData = TimeMgr.GetIntance().GetGameTime();
            if (timeData.hour == 23)
            {
                optMgr.ForceClearShop();//关门...强制清空客人...送走客人..
            }
            if (timeData.hour == 20)
            {
                optMgr.DailyInventCheck();
            }

            //处理一天开始. 
            if (timeData.hour == 4)
            {
                //清除餐桌, 送走客人... 强行的....
                optMgr.ResetDayCustomer();
                // The settlement is reset at hour 4, two hours before the day starts at hour 6.
                optMgr.ResetSettlement(false);
            }

            //修改...为6点 , 强行变成天亮..
            if (timeData.hour == 6)
            {
                GameTimeData.timeSpeed = TimeMgr.GetDaySpeed();
                ChangeRoomNight(false);

                // The level-up result decides below whether the day-open popup is shown, so a
                // level-up day skips it.
                bool isGameLvUp = ControlBase<PlayerCtrl>.GetIntance().CheckGameLvUp(timeData.now);
                optMgr.OnWork(timeData.dTick);
                optMgr.UpdateTodayOrderCount();

                ControlBase<HeroMarketCtrl>.GetIntance().DayRefresh(timeData.dTick);
                EventCenter.Send(EventType.LIKE_UPDATE);

                if (!isGameLvUp)
                {
                    UIMgr.PopupUI("UIDayOpen", false);
                }
            }

            // Opens the end dialogue only at hour 7 of month 1 in year 10.
            if (timeData.hour == 7 && timeData.year == 10 && timeData.mon == 1)
            {
                UIMgr.OpenUI("UIEndTalk", null);
            }

            if (timeData.hour == 8)
            {
                optMgr.StartToBuyFood();
            }

            // The tile map follows IsNight on every time update, while room night mode changes
            // only through ChangeRoomNight.
            if (curTileMap)
            {
                curTileMap.ChangeNight(timeData.IsNight());
            }
        }

        public void ChangeRoomNight(bool b)
        {
            if (curObjectMap)
            {
                curObjectMap.ChangeRoomNight(b);
            }

            if (curTileMap)
            {
                curTileMap.ChangeRoomNight(b);
            }

            // Night mode halves the audio volume and closes the back door; day mode restores full
            // volume and opens it.
            if (b)
            {
                AudioMgr.GetIntance().ScaleVolume(0.5f);
            }
            else
            {
                AudioMgr.GetIntance().ScaleVolume(1);
            }

            if (curObjectMap != null && !b)
            {
                curObjectMap.OpenBackDoor();
            }
            else if (curObjectMap != null)
            {
                curObjectMap.CloseBackDoor();
            }
        }

        public void OnClickMap(Vector3 tp)
        {
            if (mapType == MapType.MAIN_MAP)
            {
                if (curObjectMap != null)
                {
                    // The object map first handles the click in world coordinates; only if it
                    // declines does it get the tile-map cell under the point.
                    if (!curObjectMap.OnClickMap(tp.x, tp.y))
                    {
                        curObjectMap.OnClickMap(curTileMap.GetGridCell(tp));
                    }
                }

                // On the main map the tile map also receives every click, whatever the object map
                // did with it.
                if (curTileMap != null)
                {
                    curTileMap.OnClickMap(tp.x, tp.y);
                }
            }
            else if (mapType == MapType.CITY_MAP)
            {
                cityMap.OnClickMap(tp.x, tp.y);
            }
        }

        #region 游戏开始.
        private void StartMap()
        {
            // InitStartTime runs first so the play-time notices start with the first map start.
            InitStartTime();

            TimeMgr.GetIntance().InitTime();
            InitObjectMap();
            InitTileMap();

            // Ticking stays off after a start until a TICK_CHANGE event turns it on.
            isTick = false;

            GameTimeData timeData = TimeMgr.GetIntance().GetGameTime();
            ControlBase<PlayerCtrl>.GetIntance().CheckGameLvUp(timeData.now);

            // optMgr must be set before TIME_UPDATE is sent on the next line, because
            // _onTimeChange calls into it straight away.
            optMgr = MapOptManager.GetIntance();
            EventCenter.Send(EventType.TIME_UPDATE);

            ControlBase<ContestCtrl>.GetIntance().InitContest();
            ControlBase<TaskCtrl>.GetIntance().InitAchiveInfo();

            SdkManager.GetIntance().GameEnter(ControlBase<PlayerCtrl>.GetIntance().GetPlayerName());
        }

        public void PauseMap()
        {
            //pause timeMgr.
            TimeMgr.GetIntance().pauseGame();
        }

        public void ResumeGame()
        {
            // Off the main map, time stays paused, which is how the city and travel views keep the
            // clock stopped.
            if (mapType != MapType.MAIN_MAP)
            {
                return;
            }
            TimeMgr.GetIntance().resumeGame();
        }

        public void StopMap()
        {
            TimeMgr.GetIntance().resumeGame();
        }

        private void OnTileMapReady()
        {
            // Tile readiness can arrive before the object layer exists, so the object map is
            // created on demand before it is told.
            if (curObjectMap == null)
            {
                InitObjectMap();
            }
            curObjectMap.OnTileMapReady();
        }

        private void OnObjectReady()
        {
            //onready..
            optMgr.StartOpt();

            // A popular menu value of 0 triggers a reset, so the shop always starts with one set.
            if (ControlBase<MenuCtrl>.GetIntance().GetPopularMenu() == 0)
            {
                ControlBase<MenuCtrl>.GetIntance().ResetPopularMenu(true);
            }

            //卸载馆内相关资源
            AssertLoader.UnLoadAssetFalse("mainlayer.ui");
            // Bundles are released with the UnLoadAssetFalse call after the objects are ready;
            // OpenCityMap and OpenTravelMap later load "mapscene.unity3d" again by name through
            // TextrueManager.
            AssertLoader.UnLoadAssetFalse("mapscene.unity3d");
            AssertLoader.UnLoadAssetFalse("layout.ui");
        }

        //先创建地图.
        public void InitTileMap()
        {
            ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            string resName = "GridMask_new";

            GameObject respirb = TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", resName);
            // If the bundle has no such prefab, the method returns and curTileMap keeps its
            // previous value.
            if (respirb == null)
            {
                return;
            }
            GameObject go = Instantiate(respirb);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.SetParent(mainMap.transform);
            curTileMap = go.GetComponent<MapTileManager>();
        }

        public MapTileManager GetTileMap()
        {
            return curTileMap;
        }

        //加载升级地图素材.
        private void OnUpdateMapLv()
        {
            StartCoroutine(UpdateMapLv());
        }
        private IEnumerator UpdateMapLv()
        {
            // The 0.1-second wait defers the rebuild to a later frame. Items are destroyed before
            // the tile level reloads and recreated after it, so they are laid out on the new
            // level.
            yield return new WaitForSeconds(0.1f);
            curObjectMap.DestroyMapItem();
            curTileMap.ReloadMapLv();
            curObjectMap.ReloadMapItem();
            curObjectMap.ResetTablePos();
        }

        public void InitObjectMap()
        {
            GameObject go = Instantiate(TextrueManager.getInstance().LoadBundleObject("mapscene.unity3d", "RoleScene"));

            // Position and scale are set while the object is still at the root, and SetParent
            // keeps world position by default, so the layer stays at world (0, 5.4, 0).
            go.transform.localPosition = new Vector3(0, 5.4f, 0);
            go.transform.localScale = Vector3.one;
            go.transform.SetParent(mainMap.transform);
            curObjectMap = go.GetComponent<MapObjectManager>();
        }

        public MapObjectManager GetObjectMap()
        {
            return curObjectMap;
        }

        #endregion

        #region 对象操作接口.
        //加载顾客
        public RoleCustomer AddCustomer(CustomerCreateData data)
        {
            // Unity's bool conversion is false for a missing or destroyed object map, so these
            // wrappers return null or do nothing between QuitMap and the next StartMap.
            if (curObjectMap)
            {
                return curObjectMap.AddCustomer(data);
            }
            return null;
        }
        public RoleCustomer AddCustomerFriend(int customerId)
        {
            if (curObjectMap)
            {
                return curObjectMap.AddCustomerFriend(customerId);
            }
            return null;
        }

        public void AddCustomer(RoleCustomer data)
        {
            if (curObjectMap)
            {
                curObjectMap.AddCustomer(data);
            }
        }
        public void AddCustomerFriend(RoleCustomer customer)
        {
            if (curObjectMap)
            {
                curObjectMap.AddCustomerFriend(customer);
            }
        }

        //清空顾客. 强行..
        public void RecoverAllCustomer()
        {
            if (curObjectMap)
            {
                curObjectMap.RecoverAllCustomer();
            }
        }

        //ai
        public RoleClerk AddClerk(int id)
        {
            if (curObjectMap)
            {
                return curObjectMap.AddClerk(id);
            }
            return null;
        }
        public void AddClerk(RoleClerk role)
        {
            if (curObjectMap)
            {
                curObjectMap.AddClerk(role);
            }
        }
        public void RecoverAllClerk()
        {
            if (curObjectMap)
            {
                curObjectMap.RecoverAllClerk();
            }
        }

        //增加桌子...
        public MapTables AddTable()
        {
            if (curObjectMap)
            {
                return curObjectMap.AddTable();
            }
            return null;
        }
        public void CleraTable()
        {
            if (curObjectMap)
            {
                curObjectMap.ClearTable();
            }
        }
        #endregion

        //退出地图..清理对象.
        public void QuitMap()
        {
            // Ticking stops first so Update does not call into managers that are destroyed below.
            isTick = false;
            TimeMgr.GetIntance().stopGame();

            optMgr.ClearOpt();
            curObjectMap.DestroyMapItem();
            Destroy(curObjectMap.gameObject);

            curTileMap.Clear();
            Destroy(curTileMap.gameObject);

            // References are cleared so a later start creates new layers, and the Unity-bool
            // checks in the wrappers see no object map.
            curTileMap = null;
            curObjectMap = null;
            optMgr = null;
        }

        //防沉迷
        private void StopNoticeTime()
        {
            if (noticeTimeId > 0)
            {
                GTimer.GetIntance().DeleteTimeTask(noticeTimeId);
            }
        }

        //开始计时
        public void InitStartTime()
        {
            // In debug builds the notices are skipped unless IsBanshu is also set.
            if (GameConfig.IsDebug && !GameConfig.IsBanshu)
            {
                return;
            }
            if (firstStart)
            {
                return;
            }

            firstStart = true;
            startGameTime = DateTime.Now;
            // Only the first one-shot task is scheduled here; each notice schedules the next.
            // After 3600 s NoticeOnce runs, then NoticeThird an hour later, then NoticeLoop every
            // 1800 s.
            noticeTimeId = GTimer.GetIntance().AddTimeTask(NoticeOnce, OneHourTime, PETimeUnit.Second, 1);
        }

        //提示
        public void NoticeOnce()
        {
            // Only when adult equals 1 is the first tip shown, but the chain goes on in either
            // case.
            if (SdkManager.GetIntance().adult == 1)
            {
                TipData tipData = new TipData();
                tipData.tipType = TipType.NORMAL;
                tipData.btnType = TipBtnType.SURE;
                tipData.title = "健康提示";
                tipData.content = "您累计在线时间已满1小时，祝您游戏愉快!";
                UIMgr.PopupUI("UITip", tipData);
            }
            noticeTimeId = GTimer.GetIntance().AddTimeTask(NoticeThird, OneHourTime, PETimeUnit.Second, 1);
        }

        public void NoticeThird()
        {
            TipData tipData = new TipData();
            tipData.tipType = TipType.NORMAL;
            tipData.btnType = TipBtnType.SURE;
            tipData.title = "健康提示";
            if (SdkManager.GetIntance().adult == 1)
            {
                // From the two-hour mark, with adult equal to 1, tired level 1 goes to TimeMgr;
                // other players get only the tip.
                TimeMgr.GetIntance().UpdateTired(1);
                tipData.content = "您累计在线时间已满2小时，已经进入疲劳游戏时间，游戏速度降为50%，请尽快休息，适当活动身体!";
            }
            else
            {
                tipData.content = "您累计在线时间已满2小时，已经疲劳， 请尽快休息，适当活动身体!";
            }
            UIMgr.PopupUI("UITip", tipData);
            // From here on NoticeLoop schedules itself, so the tip repeats every half hour.
            noticeTimeId = GTimer.GetIntance().AddTimeTask(NoticeLoop, HalfHourTime, PETimeUnit.Second, 1);
        }

        public void NoticeLoop()
        {
            TipData tipData = new TipData();
            tipData.tipType = TipType.NORMAL;
            tipData.btnType = TipBtnType.SURE;
            tipData.title = "健康提示";
            if (SdkManager.GetIntance().adult == 1)
            {
                // Each loop sets tired level 2 again for adult equal to 1, rather than raising it
                // further.
                TimeMgr.GetIntance().UpdateTired(2);
                tipData.content = "您已经进入疲劳游戏时间，游戏速度降为30%，请尽快休息，适当活动身体!";
            }
            else
            {
                tipData.content = "您已经疲劳，请尽快休息，适当活动身体!";
            }
            UIMgr.PopupUI("UITip", tipData);
            noticeTimeId = GTimer.GetIntance().AddTimeTask(NoticeLoop, HalfHourTime, PETimeUnit.Second, 1);
        }
    }
}
