/*
 * Keeps the game calendar and clock and advances them every frame. GameTimeData copies the saved
 * LocalTimeData and adds game milliseconds to dTick. Whenever floor(dTick / 1000), kept as tick,
 * changes, it rebuilds year, month, day and hour, fires change events and steps the travel, wish,
 * contest, task, letter and stress controllers. TimeMgr is a scene singleton: InitTime loads the
 * saved time in a stopped state, startGame or resumeGame let Update feed scaled frame time into
 * syncTime and raw frame time into syncRealTime, and stopGame drops the data so start and resume
 * do nothing until InitTime runs again.
 */
using UnityEngine;
using System;
using GameNetCenter.LocalDataType;
using Control;
using GameBase;
using UnityEngine.UI;

namespace GameMap
{
    public class GameTimeData : GameNetCenter.LocalDataType.LocalTimeData
    {
        /// <summary>
        /// When true, dTick freezes, but timeStamp keeps advancing in syncTime.
        /// </summary>
        public static bool StopDateTime = false;
        /// <summary>
        /// Global multiplier applied to dTick, to timeStamp and to TimeMgr.moveSpeed.
        /// </summary>
        public static float timeSpeed = 1;
        /// <summary>
        /// Scratch value for floor(dTick / 1000), compared against tick to detect a new tick.
        /// </summary>
        private double mTick;

        /// <summary>
        /// Index into Constant.hourBig from 0 to 11, derived from hour on load and on every hour
        /// change.
        /// </summary>
        private int hourSeg;
        public static GameTimeData InitTimeData(GameNetCenter.LocalDataType.LocalTimeData ldata)
        {
            GameTimeData gtd = new GameTimeData()
            {
                hour = ldata.hour,
                day = ldata.day,
                year = ldata.year,
                mon = ldata.mon,
                season = ldata.season,
                tick = ldata.tick,
                dTick = ldata.dTick,
                proDTick = ldata.proDTick,
                timeStamp = ldata.timeStamp,
                realTime = ldata.realTime
            };
            // hourSeg is not part of LocalTimeData, so it is derived from the loaded hour here and
            // left out again by outFormat.
            gtd.hourSeg = gtd._swithSeg(gtd.hour);
            return gtd;
        }

        public GameNetCenter.LocalDataType.LocalTimeData outFormat()
        {
            GameNetCenter.LocalDataType.LocalTimeData ldata = new GameNetCenter.LocalDataType.LocalTimeData()
            {
                hour = hour,
                day = day,
                year = year,
                mon = mon,
                season = season,
                tick = tick,
                dTick = dTick,
                proDTick = proDTick,
                timeStamp = timeStamp,
                realTime = realTime
            };
            return ldata;
        }

        /// <summary>
        /// Moves dTick back by (hour - 6) hours, e.g. at hour 9 by 3 * _hourUnit * 1000; at hour 4
        /// it moves forward by 2 hours. The calendar fields are not recomputed here.
        /// </summary>
        public void ResetBeganTime()
        {
            //当前时间重置为6点开始
            dTick = dTick - (hour-6)*Constant._hourUnit * 1000;
            // tick is forced to 6 so that the next syncTime (while StopDateTime is false) finds
            // floor(dTick / 1000) different, unless that is exactly 6, and reruns _formatTime from
            // the new dTick.
            tick = 6;
        }

        public void syncTime(double time)
        {
            if (!StopDateTime)
            {
                // E.g. a 16 ms step at timeSpeed 2 adds 32. tick changes, and the calendar is
                // rebuilt, only when dTick crosses a multiple of 1000, so most frames skip
                // _formatTime.
                dTick += time * timeSpeed;
                mTick = Math.Floor(dTick / 1000);
                if (mTick != tick)
                {
                    tick = mTick;
                    _formatTime();
                }
            }
            // The stamp clock keeps running even while StopDateTime holds dTick still.
            syncStampTime(time);
        }

        private void syncStampTime(double time)
        {
            timeStamp += time * timeSpeed;
        }

        public void syncRealTime(double time) {
            // Unscaled: it receives raw frame milliseconds and ignores both game speed and
            // timeSpeed.
            realTime += time;
        }

