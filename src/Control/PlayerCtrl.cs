/*
 * Holds the player's save state (the BaseUserInfo record with coins, gold, name, level and
 * popularity) and the GameSetting options, and broadcasts each change through EventCenter. The
 * state arrives either from the user record held by Server in InitFuncRecordData or from the
 * server replies handled by onGetBaseInfo and onGetGameSet. Each of these paths sends GET_SETTING
 * and/or GET_BASEINFO and reports to RecordDataCtrl.OnMsgBack so the loader can count finished
 * loads. Raising the level takes two steps: UpdateGameLv charges the cost and stores an end time,
 * and CheckGameLvUp later completes it. Popularity is recomputed through UpdateBasePopular and
 * culPopular, which call each other when the base is zero.
 */
namespace Control

{

    using GameBase;

    using GameBase.Type;

    using GameMap;

    using GameMgr;

    using GameNetCenter;

    using GameNetCenter.LocalDataType;

    using LitJson;

    using System;

    using System.Collections.Generic;

    using System.Runtime.CompilerServices;



    /// <summary>
    /// Singleton controller reached through ControlBase&lt;PlayerCtrl&gt;.GetIntance(). Most
    /// members read baseUseInfo or gameSet directly, so they need a loaded record.
    /// </summary>
    public class PlayerCtrl : ControlBase<PlayerCtrl>

    {

        private string _playerName;

        /// <summary>
        /// Base record of the current save. It is null before loading and after
        /// ClearFuncRecordData, and the getters and money methods dereference it without a check.
        /// </summary>
        private BaseUserInfo baseUseInfo;

        /// <summary>
        /// Option values. A null value from either load path is replaced with
        /// RecordDataCtrl._newGameSetting defaults.
        /// </summary>
        private GameSetting gameSet;

        /// <summary>
        /// The last clear record built by AddNewRecord, returned by GetNewRecord.
        /// </summary>
        private ClearRecord newRecord;



        /// <summary>
        /// Each handler replaces the whole in-memory object with the parsed server JSON.
        /// </summary>
        public override void InitControl()

