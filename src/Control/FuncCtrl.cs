/*
 * Tracks which game features are unlocked and which unlock notices are pending. FuncDataList holds
 * the persisted state, and the "data_func" config table supplies the feature rows. Loading, from
 * the user record or a server message, runs InitOpenFunc before OnMsgBack is called. InitOpenFunc
 * opens config rows flagged open and writes a status record for each row. OpenFunc marks a feature
 * open: it adds the id to openList, sets the record's sta, raises OPEN_FUNC and queues notices
 * through AddNotice. UpdateFuncSta opens features whose configured tasks are complete, and
 * IsFuncOpen answers queries, optionally showing the configured tip.
 */
using System.Collections.Generic;
using GameBase;
using GameNetCenter;
using LitJson;
using UnityEngine;
using ProtoBuf;
using GameUI;

namespace Control
{
    /// <summary>
    /// Protobuf-net reads and writes these fields by their ProtoMember tag numbers, so changing a
    /// tag breaks reading data written with the old tag. noticeList may contain repeated entries.
    /// </summary>
    [ProtoContract]
    [System.Serializable]
    public class FuncDataList
    {
        [ProtoMember(1)] public List<FuncData> list = new List<FuncData>();
        [ProtoMember(2)] public List<int> openList = new List<int>();
        [ProtoMember(3)] public List<FuncType> noticeList = new List<FuncType>();
    }

    [ProtoContract]
    [System.Serializable]
    public class FuncData
    {
        [ProtoMember(1)] public int funcId;
        [ProtoMember(2)] public int sta;
        /// <summary>
        /// Compared against the time passed to the timed IsFuncOpen overload. It stays 0 when never
        /// set, and GetFuncOpenTime also returns 0 when no record exists.
        /// </summary>
        [ProtoMember(3)] public double openTime;
    }