        private void _formatTime()
        {
            bool mYear = false;
            bool mMon = false;
            bool mDay = false;
            bool mHour = false;

            // Each unit is derived from tick minus the whole larger units. Year, month and day use
            // the ceiling and are clamped to at least 1, while hour uses the floor and starts at
            // 0. E.g. tick = _yearUnit + 1 gives year 2 and a remainder of 1, so month 1, day 1
            // and hour floor(1 / _hourUnit).
            int nYear = (int)(Math.Ceiling(tick / Constant._yearUnit));
            if (year != nYear)
            {
                mYear = true;
            }
            year = Math.Max(1, nYear);
            int nMon = (int)(Math.Ceiling(((double)(tick - (year - 1) * Constant._yearUnit)) / Constant._monUnit));
            if (nMon != mon)
            {
                mMon = true;
                // The season is also set here from the raw nMon; setSeason ignores an unchanged
                // season, so the call below fires SEASON_UPDATE only if the value differs.
                _updateSeason(nMon);
            }
            mon = Math.Max(1, nMon);
            int nDay = (int)Math.Ceiling(((double)(tick - (year - 1) * Constant._yearUnit - (mon - 1) * Constant._monUnit)) / Constant._dayUnit);
            if (nDay != day)
            {
                mDay = true;
            }
            day = Math.Max(1, nDay);
            int nHour = (int)Math.Floor(((double)(tick - (year - 1) * Constant._yearUnit - (mon - 1) * Constant._monUnit - (day - 1) * Constant._dayUnit)) / Constant._hourUnit);
            if (nHour != hour)
            {
                mHour = true;
            }
            hour = nHour;
            // Events go out in the order hour, month, day, year, and only after all fields are
            // updated, so every listener reads a consistent date.
            if (mHour)
            {
                hourSeg = _swithSeg(hour);
                EventCenter.Send(EventType.TIME_UPDATE);
            }
            if (mMon)
            {
                _updateSeason(mon);
                EventCenter.Send(EventType.MON_UPDATE);
            }
            if (mDay)
            {
                EventCenter.Send(EventType.DAY_UPDATE);
            }

            if (mYear)
            {
                EventCenter.Send(EventType.YEAR_UPDATE);
            }
            // These controllers are stepped once per tick change, not every frame, and all receive
            // the current dTick.
            TravelCtrl.GetIntance().UpdateTravel(dTick);
            WishCtrl.GetIntance().UpdateWish(dTick);
            ContestCtrl.GetIntance().Update(dTick);
            TaskCtrl.GetIntance().DateUpdate(dTick);
            LetterCtrl.GetIntance().Update(dTick);

            StressCtrl.GetIntance().Update(dTick);

            ContestCtrl.GetIntance().UpdateWar(dTick);
            //发生的 研究时长变化

            if (!IsDayTime())
            {
                // Outside hours 6 to 23, the game time since the previous rebuild is sent as
                // research progress. proDTick is overwritten on every rebuild, so daytime
                // intervals are never counted.
                double times = dTick - proDTick;
                EventCenter.Send<double>(EventType.MENU_RESEARCH_UPDATA, times);
            }

            

            proDTick = dTick;
        }

        private void _updateSeason(int mon)
        {
            // Months outside 1 to 12 leave the season unchanged.
            if (mon >= 1 && mon <= 3)
            {
                setSeason(1);
            }
            else if (mon >= 4 && mon <= 6)
            {
                setSeason(2);
            }
            else if (mon >= 7 && mon <= 9)
            {
                setSeason(3);
            }
            else if (mon >= 10 && mon <= 12)
            {
                setSeason(4);
            }
        }

        private void setSeason(int mseason)
        {
            // A repeated value returns early, so SEASON_UPDATE fires only on a real change.
            if (season == mseason)
            {
                return;
            }
            season = mseason;
            EventCenter.Send(EventType.SEASON_UPDATE);
        }

        private int _swithSeg(int hour)
        {
            // Two-hour bins centred on odd hours: 23 and 0 give 0, 1 and 2 give 1, and so on up to
            // 21 and 22, which give 11; e.g. hour 8 gives 4. Negative values also fall into bin 0.
            if (hour >= 23 || hour < 1)
            {
                return 0;
            }
            else if (hour >= 1 && hour < 3)
            {
                return 1;
            }
            else if (hour >= 3 && hour < 5)
            {
                return 2;
            }
            else if (hour >= 5 && hour < 7)
            {
                return 3;
            }
            else if (hour >= 7 && hour < 9)
            {
                return 4;
            }
            else if (hour >= 9 && hour < 11)
            {
                return 5;
            }
            else if (hour >= 11 && hour < 13)
            {
                return 6;
            }
            else if (hour >= 13 && hour < 15)
            {
                return 7;
            }
            else if (hour >= 15 && hour < 17)
            {
                return 8;
            }
            else if (hour >= 17 && hour < 19)
            {
                return 9;
            }
            else if (hour >= 19 && hour < 21)
            {
                return 10;
            }
            else if (hour >= 21 && hour < 23)
            {
                return 11;
            }
            return 0;
        }

        public string seaonStr()
        {
            // Any season outside 1 to 4 reads as spring.
            switch (season)
            {
                case 1:
                    return "春季";
                case 2:
                    return "夏季";
                case 3:
                    return "秋季";
                case 4:
                    return "冬季";
                default:
                    return "春季";
            }
        }