        {

            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_BASEINFO, new EventCallBack<string>(this.onGetBaseInfo));

            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_SETTING, new EventCallBack<string>(this.onGetGameSet));

        }



        public override void SaveFuncRecordData()

        {

            // Stamps the current game time into the record before it is written, and GetGameTime
            // returns this stamp.
            this.baseUseInfo.recordTime = TimeMgr.GetIntance().GetGameTime().outFormat();

        }



        public override void InitFuncRecordData()

        {

            // Loads from the user record held by Server instead of waiting for the
            // SERVER_GET_BASEINFO and SERVER_GET_SETTING replies.
            this.baseUseInfo = Server.GetIntance().GetUserRecordData().baseInfo;

            this.gameSet = Server.GetIntance().GetUserRecordData().gameSet;

            if (this.gameSet == null)

            {

                this.gameSet = RecordDataCtrl._newGameSetting();

            }

            // Sends both load events and reports two completions. This matches the count of 2 that
            // RecordDataCtrl.InitControl passes to InitMsgCount for this controller, the same
            // number the two server handlers would report.
            EventCenter.Send(EventType.GET_SETTING);

            EventCenter.Send(EventType.GET_BASEINFO);

            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();

            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();

        }



        public override void ClearFuncRecordData()

        {

            // After this, every accessor that reads baseUseInfo fails until a reload. GetGameSpeed
            // is the only method here that checks gameSet for null.
            this.baseUseInfo = null;

            this.gameSet = null;

        }



        public int GetMoney() =>

            this.baseUseInfo.cion;



        public void UpdateMaxCion()

        {

            // Keeps maxCion as the peak balance. With cion 500 and maxCion 300, maxCion becomes
            // 500; with cion 200 it stays 300. The money methods here do not call this, so the
            // peak only moves when a caller invokes it.
            this.baseUseInfo.maxCion = (this.baseUseInfo.cion <= this.baseUseInfo.maxCion) ? this.baseUseInfo.maxCion : this.baseUseInfo.cion;

        }



        public void UseMoney(int money, bool tip = true)

        {

            // A zero amount sends no event and no tip. A non-zero amount is subtracted with no
            // balance check, so cion can drop below zero.
            if (money != 0)

            {

                this.baseUseInfo.cion -= money;

                EventCenter.Send<int>(EventType.MONEY_UPDATE, this.baseUseInfo.cion);

                if (tip)

                {

                    int[] tipIcon = new int[] { 0x65 };

                    // Tip type 2 shows the amount in red with a leading minus; the icon id comes
                    // from the one-element array.
                    EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "花费:" + Common.ColorText("red2", "-" + money), tipIcon[0]);

                }

            }

        }



        /// <summary>
        /// Same deduction as UseMoney, but the tip is always shown, with travel-specific text.
        /// </summary>
        public void UseTravelMoney(int money)

        {

            if (money == 0)

            {

                return;

            }

            this.baseUseInfo.cion -= money;

            EventCenter.Send<int>(EventType.MONEY_UPDATE, this.baseUseInfo.cion);

            int[] tipIcon = new int[] { 0x65 };

            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "游历花费:" + Common.ColorText("red2", "-" + money), tipIcon[0]);

        }



        public void UseAllMoney()

        {

            // The balance is read before it is reset, so the tip shows the amount removed: a
            // balance of 800 gives "-800".
            int cion = this.baseUseInfo.cion;

            this.baseUseInfo.cion = 0;

            EventCenter.Send<int>(EventType.MONEY_UPDATE, this.baseUseInfo.cion);

            int[] tipIcon = new int[] { 0x65 };

            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "相助汉室:" + Common.ColorText("red2", "-" + cion), tipIcon[0]);

        }



        public void AddMoney(int money, bool tip = true)

        {

            if (money != 0)

            {

                this.baseUseInfo.cion += money;

                // Unlike the spending methods, income passes the new balance to TaskCtrl's
                // coin-max task before MONEY_UPDATE is sent.
                ControlBase<TaskCtrl>.GetIntance().CionMaxTaskUpdate(this.baseUseInfo.cion);

                EventCenter.Send<int>(EventType.MONEY_UPDATE, this.baseUseInfo.cion);

                if (tip)

                {

                    int[] tipIcon = new int[] { 0x65 };

                    EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "收入增加:" + Common.ColorText("green", "X" + money), tipIcon[0]);

                }

            }

        }



        /// <summary>
        /// Same as AddMoney with the tip always shown, using the text for money left over from
        /// travel.
        /// </summary>
        public void AddTravelLeftMoney(int money)

        {

            if (money == 0)

            {

                return;

            }

            this.baseUseInfo.cion += money;

            ControlBase<TaskCtrl>.GetIntance().CionMaxTaskUpdate(this.baseUseInfo.cion);

            EventCenter.Send<int>(EventType.MONEY_UPDATE, this.baseUseInfo.cion);

            int[] tipIcon = new int[] { 0x65 };

            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "获得游历剩余资金:" + Common.ColorText("green", "X" + money), tipIcon[0]);

        }



        public void AddGold(int gold)

        {

            // There is no zero check, so AddGold(0) still sends GOLD_UPDATE. UseGold likewise
            // subtracts without checking the balance.
            this.baseUseInfo.gold += gold;

            EventCenter.Send<int>(EventType.GOLD_UPDATE, this.baseUseInfo.gold);

        }



        public void UseGold(int gold)

        {

            this.baseUseInfo.gold -= gold;

            EventCenter.Send<int>(EventType.GOLD_UPDATE, this.baseUseInfo.gold);

        }



        public int GetGold() =>

            this.baseUseInfo.gold;



        public BaseUserInfo GetBaseInfo() =>

            this.baseUseInfo;



        public string GetPlayerName() =>

            this.baseUseInfo.playerName;



        public void Rename(string name)

        {

            this.baseUseInfo.playerName = name;

            // The SDK is told about the role under the new name each time this is called.
            SdkManager.GetIntance().SdkCreateRole(name);

        }



        public string RandomName()

        {

            Dictionary<int, Dictionary<string, JsonData>> config = GameDataConfig.getConfig("data_random_name");

            // With int arguments, Random.Range excludes its upper bound, so Count + 1 makes Count
            // itself reachable: 50 rows give a key from 1 to 50. This relies on the row keys being
            // exactly 1 to Count.
            int key = UnityEngine.Random.Range(1, config.Count + 1);

            return (string) config[key]["name"];

        }



        public int GetGameLv() =>

            this.baseUseInfo.gameLv;



        public int GetLvUpSta() =>

            this.baseUseInfo.lvSta;



        public void UpdateGameLv(int lv, double time)

        {

            // The lv argument is used only for the max-level check. The cost is read from the row
            // for the current gameLv.
            if (this.IsMaxLv(lv))

            {

                EventCenter.Send<string>(EventType.UI_TIP, "已经满级");

            }

            else

            {

                int cion = (int) GameDataConfig.getConfigData("data_map_lv", this.baseUseInfo.gameLv)["map_cost"];

                this.UseMoney(cion, true);

                ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(DailyOtherType.UP_LV, cion);

                // The level does not rise here. lvSta 1 marks the upgrade as pending until
                // CheckGameLvUp sees time reach lvUpEndTime.
                this.baseUseInfo.lvSta = 1;

                this.baseUseInfo.lvUpEndTime = time;

                EventCenter.Send(EventType.GAME_LVUP);

            }

        }



        public void TestLvUp()

        {

            // Completes a level-up at once, with no cost, no pending check and no time check.
            this.GameLvUpEnd();

        }



        public bool CheckGameLvUp(double time)

        {

            // Called with the current time. If lvUpEndTime is 3600, time 3599 returns false and
            // 3600 completes the upgrade and returns true. With nothing pending it always returns
            // false.
            if ((this.baseUseInfo.lvSta == 1) && (time >= this.baseUseInfo.lvUpEndTime))

            {

                this.GameLvUpEnd();

                return true;

            }

            return false;

        }



        private void GameLvUpEnd()

        {

            // Raises the level and clears the pending state before the base popularity for the new
            // level is recomputed. The listeners, TableCtrl and HeroMarketCtrl are notified after
            // that, and the SDK is told last.
            this.baseUseInfo.gameLv++;

            this.baseUseInfo.lvSta = 0;

            this.baseUseInfo.lvUpEndTime = 0.0;

            this.UpdateBasePopular(this.baseUseInfo.gameLv);

            EventCenter.Send(EventType.GAME_LVUP_END);

            ControlBase<TableCtrl>.GetIntance().UpdateMapLv(this.baseUseInfo.gameLv);

            ControlBase<HeroMarketCtrl>.GetIntance().resetTimes();

            SdkManager.GetIntance().GameLvUp(this.baseUseInfo.playerName, this.baseUseInfo.gameLv.ToString());

        }



        public void GameLvUpdateCheck()

        {

            // Both TaskCtrl overloads are called: one with no arguments, then one with the current
            // level.
            ControlBase<TaskCtrl>.GetIntance().GameLvUpdate();

            ControlBase<TaskCtrl>.GetIntance().GameLvUpdate(this.baseUseInfo.gameLv);

        }



        public bool IsMaxLv(int nextLv)

        {

            Dictionary<string, JsonData> configData = GameDataConfig.getConfigData("data_map_lv", this.baseUseInfo.gameLv);

            Dictionary<string, JsonData> dictionary2 = GameDataConfig.getConfigData("data_map_lv", nextLv);

            // The game is at the max level when the current level's map_cost is 0 or when nextLv
            // has no config row. For example, a current row with cost 0 counts as max whatever
            // nextLv is.
            return (((int) configData["map_cost"]) == 0) || (dictionary2 == null);

        }



        public LocalTimeData GetGameTime() =>

            this.baseUseInfo.recordTime;



        private void onGetBaseInfo(string data)

        {

            // Replaces the whole base record with the parsed reply, then reports one load
            // completion.
            this.baseUseInfo = JsonMapper.ToObject<BaseUserInfo>(data);

            EventCenter.Send(EventType.GET_BASEINFO);

            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();

        }



        private void onGetGameSet(string data)

        {

            this.gameSet = JsonMapper.ToObject<GameSetting>(data);

            // If the JSON parses to null, defaults are used, so gameSet is never null after this
            // handler.
            if (this.gameSet == null)

            {

                this.gameSet = RecordDataCtrl._newGameSetting();

            }

            EventCenter.Send(EventType.GET_SETTING);

            ControlBase<RecordDataCtrl>.GetIntance().OnMsgBack();

        }



        public GameSetting GetSetting() =>

            this.gameSet;



        public int GetGameSpeed()

        {

            if (this.gameSet == null)

            {

                // Falls back to 1, the same speedType that _newGameSetting sets as default.
                return 1;

            }

            return this.gameSet.speedType;

        }



        public void SetGameSpeed(int type)

        {

            this.gameSet.speedType = type;

        }



        public void MuteBg(bool b)

        {

            // The setting stores whether sound is on, so MuteBg(true) stores false. MuteSound
            // works the same way.
            this.gameSet.bgSound = !b;

        }



        public void MuteSound(bool b)

        {

            this.gameSet.effSound = !b;

        }



        public void SoundValue(float v)

        {

            this.gameSet.soundValue = v;

        }



        public void InitPopular()

        {

            // Popularity is seeded only while popular is 0, as in a fresh record. The base comes
            // from the level, table popularity comes from TableCtrl, and then sum() combines them.
            if (this.baseUseInfo.populrInfo.popular == 0)

            {

                this.UpdateBasePopular(this.baseUseInfo.gameLv);

                this.baseUseInfo.populrInfo.tablePopular = (int) ControlBase<TableCtrl>.GetIntance().GetTotalPopular();

                this.baseUseInfo.populrInfo.sum();

            }

        }



        /// <summary>
        /// likeBuff is applied as a percentage and the result is rounded up. popular 201 with
        /// likeBuff 50 gives ceil(301.5) = 302, and with likeBuff -25 gives ceil(150.75) = 151.
        /// </summary>
        public int GetPopular() =>

            UnityEngine.Mathf.CeilToInt((float) (this.baseUseInfo.populrInfo.popular * (1f + (((float) this.baseUseInfo.populrInfo.likeBuff) / 100f))));



        public int GetBasePopular() =>

            this.baseUseInfo.populrInfo.popular;



        private void culPopular()

        {

            // With a zero base, UpdateBasePopular loads the base from config and calls this again.
            // That second pass sums the parts, sends POPULAR_UPDATE and informs TaskCtrl.
            if (this.baseUseInfo.populrInfo.basePopular == 0)

            {

                this.UpdateBasePopular(this.baseUseInfo.gameLv);

            }

            else

            {

                this.baseUseInfo.populrInfo.sum();

                EventCenter.Send(EventType.POPULAR_UPDATE);

                ControlBase<TaskCtrl>.GetIntance().PopularUpdate();

            }

        }



        public void UpdatePopularBuff(float like)

        {

            // Only the buff is stored. popular is not re-summed, because GetPopular applies
            // likeBuff each time it is read.
            this.baseUseInfo.populrInfo.likeBuff = this.GetLikeBuff(like);

            EventCenter.Send(EventType.POPULAR_UPDATE);

        }



        /// <summary>
        /// Linear in the distance from like_score_base, rounded up. With rate 2 and base 60: like
        /// 63.2 gives ceil(3.2) = 4, so 8; like 57.5 gives ceil(2.5) = 3, so -6; like exactly 60
        /// gives 0.
        /// </summary>
        public int GetLikeBuff(float like)

        {

            int buff = 0;

            int globalValue = Common.GetGlobalValue("like_score_rate");

            int baseScore = Common.GetGlobalValue("like_score_base");

            if (like >= baseScore)

            {

                int over = UnityEngine.Mathf.CeilToInt(like - baseScore);

                buff = globalValue * over;

                return buff;

            }

            int under = UnityEngine.Mathf.CeilToInt(baseScore - like);

            buff = -globalValue * under;

            return buff;

        }



        public void UpdateBasePopular(int lv)

        {

            // Reads base_popularity from the level's data_map_lv row, then recomputes through
            // culPopular.
            Dictionary<string, JsonData> configData = GetConfigData("data_map_lv", lv);

            this.baseUseInfo.populrInfo.basePopular = (int) configData["base_popularity"];

            this.culPopular();

        }



        public void UpdateMenuPopular()

        {

        }



        public void UpdateCustomerPupular()

        {

        }



        public void UpdateClerkPopular()

        {

        }



        public void UpdateTablePopular()

        {

            // Replaces the table share with TableCtrl's current total, then recomputes through
            // culPopular.
            this.baseUseInfo.populrInfo.tablePopular = Convert.ToInt32(ControlBase<TableCtrl>.GetIntance().GetTotalPopular());

            this.culPopular();

        }



        /// <summary>
        /// Builds a snapshot of the run from this and other controllers, sends it to the server,
        /// keeps it for GetNewRecord and opens the UINewHistory popup.
        /// </summary>
        public void AddNewRecord(int selectResult)

        {

            ClearRecord data = new ClearRecord();

            data.selectResult = selectResult;

            data.money = this.baseUseInfo.cion;

            data.maxMoney = this.baseUseInfo.maxCion;

            data.score = ControlBase<PlayerCtrl>.GetIntance().GetMoney();

            data.popular = this.baseUseInfo.populrInfo.popular;

            data.customerCount = ControlBase<DailyDataCtrl>.GetIntance().TotalCustomer();

            data.menuCount = ControlBase<MenuCtrl>.GetIntance().MenuCount;

            data.wealthRank = ControlBase<ContestCtrl>.GetIntance().GetWealthRank();

            data.clerkStarCount = ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(4);

            data.clerkTotalCount = ControlBase<ClerkCtrl>.GetIntance().GetClerkStarCount(1);

            data.menuStarCount = ControlBase<MenuCtrl>.GetIntance().GetMenuLvCount(3);

            data.teamBuffCount = MapOptManager.GetIntance().GetTeamBuffList().Count;

            // bestClerkId and bestTeam are filled through ref parameters.
            ControlBase<ClerkCtrl>.GetIntance().GetBestClerkInfo(ref data.bestClerkId, ref data.bestTeam);

            data.warCount = ControlBase<ContestCtrl>.GetIntance().GetWarOpenCount(2);

            data.time = Common.GetNowSeconds();

            data.recordCreateTime = this.baseUseInfo.createTime;

            data.rank = 0;

            data.name = this.baseUseInfo.playerName;

            data.completeCount = this.baseUseInfo.completeCount;

            NetMgr.GetIntance().sendMsg(MSG_PROTO.CLIENT_SAVE_CLEAR_RECORD_LIST, JsonMapper.ToJson(data));

            this.newRecord = data;

            GameUI.UIMgr.PopupUI("UINewHistory", null);

            // With selectResult 0, all coins are spent only after the snapshot is built, so the
            // record holds the balance before they are spent.
            if (selectResult == 0)

            {

                ControlBase<PlayerCtrl>.GetIntance().UseAllMoney();

            }

        }



        public ClearRecord GetNewRecord() =>

            this.newRecord;



        /// <summary>
        /// The main menu cap for the current level, read from data_map_lv.
        /// </summary>
        public int GetMainNum() =>

            ((int) GetConfigData("data_map_lv", this.baseUseInfo.gameLv)["main_menu_max"]);

    }

}
