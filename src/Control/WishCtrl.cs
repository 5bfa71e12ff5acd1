/*
 * Keeps the player's wish list in memory, loaded either from the user record or from a JSON
 * message from the server, and answers queries about it. A wish is added as NONE by AddWishTask.
 * StartWish charges the configured cost and sets it to START with an end time. UpdateWish marks it
 * COMPLETE once that time passes, and CompleteWish then acts on it according to the configured
 * task type. The talk and reward helpers only build data objects and pass them to UI screens. Most
 * methods read wishListData without a null check, so InitFuncRecordData or the server message must
 * have filled it first.
 */
using GameUI;
using System.Collections.Generic;
using LitJson;
using GameMap;
using GameBase;
using GameBase.Type;
using GameMgr;

namespace Control
{
    /// <summary>
    /// Holds the wishes still in the list, each with its own state, plus the ids of finished
    /// wishes; it is filled either from the user record or by LitJson in onGetWish.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class WishListData
    {
        [ProtoBuf.ProtoMember(1)]
        public List<WishData> list = new List<WishData>();
        [ProtoBuf.ProtoMember(2)]
        public List<int> completeList = new List<int>();//已完成的心愿
    }
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    public class WishData
    {
        [ProtoBuf.ProtoMember(1)]
        public int wishId;
        [ProtoBuf.ProtoMember(2)]
        public WishState state;
        /// <summary>
        /// Absolute time on the TimeMgr millisecond clock; 0 means no timer, and UpdateWish never
        /// completes such a wish.
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public double endTime;
    }
    //心愿
    class WishCtrl : ControlBase<WishCtrl>  
    {
        /// <summary>
        /// Null until InitFuncRecordData or onGetWish runs, and again after ClearFuncRecordData;
        /// only GetWishCompleteCount and UpdateWish guard against null.
        /// </summary>
        private WishListData wishListData;
        public override void InitControl()
        {
            GameNetCenter.NetEventCenter.On<string>(GameNetCenter.MSG_PROTO.SERVER_GET_WISH, onGetWish);
        }