        public string monStr()
        {
            return Common.SwitchBigNum(mon) + "月";
        }

        public string yearStr()
        {
            return Common.SwitchBigNum(year) + "年";
        }

        public string dayStr()
        {
            return day.ToString();
        }

        public string timeStr()
        {
            // hourBig needs at least 12 entries, one for each bin from _swithSeg.
            return Constant.hourBig[hourSeg];
        }

        //当前是否是白天
        public bool IsDayTime()
        {
            // Covers hours 6 to 23; _formatTime uses the rest of the day to count night research
            // time.
            return hour >= 6 && hour < 24;
        }

        public bool IsOpenTime() {
            return hour >= 6 && hour <= 17;
        }

        public bool IsEnterTime()
        {
            return hour >= 4 && hour <= 17;
        }

        public bool IsNight() {
            // Unlike IsDayTime, this counts hours 18 to 23 as night.
            return hour < 6 || hour >= 18;
        }

        public bool IsPurchaseEnd()
        {
            // True at hour 9 or earlier and from hour 13 on, so only hours 10 to 12 return false.
            return hour <= 9 || hour >= 13;
        }
        /// <summary>
        /// 上个月
        /// </summary>
        /// <returns></returns>
        public int[] preMon()
        {
            // Returns null for the very first month; January wraps to December of the previous
            // year, e.g. year 3 month 1 gives {2, 12}.
            if(year==1 && mon == 1)
            {
                return null;
            }
            else if(mon == 1)
            {
                return new int[] { year - 1, 12 };
            }
            else
            {
                return new int[] { year, mon - 1 };
            }
        }

        //当前 游戏时间
        public double now {
            get
            {
                return dTick;
            }
        }
        public double nextDayTime(int mHour)
        {
            // Passes mon + 1 with the current year, so the result is hour mHour at the start of
            // the next month; in month 12 that is 12 * _monUnit into the current year.
            return monTime(mon + 1, mHour);
        }

        public double yearTime(int mYear,int mMon,int mHour) 
        {
            // Milliseconds from the game epoch to hour mHour on the first day of the given month,
            // on the same scale as dTick. There is no day term, e.g. yearTime(2, 1, 6) is
            // (_yearUnit + 6 * _hourUnit) * 1000.
            return ((mYear - 1) * Constant._yearUnit + ((mMon - 1) * Constant._monUnit) + (mHour * Constant._hourUnit)) * 1000;
        }


        public double monTime(int mMon, int mHour)
        {
            // Same as yearTime, with the current year.
            return ((year - 1) * Constant._yearUnit + ((mMon-1) * Constant._monUnit) + (mHour * Constant._hourUnit)) * 1000;
        }

        public double dayTime(int mHour)
        {
            // Same as yearTime, with the current year and month, so it points at the month's first
            // day, not at the current day.
            return ((year - 1) * Constant._yearUnit + ((mon - 1) * Constant._monUnit) + (mHour * Constant._hourUnit)) * 1000;
        }


        public int totalHour()
        {
            // Counts 12 months a year and 24 hours per month and ignores the day; e.g. year 1,
            // month 2, hour 5 gives 29.
            return ((year - 1) * 12 + (mon - 1)) * 24 + hour;
        }
    }

    public class TimeMgr : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; GetIntance returns null before this component has awoken.
        /// </summary>
        private static TimeMgr _intance;

        public static TimeMgr GetIntance() { return _intance; }

        public Text txtTime;

        /// <summary>
        /// Starts stopped; Update does nothing until startGame or resumeGame.
        /// </summary>
        public bool isStop = true;

        //设定模式
        public float gameSpeed=1;

        public static float SPEED_TYPE_1 = 1.5f;
        public static float SPEED_TYPE_2 = 3f;
        public static float SPEED_TYPE_3 = 6f;

        public static float NIGHT_SPEED = 6f;
        public static float DAY_SPEED = 1f;

        /// <summary>
        /// Values 1 and 2 pin the game speed to 0.5 through the GameSpeed setter; any other value
        /// uses the requested speed.
        /// </summary>
        public int tiredType = 0;

        private GameTimeData _gameDate;

        private double _detlaTime;

        private DateTime baseTime;

        private void Awake()
        {
            _intance = this;
        }

        public void InitTime()
        {
            isStop = true;
            // Loads the saved time and speed but leaves the clock stopped, so startGame must
            // follow.
            var ltdata = PlayerCtrl.GetIntance().GetGameTime();

            _gameDate = GameTimeData.InitTimeData(ltdata);
            baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
            _detlaTime = 0;

            InitGameSpeed();
        }

