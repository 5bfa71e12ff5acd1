/*
 * Keeps save slots and the current game's state in memory, answering requests from NetMgr as if it
 * were a remote server. recvMsg dispatches each MSG_PROTO id to a handler, and most handlers
 * answer through NetMgr.recv. Those answers go out either one frame later via the sendMsg
 * coroutine or at once via QuikSendMsg. The slot list (userObj), the chosen slot's full save
 * (userRecord) and clear-run results (clearRecord) are cached here and written to disk through
 * sql. A slot must be selected with CLIENT_RECORD_SELECT before any of the per-field Get/Save
 * messages or CLIENT_SAVE. Per-field Save messages only change memory; they reach disk when
 * CLIENT_SAVE or an auto save writes the whole userRecord.
 */
using GameBase;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Networking;
using GameNetCenter.LocalDataType;

namespace GameNetCenter
{
    public class Server : MonoBehaviour
    {
        public static string RecordFildName = "jx_sanguo"; //存档文件名
        /// <summary>
        /// Set in Awake, so GetIntance returns null until this component has awoken.
        /// </summary>
        public static Server _intance = null;
        public static bool reLoadMode = false; //重载模式下 不读档～
        /// <summary>
        /// Counts default save files that loaded successfully after LoadDefaultRecord; with three
        /// files a caller can wait for it to reach 3.
        /// </summary>
        public int loadDefaultFileCount = 0;

        /// <summary>
        /// Created in Start; every handler below reads or writes disk through it, so messages must
        /// not arrive before Start.
        /// </summary>
        LocalUserData sql = null;

        RecordData userObj = null;  // 用户存档列表的记录 
        /// <summary>
        /// Null until _selectRecord loads or creates one; all Get/Save field handlers dereference
        /// it.
        /// </summary>
        UserRecordObject userRecord = null; // 1个存档记录
        /// <summary>
        /// Lazily loaded; null means not yet read or just deleted by delClearRecord.
        /// </summary>
        ClearRecordData clearRecord = null;

        public static Server GetIntance()
        {
            return _intance;
        }

        void Awake()
        {
            // Later instances overwrite the static reference, so the last awoken Server receives
            // all messages.
            _intance = this;        
        }

        void Start()
        {
            // initLocal runs before any handler can use sql.
            sql = new LocalUserData();
            sql.initLocal();
        }

        void Update()
        {

        }

