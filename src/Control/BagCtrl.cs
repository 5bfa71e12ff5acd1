/*
 * Keeps the player's bag and collection lists in memory and routes item and reward gains and
 * spends through them. Both lists come either from the user record data in InitFuncRecordData or
 * from the two server messages registered in InitControl, whose handlers replace a list outright.
 * Currency items are never stored in the bag: their amounts live in PlayerCtrl or TaskCtrl, so the
 * add, use and count methods first branch on the item config's base_type and sub_type. Reward
 * configs become itemReward records in GetRewardData, are granted by AddReward or AddRewardList,
 * and are drawn into UI rows by RefreshRewardList and OnClickReward.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameNetCenter;
using GameUI;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Type = GameBase.Type;
using LocalDataType = GameNetCenter.LocalDataType;

namespace Control
{
    /// <summary>
    /// Other controllers reach this class through ControlBase&lt;BagCtrl&gt;.GetIntance(), and
    /// AddRewardType and AddRewardList use that same accessor to call back into this class's
    /// AddBagItem.
    /// </summary>
    public class BagCtrl : ControlBase<BagCtrl>
    {
        /// <summary>
        /// Most methods read bagList.list without a null check, so they need InitFuncRecordData or
        /// a bag list response to have run first; only _getBagList creates an empty list on demand.
        /// </summary>
        private GameNetCenter.LocalDataType.BagList bagList;
        /// <summary>
        /// Like bagList, this is null after ClearFuncRecordData, and only _GetCollectList fills it
        /// in lazily; the other collection methods dereference it directly.
        /// </summary>
        private GameNetCenter.LocalDataType.CollectList collectList;

        /// <summary>
        /// Both handlers replace the whole list object, so any list reference a caller took before
        /// a response arrives stops tracking the controller's state.
        /// </summary>
        public override void InitControl()
        {
            GameNetCenter.NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_BAGLIST, onGetBaseInfo);
            GameNetCenter.NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_COLLECT, this.onGetCollectInfo);
        }

        public override void InitFuncRecordData()
        {
            // The controller takes the record data's own list objects, so later adds and removals
            // change the record data's lists too.
            bagList = GameNetCenter.Server.GetIntance().GetUserRecordData().bagList;
            collectList = GameNetCenter.Server.GetIntance().GetUserRecordData().collectList;

            // There is one OnMsgBack call per list, the same count the two network handlers make
            // when they load the lists from the server.
            RecordDataCtrl.GetIntance().OnMsgBack();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        }

        public override void ClearFuncRecordData()
        {
            // Clearing before nulling empties the shared list object itself, so the record data
            // object and any caller holding the list from GetCollectList or GetBagItemList also
            // see it emptied.
            bagList.list.Clear();
            bagList = null;
            collectList.list.Clear();
            collectList = null;
        }

        private void onGetBaseInfo(string data)
        {
            // OnMsgBack is called before parsing, so it still runs if the JSON then fails to
            // parse.
            RecordDataCtrl.GetIntance().OnMsgBack();
            // The parsed object replaces bagList entirely; entries are not merged with the current
            // bag.
            bagList = JsonMapper.ToObject<LocalDataType.BagList>(data);
        }

        private void onGetCollectInfo(string data)
        {
            RecordDataCtrl.GetIntance().OnMsgBack();
            collectList = JsonMapper.ToObject<LocalDataType.CollectList>(data);
        }

        /// <summary>
        /// Creates an empty bag on first use, so GetBagList never returns null, unlike the direct
        /// bagList reads elsewhere in the class.
        /// </summary>
        private GameNetCenter.LocalDataType.BagList _getBagList()
        {
            if (bagList == null)
            {
                bagList = new GameNetCenter.LocalDataType.BagList();
                bagList.list = new List<GameNetCenter.LocalDataType.BagItemData>();
            }
            return bagList;
        }

        public GameNetCenter.LocalDataType.BagList GetBagList()
        {
            return _getBagList();
        }
        /// <summary>
        /// 添加背包物品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="count"></param>
        public bool AddBagItem(int id, int count,bool tip = true)
        {
            // The config is looked up before any branch because the currency test and the tip text
            // both need its base_type, sub_type and name.
            Dictionary<string, LitJson.JsonData> dicConfig = GetConfigData(Constant.GAME_DATA_ITEM, id);
            // Currency items never enter bagList; their amounts go to the owning controller and
            // the method returns true without adding a bag entry.
            if ((int)dicConfig["base_type"] == (int)Type.ItemType.CUR)
            {
                // Only the coin sub_type also records daily income and sends the tip and NEW_ITEM
                // events; gold and flower gains send no events from here.
                if ((int)dicConfig["sub_type"] == (int)Type.ItemSubType.CION)
                {
                    ControlBase<PlayerCtrl>.GetIntance().AddMoney(count, false);
                    ControlBase<DailyDataCtrl>.GetIntance().AddOtherIn(Type.DailyOtherType.REWARD, count);
                    // With tip false the coin is still added and logged, only the UI events are
                    // skipped.
                    if (!tip)
                    {
                        return true;
                    }
                    EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "获取道具:" + (string)dicConfig["name"] + Common.ColorText("green", "X" + (count.ToString())), 101);
                    EventCenter.Send<int, int>(EventType.NEW_ITEM, id, count);
                }
                else if ((int)dicConfig["sub_type"] == (int)Type.ItemSubType.GOLD)
                {
                    ControlBase<PlayerCtrl>.GetIntance().AddGold(count);
                }
                else if ((int)dicConfig["sub_type"] == (int)Type.ItemSubType.FLOWER)
                {
                    ControlBase<TaskCtrl>.GetIntance().AddRandomTaskFlower(count);
                }

                return true;
            }
            // This wish box id also adds a task, and then falls through so the box itself is still
            // added to the bag like any other item.
            if (id == Constant.CUSTOMER_WISHBOX_ID)
            {
                ControlBase<TaskCtrl>.GetIntance().AddTask(Constant.NEW_WISH_ITEM_TASK);
            }

            // At most one entry exists per id, since new entries are only appended when this loop
            // finds none; a match adds to its count and returns.
            foreach (GameNetCenter.LocalDataType.BagItemData data in bagList.list)
            {
                if (data.id == id)
                {
                    data.count += count;
                    // tip false suppresses ITEM_COUNT_UPDATE as well as the on-screen tip, so
                    // listeners relying on that event do not refresh.
                    if (!tip)
                    {
                        return true;
                    }
                    EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "获取道具:" + (string)dicConfig["name"] + Common.ColorText("green", "X" + (count.ToString())), id);
                    EventCenter.Send<int, int>(EventType.NEW_ITEM, id, count);
                    EventCenter.Send<int>(EventType.ITEM_COUNT_UPDATE, id);
                    return true;
                }
            }

            // No matching entry was found, so a new one is appended with the requested count.
            GameNetCenter.LocalDataType.BagItemData newData = new GameNetCenter.LocalDataType.BagItemData();
            newData.id = id;
            newData.count = count;
            newData.sta = 0; //0:未标记  || 1 已标记
            bagList.list.Add(newData);

            // Every path returns true, so callers cannot use the result to detect a failed add.
            if(!tip){
                return true;
            }
            EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 2, "获取道具:" + (string)dicConfig["name"] + Common.ColorText("green", "X" + (count.ToString())), id);
            EventCenter.Send<int, int>(EventType.NEW_ITEM, id, count);
            EventCenter.Send<int>(EventType.ITEM_COUNT_UPDATE, id);
            return true;
        }

        /// <summary>
        /// Only the TABLE use type does anything; it forwards typeId and itemId to TableCtrl, and
        /// any other type returns with no effect.
        /// </summary>
        public void UseBagItem(int itemId,Type.ItemUseType type,int typeId)
        {
            Dictionary<string, LitJson.JsonData> itemConfig = this.GetConfigData(Constant.GAME_DATA_ITEM, itemId);
            if (type == Type.ItemUseType.TABLE)
            {
                ControlBase<TableCtrl>.GetIntance().UseItem(typeId, itemId);
            }
        }

        /// <summary>
        /// 使用道具
        /// </summary>
        public bool UseBagItem(int id, int count)
        {
            Dictionary<string, LitJson.JsonData> itemConfig = this.GetConfigData(Constant.GAME_DATA_ITEM, id);
            // Currency is spent from its owning controller after a balance check; for example,
            // spending 50 coins with 30 on hand sends the shortage tip and returns false with
            // nothing deducted.
            if ((int)itemConfig["base_type"] == (int)Type.ItemType.CUR)
            {
                if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.CION)
                {
                    if (ControlBase<PlayerCtrl>.GetIntance().GetMoney() < count)
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                        return false;
                    }
                    ControlBase<PlayerCtrl>.GetIntance().UseMoney(count,true);
                    // Coin spending is also recorded as a daily cost, mirroring AddOtherIn in
                    // AddBagItem.
                    ControlBase<DailyDataCtrl>.GetIntance().AddOtherCost(Type.DailyOtherType.REWARD, count);
                }
                else if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.GOLD)
                {
                    if (ControlBase<PlayerCtrl>.GetIntance().GetGold() < count)
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "元宝不足");
                        return false;
                    }
                    ControlBase<PlayerCtrl>.GetIntance().UseGold(count);
                }
                else if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.FLOWER)
                {
                    // A flower shortage returns false without sending a UI tip, unlike the coin
                    // and gold branches.
                    if (ControlBase<TaskCtrl>.GetIntance().GetRandomTaskFlower() < count)
                    {
                        return false;
                    }
                    ControlBase<TaskCtrl>.GetIntance().UseRandomTaskFlower(count);
                }

                // A currency sub_type other than coin, gold or flower falls through to here and
                // returns true without spending anything.
                return true;
            }

            foreach (GameNetCenter.LocalDataType.BagItemData data in bagList.list)
            {
                if (data.id == id)
                {
                    // The count check happens before any deduction, so a failed use leaves the
                    // entry unchanged.
                    if (data.count == 0 ||  data.count < count)
                    {
                        EventCenter.Send<string>(EventType.UI_TIP, "数量不足,无法使用");
                        return false;
                    }
                    this.UseItemEffect(id, count);
                    if(count > data.count)
                    {
                        this.UseItemEffect(id, data.count);
                    }else
                    {
                        this.UseItemEffect(id, count);
                    }
                    // For example, 5 held and 3 used leaves 2; 5 held and 5 used leaves 0, which
                    // removes the entry below.
                    data.count -= count;
                    // The clamp keeps the stored count from going below zero.
                    data.count = Math.Max(0, data.count);

                    // Emptied entries are removed so the bag holds no zero-count items;
                    // RemoveBagItem sends ITEM_ADD_REMOVE before ITEM_COUNT_UPDATE is sent here.
                    if (data.count == 0)
                    {
                        this.RemoveBagItem(id);
                    }
                    EventCenter.Send<int>(EventType.ITEM_COUNT_UPDATE,id);
                    return true;
                }
            }
            // An id with no bag entry returns false without a tip.
            return false;
        }
        public void RemoveBagItem(int id)
        {
            // Only the first entry with the id is removed; the break stops the index loop right
            // after RemoveAt changes the list's positions.
            for (int i = 0; i < bagList.list.Count; i++)
            {
                if (bagList.list[i].id == id)
                {
                    bagList.list.RemoveAt(i);
                    EventCenter.Send(EventType.ITEM_ADD_REMOVE);
                    break;
                }
            }
        }

        private void UseItemEffect(int id, int count)
        {
            
        }

        /// <summary>
        /// 按物品类型获取物品列表
        /// </summary>
        public List<int[]> GetBagIdList(Type.ItemType type)
        {
            // Each row is {id, count, 0, lv}; the third slot is always 0 here, and rows stay in
            // bag order, unsorted.
            List<int[]> list = new List<int[]>();
            foreach (GameNetCenter.LocalDataType.BagItemData item in bagList.list)
            {
                Dictionary<string, LitJson.JsonData> dicConfig = GetConfigData(Constant.GAME_DATA_ITEM, item.id);
                // Entries with count 0 are skipped, so an item whose count reached zero without
                // going through RemoveBagItem is not listed.
                if ((int)dicConfig["base_type"] == (int)type && item.count > 0)
                {
                    list.Add(new int[] { item.id, item.count, 0, (int)dicConfig["lv"] });
                }
            }
            return list;
        }
        /// <summary>
        /// 按物品类型 获取物品列表
        /// </summary>
        public List<int[]> GetBagSubIdList(Type.ItemType type,int subType)
        {
            // The filter matches both base_type and sub_type, and the rows use the same {id,
            // count, 0, lv} layout as GetBagIdList.
            List<int[]> list = new List<int[]>();
            foreach (GameNetCenter.LocalDataType.BagItemData item in bagList.list)
            {
                Dictionary<string, LitJson.JsonData> dicConfig = GetConfigData(Constant.GAME_DATA_ITEM, item.id);
                if ((int)dicConfig["base_type"] == (int)type && (int)dicConfig["sub_type"] == subType && item.count > 0)
                {
                    list.Add(new int[] { item.id, item.count, 0, (int)dicConfig["lv"] });
                }
            }
            // Sorts by id ascending; for example, ids 30, 12 and 21 come out as 12, 21, 30.
            list.Sort((int[] a, int[] b) => { return a[0] - b[0]; });
            return list;
        }

        /// <summary>
        /// 按物品类型 获取物品列表
        /// </summary>
        public List<int[]> GetItemAllIdList(Type.ItemType type, int subType)
        {
            // Starts from the owned items of this type and sub type, then adds every config item
            // of that type and sub type that the player does not own, with count 0.
            List<int[]> list = GetBagSubIdList(type, subType);
            Dictionary<int, Dictionary<string, LitJson.JsonData>> itemConfigList = GetConfig(Constant.GAME_DATA_ITEM);
            foreach (var config in itemConfigList)
            {
                Dictionary<string, LitJson.JsonData> dicConfig = config.Value;
                if ((int)dicConfig["base_type"] == (int)type && (int)dicConfig["sub_type"] == subType)
                {
                    // isExist is true when the id is not yet in the list; it turns false when an
                    // owned row already has the id, which prevents duplicate rows.
                    bool isExist = true;
                    int itemId = (int)dicConfig["id"];
                    foreach (int[] itemInfo in list)
                    {
                        if(itemInfo[0] == itemId)
                        {
                            isExist = false;
                            break;
                        }
                    }
                    if (isExist)
                    {
                        // Unowned items get the same {id, count, 0, lv} layout with count 0, so
                        // callers can tell owned from unowned by the second slot.
                        list.Add(new int[] { itemId, 0, 0, (int)dicConfig["lv"] });
                    }
                }
            }   
            // The list is sorted again because the unowned rows were appended after the sorted
            // owned rows; for example, owned 12 and 30 plus unowned 21 gives 12, 21, 30.
            list.Sort((int[] a, int[] b) => { return a[0] - b[0]; });
            return list;
        }

        /// <summary>
        /// 按物品类型 获取物品列表
        /// </summary>
        public List<LocalDataType.BagItemData> GetBagItemList(Type.ItemType type)
        {
            // Returns the live bag entry objects rather than copies, so changing an entry's count
            // through this list changes the bag.
            List<LocalDataType.BagItemData> list = new List<LocalDataType.BagItemData>();
            foreach (GameNetCenter.LocalDataType.BagItemData item in bagList.list)
            {
                Dictionary<string, LitJson.JsonData> dicConfig = GetConfigData(Constant.GAME_DATA_ITEM, item.id);
                if ((int)dicConfig["base_type"] == (int)type && item.count > 0)
                {
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取背包中 某个物品数据
        /// </summary>
        public GameNetCenter.LocalDataType.BagItemData GetBagDataInfo(int id)
        {
            // Returns the live entry or null; currency items never have one because AddBagItem
            // keeps them out of the bag.
            foreach (GameNetCenter.LocalDataType.BagItemData data in bagList.list)
            {
                if (data.id == id)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取物品数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetItemCount(int id)
        {
            Dictionary<string, LitJson.JsonData> itemConfig = this.GetConfigData(Constant.GAME_DATA_ITEM, id);
            // Currency counts come from the controller that stores them, which matches where
            // AddBagItem and UseBagItem put and take them.
            if ((int)itemConfig["base_type"] == (int)Type.ItemType.CUR)
            {
                if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.CION)
                {
                    return ControlBase<PlayerCtrl>.GetIntance().GetMoney();
                }
                else if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.GOLD)
                {
                    return ControlBase<PlayerCtrl>.GetIntance().GetGold();
                }
                else if ((int)itemConfig["sub_type"] == (int)Type.ItemSubType.FLOWER)
                {
                    return ControlBase<TaskCtrl>.GetIntance().GetRandomTaskFlower();
                }
                // A currency item with any other sub_type reports 0.
                return 0;
            }
            foreach (GameNetCenter.LocalDataType.BagItemData data in bagList.list)
            {
                if (data.id == id)
                {
                    return data.count;
                }
            }
            // Items not in the bag report 0 rather than failing.
            return 0;
        }

        public void AddReward(int rewardId, int count = 1, bool tip = true)
        {
            // A reward config gives a type and a reward_list; an empty reward_list grants nothing.
            Dictionary<string, LitJson.JsonData> rewardConfig = this.GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
            int rewardType = (int)rewardConfig["type"];
            LitJson.JsonData idList = rewardConfig["reward_list"];
            if (idList.Count > 0)
            {
                // For the random type, GetRandMoney rolls the item and amount, and the result is
                // always granted as an ITEM reward.
                if (rewardType == (int)Type.RewardType.RANDITEM)
                {
                    int itemId = 0;
                    int mcount = 0;
                    this.GetRandMoney(idList, ref itemId, ref mcount);
                    this.AddRewardType(Type.RewardType.ITEM, itemId, mcount, count, tip);
                }
                else
                {
                    // Other reward types read reward_list as {id, amount}; for example, {3001, 5}
                    // with count 3 grants 15 through AddRewardType.
                    this.AddRewardType((Type.RewardType)rewardType, (int)idList[0], (int)idList[1], count, tip);
                }
            }
        }

        /// <summary>
        /// mCount is the per-reward amount and count the number of times the reward is given; item
        /// and table grants use their product, while collect grants use mCount alone.
        /// </summary>
        private void AddRewardType(Type.RewardType type, int itemId, int mCount, int count,bool tip = true)
        {
            if (type == Type.RewardType.CUSTOMER)
            {
                ControlBase<CustomerCtrl>.GetIntance().AddCustomer(itemId);
            }
            else if (type == Type.RewardType.MENU)
            {
                ControlBase<MenuCtrl>.GetIntance().AddMenuItem(itemId);
            }
            else if(type == Type.RewardType.CLERK)
            {
                ControlBase<ClerkCtrl>.GetIntance().AddNewClerk(itemId);
            }
            else if (type == Type.RewardType.ITEM)
            {
                // For example, mCount 5 and count 3 add 15 of the item.
                ControlBase<BagCtrl>.GetIntance().AddBagItem(itemId, mCount * count, tip);
            }
            else if (type == Type.RewardType.TABLE)
            {
                // Table rewards go to TableCtrl's own bag, not to bagList.
                ControlBase<TableCtrl>.GetIntance().AddTableBagItem(itemId, mCount * count);
            }
            else if (type == Type.RewardType.BUFF)
            {
                EventCenter.Send<int>(EventType.NEW_SCENE_BUFF,itemId);
            }
            else if (type == Type.RewardType.COLLECT)
            {
                // The count multiplier is not applied to collection items.
                this.AddCollectItem(itemId, mCount);
            } else if(type == Type.RewardType.TASK)
            {
                ControlBase<TaskCtrl>.GetIntance().AddTask(itemId);
            }
        }

        // 获取随机货币金额
        private void GetRandMoney(LitJson.JsonData reward, ref int rewardId, ref int count)
        {
            // A two-element list is {id, amount} and is used as is.
            if (reward.Count == 2)
            {
                rewardId = (int)reward[0];
                count = (int)reward[1];
            }
            else if (reward.Count == 4)
            {
                // Four elements mean {sign, id, min, max}; UnityEngine.Random.Range with int
                // arguments excludes its upper bound, so the +1 makes max reachable.
                int num = UnityEngine.Random.Range((int)reward[2], (int)reward[3] + 1);
                if ((int)reward[0] == 2)
                {
                    // A first element of 2 makes the amount negative; for example, {2, 3001, 5,
                    // 10} may roll 7 and return id 3001 with count -7.
                    num = -num;
                }
                rewardId = (int)reward[1];
                count = num;
            }
        }

        /// <summary>
        /// Grants records built by GetRewardData, so random amounts rolled there are the ones
        /// granted here; each record's type chooses the controller that receives it.
        /// </summary>
        public void AddRewardList(List<itemReward> rewardList)
        {
            foreach (itemReward data in rewardList)
            {
                int id = data.id;
                int count = data.count;
                if (data.type == (int)Type.RewardType.CUSTOMER)
                {
                    ControlBase<CustomerCtrl>.GetIntance().AddCustomer(id);
                }
                else if (data.type == (int)Type.RewardType.MENU)
                {
                    ControlBase<MenuCtrl>.GetIntance().AddMenuItem(id);
                }
                else if(data.type == (int)Type.RewardType.CLERK)
                {
                    ControlBase<ClerkCtrl>.GetIntance().AddNewClerk(id);
                }
                else if (data.type == (int)Type.RewardType.ITEM)
                {
                    // The item amount is count times rewardCount; for example, count 2 and
                    // rewardCount 10 add 20. tip takes its default of true, so every item grant
                    // shows a tip.
                    ControlBase<BagCtrl>.GetIntance().AddBagItem(id, count * data.rewardCount);
                }
                else if (data.type == (int)Type.RewardType.TABLE)
                {
                    ControlBase<TableCtrl>.GetIntance().AddTableBagItem(id, count * data.rewardCount);
                }else if(data.type == (int)Type.RewardType.BUFF)
                {
                    EventCenter.Send<int>(EventType.NEW_SCENE_BUFF,id);
                }
                else if (data.type == (int)Type.RewardType.COLLECT)
                {
                    // Collection grants use count alone, not count times rewardCount.
                    this.AddCollectItem(id, count);
                }
                else if (data.type == (int)Type.RewardType.TASK)
                {
                    ControlBase<TaskCtrl>.GetIntance().AddTask(id);
                }
            }
        }

        /// <summary>
        /// 根据数据获取奖励列表
        /// </summary>
        public List<itemReward> GetRewardData(LitJson.JsonData idList)
        {
            List<itemReward> list = new List<itemReward>();
            // Each entry is either {rewardId} or {rewardId, count}; a missing count means 1.
            for (int i = 0; i < idList.Count; i++)
            {
                int count = 1;
                if(idList[i].Count > 1)
                {
                    count = (int)idList[i][1];
                }
                int rewardId = (int)idList[i][0];
                itemReward data = this.GetRewardData(rewardId, count);
                // Null results from reward configs with nothing to build are dropped, so the
                // result may be shorter than idList.
                if (data != null)
                {
                    list.Add(data);
                }
            }
            return list;
        }


        /// <summary>
        /// 根据数据获取奖励列表
        /// </summary>
        public List<itemReward> GetRewardData(List<int> idList)
        {
            // Every reward id is built with a count of 1.
            List<itemReward> list = new List<itemReward>();
            for (int i = 0; i < idList.Count; i++)
            {
                int count = 1;
                int rewardId = idList[i];
                itemReward data = this.GetRewardData(rewardId, count);
                if (data != null)
                {
                    list.Add(data);
                }
            }
            return list;
        }

        /// <summary>
        /// 根据数据获取奖励列表
        /// </summary>
        public itemReward GetRewardData(int rewardId,int count)
        {
            // Builds one itemReward from the reward config; any random amount is rolled here,
            // once, so the same record can be shown and then granted with the same value.
            Dictionary<string, LitJson.JsonData> rewardConfig = this.GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
            int rewardType = (int)rewardConfig["type"];
            LitJson.JsonData idList = rewardConfig["reward_list"];

            // reward_list is {sign, id, min, max}; the amount is rolled from min to max inclusive
            // and the record type becomes ITEM.
            if (rewardType == (int)Type.RewardType.RANDITEM)
            {
                int mcount = UnityEngine.Random.Range((int)idList[2],(int)idList[3] + 1);
                
                itemReward data = new itemReward();
                data.rewardId = rewardId;
                data.id = (int)idList[1];
                data.type = (int)Type.RewardType.ITEM;
                data.count = count;
                // Only a first element of 1 keeps the amount positive; any other value negates it.
                // For example, {1, 3001, 2, 4} gives rewardCount 2, 3 or 4.
                if ((int)idList[0] == 1) {
                    data.rewardCount = mcount;
                }else {
                    data.rewardCount = -mcount;
                }
                return data;
            }
            else if (rewardType == (int)Type.RewardType.SHAIZI)
            {
                itemReward data = new itemReward();
                data.rewardId = rewardId;
                data.id = (int)idList[1];
                data.type = rewardType;
                data.count = count;
                // This branch reads the range from elements 1 and 2, where the random item branch
                // uses 2 and 3, and element 1 is also stored as the id.
                int mcount = UnityEngine.Random.Range((int)idList[1], (int)idList[2] + 1);
                if ((int)idList[0] == 1)
                {
                    data.rewardCount = mcount;
                }
                else
                {
                    data.rewardCount = -mcount;
                }
                return data;
                
            }
            else if (idList.Count > 0)
            {
                // Any other type reads reward_list as {id, amount}; an empty reward_list falls
                // through to null.
                itemReward data = new itemReward();
                data.rewardId = rewardId;
                data.id = (int)idList[0];
                data.type = rewardType;
                data.count = count;
                data.rewardCount = (int)idList[1];
                return data;
            }
            return null;
        }

        /// <summary>
        /// Sums level times count over all food items in the bag; for example, a level 3 food held
        /// 4 times and a level 2 food held once give 14.
        /// </summary>
        public int GetTotalFoodItemStar()
        {
            int count = 0;
            foreach (GameNetCenter.LocalDataType.BagItemData data in bagList.list)
            {
                Dictionary<string, LitJson.JsonData> itemConfig = this.GetConfigData(Constant.GAME_DATA_ITEM, data.id);
                if ((int)itemConfig["base_type"] == (int)Type.ItemType.FOOD)
                {
                    count += (int)itemConfig["lv"] * data.count;
                }
            }
            return count;
        }

        public List<itemReward> GetRewardBoxItem(int boxId, int count)
        {
            // Returns an empty list for anything that is not a box or whose effect_type is neither
            // RANDOM_ITEM nor ITEM.
            Dictionary<string, LitJson.JsonData> boxConfig = GetConfigData(Constant.GAME_DATA_ITEM, boxId);
            List<itemReward> rewardItemList = new List<itemReward>();
            if ((int)boxConfig["base_type"] != (int)Type.ItemType.BOX)
            {
                return rewardItemList;
            }

            Type.EffectType effectType = (Type.EffectType)(int)boxConfig["effect_type"];
            if (effectType != Type.EffectType.RANDOM_ITEM && effectType != Type.EffectType.ITEM)
            {
                return rewardItemList;
            }
            LitJson.JsonData effectValue = boxConfig["effect_value"];
            Type.ItemSubType subType = (Type.ItemSubType)(int)boxConfig["sub_type"];
            // Coin boxes use effect_value {id, min, max} and always yield exactly one reward,
            // whatever count is passed.
            if (subType == Type.ItemSubType.CION)
            {
                int cionCount = UnityEngine.Random.Range((int)effectValue[1], (int)effectValue[2] + 1);
                itemReward reward = new itemReward();
                reward.count = 1;
                reward.id = (int)effectValue[0];
                reward.rewardCount = cionCount;
                reward.type = (int)Type.RewardType.ITEM;
                rewardItemList.Add(reward);
            }
            else if (subType == Type.ItemSubType.GOLD && effectType == Type.EffectType.RANDOM_ITEM)
            {
                // effect_value entries here are {id, amount, weight}; each list row pairs the
                // entry index with its weight so that a weighted pick can be mapped back to its
                // entry.
                List<int[]> list = new List<int[]>();
                for (int i = 0; i < (int)effectValue.Count; i++)
                {
                    list.Add(new int[2] { i, (int)effectValue[i][2] });
                }
                // One weighted draw per opened box, so opening 3 boxes yields 3 separate rewards,
                // and the same entry can come up more than once.
                for (int i = 0; i < (int)count; i++)
                {
                    int order = Common.RandomId(list);
                    // The index returned by Common.RandomId selects a row of list, whose first
                    // slot is the position in effect_value.
                    int id = list[order][0];

                    LitJson.JsonData itemInfo = effectValue[id];
                    itemReward reward = new itemReward();
                    reward.id = (int)itemInfo[0];
                    reward.type = (int)Type.RewardType.ITEM;
                    reward.count = 1;
                    reward.rewardCount = (int)itemInfo[1];
                    rewardItemList.Add(reward);
                }
            }
            else if (subType == Type.ItemSubType.FLOWER && effectType == Type.EffectType.RANDOM_ITEM)
            {
                List<int[]> list = new List<int[]>();
                for (int i = 0; i < effectValue.Count; i++)
                {
                    list.Add(new int[2] { i, (int)effectValue[i][2] });
                }
                for (int i = 0; i < count; i++)
                {
                    int order = Common.RandomId(list);
                    int id = list[order][0];

                    LitJson.JsonData itemInfo = effectValue[id];
                    itemReward reward = new itemReward();
                    reward.id = (int)itemInfo[0];
                    // Flower boxes give TABLE rewards, so the granted amount goes to TableCtrl's
                    // table bag rather than bagList.
                    reward.type = (int)Type.RewardType.TABLE;
                    reward.count = 1;
                    reward.rewardCount = (int)itemInfo[1];
                    rewardItemList.Add(reward);
                }
            }
            else if (subType == Type.ItemSubType.FLOWER && effectType == Type.EffectType.ITEM)
            {
                // Fixed-content boxes list every entry once and put the box count in reward.count,
                // so the amount granted is count times amount; for example, 2 boxes with an entry
                // {3001, 5} grant 10.
                for (int i = 0; i < effectValue.Count; i++)
                {
                    LitJson.JsonData itemInfo = effectValue[i];
                    itemReward reward = new itemReward();
                    reward.id = (int)itemInfo[0];
                    reward.type = (int)Type.RewardType.TABLE;
                    reward.count = count;
                    reward.rewardCount = (int)itemInfo[1];
                    rewardItemList.Add(reward);
                }
            }
            else if (subType == Type.ItemSubType.GOLD && effectType == Type.EffectType.ITEM)
            {
                for (int i = 0; i < (int)effectValue.Count; i++)
                {
                    LitJson.JsonData itemInfo = effectValue[i];
                    itemReward reward = new itemReward();
                    reward.id = (int)itemInfo[0];
                    reward.type = (int)Type.RewardType.ITEM;
                    reward.count = count;
                    reward.rewardCount = (int)itemInfo[1];
                    rewardItemList.Add(reward);
                }
            }
            return rewardItemList;
        }

        /// <summary>
        /// Fills one reward row's name, count and icon from the config table that matches
        /// rewardType; an unknown rewardType changes only what the reset lines set.
        /// </summary>
        public void RefreshRewardList(Text txtName, Text txtCount, Image imgIcon, int id, int rewardType, int count,int rewardId = 0) {
            // Text, color and scale are reset first so that a reused row does not keep values from
            // an earlier reward in branches that leave them unset, such as an empty count for
            // collection rewards.
            txtCount.text = "";
            txtCount.color = Color.white;
            imgIcon.transform.localScale = Vector3.one;
            if (rewardType == (int)Type.RewardType.CUSTOMER){
                Dictionary<string, LitJson.JsonData> customerConfig = GameMgr.GameDataConfig.getConfigData(Constant.GAME_DATA_CUSTOMER, id);
                imgIcon.sprite = Common.GetCustomerRoleSpr((string)customerConfig["res_name"]);
                txtCount.text = "";
                txtName.text = (string)customerConfig["name"];
            }else if (rewardType == (int)Type.RewardType.MENU){
                Dictionary<string, LitJson.JsonData> menuConfig = GameMgr.GameDataConfig.getConfigData(Constant.GAME_DATA_MENU, id);
                imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + (string)menuConfig["icon"]);
                txtCount.text = count.ToString();
                txtName.text = (string)menuConfig["name"];
            }else if (rewardType == (int)Type.RewardType.CLERK){
                Dictionary<string, LitJson.JsonData> clerkConfig = GameMgr.GameDataConfig.getConfigData(Constant.GAME_DATA_CLERK, id);
                imgIcon.sprite = Common.GetClerkRoleSpr((string)clerkConfig["res_name"]);
                txtCount.text = "";
                txtName.text = (string)clerkConfig["name"];
            }else if (rewardType == (int)Type.RewardType.ITEM) {
                Dictionary<string, LitJson.JsonData> itemInfo = GameMgr.GameDataConfig.getConfigData(Constant.GAME_DATA_ITEM, id);
                if(id == 101) {
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.UI_PUBLIC + "-JinBi_Da");
                }else {
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + (string)itemInfo["icon"]);
                }
                
                txtName.text = (string)itemInfo["name"];
                // Currency counts may be negative after a signed random roll; they are shown green
                // when above zero and red otherwise, and the count label is forced visible.
                if((int)itemInfo["base_type"] == (int)GameBase.Type.ItemType.CUR){
                    txtCount.text = count.ToString();
                    txtCount.gameObject.SetActive(true);
                    if(count > 0) {
                        txtCount.color = GameBase.Constant.ColorGreen;
                    }else {
                        txtCount.color = GameBase.Constant.ColorRed;
                    }
                }else {
                    txtCount.text = count.ToString();
                }
            }else if (rewardType == (int)Type.RewardType.TABLE) {
                Dictionary<string, LitJson.JsonData> tableConfig = GameMgr.GameDataConfig.getConfigData(Constant.GAME_DATA_MAP_RES_LV, id);
                imgIcon.sprite = Common.GetTableSpr((string)tableConfig["table_name"]);
                txtCount.text = count.ToString();
                txtName.text = (string)tableConfig["name"];
                // Table icons are scaled down to 0.6; the scale was reset at the top so that later
                // rows of other types start from full size.
                imgIcon.transform.localScale = Vector3.one * 0.6f;
            }else if(rewardType == (int)Type.RewardType.TASK) {
                txtName.text = "任务";
                txtCount.text = "";
                imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + "item_none");
            }else if (rewardType == (int)Type.RewardType.COLLECT) {
                Dictionary<string, LitJson.JsonData> collectionConfig = GetConfigData(Constant.GAME_DATA_COLLECTION, id);
                imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + (string)collectionConfig["icon"]);
                txtName.text = (string)collectionConfig["name"];
                imgIcon.transform.localScale = Vector3.one*0.6f;
            }else if (rewardType == (int)Type.RewardType.BUFF){
                // Buff rows with a reward id take their name from the reward config; without one a
                // fixed label is shown.
                if(rewardId > 0) {
                    Dictionary<string, LitJson.JsonData> rewardConfig = GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.UI_MAIN + "-BenYue_RenQi");
                    txtName.text = (string)rewardConfig["name"];
                }else {
                    txtName.text = "人气";
                    txtCount.text = "";
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.UI_MAIN + "-BenYue_RenQi"); 
                }
            }else if (rewardType == (int)Type.RewardType.SHAIZI) {
                // Dice rows always show the count; only the name source depends on whether a
                // reward id is given.
                if(rewardId > 0) {
                    Dictionary<string, LitJson.JsonData> rewardConfig = GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + "shaizi");
                    txtName.text = (string)rewardConfig["name"];
                    txtCount.gameObject.SetActive(true);
                    txtCount.text = count.ToString();
                }else {
                    txtName.text = "步数";
                    txtCount.text = count.ToString();
                    imgIcon.sprite = GameMgr.TextrueManager.GetUISpr(Constant.ITEM_ICON_PRE + "shaizi");
                }
            }
            // SetNativeSize runs last so that the image takes the size of whichever sprite the
            // branch assigned.
            imgIcon.SetNativeSize();
        }
        /// <summary>
        /// Opens the detail popup that matches the reward type; task rewards and buff or dice
        /// rewards without a reward id do nothing.
        /// </summary>
        public void OnClickReward(int id, int type, int count,int rewardId = 0) {
            if(type== (int)GameBase.Type.RewardType.CUSTOMER){//客户
                CustomerInfoData data = new CustomerInfoData();
                data.customerId = id;
                data.showType = DlgShowType.SHOP;
                data.money = 0;
                UIMgr.PopupUI(Constant.UI_CUSTOMER, data);
            }else if(type == (int)GameBase.Type.RewardType.MENU) {//信息
                FoodInfoData data = new FoodInfoData();
                data.foodId = id;
                data.showType = DlgShowType.SHOP;
                UIMgr.PopupUI(Constant.UI_INFORMATION, data);
            }else if(type==(int)GameBase.Type.RewardType.CLERK){
                ClerkInfoData data = new ClerkInfoData();
                data.clerkId = id;
                data.type = DlgShowType.BAG;
                UIMgr.PopupUI(Constant.UI_CLERK_INFO, data);
            }else if(type==(int)GameBase.Type.RewardType.ITEM) {
                // Item and table popups both receive the list {0, id, count}.
                List<int> dataList = new List<int>();
                dataList.Add(0);
                dataList.Add(id);
                dataList.Add(count);

                UIMgr.PopupUI(Constant.UI_TIP_ITEM, dataList);
            }else if(type == (int)GameBase.Type.RewardType.TABLE) {
                List<int> dataList = new List<int>();
                dataList.Add(0);
                dataList.Add(id);
                dataList.Add(count);

                UIMgr.PopupUI(Constant.UI_TIP_TABLE, dataList);
            }
            else if(type == (int)GameBase.Type.RewardType.TASK) {
            }else if(type == (int)GameBase.Type.RewardType.BUFF) {
                // Buff and dice rewards only show their configured name as a tip, and only when a
                // reward id is given.
                if(rewardId > 0) {
                    Dictionary<string, LitJson.JsonData> rewardConfig = GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
                    EventCenter.Send<string>(EventType.UI_TIP, (string)rewardConfig["name"]);
                }
            }else if (type == (int)GameBase.Type.RewardType.SHAIZI){
                if(rewardId > 0) {
                    Dictionary<string, LitJson.JsonData> rewardConfig = GetConfigData(Constant.GAME_DATA_REWARD, rewardId);
                    EventCenter.Send<string>(EventType.UI_TIP, (string)rewardConfig["name"]);
                }
            }
        }

        /// <summary>
        /// 集换列表
        /// </summary>
        private GameNetCenter.LocalDataType.CollectList _GetCollectList()
        {
            // Creates an empty collection on first use; GetCollectList and the other collection
            // methods read collectList directly instead.
            if (collectList == null)
            {
                collectList = new GameNetCenter.LocalDataType.CollectList();
                collectList.list = new List<GameNetCenter.LocalDataType.CollectItemData>();
            }
            return collectList;
        }

        /// <summary>
        /// 获取集换列表
        /// </summary>
        public List<GameNetCenter.LocalDataType.CollectItemData> GetCollectList()
        {
            return collectList.list;
        }
        /// <summary>
        /// 添加集换物品
        /// </summary>
        public bool AddCollectItem(int id, int count)
        {
            // An existing entry only has its count raised and sends no event; NEW_COLLECT_ITEM is
            // sent only when a new entry is added.
            foreach (GameNetCenter.LocalDataType.CollectItemData data in collectList.list)
            {
                if (data.id == id)
                {
                    data.count += count;
                    return true;
                }
            }
            GameNetCenter.LocalDataType.CollectItemData newData = new GameNetCenter.LocalDataType.CollectItemData(id, count);
            collectList.list.Add(newData);
            EventCenter.Send<int, int>(EventType.NEW_COLLECT_ITEM, id, count);
            // Always returns true.
            return true;
        }

        /// <summary>
        /// 是否存在集换
        /// </summary>
        public bool IsCollectExist(int id)
        {
            // Existence only checks for an entry with the id, whatever its count.
            foreach (GameNetCenter.LocalDataType.CollectItemData data in collectList.list)
            {
                if (data.id == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 使用收集品
        /// </summary>
        public bool UseColletItem(int id, int count)
        {
            return true;
        }

        /// <summary>
        /// 获取背包物品详细信息
        /// </summary>
        public Dictionary<string, LitJson.JsonData> GetBagConfigInfo(int id)
        {
            // Scans every item config and matches on its "id" field rather than the dictionary
            // key; returns null when nothing matches.
            foreach (var cfg in GameMgr.GameDataConfig.getConfig(Constant.GAME_DATA_ITEM))
            {
                Dictionary<string, LitJson.JsonData> dataInfo = cfg.Value;
                if ((int)dataInfo["id"] == id)
                {
                    return dataInfo;
                }
            }
            return null;
        }


        /// <summary>
        /// Ids come out in collection order, one per entry.
        /// </summary>
        public List<int> GetCollectIdList()
        {
            List<int> list = new List<int>();
            foreach (GameNetCenter.LocalDataType.CollectItemData data in collectList.list)
            {
                list.Add(data.id);
            }
            return list;
        }

        public int CollectCount
        {
            // Counts collection entries, not the sum of their counts.
            get { return collectList.list.Count; }
        }


        /// <summary>
        /// Builds one row per collection config entry, marked UNLOCK when the player owns that id
        /// and LOCK otherwise.
        /// </summary>
        public List<ShowData> GetCollectionShowList()
        {
            List<ShowData> list = new List<ShowData>();
            Dictionary<int, Dictionary<string, JsonData>> dicConfigs = GameMgr.GameDataConfig.getConfig(Constant.GAME_DATA_COLLECTION);
            
            // The owned ids are fetched once before the loop; Contains is then a linear search per
            // config entry.
            List<int> idList = this.GetCollectIdList();
            foreach (var config in dicConfigs)
            {
                ShowData data = new ShowData();
                data.id = config.Key;
                if(idList.Contains(config.Key))
                {
                    data.isLock = (int)Type.IsLock.UNLOCK;
                }
                else
                {
                    data.isLock = (int)Type.IsLock.LOCK;
                }
                list.Add(data);
            }

            // Sorts by the numeric isLock value in descending order, so rows with the larger
            // IsLock value come first; List.Sort is not stable, so order within each group is not
            // kept.
            list.Sort(
                delegate (ShowData a, ShowData b) {
                    return b.isLock - a.isLock;
                }
            );
            return list;
        }
    }

    /// <summary>
    /// Plain field container for one clerk's displayed stats; it has no behavior of its own.
    /// </summary>
    public class ClerkShowDataList
    {
        public int id;
        public int star;
        public int speed;
        public int glam; //颜值
        public int elo; // 口才
        public int cook; //手艺
        public int power; // 战力
        public int state; // 伙计状态(是否可以使用 0:不可用  1:可用)
    }

}