        public void startGame()
        {
            if (_gameDate == null)
            {
                return;
            }
            isStop = false;
            EventCenter.Send<bool>(EventType.TICK_CHANGE, true);
        }

        public void stopGame()
        {
            if (_gameDate == null)
            {
                return;
            }
            isStop = true;
            // Dropping the data is what separates stop from pause: afterwards, start, pause and
            // resume all return early until InitTime runs.
            _gameDate = null;
            EventCenter.Send<bool>(EventType.TICK_CHANGE, false);
        }

        public void pauseGame()
        {
            if (_gameDate == null)
            {
                return;
            }
            isStop = true;
            EventCenter.Send<bool>(EventType.TICK_CHANGE, false);
        }

        public void resumeGame()
        {
            if (_gameDate == null)
            {
                return;
            }
            isStop = false;
            EventCenter.Send<bool>(EventType.TICK_CHANGE, true);
        }

        private void Update()
        {
            if (isStop || _gameDate == null)
            {
                return;
            }
            // Converts seconds to scaled milliseconds, e.g. a 0.02 s frame at GameSpeed 3 adds 60
            // ms of game time while realTime gains 20 ms.
            _detlaTime =  Time.deltaTime * 1000 * GameSpeed;

            _gameDate.syncTime(_detlaTime);
            _gameDate.syncRealTime(Time.deltaTime * 1000);

            // These timers advance only while the clock runs, so pausing also holds them.
            PETimer.GetIntance().Update();
            GameRealTimer.GetIntance().Update();
        }

        public double GetTick()
        {
            // This getter and the ones below return 0 when no time data is loaded.
            if (_gameDate == null) {
                return 0;
            }
            return _gameDate.tick;
        }

        public GameTimeData GetGameTime() {
            return _gameDate;
        }

        public double NowMilliseconds() {
            if (_gameDate == null)
            {
                return 0;
            }
            return _gameDate.dTick;
        }

        public double NowStampMilliseconds()
        {
            if (_gameDate == null)
            {
                return 0;
            }
            return _gameDate.timeStamp;
        }

        public double NowRealTime() {
            if (_gameDate == null)
            {
                return 0;
            }
            return _gameDate.realTime;
        }

        public void InitGameSpeed() {
            int type = PlayerCtrl.GetIntance().GetGameSpeed();
            // Speed types other than 1 to 3 keep the current speed.
            if (type == 1)
            {
                GameSpeed = SPEED_TYPE_1;
            }
            else if(type == 2)
            {
                GameSpeed = SPEED_TYPE_2;
            }
            else if(type == 3)
            {
                GameSpeed = SPEED_TYPE_3;
            }
        }

        public int UpdateGameSpeed() {
            int type = PlayerCtrl.GetIntance().GetGameSpeed();
            // Cycles 1 to 2 to 3 to 1, but from 2 it goes back to 1 until task 13050 is complete.
            // The new type is saved and returned; an unknown type is saved back unchanged.
            if (type == 1)
            {
                type = 2;
                GameSpeed = SPEED_TYPE_2;
            }
            else if(type == 2)
            {
                if (TaskCtrl.GetIntance().IsComplete(13050))
                {
                    type = 3;
                    GameSpeed = SPEED_TYPE_3;
                }
                else
                {
                    type = 1;
                    GameSpeed = SPEED_TYPE_1;
                }
            }
            else if(type == 3)
            {
                type = 1;
                GameSpeed = SPEED_TYPE_1;
            }
            PlayerCtrl.GetIntance().SetGameSpeed(type);
            return type;
        }

        private float GameSpeed {
            get
            {
                return gameSpeed;
            }
            set
            {
                // Tiredness overrides any requested value, so speed changes made while tired are
                // lost rather than deferred.
                if (tiredType == 1)
                {
                    gameSpeed = 0.5f;
                }
                else if(tiredType == 2)
                {
                    gameSpeed = 0.5f;
                }
                else
                {
                    gameSpeed = value;
                }
            }
        }

        public void UpdateTired(int type) {
            tiredType = type;
            // When tiredness ends, the speed becomes 1 rather than the saved speed type;
            // InitGameSpeed or UpdateGameSpeed set a preset again.
            GameSpeed = 1;
        }

        public float moveSpeed {
            get {
                // Combines the speed mode with the global timeSpeed, e.g. 3 * 2 = 6.
                return GameSpeed * GameTimeData.timeSpeed;
            }
        }

        public static float GetDaySpeed()
        {
            return DAY_SPEED;
        }

        public static float GetNightSpeed()
        {
            // Scaled by Constant.TimeUnity / 5, unlike GetDaySpeed, which returns DAY_SPEED as it
            // is.
            return NIGHT_SPEED * Constant.TimeUnity / 5;
        }
    }
}