        public override void InitFuncRecordData()
        {
            // Shares the user record's object by reference, so changes made here are changes to
            // that record's lists.
            wishListData = GameNetCenter.Server.GetIntance().GetUserRecordData().wishList;
            // Reports to RecordDataCtrl that this control's data is ready, as onGetWish also does.
            RecordDataCtrl.GetIntance().OnMsgBack();
        }
        public override void SaveFuncRecordData() 
        {
        }
        public override void ClearFuncRecordData() 
        {
            if (wishListData != null)
            {
                if (wishListData.list != null)
                {
                    // The lists are cleared in place before the reference is dropped, so an object
                    // shared with the user record is emptied too.
                    wishListData.list.Clear();
                }
                if (wishListData.completeList != null)
                {
                    wishListData.completeList.Clear();
                }
            }             
            wishListData = null;
        }
        private void onGetWish(string data)
        {
            // Replaces the whole object, so any link to the user record's object made in
            // InitFuncRecordData no longer holds.
            wishListData = JsonMapper.ToObject<WishListData>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }
        /// <summary>
        /// Wishes not yet finished, that is, added but not started (NONE) or running (START);
        /// UnCompleteCount counts the same set.
        /// </summary>
        public List<int> GetWishIdList()
        {
            List<int> list = new List<int>();
            foreach (var item in wishListData.list)
            {
                if (item.state == WishState.NONE || item.state == WishState.START)
                {
                    list.Add(item.wishId);
                }
            }
            return list;
        }
        /// <summary>
        /// Linear search that returns the first entry with this id, or null.
        /// </summary>
        public WishData GetWishData(int wishId)
        {
            foreach (var item in wishListData.list)
            {
                if (item.wishId == wishId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Looks only at finished ids, so a wish marked COMPLETE but still in the list returns
        /// false until CompleteWish records it.
        /// </summary>
        public bool IsComplete(int wishId)
        {
            foreach (var item in wishListData.completeList)
            {
                if (item == wishId)
                {
                    return true;
                }
            }
            return false;
        }
        public int UnCompleteCount()
        {
            int count = 0;
            foreach (var item in wishListData.list)
            {
                if (item.state == WishState.START || item.state == WishState.NONE)
                {
                    count++;
                }
            }
            return count;
        }
        public bool HasProWish()
        {
            foreach (var item in wishListData.list)
            {
                if (item.state == WishState.START)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first START entry in list order, or null if none is running.
        /// </summary>
        public WishData GetProWish()
        {
            foreach (var item in wishListData.list)
            {
                if (item.state == WishState.START)
                {
                    return item;
                }
            }
            return null;           
        }
        public int GetWishCompleteCount()
        {
            if (wishListData == null)
            {
                return 0;
            }
            return wishListData.completeList.Count;
        }
        //检测正在进行中的任务完成
        public void UpdateWish(double time)
        {
            if (wishListData == null)
            {
                return;
            }
            // Only START entries with a positive endTime are checked. With endTime 5000, a time of
            // 5000 sets COMPLETE and a time of 4999 leaves it running. The argument is compared
            // directly, so it must come from the same millisecond clock that StartWish uses.
            for (int i = wishListData.list.Count - 1; i >= 0 ; i--)
            {
                if (wishListData.list[i].state == WishState.NONE || wishListData.list[i].state == WishState.COMPLETE)
                {
                    continue;
                }
                if (wishListData.list[i].state == WishState.START)
                {
                    if (wishListData.list[i].endTime > 0 && time >= wishListData.list[i].endTime)
                    {
                        var dic = GetConfigData("data_wish_task", wishListData.list[i].wishId);
                        wishListData.list[i].state = WishState.COMPLETE;
                    }
                }
            }
        }
        //心愿结束对话
        public void EndWishTalk(int wishId, int talkId, bool fail)
        {
            // A talkId of 0 means there is no dialogue, so no UI opens.
            if (talkId == 0)
            {
                return;
            }
            TalkData data = new TalkData();
            data.id = wishId;
            data.talkType = TalkType.WISH_END;
            data.talkId = talkId;
            data.fail = fail;
            UIMgr.OpenUI("UIWishTalk", data);
        }
        //开启心愿对话 
        public void OpenWishTalk(int wishId, int talkId)
        {
            if (talkId == 0)
            {
                return;
            }
            TalkData data = new TalkData();
            data.id = wishId;
            data.talkType = TalkType.WISH;
            data.talkId = talkId;
            data.fail = false;
            UIMgr.OpenUI("UIWishTalk", data);
        }
        //开启任务对话
        public void EndDlgWishTalk(int talkId)
        {
            if (talkId == 0)
            {
                return;
            }
            // No wish id is set here; StartWish calls this with Constant.WISH_START.
            TalkData data = new TalkData();
            data.talkType = TalkType.END_DLG;
            data.talkId = talkId;
            data.fail = false;
            UIMgr.OpenUI("UIWishTalk", data);
        }
        //完成心愿，并移除任务
        public void CompleteWish(int wishId)
        {
            // The config's type picks the path. Type 1 needs an entry already marked COMPLETE.
            // Types 2 and 3 record the id straight away and leave the list unchanged. Any other
            // type does nothing.
            var dic = GetConfigData("data_wish_task", wishId);
            int type = (int)dic["type"];
            if (type == 1)
            {
                // On a match, the entry is removed, its id is recorded, and the customer and task
                // controls are notified before returning. The backward loop keeps RemoveAt from
                // shifting entries that have not been checked yet.
                for (int i = wishListData.list.Count - 1; i >= 0 ; i--)
                {
                    if (wishListData.list[i].wishId == wishId && wishListData.list[i].state == WishState.COMPLETE)
                    {
                        wishListData.list.RemoveAt(i);
                        wishListData.completeList.Add(wishId);
                        ControlBase<CustomerCtrl>.GetIntance().CompleteWish((int)dic["customer_id"], wishId);
                        // Read after the Add, so the count already includes this wish.
                        var wishCount = GetWishCompleteCount();
                        TaskCtrl.GetIntance().WishCompleteCountUpdate(wishCount);
                        TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.COMPLETE_WISH, 0, 1);
                        return;
                    }
                }
                // Reached when no COMPLETE entry matched, for example while the wish is still
                // running. The tip names the customer from data_customer and the wish from its own
                // config.
                TipData tipData = new TipData();
                int customerId = (int)dic["customer_id"];
                var cdic = GameDataConfig.getConfigData("data_customer", customerId);
                tipData.tipType = TipType.NORMAL;
                tipData.btnType = TipBtnType.SURE;
                tipData.title = "心愿";
                tipData.content = string.Format("{0}的心愿{1}已经加入祈愿灯中，掌柜您可以随时查看或帮助。", Common.ColorText("green", (string)cdic["name"]), Common.ColorText("green", (string)dic["name"]));
                UIMgr.PopupUI("UITip", tipData);
            }
            else if (type == 2)
            {
                ControlBase<CustomerCtrl>.GetIntance().CompleteWish((int)dic["customer_id"], wishId);
                wishListData.completeList.Add(wishId);
            }
            else if (type == 3)
            {
                // Type 3 passes only the customer id, to CompletePrayWish.
                ControlBase<CustomerCtrl>.GetIntance().CompletePrayWish((int)dic["customer_id"]);
                wishListData.completeList.Add(wishId);
            }
        }
        //显示任务完成的奖励
        public void ShowWishReward(int wishId)
        {
            JsonData dataItems = GetConfigData("data_wish_task", wishId)["reward_list"];
            var rewardList = BagCtrl.GetIntance().GetRewardData(dataItems);
            // Every reward goes into the bag before filtering, so the filter below affects only
            // what the popup shows.
            BagCtrl.GetIntance().AddRewardList(rewardList);
            if (rewardList.Count == 0)
            {
                return;
            }
            for (int i = rewardList.Count - 1; i >= 0; i--)
            {
                // Entries of types 1, 2, 3 and 12 are left out of the popup. For example, types
                // [1, 5, 12] leave [5] and one item is shown, while [2, 3] leave nothing and no
                // popup opens.
                if (rewardList[i].type == 3 || rewardList[i].type == 1 || rewardList[i].type == 12 || rewardList[i].type == 2)
                {
                    rewardList.RemoveAt(i);
                }
            }
            if (rewardList.Count == 0)
            {
                return;
            }
            WishRewardData wishRewardData = new WishRewardData();
            wishRewardData.tipContent = "获得顾客心愿奖励：";
            wishRewardData.title = "心愿奖励";
            wishRewardData.rewardList = rewardList;
            UIMgr.PopupUI("UIWishReward", wishRewardData);
        }
        public void AddWishTask(int id)
        {
            // Only the active list is checked; an id that sits only in completeList can be added
            // again.
            if (WishExist(id))
            {
                return;
            }
            WishData wishData = new WishData();
            // A new wish waits in NONE with no timer until StartWish runs.
            wishData.state = WishState.NONE;
            wishData.endTime = 0;
            wishData.wishId = id;
            wishListData.list.Add(wishData);
            EventCenter.Send(EventType.WISH_NEW);
        }
        public void WishTaskCountCheck()
        {
            // Active plus finished wishes, for example 3 active and 2 completed give 5.
            int count = wishListData.list.Count + wishListData.completeList.Count;
            TaskCtrl.GetIntance().WishCountTaskUpdate(count);
        }
        private bool WishExist(int id)
        {
            foreach (var item in wishListData.list)
            {
                if (item.wishId == id)
                {
                    return true;
                }
            }
            return false;
        }
        public bool StartWish(int id)
        {
            foreach (var item in wishListData.list)
            {
                // Acts on the first entry with this id, whatever its current state.
                if (item.wishId == id)
                {
                    var dic = GetConfigData("data_wish_task", id);
                    // The money check comes before any change, so a failed check leaves the wish
                    // and the player's money as they were.
                    if (PlayerCtrl.GetIntance().GetMoney() < (int)dic["cost"])
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                        return false;
                    }
                    double now = TimeMgr.GetIntance().NowMilliseconds();                   
                    item.endTime = 0;
                    // The config time is multiplied by Constant._hourUnit and by 1000 and added to
                    // now. For example, a time of 2 gives now + 2 × _hourUnit × 1000. A time of 0
                    // leaves endTime at 0, so UpdateWish never completes that wish.
                    if ((int)dic["time"] > 0)
                    {
                        item.endTime = now + (int)dic["time"] * Constant._hourUnit * 1000;
                    }
                    item.state = WishState.START;
                    int money = (int)dic["cost"];
                    PlayerCtrl.GetIntance().UseMoney(money, true);
                    // The same cost is also logged as a daily TASK expense.
                    ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(DailyOtherType.TASK, money);
                    EventCenter.Send(EventType.WISH_UPDATE);                  
                    EndDlgWishTalk(Constant.WISH_START);
                    return true;
                }
            }
            // An id not in the list returns false with no tip.
            return false;
        }
        public void StartSpecStress(int id)
        {
            // Only opens the UIStressCopy screen with the id; the wish data is not touched.
            UIMgr.OpenUI("UIStressCopy", id);
        }
    }
}
