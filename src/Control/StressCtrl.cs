/*
 * Tracks the player's stress events, which are per-id records keyed into the data_stress config,
 * through the states NONE, START, ENTER, FAIL, COMPLETE and END. The list comes from the server
 * record on init or from a SERVER_GET_STRESS JSON message, and each load acknowledges
 * RecordDataCtrl. AddStress creates an idle entry, and StartStress charges the configured cost and
 * schedules it. The periodic Update moves scheduled entries into ENTER and fires STRESS_START,
 * returns failed ones to NONE and times out entries left in ENTER. CompleteStressCheck and
 * CompleteTalk record the outcome and open the talk UI, and CompleteStress pays out rewards.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

using GameUI;
using GameBase;
using GameBase.Type;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameMap;

namespace Control
{
    /// <summary>
    /// Container for the whole stress list, carried as ProtoBuf members and also parsed from JSON
    /// by onGetStress.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class StressDataList
    {
        [ProtoBuf.ProtoMember(1)]
        public List<StressData> list = new List<StressData>();

    }

    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class StressData
    {
        /// <summary>
        /// Id of the stress event, also used as the key into the data_stress config table.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public int id;

        /// <summary>
        /// Game time at which the entry next changes state. AddStress, StartStress and a failed
        /// CompleteTalk set it to nextDayTime(8), and Update compares the current time against it.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public double startTime;

        /// <summary>
        /// Number of failed attempts. CompleteTalk raises it on each failure and ends the entry
        /// once it reaches the config's times value.
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public int times;

        [ProtoBuf.ProtoMember(4)]
        public StressState sta;
    }

    class StressCtrl : ControlBase<StressCtrl>
    {
        /// <summary>
        /// Null until one of the load paths assigns it and again after ClearFuncRecordData.
        /// HasStress, HasProStress and Update return early on null.
        /// </summary>
        StressDataList stressListData;

        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_STRESS, onGetStress);
        }

        public override void InitFuncRecordData()
        {
            // Takes the list from the server-side user record and then reports one finished data
            // load to RecordDataCtrl.
            stressListData = Server.GetIntance().GetUserRecordData().stressList;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }


        public override void ClearFuncRecordData()
        {
            if (stressListData != null && stressListData.list != null)
            {
                stressListData.list.Clear();
            }
            stressListData = null;
        }

        void onGetStress(string data)
        {
            // Replaces the whole list with the parsed message, dropping any entries held in
            // memory.
            stressListData = JsonMapper.ToObject<StressDataList>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public List<int> GetStressList()
        {
            List<int> list = new List<int>();
            // Returns ids in the same states that HasStress treats as open: NONE, START and ENTER.
            foreach (StressData data in stressListData.list)
            {
                if (data.sta == StressState.NONE || data.sta == StressState.START || data.sta == StressState.ENTER)
                {
                    list.Add(data.id);
                }
            }
            return list;
        }

        //目前是否有进行中邮件 包含进行中、游戏进行中
        public bool HasStress()
        {
            if (stressListData == null)
            {
                return false;
            }
            foreach (StressData data in stressListData.list)
            {
                // NONE counts as open here, so an entry added but not yet accepted makes this
                // true.
                if (data.sta == StressState.NONE || data.sta == StressState.START || data.sta == StressState.ENTER)
                {
                    return true;
                }
            }
            return false;
        }

        public StressData GetStressData(int id)
        {
            foreach (StressData data in stressListData.list)
            {
                if (data.id == id)
                {
                    return data;
                }
            }
            return null;
        }

        public bool IsComplete(int id)
        {
            foreach (StressData data in stressListData.list)
            {
                if (data.id == id)
                {
                    // Both a successful finish (COMPLETE) and an exhausted retry count (END) count
                    // as complete. An unknown id gives false.
                    if (data.sta == StressState.COMPLETE || data.sta == StressState.END)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasProStress()
        {
            if (stressListData == null)
            {
                return false;
            }

            foreach (StressData data in stressListData.list)
            {
                // Unlike HasStress, this leaves out NONE, so only accepted or running entries
                // count.
                if (data.sta == StressState.START || data.sta == StressState.ENTER)
                {
                    return true;
                }
            }
            return false;
        }

        public void Update(double now)
        {
            if (stressListData == null)
            {
                return;
            }
            foreach (StressData data in stressListData.list)
            {
                // START waits until its scheduled time, then raises the start event and moves to
                // ENTER. Because of that state change the event fires once per acceptance.
                if (data.sta == StressState.START)
                {
                    if (now >= data.startTime)
                    {
                        StartStressEvent(data.id);
                        data.sta = StressState.ENTER;
                    }
                }
                else if (data.sta == StressState.FAIL)
                {
                    // A failed entry goes back to NONE at its retry time (next day at 8 as set in
                    // CompleteTalk), so the player can accept it again.
                    if (now >= data.startTime)
                    {
                        data.sta = StressState.NONE;
                        EventCenter.Send(EventType.STRESS_UPDATE);
                    }
                }
                else if (data.sta == StressState.ENTER)
                {
                    // An entry still in ENTER more than _monUnit*1000 after its start time is
                    // reset to NONE without sending any event.
                    if ((now - data.startTime) > (Constant._monUnit * 1000f))
                    {
                        data.sta = StressState.NONE;
                    }
                }
            }
        }

        void StartStressEvent(int id)
        {
            // Sends the config's customer_id together with the stress id, so listeners know which
            // customer to bring in for this event.
            Dictionary<string, JsonData> cfg = GetConfigData("data_stress", id);
            EventCenter.Send<int, int>(EventType.STRESS_START, (int)cfg["customer_id"], id);
        }

        //点击前往后及完成前端游戏后增加任务
        public void AddStress(int id)
        {
            // New entries start idle (NONE) with zero failures and are appended without checking
            // for an existing entry with the same id.
            StressData data = new StressData();
            data.id = id;
            data.sta = StressState.NONE;
            data.startTime = TimeMgr.GetIntance().GetGameTime().nextDayTime(8);
            data.times = 0;
            stressListData.list.Add(data);

            EventCenter.Send(EventType.STRESS_NEW);
        }

        //接受任务
        public bool StartStress(int id)
        {
            foreach (StressData data in stressListData.list)
            {
                if (data.id == id)
                {
                    Dictionary<string, JsonData> cfg = GetConfigData("data_stress", id);
                    // The money check comes before any change, so a shortage leaves the entry
                    // untouched and only shows a tip.
                    if (ControlBase<PlayerCtrl>.GetIntance().GetMoney() < (int)cfg["cost"])
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                        return false;
                    }
                    // Accepting sets START with the start time at next day 8. The cost is then
                    // spent and also booked as a TASK expense in the daily figures.
                    data.sta = StressState.START;
                    data.startTime = TimeMgr.GetIntance().GetGameTime().nextDayTime(8);

                    int cost = (int)cfg["cost"];
                    ControlBase<PlayerCtrl>.GetIntance().UseMoney(cost, true);
                    ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(DailyOtherType.TASK, cost);

                    EventCenter.Send(EventType.STRESS_UPDATE);
                    return true;
                }
            }
            // False also covers an id that is not in the list.
            return false;
        }

        public void CompleteStressCheck(int id, int exp, double now)
        {
            Dictionary<string, JsonData> cfg = GetConfigData("data_stress", id);
            // Config type 1 is settled at once by comparing exp with the config's condition. Type
            // 2 opens the UIGame4 screen for this id, and other types do nothing here.
            int type = (int)cfg["type"];
            if (type == 1)
            {
                // For example, with a condition of 50, an exp of 50 passes and an exp of 49 fails.
                CompleteTalk(id, exp >= (int)cfg["condition"]);   
            }
            else if (type == 2)
            {
                GameUI.UIMgr.OpenUI("UIGame4", id);
            }
        }

        public void CompleteTalk(int id, bool result)
        {
            // Only the first entry with this id is changed. The loop breaks after it, and
            // STRESS_UPDATE is sent even when no entry matched.
            foreach (StressData data in stressListData.list)
            {
                if (data.id == id)
                {
                    Dictionary<string, JsonData> cfg = GetConfigData("data_stress",id);
                    if (result)
                    {
                        data.sta = StressState.COMPLETE;
                        // On success this talk opens here; the talk_id branch below is for failure
                        // only.
                        OpenTalk(id, (int)cfg["talk_id"], !result);
                    }
                    else 
                    {
                        // On failure the entry is counted and scheduled to return to NONE at next
                        // day 8 through Update.
                        data.sta = StressState.FAIL;
                        data.times++;
                        data.startTime = TimeMgr.GetIntance().GetGameTime().nextDayTime(8);
                    }
                    // When the failure count reaches the configured limit, the entry is moved to
                    // END and the talk_id_end dialog opens. For example, with times 3 the third
                    // failure ends it instead of showing talk_id.
                    if (data.times >= (int)cfg["times"])
                    {
                        data.sta = StressState.END;
                        OpenTalk(id, (int)cfg["talk_id_end"], true);
                    }
                    else if (!result)
                    {
                        OpenTalk(id, (int)cfg["talk_id"], !result);
                    }
                    break;
                }
            }

            EventCenter.Send(EventType.STRESS_UPDATE);
        }

        public void CompleteStress(int id, bool result)
        {

            // Rewards are paid only on success, and no entry state is changed here.
            if (result)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_stress", id);
                RewardStress(cfg["reward_list"]);
            }
        }

        private void RewardStress(JsonData rewardList)
        {
            // Each reward_list element is an array whose first two values go to BagCtrl.AddReward.
            for (int i = 0; i < rewardList.Count; i++)
            {
                ControlBase<BagCtrl>.GetIntance().AddReward((int)rewardList[i][0], (int)rewardList[i][1], true);
            }
        }

        public void OpenTalk(int id, int talkId, bool fail)
        {
            // Wraps the stress id, the talk id and the fail flag into a STRESS talk and hands it
            // to the UIWishTalk screen.
            TalkData data = new TalkData();
            data.id = id;
            data.talkType = TalkType.STRESS;
            data.talkId = talkId;
            data.fail = fail;
            UIMgr.OpenUI("UIWishTalk", data);
        }

    }
}