        public void recvMsg(MSG_PROTO msgId, string data)
        {
            // Ids with no case here are ignored and get no reply.
            switch (msgId)
            {
                case MSG_PROTO.CLIENT_SAVE: // 存档
                    toSaveRecord(data);
                    break;
                case MSG_PROTO.CLIENT_LOCAL_DATA:   // 读取某个存档
                    toGetRecordData(data);
                    break;
                case MSG_PROTO.CLIENT_LOCAL_DATA_UPDATE:    // 存储某个存档
                    toSaveRecordData(data);
                    break;
                case MSG_PROTO.CLIENT_RECORD_LIST:  // 读取存档列表
                    toGetRecordList();
                    break;
                case MSG_PROTO.CLIENT_RECORD_SELECT:    // 选中存档
                    toSelectRecordData(data);
                    break;
                case MSG_PROTO.CLIENT_GET_BASEINFO:
                    toGetBaseData();
                    break;
                case MSG_PROTO.CLIENT_SAVE_BASEINFO:
                    toSaveBaseData(data);
                    break;
                case MSG_PROTO.CLIENT_GET_BAGLIST:
                    toGetBagList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_BAGLIST:
                    toSaveBagList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_COLLECT:
                    toGetCollectList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_COLLECT:
                    toSaveCollectList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_TABLE:
                    toGetTableList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_TABLE:
                    toSaveTableList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_TABLE_BAGLIST:
                    toGetTableBagList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_TABLE_BAGLIST:
                    toSaveTableBagList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_CUSTOMER:
                    toGetCustomerList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_CUSTOMER:
                    toSaveCustomerList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_CLERK:
                    toGetClerkList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_CLERK:
                    toSaveClerkList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_DAILYDATA:
                    toGetDailyData();
                    break;
                case MSG_PROTO.CLIENT_SAVE_DAILYDATA:
                    toSaveDailyData(data);
                    break;
                case MSG_PROTO.CLIENT_GET_MENU:
                    toGetMenuList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_MENU:
                    toSaveMenuList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_MARKET:
                    toGetMarketList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_MARKET:
                    toSaveMarketList(data);
                    break;
                case MSG_PROTO.CLIENT_GET_HERO_MARKET:
                    toGetHeroMarketList();
                    break;
                case MSG_PROTO.CLIENT_SAVE_HERO_MARKET:
                    toSaveHeroMarketList(data);
                    break;
                case MSG_PROTO.CLIENT_SAVE_TRAVEL:
                    toSaveTravel(data);
                    break;
                case MSG_PROTO.CLIENT_GET_TRAVEL:
                    toGetTravel();
                    break;
                case MSG_PROTO.CLIENT_SAVE_TASK:
                    toSaveTask(data);
                    break;
                case MSG_PROTO.CLIENT_GET_TASK:
                    toGetTask();
                    break;
                case MSG_PROTO.CLIENT_SAVE_FUNC:
                    toSaveFunc(data);
                    break;
                case MSG_PROTO.CLIENT_GET_FUNC:
                    toGetFunc();
                    break;
                case MSG_PROTO.CLIENT_GET_WISH:
                    toGetWish();
                    break;
                case MSG_PROTO.CLIENT_SAVE_WISH:
                    toSaveWish(data);
                    break;
                case MSG_PROTO.CLIENT_GET_CONTEST:
                    toGetContest();
                    break;
                case MSG_PROTO.CLIENT_SAVE_CONTEST:
                    toSaveContest(data);
                    break;
                case MSG_PROTO.CLIENT_GET_LETTER:
                    toGetLetter();
                    break;
                case MSG_PROTO.CLIENT_SAVE_LETTER:
                    toSaveLetter(data);
                    break;
                case MSG_PROTO.CLIENT_GET_STRESS:
                    toGetStress();
                    break;
                case MSG_PROTO.CLIENT_SAVE_STRESS:
                    toSaveStress(data);
                    break;
                case MSG_PROTO.CLIENT_GET_GAMEBUFF:
                    toGetGameBuff();
                    break;
                case MSG_PROTO.CLIENT_SAVE_GAMEBUFF:
                    toSaveGameBuff(data);
                    break;
                case MSG_PROTO.CLIENT_GET_SETTING:
                    toGetSet();
                    break;
                case MSG_PROTO.CLIENT_SAVE_SETTING:
                    toSaveSet(data);
                    break;

                case MSG_PROTO.CLIENT_GET_CLEAR_RECORD_LIST:
                    ToGetClearRecord(data);
                    break;
                case MSG_PROTO.CLIENT_SAVE_CLEAR_RECORD_LIST:
                    SaveClearRecord(data);
                    break;
                case MSG_PROTO.CLIENT_DEL_CLEAR_RECORD_LIST:
                    delClearRecord();
                    break;
            }
        }

        /// <summary>
        /// Reply one frame later: yield return null resumes the coroutine on the next frame, so the
        /// caller's current code finishes before the listener runs. A null object becomes an empty
        /// string; anything else is serialized with LitJson.
        /// </summary>
        IEnumerator sendMsg(MSG_PROTO msgId, object obj)
        {
            yield return null;

            if (obj == null)
            {
                NetMgr.GetIntance().recv(msgId, "");
            }
            else
            {                
                NetMgr.GetIntance().recv(msgId, JsonMapper.ToJson(obj));
            }
        }

        /// <summary>
        /// Same as sendMsg but replies within the current call, before recvMsg returns.
        /// </summary>
        void QuikSendMsg(MSG_PROTO msgId, object obj)
        {
            if (obj == null)
            {
                NetMgr.GetIntance().recv(msgId, "");
            }
            else
            {
                NetMgr.GetIntance().recv(msgId, JsonMapper.ToJson(obj));
            }
        }

