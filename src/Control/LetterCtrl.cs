/*
 * Tracks timed letters. AddLetter creates a letter with a deadline from data_letter_task, Update
 * expires past-due letters and grants their rewards, and ShowLastLetter and GetLastLetter expose
 * the oldest letter still open. The list comes from the user record or a server JSON message and
 * is dropped on clear. Letter id 6 is never stored; it opens the talk UI at once.
 */
using System;
using System.Collections.Generic;
using GameMgr;
using UnityEngine;
using LitJson;
using GameNetCenter;
using ProtoBuf;
using GameBase;
using GameMap;

namespace Control
{
    #region 数据结构

    /// <summary>
    /// Read both as protobuf and through LitJson; the list starts empty so a fresh instance can
    /// take letters.
    /// </summary>
    [System.Serializable]
    [ProtoContract]
    public class LetterListData
    {
        [ProtoMember(1)]
        public List<LetterData> list = new List<LetterData>();
    }

    [System.Serializable]
    [ProtoContract]
    public class LetterData
    {
        [ProtoMember(1)]
        public int id;
        /// <summary>
        /// Deadline in milliseconds on TimeMgr's clock, compared with the now passed to Update.
        /// </summary>
        [ProtoMember(2)]
        public double endTime;

        /// <summary>
        /// 0未完成，1已完成,2过期未完成
        /// </summary>
        [ProtoMember(3)]
        public int sta;
        /// <summary>
        /// 绝笔信可能会有值
        /// </summary>
        [ProtoMember(4)]
        public int value;

    }
    #endregion

    internal class LetterCtrl : ControlBase<LetterCtrl>
    {
        /// <summary>
        /// Stays null until a record loads or AddLetter creates one; Update and the getters treat
        /// null as having no letters.
        /// </summary>
        LetterListData letterListData;
        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_LETTER, onGetLetter);
        }

        public override void InitFuncRecordData()
        {
            letterListData = GameNetCenter.Server.GetIntance().GetUserRecordData().letterList;
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }

        public override void ClearFuncRecordData()
        {
            if (letterListData != null && letterListData.list!=null)
            {
                letterListData.list.Clear();
            }
            letterListData = null;
        }

        void onGetLetter(string data)
        {
            letterListData = JsonMapper.ToObject<LetterListData>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public LetterListData GetLetterList()
        {
            return letterListData;
        }

        /// <summary>
        /// Each call checks every open letter against now; a letter is rewarded at most once
        /// because its status leaves 0.
        /// </summary>
        public void Update(double now)
        {
            if (letterListData == null)
            {
                return;
            }
            foreach (var item in letterListData.list)
            {                
                // Skips letters whose status is not 0 and checks the rest for expiry.
                if (item.sta > 0)
                { 
                    continue;
                }
                if (now >= item.endTime)
                {
                    // The status is set before the reward is granted, so a later Update skips
                    // this letter instead of rewarding it again.
                    item.sta = 2;
                    //设置过期的状态为2
                    //完成没完成都一样发奖
                    LetterReward(item.id);
                    // One update event is sent per expired letter.
                    EventCenter.Send(EventType.LETTER_UPDATE);
                }
            }
        }

        /// <summary>
        /// 返回2：完成
        /// 返回1：未完成
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int CompleteCheck(int id)
        {
            // Each condition is [type, threshold]: type 1 is game level, type 2 is money and type
            // 3 is TravelStateCount, each met when the value reaches the threshold. Other types
            // never count, so a letter with one is never complete, while an empty condition list
            // counts as complete.
            var condition = GetConfigData("data_letter_task", id)["condition"];
            int count = 0;
            for (int i = 0; i < condition.Count; i++)
            {
                int type = (int)condition[i][0];
                if (type == 1)
                {
                    if (PlayerCtrl.GetIntance().GetGameLv() >= (int)condition[i][1])
                    {
                        count++;
                    }
                }
                else if (type == 2)
                {
                    if (PlayerCtrl.GetIntance().GetMoney() >= (int)condition[i][1])
                    {
                        count++;
                    }
                }
                else if (type == 3)
                {
                    if (TravelCtrl.GetIntance().TravelStateCount() >= (int)condition[i][1])
                    {
                        count++;
                    }
                }
            }
            if (count == condition.Count)
            {
                return 2;
            }
            return 1;
        }

        void LetterReward(int id)
        {
            var config = GetConfigData("data_letter_task", id);
            // Each reward entry is [item id] or [item id, count], and a missing count means 1:
            // [301] grants one item and [301, 5] grants five.
            for (int i = 0; i < config["reward_list"].Count; i++)
            {
                int count = 1;
                if (config["reward_list"][i].Count > 1)
                {
                    count = (int)config["reward_list"][i][1];
                }
                BagCtrl.GetIntance().AddReward((int)config["reward_list"][i][0], count, true);
            }
        }

        public void AddLetter(int id)
        {
            // Letter 6 skips the list and opens its talk directly.
            if (id == 6)
            {
                GameEndCheck(id);
                return;
            }
            //为空则创建
            if (letterListData == null)
            {
                letterListData = new LetterListData();
            }

            //已经包含了，不添加
            foreach (var item in letterListData.list)
            {
                if (item.id == id)
                {
                    return;
                }
            }
            var config = GetConfigData("data_letter_task", id);
            LetterData data = new LetterData();
            data.id = id;
            data.sta = 0;
            data.value = 0;
            // The config "end_time" is in hours, as a wish's "time" is.
            var endTime = config["end_time"];
            // For example, end_time 2 sets the deadline 2 × _hourUnit × 1000 milliseconds from
            // now.
            data.endTime = TimeMgr.GetIntance().NowMilliseconds() + (int)endTime * Constant._hourUnit * 1000;
            letterListData.list.Add(data);

            EventCenter.Send(EventType.LETTER_UPDATE);
        }

        void GameEndCheck(int id)
        {
            // Opens the letter talk without a letter id and marks it not failed, then sends a
            // letter update even though the list is unchanged.
            var config = GetConfigData("data_letter_task", id);
            int talkId = (int)config["talk_id"];
            var d = new GameUI.TalkData();
            d.talkType = GameUI.TalkType.LETTER;
            d.talkId = talkId;
            d.fail = false;
            GameUI.UIMgr.OpenUI("UIWishTalk", d);
            EventCenter.Send(EventType.LETTER_UPDATE);
        }

        public void ShowLastLetter()
        {
            if (letterListData == null)
            {
                return;
            }
            //要显示的信件必须是可以点开的投诉信，是最老的并且没有进度的投诉信
            foreach (var item in letterListData.list)
            {
                // New letters are appended, so the first open one is the oldest, and only it is
                // shown.
                if (item.sta == 0)
                {
                    var config = GetConfigData("data_letter_task", item.id);
                    var d = new GameUI.TalkData();
                    d.talkType = GameUI.TalkType.LETTER;
                    d.talkId = (int)config["talk_id"];
                    d.id = item.id;
                    d.fail = false;
                    GameUI.UIMgr.OpenUI("UIWishTalk", d);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the oldest open letter's id, or 0 when there is no list or no open letter.
        /// </summary>
        public int GetLastLetter()
        {
            if (letterListData == null)
            {
                return 0;
            }
            //要显示的信件必须是可以点开的投诉信，是最老的并且没有进度的投诉信
            foreach (var item in letterListData.list)
            {
                if (item.sta == 0)
                {
                    return item.id;
                }
            }
            return 0;
        }

    }

}