    /// <summary>
    /// 功能开放-一旦开放后续不会关闭    1:开放 0:关闭
    /// </summary>
    class FuncCtrl : ControlBase<FuncCtrl>
    {
        /// <summary>
        /// Null until a load path runs, and null again after ClearFuncRecordData; calls in between
        /// throw NullReferenceException.
        /// </summary>
        FuncDataList funcList;

        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_FUNC, onGetFuncList);
        }

        public override void InitFuncRecordData()
        {
            funcList = Server.GetIntance().GetUserRecordData().funcList;
            // InitOpenFunc runs before OnMsgBack, so config-opened features are already open when
            // OnMsgBack is signalled.
            InitOpenFunc();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {

        }

        public override void ClearFuncRecordData()
        {
            // Empties all three lists before dropping the reference.
            funcList.list.Clear();
            funcList.noticeList.Clear();
            funcList.openList.Clear();
            funcList = null;
        }

        private void onGetFuncList(string data)
        {
            funcList = JsonMapper.ToObject<FuncDataList>(data);
            InitOpenFunc();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        private void InitOpenFunc()
        {
            var list = GetConfig("data_func");
            bool has = false;
            foreach (var child in list)
            {
                var value = child.Value;
                int funcId = (int)value["id"];
                // Rows with open == 1 go through OpenFunc, which returns early for ids already in
                // openList, so events and notices fire only the first time.
                if ((int)value["open"] == 1)
                {
                    OpenFunc(funcId);
                }
                has = false;
                // The status record is then synced with IsFuncOpen. Because IsFuncOpen checks
                // openList first, any id in openList ends with sta 1, and a missing record is
                // appended.
                bool sta = IsFuncOpen((FuncType)funcId);
                foreach (FuncData data in funcList.list)
                {
                    if (data.funcId == funcId)
                    {
                        data.sta = sta ? 1 : 0;
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    FuncData fdata = new FuncData();
                    fdata.funcId = funcId;
                    fdata.sta = sta ? 1 : 0;
                    funcList.list.Add(fdata);
                }
            }
        }

        public void UpdateFuncSta(int id)
        {
            foreach (var func in funcList.list)
            {
                // Only closed features are checked. When OpenFunc is called inside this loop it
                // finds the record being enumerated and only sets its sta, so funcList.list is not
                // added to during the foreach.
                if (func.sta == 0)
                {
                    var data = GetConfigData("data_func", func.funcId);
                    for (int i = 0; i < data["task_id"].Count; i++)
                    {
                        // For TASK_REPEATOPEN, each task_id entry is a pair: its second element is
                        // matched against id and its first is passed on. For other features, each
                        // entry is a task id, and any completed one opens the feature.
                        if (func.funcId == (int)FuncType.TASK_REPEATOPEN)
                        {
                            var conds = data["task_id"][i];
                            if ((int)conds[1] == id)
                            {
                                RepeatOpenFunc(func.funcId, (int)conds[1], (int)conds[0]);
                            }
                        }
                        else
                        {
                            int targetId = (int)data["task_id"][i];
                            if (ControlBase<TaskCtrl>.GetIntance().IsComplete(targetId))
                            {
                                OpenFunc(func.funcId);
                            }
                        }
                    }
                }
            }
        }

        public bool IsFuncOpen(FuncType func, bool tip = false)
        {
            // openList takes precedence. Otherwise the first matching record's sta decides, and an
            // id with no record counts as closed; open_tip is shown only when tip is set and the
            // feature is closed.
            foreach (int funcId in funcList.openList)
            {
                if (funcId == (int)func)
                {
                    return true;
                }
            }
            bool has = false;
            foreach (FuncData data in funcList.list)
            {
                if (data.funcId == (int)func)
                {
                    has = data.sta == 1;
                    break;
                }
            }

            if (!has)
            {
                if (tip)
                {
                    var data = GetConfigData("data_func", ((int)func));
                    EventCenter.Send(EventType.UI_TIP, (string)data["open_tip"]);
                }
            }
            return has;
        }

        public bool IsFuncOpen(FuncType func, double time, bool tip = false)
        {
            bool has = false;
            foreach (FuncData data in funcList.list)
            {
                if (data.funcId == (int)func)
                {
                    // Unlike the other overload, this one ignores openList: open means sta 1 and
                    // time at or past openTime, so openTime 100 with time 80 gives false. With no
                    // record, false is returned and no tip is shown.
                    has = data.sta == 1 && time >= data.openTime;
                    if(has || (!has && !tip))
                    {
                        break;
                    }
                    // When tip is set, a closed feature shows open_tip, and an open feature still
                    // before its openTime shows the cooldown message.
                    if(data.sta == 0)
                    {
                        var d2 = GetConfigData("data_func", ((int)func));
                        EventCenter.Send(EventType.UI_TIP, (string)d2["open_tip"]);
                        break;
                    }
                    if (data.openTime > 0 && time < data.openTime)
                    {
                        EventCenter.Send(EventType.UI_TIP, "功能冷却中");
                        break;
                    }
                    break;
                }
            }
            return has;
        }

        public void OpenFunc(int funcId)
        {
            // openList makes this idempotent: a second call for the same id returns before any
            // record change, event or notice.
            bool has = false;
            foreach (int fid in funcList.openList)
            {
                if (fid == funcId)
                {
                    has = true;
                    break;
                }
            }

            if (has)
            {
                return;
            }
            funcList.openList.Add(funcId);
            has = false;
            // Ensures a status record with sta 1 exists, appending one when the feature has none.
            foreach (FuncData data in funcList.list)
            {
                if (data.funcId == funcId)
                {
                    data.sta = 1;
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                FuncData fdata = new FuncData();
                fdata.funcId = funcId;
                fdata.sta = 1;
                funcList.list.Add(fdata);
            }
            // Listeners receive OPEN_FUNC before the notices are queued; CONTEST and FOOD_MGR then
            // trigger their extra actions.
            EventCenter.Send(EventType.OPEN_FUNC, funcId);
            AddNotice((FuncType)funcId);
            if (funcId == (int)FuncType.CONTEST)
            {
                ControlBase<ContestCtrl>.GetIntance().UpdateWealth();
            }
            if(funcId == (int)FuncType.FOOD_MGR)
            {
                UIMgr.PopupUI("UIFoodMgr");
            }
        }

        public double GetFuncOpenTime(FuncType func)
        {
            foreach (FuncData data in funcList.list)
            {
                if (data.funcId == (int)func)
                {
                    return data.openTime;
                }
            }
            return 0;
        }

        public void UpdateFuncOpenTime(FuncType func, double time)
        {
            // Does nothing when the feature has no status record, so GetFuncOpenTime keeps
            // returning 0 for it.
            foreach (FuncData data in funcList.list)
            {
                if (data.funcId == (int)func)
                {
                    data.openTime = time;
                    break;
                }
            }
        }

        public void AddNotice(FuncType func)
        {
            // The feature itself is always queued, plus the click flags mapped below, and entries
            // are appended without a duplicate check.
            funcList.noticeList.Add(func);
            switch (func)
            {
                case FuncType.CLERK_BOOK:
                    funcList.noticeList.Add(FuncType.CLERK_INFO_CLICK);
                    funcList.noticeList.Add(FuncType.CLERK_BOOK_CLICK);
                    break;
                case FuncType.CLERK_MGR:
                    funcList.noticeList.Add(FuncType.CLERK_INFO_CLICK);
                    break;
                case FuncType.CLERK_POST:
                case FuncType.CLERK_UP:
                    funcList.noticeList.Add(FuncType.CLERK_INFO_CLICK);
                    funcList.noticeList.Add(FuncType.CLERK_POST_CLICK);
                    break;
                case FuncType.CUSTOMER_MGR:
                    funcList.noticeList.Add(FuncType.CUSTOMER_INFO_CLICK);
                    break;
                case FuncType.FOOD_MGR:
                    funcList.noticeList.Add(FuncType.FOOD_INFO_CLICK);
                    break;
                case FuncType.COOK:
                    funcList.noticeList.Add(FuncType.FOOD_INFO_CLICK);
                    funcList.noticeList.Add(FuncType.FOOD_COOK_CLICK);
                    break;
                case FuncType.TEA:
                    funcList.noticeList.Add(FuncType.TEA);
                    break;
                case FuncType.TABLE_CHANGE:
                case FuncType.CARP:
                case FuncType.BOOK:
                case FuncType.HERO_MARKET:
                case FuncType.FARMER:
                case FuncType.SMITH:
                case FuncType.TRAVEL:
                    break;
            }
        }

        public bool HasNotice(FuncType func)
        {
            foreach (FuncType fT in funcList.noticeList)
            {
                if (fT == func)
                {
                    return true;
                }
            }
            return false;
        }

        public void DelNotice(FuncType func)
        {
            // Iterates backwards so RemoveAt does not skip entries, and every duplicate that
            // AddNotice queued is removed.
            for (int i = funcList.noticeList.Count - 1; i >= 0; i--)
            {
                if (funcList.noticeList[i] == func)
                {
                    funcList.noticeList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 重复开启
        /// </summary>
        /// <param name="funcId"></param>
        /// <param name="taskId"></param>
        /// <param name="funcType"></param>
        public void RepeatOpenFunc(int funcId, int taskId, int funcType)
        {
            // Passes the task id on to TaskCtrl.RemoveAtComleteId.
            ControlBase<TaskCtrl>.GetIntance().RemoveAtComleteId(taskId);
        }
    }
}