        private void ToGetClearRecord(string data)
        {
            // Lazy load: use the cache, else read from disk, else start empty, so a reply is
            // always a non-null object.
            if (clearRecord == null)
            {
                clearRecord = sql.ReadClearRecorList();
            }

            if (clearRecord == null)
            {
                clearRecord = new ClearRecordData();
            }
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_CLEAR_RECORD_LIST, clearRecord));
        }

        /// <summary>
        /// Adds one finished run, re-sorts and re-ranks the whole list, and writes it to disk; no
        /// reply is sent.
        /// </summary>
        private void SaveClearRecord(string s)
        {
            if (clearRecord == null)
            {
                clearRecord = sql.ReadClearRecorList();
            }

            if (clearRecord == null)
            {
                clearRecord = new ClearRecordData();
            }

            ClearRecord cRecord = JsonMapper.ToObject<ClearRecord>(s);
            clearRecord.list.Add(cRecord);
            // Descending by score; List.Sort is not stable, so equal scores may swap places.
            clearRecord.list.Sort((ClearRecord a, ClearRecord b) =>
            {
                return b.score - a.score;
            });
            // Ranks are rewritten after every insert: with stored scores 80 and 50 and a new 65,
            // the list becomes 80, 65, 50 with ranks 1, 2, 3.
            int rank = 0;
            foreach (ClearRecord item in clearRecord.list)
            {
                item.rank = ++rank;
            }

            // completeCount only ever grows: a run reporting 2 when 3 is stored leaves 3.
            if (cRecord.completeCount > clearRecord.completeCount)
            {
                clearRecord.completeCount = cRecord.completeCount;
            }
            sql.SaveClearRecordList(clearRecord);
        }

        private void delClearRecord()
        {
            sql.DelClearRecordList();
            // Dropping the cache makes the next access read from disk again and fall back to a new
            // empty object.
            clearRecord = null;
        }

        /// <summary>
        /// Used by createUserRecord so a new game starts with the stored completeCount plus one.
        /// </summary>
        private int GetCompleteCount()
        {
            if (clearRecord == null)
            {
                clearRecord = sql.ReadClearRecorList();
            }

            if (clearRecord == null)
            {
                clearRecord = new ClearRecordData();
            }

            return clearRecord.completeCount;
        }

        private void toGetRecordList()
        {
            InitRecordList();

            // Reply carries the whole slot list, including each slot's saveTime, money and display
            // name.
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_RECORD_LIST, userObj));      
        }

        void InitRecordList()
        {
            // Loads the slot list once; on later calls the cached list is reused even if the file
            // changed.
            if (userObj == null)
            {
                RecordData rData = sql.ReadRecordList("");
                if (rData != null)
                {
                    userObj = rData;
                    return;
                }
                // No stored list: build and persist the seven default slots.
                userObj = CreateRecordList(RecordFildName);
            }
        }

        RecordData CreateRecordList(string name)
        {
            RecordData rData = new RecordData();
            // rIndex goes from 0 to 1 here.
            rData.rIndex++;
            rData.name = name;
            // Seven slots with index 1 to 7; position i always holds index i + 1, which the rest
            // of the class relies on.
            for (int i = 0; i < 7; i++)
            {
                Record record = new Record();
                record.index = i + 1;
                record.saveTime = 0;
                // Position 0 is the auto-save slot and always uses file name auto_save, matching
                // toAutoSaveRecord.
                if (i == 0)
                {
                    record.useName = "自动存档";
                    record.recordName = "auto_save";
                }else
                {
                    // For i = 1 with name jx_sanguo: index 2, display name 存档1, file name
                    // jx_sanguo_2.
                    record.useName = "存档" + i;
                    record.recordName = name + "_" + record.index;
                }

                rData.rList.Add(record);
            }
            // Persisted at once so the defaults exist on disk before any reply goes out.
            sql.SaveRecordList(rData);
            return rData;
        }

        void toSelectRecordData(string data)
        {
            MSG_SELECT_RECORD jData = JsonMapper.ToObject<MSG_SELECT_RECORD>(data);
            _selectRecord(jData);
            // The reply echoes the parsed request back, not the loaded save.
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_RECORD_SELECT, jData));
        }

        /// <summary>
        /// jData.index picks the slot and jData.type picks the action: 1 continue, 2 new game, 3
        /// clear the slot. Any other type matches the slot but does nothing.
        /// </summary>
        void _selectRecord(MSG_SELECT_RECORD jData)
        {
            InitRecordList();

            for (int i = 0; i < userObj.rList.Count; i++)
            {
                if (userObj.rList[i].index == jData.index)
                {
                    int t = jData.type;
                    if (t == 1) //继续存档
                    {
                        // The auto-save slot reads its fixed file name rather than the slot's
                        // recordName.
                        if (i == 0)
                        {
                            userRecord = sql.ReadRecord("auto_save");
                            return;
                        }
                        userRecord = sql.ReadRecord(userObj.rList[i].recordName);
                    }
                    else if (t == 2)    //新开始
                    {
                        // New game: reset the slot summary, delete its old file, then build and
                        // store a fresh save in its place.
                        userObj.rList[i].saveTime = 0;
                        userObj.rList[i].money = 0;
                        sql.DelRecord(userObj.rList[i].recordName);
                        userRecord = createUserRecord(userObj.rList[i]);
                        sql.SaveRecordList(userObj);
                    }
                    else if (t == 3)
                    {
                        // Clear slot: reset the summary and restore the default name (position 2
                        // gives 存档2, as for index 3). The file is deleted but userRecord is left
                        // unchanged.
                        userObj.rList[i].saveTime = 0;
                        userObj.rList[i].money = 0;
                        userObj.rList[i].useName = "存档" + i;
                        sql.DelRecord(userObj.rList[i].recordName);
                        sql.SaveRecordList(userObj);
                    }
                    return;
                }
            }
            // No slot has this index: append one named RecordFildName_index, e.g. jx_sanguo_9 for
            // index 9, and start a new game in it whatever the type.
            Record nRecord = new Record();
            string rName = RecordFildName + "_" + jData.index;
            nRecord.index = jData.index;
            nRecord.saveTime = 0;
            nRecord.money = 0;
            nRecord.recordName = rName;
            userObj.rList.Add(nRecord);
            sql.DelRecord(rName);
            userRecord = createUserRecord(nRecord);

            sql.SaveRecordList(userObj);
        }
              
        //创建新的存档
        UserRecordObject createUserRecord(Record rData)
        {
            // The new save's first argument is the slot's display name; the second is the next
            // completion count from GetCompleteCount.
            UserRecordObject nRecord = Control.RecordDataCtrl.NewRecord(rData.useName, GetCompleteCount() + 1);
            nRecord.record = rData;
            // Written at once so the new slot's file exists even before the first manual save.
            sql.SaveRecord(nRecord, rData.recordName);
            return nRecord;
        }

        /// <summary>
        /// index 1 goes to the auto-save path. Any other index writes the current game into that
        /// slot, and the reply is sent whether or not a slot matched.
        /// </summary>
        void toSaveRecord(string data)
        {
            MSG_SAVE_RECORD saveData = JsonMapper.ToObject<MSG_SAVE_RECORD>(data);
            if (saveData.index == 1) //自动存档
            {
                toAutoSaveRecord(saveData.name);
                return;
            }
            for (int i = 0; i < userObj.rList.Count; i++)
            {
                Record nRecord = userObj.rList[i];
                if (nRecord.index == saveData.index)
                {
                    // Saving over the slot the game was loaded from just refreshes that slot's
                    // summary and file.
                    if (userRecord.record.index == nRecord.index)//当前存档
                    {

                        nRecord.saveTime = userRecord.baseInfo.recordTime.tick;
                        nRecord.money = userRecord.baseInfo.cion;
                        nRecord.useName = saveData.name;

                        sql.SaveRecordList(userObj);
                        sql.SaveRecord(userRecord, nRecord.recordName);
                    }
                    else
                    {
                        // Saving into a different slot deletes that slot's old file, then rebinds
                        // userRecord to the new slot. Later saves and new-game checks then treat
                        // it as the current slot.
                        sql.DelRecord(nRecord.recordName);

                        nRecord.saveTime = userRecord.baseInfo.recordTime.tick;
                        nRecord.money = userRecord.baseInfo.cion;
                        nRecord.useName = saveData.name;
                        userRecord.record = nRecord;

                        sql.SaveRecordList(userObj);
                        sql.SaveRecord(userRecord, nRecord.recordName);
                    }
                    break;
                }
            }
            Debug.Log("save end..");
            // Empty payload sent synchronously, so listeners know the write finished before this
            // call returns.
            QuikSendMsg(MSG_PROTO.SERVER_SAVE, null);
        }

        void toAutoSaveRecord(string name)
        {
            // Always writes into position 0 and does not touch userRecord.record, so the game
            // stays bound to its own slot.
            Record nRecord = userObj.rList[0];
            nRecord.saveTime = userRecord.baseInfo.recordTime.tick;
            nRecord.money = userRecord.baseInfo.cion;
            nRecord.useName = name;

            sql.SaveRecordList(userObj);
            sql.SaveRecord(userRecord, "auto_save");

            Debug.Log("auto save end..");
            QuikSendMsg(MSG_PROTO.SERVER_SAVE, null);
        }

        /// <summary>
        /// Deletes the stored slot list and drops the cache; the next InitRecordList rebuilds the
        /// seven defaults.
        /// </summary>
        public void ClearRecord()
        {
            sql.DelRecordList();
            userObj = null;
        }

        public void LoadDefaultRecord()
        {
            // Reset before the three loads so the counter only reflects this batch.
            loadDefaultFileCount = 0;
            InitRecordList();
            // The three downloads run at the same time, so the order they finish in, and the order
            // slots are updated, is not fixed.
            StartCoroutine(LoadDefaultRecord("jx_sanguo_2.txt"));
            StartCoroutine(LoadDefaultRecord("jx_sanguo_3.txt"));
            StartCoroutine(LoadDefaultRecord("jx_sanguo_4.txt"));
        }

        IEnumerator LoadDefaultRecord(string fileName)
        {
            string fileNamePath = Path.Combine(GameConfig.defaultRecordPath, fileName);

            using (UnityWebRequest www = UnityWebRequest.Get(fileNamePath))
            {
                // Requests that take longer than 4 seconds count as failed.
                www.timeout = 4;
                yield return www.SendWebRequest();

                // On any network or HTTP error nothing is written, the counter is not bumped and
                // the flag is not set.
                if (!www.isNetworkError && !www.isHttpError)
                {
                    byte[] data = www.downloadHandler.data;
                    BinaryFormatter formatter = new BinaryFormatter();
                    MemoryStream stream = new MemoryStream(data);

                    // The file must hold a BinaryFormatter-serialized UserRecordObject; its own
                    // record.index decides which slot it fills.
                    var defaultRecord = (UserRecordObject)formatter.Deserialize(stream);

                    EndLoadDefaultRecord(defaultRecord);
                    loadDefaultFileCount++;
                    // Set after every successful file, not only after all three.
                    LocalPlayerData.SetBool("defaultRecord", true);
                }
            }
        }

        /// <summary>
        /// Copies the loaded save's time, money and player name into each slot with the same index,
        /// and writes the whole save under that slot's file name. A save whose index matches no
        /// slot is dropped.
        /// </summary>
        void EndLoadDefaultRecord(UserRecordObject defaultRecord)
        {
            for (int i = 0; i < userObj.rList.Count; i++)
            {
                Record nRecord = userObj.rList[i];
                if (defaultRecord.record.index == nRecord.index)
                {
                    nRecord.saveTime = defaultRecord.baseInfo.recordTime.tick;
                    nRecord.money = defaultRecord.baseInfo.cion;
                    nRecord.useName = defaultRecord.baseInfo.playerName;

                    sql.SaveRecordList(userObj);
                    sql.SaveRecord(defaultRecord, nRecord.recordName);
                }
            }
        }

        /// <summary>
        /// Generic key/value storage inside the current save; a second write to the same key
        /// replaces the first.
        /// </summary>
        void toSaveRecordData(string data)
        {
            JsonData jsonData = JsonMapper.ToObject<JsonData>(data);
            string key = (string)jsonData["key"];
            userRecord.dataDic[key] = (string)jsonData["data"];
        }

        void toGetRecordData(string data)
        {
            JsonData jsonData = JsonMapper.ToObject<JsonData>(data);
            string key = (string)jsonData["key"];

            // A stored value is sent at once as the raw string. A missing key is answered one
            // frame later with an empty string.
            if (userRecord.dataDic.ContainsKey(key))
            {
                NetMgr.GetIntance().recv(MSG_PROTO.SERVER_LOCAL_DATA, userRecord.dataDic[key]);
            }
            else
            {
                StartCoroutine(sendMsg(MSG_PROTO.SERVER_LOCAL_DATA, null));
            }
        }

        /// <summary>
        /// Returns the live object, so callers' changes go into what the next save writes.
        /// </summary>
        public UserRecordObject GetUserRecordData()
        {
            return userRecord;
        }

        /// <summary>
        /// This and the Get handlers below send one field of userRecord as JSON one frame later; a
        /// null field goes out as an empty string.
        /// </summary>
        void toGetBaseData()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_BASEINFO, userRecord.baseInfo));
        }

        /// <summary>
        /// This and the Save handlers below replace one field of userRecord wholesale with the
        /// parsed object. Nothing is written to disk until a CLIENT_SAVE.
        /// </summary>
        void toSaveBaseData(string data)
        {
            BaseUserInfo saveData = JsonMapper.ToObject<BaseUserInfo>(data);
            userRecord.baseInfo = saveData;
        }

        void toGetBagList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_BAGLIST, userRecord.bagList));
        }

        void toSaveBagList(string data)
        {
            BagList saveData = JsonMapper.ToObject<BagList>(data);
            userRecord.bagList = saveData;
        }

        void toGetCollectList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_COLLECT, userRecord.collectList));
        }


        void toSaveCollectList(string data)
        {
            CollectList saveData = JsonMapper.ToObject<CollectList>(data);
            userRecord.collectList = saveData;
        }


        void toGetTableList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_TABLE, userRecord.tableList));
        }


        void toSaveTableList(string data)
        {
            TableList saveData = JsonMapper.ToObject<TableList>(data);
            userRecord.tableList = saveData;
        }

        void toGetTableBagList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_TABLE_BAGLIST, userRecord.tableBagList));
        }

        void toSaveTableBagList(string data)
        {
            TableBagList saveData = JsonMapper.ToObject<TableBagList>(data);
            userRecord.tableBagList = saveData;
        }

        void toGetCustomerList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_CUSTOMER, userRecord.customerList));
        }

        void toSaveCustomerList(string data)
        {
            CustomerList saveData = JsonMapper.ToObject<CustomerList>(data);
            userRecord.customerList = saveData;
        }

        void toGetClerkList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_CLERK, userRecord.clerkList));
        }

        void toSaveClerkList(string data)
        {
            ClerkList saveData = JsonMapper.ToObject<ClerkList>(data);
            // Before storing, every clerk's attrList is emptied and salary set to 0, so later
            // reads of this list return them that way.
            saveData.list.ForEach(item =>
            {
                if (item.attrList != null)
                {
                    item.attrList.Clear();
                }
                item.salary = 0;
            });
            userRecord.clerkList = saveData;
        }

        void toGetMenuList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_MENU, userRecord.menuList));
        }

        void toSaveMenuList(string data)
        {
            MenuList saveData = JsonMapper.ToObject<MenuList>(data);
            // As with clerks: each menu item's attrList is emptied and price set to 0 before the
            // list is kept.
            saveData.list.ForEach(item =>
            {
                if (item.attrList != null)
                {
                    item.attrList.Clear();
                }
                item.price = 0;
            });
            userRecord.menuList = saveData;
        }

        void toGetDailyData()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_DAILYDATA, userRecord.dailyList));
        }

        void toSaveDailyData(string data)
        {
            DailyIncomeList saveData = JsonMapper.ToObject<DailyIncomeList>(data);
            userRecord.dailyList = saveData;
        }

        /// <summary>
        /// The market list sent here is whatever the last CLIENT_SAVE_MARKET stored, or what was
        /// loaded with the slot.
        /// </summary>
        void toGetMarketList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_MARKET, userRecord.marketList));
        }

        void toSaveMarketList(string data)
        {
            MarketListData saveData = JsonMapper.ToObject<MarketListData>(data);
            userRecord.marketList = saveData;
        }

        void toGetHeroMarketList()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_HERO_MARKET, userRecord.heroMarket));
        }

        void toSaveHeroMarketList(string data)
        {
            HeroMarketListData saveData = JsonMapper.ToObject<HeroMarketListData>(data);
            userRecord.heroMarket = saveData;
        }

        void toGetTravel()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_TRAVEL, userRecord.travelData));
        }

        void toSaveTravel(string data)
        {
            Control.TravelData saveData = JsonMapper.ToObject<Control.TravelData>(data);
            userRecord.travelData = saveData;
        }

        void toGetTask()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_TASK, userRecord.taskList));
        }

        void toSaveTask(string data)
        {
            Control.TaskListData saveData = JsonMapper.ToObject<Control.TaskListData>(data);
            userRecord.taskList = saveData;
        }

        void toGetFunc()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_FUNC, userRecord.funcList));
        }

        void toSaveFunc(string data)
        {
            Control.FuncDataList saveData = JsonMapper.ToObject<Control.FuncDataList>(data);
            userRecord.funcList = saveData;
        }

        void toGetWish()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_WISH, userRecord.wishList));
        }

        void toSaveWish(string data)
        {
            Control.WishListData saveData = JsonMapper.ToObject<Control.WishListData>(data);
            userRecord.wishList = saveData;
        }

        void toGetContest()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_CONTEST, userRecord.contestList));
        }

        void toSaveContest(string data)
        {
            Control.ContestDataList saveData = JsonMapper.ToObject<Control.ContestDataList>(data);
            userRecord.contestList = saveData;
        }

        void toGetGameBuff()
        {
            // A save without a buff gets a new BuffBase, so this reply is never empty.
            if (userRecord.gameBuff == null)
            {
                userRecord.gameBuff = new BuffBase();
            }

            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_GAMEBUFF, userRecord.gameBuff));
        }

        void toSaveGameBuff(string data)
        {
            BuffBase saveData = JsonMapper.ToObject<BuffBase>(data);
            userRecord.gameBuff = saveData;
        }

        void toGetLetter()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_LETTER, userRecord.letterList));
        }

        void toSaveLetter(string data)
        {
            Control.LetterListData saveData = JsonMapper.ToObject<Control.LetterListData>(data);
            userRecord.letterList = saveData;
        }

        void toGetStress()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_STRESS, userRecord.stressList));
        }

        void toSaveStress(string data)
        {
            Control.StressDataList saveData = JsonMapper.ToObject<Control.StressDataList>(data);
            userRecord.stressList = saveData;
        }

        void toGetSet()
        {
            StartCoroutine(sendMsg(MSG_PROTO.SERVER_GET_SETTING, userRecord.gameSet));
        }

        void toSaveSet(string data)
        {
            GameSetting saveData = JsonMapper.ToObject<GameSetting>(data);
            userRecord.gameSet = saveData;
        }

        /// <summary>
        /// Has MapOptManager save its own data first, then keeps the shared instance in the current
        /// save for the next disk write.
        /// </summary>
        public void SaveMapOpt()
        {
            GameMap.MapOptManager.GetIntance().SavaData();
            userRecord.optMgr = GameMap.MapOptManager.GetIntance();
        }

        public GameMap.MapOptManager LoadMapOpt()
        {
            // In reload mode, or when the save has no map data, a fresh initialized manager is
            // returned. It is not stored back into userRecord.
            if (reLoadMode || userRecord.optMgr == null)
            {
                GameMap.MapOptManager optMgr = new GameMap.MapOptManager();
                optMgr.InitOpt();
                return optMgr;
            }
            return userRecord.optMgr;
        }
    }
}
