/*
 * Keeps the active buffs for one owner and answers how much they change clerks, customers, tables,
 * menu items, costs, income, tips, popularity and moods. AddBuff reads a buff's settings from the
 * data_buff config table and keeps one BuffInfo per main type. That entry's effectList holds one
 * BuffData per source key, each with its own end time. Tick and DelBuff remove single effects; an
 * entry with no effects left is dropped and OnBuffRemove runs. Removal paths collect which buff
 * categories changed and send one EventCenter event per category after the loop. The query methods
 * scan curBuffList on every call and either sum the flat value field or merge attribute lists
 * through combineAttr.
 */
using System;
using System.Collections.Generic;
using LitJson;
using GameMap;
using GameMgr;
using GameNetCenter;
using ProtoBuf;
using BuffInfo = GameNetCenter.LocalDataType.BuffInfo;
using BuffData = GameNetCenter.LocalDataType.BuffData;
using AttrInfo = GameNetCenter.LocalDataType.AttrInfo;

namespace GameBase
{
    /// <summary>
    /// Protobuf contract with include tag 3 bound to GameMap.RoleBuff, so a serialized RoleBuff is
    /// read back as that derived type together with the base list stored in field 1.
    /// </summary>
    [System.Serializable]
    [ProtoContract]
    [ProtoBuf.ProtoInclude(3,typeof(GameMap.RoleBuff))]
    public class BuffBase
    {
        /// <summary>
        /// Active buffs, at most one entry per main type when entries come only from AddBuff. As
        /// protobuf field 1 it is the only buff state written out and read back.
        /// </summary>
        [ProtoMember(1)]
        protected List<BuffInfo> curBuffList = new List<BuffInfo>();

        /// <summary>
        /// Id of a PETimer task tied to this owner, with -1 meaning none; ClearBuff deletes the
        /// task when the id is not negative. NonSerialized and without a ProtoMember, so it is not
        /// part of the saved state.
        /// </summary>
        [NonSerialized]
        public int peTimerId = -1;

        /// <summary>
        /// Parameterless constructor, which protobuf-net uses to create instances while
        /// deserializing.
        /// </summary>
        public BuffBase()
        {

        }

        /// <summary>
        /// Expires effects whose end time has been reached at the given time. An endTime of 0 or
        /// less marks an effect without a time limit, which Tick never removes. Example: an effect
        /// with endTime 1030 goes at Tick(1030) or any later time, while one with endTime 0 stays
        /// until it is deleted.
        /// </summary>
        public virtual void Tick(double time)
        {
            // Category flags, so each change event is sent at most once per Tick even when several
            // buffs of one category lose effects.
            bool needCleker = false;
            bool needCustomer = false;
            bool needTable = false;
            bool needCustomerEnterChange = false;
            bool needMarketRole = false;
            // Walks the list backward so RemoveAt on the current index leaves the entries still to
            // be visited at their positions.
            for (int i = curBuffList.Count - 1; i >= 0; i--)
            {
                // At most one effect per buff is removed per Tick. The break right after Remove
                // leaves the foreach before the enumerator advances, which also keeps the changed
                // list from throwing. A second expired effect on the same buff waits for the next
                // Tick.
                foreach (var item in curBuffList[i].effectList)
                {
                    if (item.endTime > 0 && (time) >= item.endTime)
                    {
                        curBuffList[i].effectList.Remove(item);
                        // Only these five categories raise a change event; effects expiring on
                        // other buff types, such as MENU_ATTR or ALL_COST_DOWN, send nothing.
                        if (curBuffList[i].buff_type == Type.BuffType.CLERK_ATTR)
                        {
                            needCleker = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ATTR)
                        {
                            needCustomer = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.TABLE_ATTR)
                        {
                            needTable = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ENTER)
                        {
                            needCustomerEnterChange = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.POPULAR)
                        {
                            needMarketRole = true;
                        }
                        break;
                    }
                }
                //时间到了 buff取消
                if (curBuffList[i].effectList.Count == 0)
                {
                    // This check runs whether or not an effect was removed this pass, so any entry
                    // whose effect list is empty is dropped. The id is read before RemoveAt so
                    // OnBuffRemove can still be told which buff left.
                    int buffId = curBuffList[i].buffId;
                    curBuffList.RemoveAt(i);
                    OnBuffRemove(buffId, 0);
                }
            }
            // Events go out only after the whole list has been processed, so listeners reading the
            // buffs see the final state.
            if (needCleker)
            {
                EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
            }
            if (needCustomer)
            {
                EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
            }
            if (needTable)
            {
                EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
            }
            if (needCustomerEnterChange)
            {
                EventCenter.Send(EventType.CUSTOMER_ENTER_CHANGE);
            }
            if (needMarketRole)
            {
                EventCenter.Send(EventType.POPULAR_UPDATE);
            }
        }

        /// <summary>
        /// Empties every buff at once without calling OnBuffRemove and without sending any change
        /// event, then cancels the recorded PETimer task if there is one.
        /// </summary>
        public virtual void ClearBuff(string key)
        {
            curBuffList.Clear();
            if (peTimerId >= 0)
            {
                // Deletes the timer task whose id was stored in peTimerId.
                PETimer.GetIntance().DeleteTimeTask(peTimerId);
            }
        }

        /// <summary>
        /// Returns the stored entry for a main type, or null when there is none. AddBuff relies on
        /// this to keep one entry per main type. Because the entry itself is returned, changes made
        /// through it alter the live buff.
        /// </summary>
        public BuffInfo GetMainTypeBuff(int type)
        {
            foreach (var item in curBuffList)
            {
                if (item.mainBuffType == type)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares against the buffId kept on each entry. AddBuff overwrites that id when another
        /// buff of the same main type arrives, so the buff it replaced no longer counts as
        /// existing.
        /// </summary>
        public bool IsBuffExist(int buffId)
        {
            foreach (var item in curBuffList)
            {
                if (item.buffId == buffId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new list of the current buff ids in list order; changing it does not touch
        /// curBuffList.
        /// </summary>
        public List<int> GetBuffIdList()
        {
            List<int> list = new List<int>();
            foreach (var item in curBuffList)
            {
                list.Add(item.buffId);
            }
            return list;
        }

        /// <summary>
        /// Adds or refreshes a buff from its data_buff row and returns true only when a new effect
        /// was appended. A false result has three causes. The same buffId already holds its main
        /// type, and nothing changes. The key already has an effect on that buff, whose end time is
        /// extended. Or, with an empty key, the unkeyed effect already exists and is extended in
        /// the same way.
        /// </summary>
        public virtual bool AddBuff(int buffId, double now, string key)
        {
            // Config row for this buff; every column named below is read by name and cast to int.
            var configData = GameDataConfig.getConfigData("data_buff", buffId);
            int main_type = (int)configData["main_type"];
            int buff_type = (int)configData["buff_type"];
            // end stays 0 when the configured time is 0 or less, and Tick treats 0 as no time
            // limit. Example: now 1000 and time 30 give end 1030, while time 0 gives end 0. Unlike
            // loop_time below, time is added to now without scaling.
            double end = 0;
            if ((int)configData["time"] > 0)
            {
                end = now + (int)configData["time"];
            }
            // Buffs that share a main_type share one BuffInfo entry.
            BuffInfo buffInfo = GetMainTypeBuff(main_type);
            if (buffInfo == null)
            {
                // A new entry copies all its settings from the config row of the buff that created
                // it.
                buffInfo = new BuffInfo();
                buffInfo.buffId = buffId;
                buffInfo.mainBuffType = (int)configData["main_type"];
                buffInfo.buff_type = (Type.BuffType)(int)configData["buff_type"];
                buffInfo.buff_target_type = (Type.BuffTargetType)(int)configData["buff_target_type"];
                buffInfo.buff_target = (int)configData["buff_target"];
                // buff_attr becomes the attribute list that combineAttr later merges for the
                // attribute queries.
                buffInfo.attrList = NewAttrList(configData["buff_attr"]);
                // value is the flat number that the rate, cost, income, tip, popularity and mood
                // queries add up.
                buffInfo.value = (int)configData["value"];
                // overlay 1 makes combineAttr multiply this buff's attributes by its number of
                // effects; any other value counts the buff once.
                buffInfo.overLay = (int)configData["overlay"] == 1;
                buffInfo.effect_type = (Type.BuffEffectType)(int)configData["effect_type"];
                // loop_time is multiplied by 1000, and the first effect time is one loop after
                // now. Example: loop_time 5 and now 20000 give effectLoopTime 5000 and
                // nextEffectTime 25000.
                buffInfo.effectLoopTime = (int)configData["loop_time"] * 1000;
                buffInfo.nextEffectTime = now + buffInfo.effectLoopTime;
                // TIME effects are tied to a point of the game day instead. nextEffectTime starts
                // at the game clock's dayTime for eff_time, and if that moment has already passed
                // at now, it moves on by one loop.
                if (buffInfo.effect_type == Type.BuffEffectType.TIME)
                {
                    buffInfo.nextEffectTime = TimeMgr.GetIntance().GetGameTime().dayTime((int)configData["eff_time"]);
                    if (now >= buffInfo.nextEffectTime)
                    {
                        buffInfo.nextEffectTime = buffInfo.nextEffectTime + buffInfo.effectLoopTime;
                    }
                }
                curBuffList.Add(buffInfo);

            }
            else
            {
                // The same buff is already active, so the method returns at once. Its end times
                // are not refreshed and no effect is added for this key.
                if (buffInfo.buffId == buffId)
                {
                    return false;
                }
                else
                {
                    // A different buff of the same main type takes over the entry, but only the id
                    // changes. The value, attributes, target, overlay and timing read when the
                    // entry was created stay as they were.
                    buffInfo.buffId = buffId;
                }
            }

            // Effects are tracked per source key. A null key also takes this branch, and because a
            // match needs a non-null key, each call with null appends another effect. DelBuff
            // ignores null, so such effects leave only by expiry, DelBuffByMainType or ClearBuff.
            if (key != "")
            {
                foreach (var item in buffInfo.effectList)
                {
                    if (item.key != null && item.key == key)
                    {
                        // A refresh never shortens a duration, because Math.Max keeps the later
                        // end. Example: stored 1020 and new 1030 give 1030, while stored 1030 and
                        // new 1020 keep 1030. A new end of 0 leaves an existing timed end in
                        // place.
                        item.endTime = Math.Max(end, item.endTime);
                        return false;
                    }
                }
                // A key not yet present gets its own effect. That raises effectList.Count, which
                // is the multiplier combineAttr uses when the buff's overlay flag is set.
                BuffData data = new BuffData();
                data.endTime = end;
                data.key = key;
                buffInfo.effectList.Add(data);
            }
            else
            {
                //没有key的buff 重置其持续时间
                foreach (var item in buffInfo.effectList)
                {
                    // All unkeyed sources share one effect stored under the empty string, so
                    // repeated unkeyed adds only extend its end time.
                    if (item.key == "")
                    {
                        item.endTime = Math.Max(end, item.endTime);
                        return false;
                    }
                }
                {
                    // First unkeyed source for this buff; DelBuff with the empty string removes
                    // it.
                    BuffData data = new BuffData();
                    data.endTime = end;
                    data.key = "";
                    buffInfo.effectList.Add(data);
                }
            }
            // True means an effect was appended, either to a new entry or to an existing one.
            return true;
        }


        /// <summary>
        /// Reads each element of buff_attr as a pair, with index 0 as the attribute id and index 1
        /// as its value; an empty array gives an empty list.
        /// </summary>
        protected List<AttrInfo> NewAttrList(JsonData list)
        {
            List<AttrInfo> attrList = new List<AttrInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                AttrInfo info = new AttrInfo();
                info.id = (int)list[i][0];
                info.value = (int)list[i][1];
                attrList.Add(info);
            }
            return attrList;
        }

        /// <summary>
        /// Removes the effect contributed by one source key from every buff that has it, then drops
        /// the buffs left with no effects. The empty string removes unkeyed effects, since AddBuff
        /// stores them under that key; null returns without doing anything.
        /// </summary>
        public virtual void DelBuff(string key)
        {
            if (key == null)
            {
                return;
            }
            bool needCleker = false;
            bool needCustomer = false;
            bool needTable = false;
            bool needCustomerEnterChange = false;
            bool needMarketRole = false;
            // Backward walk so removing index i does not shift entries still to be visited.
            for (int i = curBuffList.Count - 1; i >= 0; i--)
            {
                // Only the first effect with this key is taken from each buff. AddBuff never
                // stores two effects under the same non-null key, so one removal per buff is
                // enough, and the break also leaves the foreach before the changed list is
                // enumerated again.
                foreach (var item in curBuffList[i].effectList)
                {
                    if (item.key == key)
                    {
                        curBuffList[i].effectList.Remove(item);
                        // Same five change categories as in Tick; effects of other buff types are
                        // removed without an event.
                        if (curBuffList[i].buff_type == Type.BuffType.CLERK_ATTR)
                        {
                            needCleker = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ATTR)
                        {
                            needCustomer = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.TABLE_ATTR)
                        {
                            needTable = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ENTER)
                        {
                            needCustomerEnterChange = true;
                        }
                        else if (curBuffList[i].buff_type == Type.BuffType.POPULAR)
                        {
                            needMarketRole = true;
                        }
                        break;
                    }
                }
                // Runs for buffs the key did not touch as well, so any entry whose effect list is
                // already empty is dropped here too.
                if (curBuffList[i].effectList.Count == 0)
                {
                    int buffId = curBuffList[i].buffId;
                    curBuffList.RemoveAt(i);
                    OnBuffRemove(buffId, 0);
                }
            }
            // Events are sent once per category, after all removals are done.
            if (needCleker)
            {
                EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
            }
            if (needCustomer)
            {
                EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
            }
            if (needTable)
            {
                EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
            }
            if (needCustomerEnterChange)
            {
                EventCenter.Send(EventType.CUSTOMER_ENTER_CHANGE);
            }
            if (needMarketRole)
            {
                EventCenter.Send(EventType.POPULAR_UPDATE);
            }
        }

        /// <summary>
        /// Removes the whole entry of one main type, however many effects it holds. A main type of
        /// 0 returns at once without changing anything.
        /// </summary>
        public virtual void DelBuffByMainType(int buffType)
        {
            if (buffType == 0)
            {
                return;
            }
            bool needCleker = false;
            bool needCustomer = false;
            bool needTable = false;
            bool needCustomerEnterChange = false;
            bool needMarketRole = false;
            // AddBuff keeps at most one entry per main type, so the loop stops at the first match.
            for (int i = curBuffList.Count - 1; i >= 0; i--)
            {
                if (curBuffList[i].mainBuffType == buffType)
                {
                    // The category is read before RemoveAt, because the entry can no longer be
                    // reached through index i afterwards.
                    if (curBuffList[i].buff_type == Type.BuffType.CLERK_ATTR)
                    {
                        needCleker = true;
                    }
                    else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ATTR)
                    {
                        needCustomer = true;
                    }
                    else if (curBuffList[i].buff_type == Type.BuffType.TABLE_ATTR)
                    {
                        needTable = true;
                    }
                    else if (curBuffList[i].buff_type == Type.BuffType.CUSTOMER_ENTER)
                    {
                        needCustomerEnterChange = true;
                    }
                    else if (curBuffList[i].buff_type == Type.BuffType.POPULAR)
                    {
                        needMarketRole = true;
                    }
                    curBuffList.RemoveAt(i);
                    // Subclass hook, called once the entry is gone from the list.
                    OnBuffRemove(buffType, 0);
                    break;

                }
            }
            // At most one event goes out here, since only one entry is removed.
            if (needCleker)
            {
                EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
            }
            if (needCustomer)
            {
                EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
            }
            if (needTable)
            {
                EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
            }
            if (needCustomerEnterChange)
            {
                EventCenter.Send(EventType.CUSTOMER_ENTER_CHANGE);
            }
            if (needMarketRole)
            {
                EventCenter.Send(EventType.POPULAR_UPDATE);
            }
        }

        /// <summary>
        /// Empty hook run each time an entry leaves curBuffList through Tick, DelBuff or
        /// DelBuffByMainType, but not ClearBuff. Derived types such as GameMap.RoleBuff can
        /// override it.
        /// </summary>
        protected virtual void OnBuffRemove(int buffId, int bId)
        {

        }

        /// <summary>
        /// 获得店员属性百分比buff
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual int GetClerkAttrRateBuff(int clerkId, Type.BuffTargetType target_type)
        {
            // Sums the flat value of each CLERK_ATTR buff whose target type equals the requested
            // one and whose rule covers the clerk. A call asks about one targeting mode only, so a
            // total over all modes needs one call per mode. Each buff adds its value once, without
            // the per-effect scaling that combineAttr applies.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CLERK_ATTR)
                {
                    // ALL covers every clerk. Example: two ALL buffs with values 10 and 5 give 15.
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        value += item.value;
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        // NEAR reads near_list from the buff's config on every call. The break
                        // means the clerk gets the value once even if its id is listed twice.
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (clerkId == (int)nearList[j])
                            {
                                value += item.value;
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.POST_TYPE)
                    {
                        // POST_TYPE compares the clerk's current post, as ClerkCtrl reports it,
                        // with buff_target.
                        if ((int)Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkPost(clerkId) == item.buff_target)
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        // STATE_TYPE compares buff_target with the state column of the clerk's
                        // data_clerk row.
                        var configData = GameDataConfig.getConfigData("data_clerk", clerkId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CLERK_SEX_TYPE)
                    {
                        // CLERK_SEX_TYPE compares buff_target with the sex column of the same
                        // data_clerk row.
                        var configData = GameDataConfig.getConfigData("data_clerk", clerkId);
                        if (item.buff_target == (int)configData["sex"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CLERK_ID)
                    {
                        if (item.buff_target == clerkId)
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }


        /// <summary>
        /// 获取店员属性buff
        /// </summary>
        /// <param name="clerkId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual List<AttrInfo> GetClerkAttrBuff(int clerkId, Type.BuffTargetType target_type)
        {
            // Collects attribute bonuses from matching CLERK_ATTR buffs into one list with one
            // entry per attribute id. It uses the same target rules as GetClerkAttrRateBuff. A
            // buff whose overlay flag is set counts once per effect.
            List<AttrInfo> attrInfoList = new List<AttrInfo>();
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CLERK_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        // effectList.Count is the number of distinct sources feeding this buff;
                        // combineAttr uses it only when overLay is true.
                        combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        // Membership in the buff's near_list decides NEAR, the same way as in the
                        // rate query.
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (clerkId == (int)nearList[j])
                            {
                                combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.POST_TYPE)
                    {
                        if ((int)Control.ControlBase<Control.ClerkCtrl>.GetIntance().GetClerkPost(clerkId) == item.buff_target)
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_clerk", clerkId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CLERK_SEX_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_clerk", clerkId);
                        if (item.buff_target == (int)configData["sex"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CLERK_ID)
                    {
                        if (item.buff_target == clerkId)
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                }
            }
            return attrInfoList;
        }

        /// <summary>
        /// 获得顾客属性百分比buff
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual int GetCustomerAttrRateBuff(int customerId, GameBase.Type.BuffTargetType target_type)
        {
            // Sums the values of CUSTOMER_ATTR buffs for one customer under the requested
            // targeting mode. Customer rules look up the customer's data_customer row.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CUSTOMER_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        // NEAR matches when the customer id appears in the buff's near_list,
                        // counted once per buff.
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (customerId == (int)nearList[j])
                            {
                                value += item.value;
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        // STATE_TYPE matches on the state column of data_customer.
                        var configData = GameDataConfig.getConfigData("data_customer", customerId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_LAYER_TYPE)
                    {
                        // CUSTOMER_LAYER_TYPE matches on the customer_type column of
                        // data_customer.
                        var configData = GameDataConfig.getConfigData("data_customer", customerId);
                        if (item.buff_target == (int)configData["customer_type"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_ID)
                    {
                        if (item.buff_target == customerId)
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取顾客属性buff
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual List<AttrInfo> GetCustomerAttrBuff(int customerId, Type.BuffTargetType target_type)
        {
            // Attribute counterpart of GetCustomerAttrRateBuff: merges the attribute lists of
            // matching CUSTOMER_ATTR buffs through combineAttr, including ALL-targeted ones.
            List<AttrInfo> attrInfoList = new List<AttrInfo>();
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CUSTOMER_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (customerId == (int)nearList[j])
                            {
                                combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        // State and customer_type rules read the same data_customer row as the
                        // rate query.
                        var configData = GameDataConfig.getConfigData("data_customer", customerId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_LAYER_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_customer", customerId);
                        if (item.buff_target == (int)configData["customer_type"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_ID)
                    {
                        if (item.buff_target == customerId)
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                }
            }
            return attrInfoList;
        }

        /// <summary>
        /// 获取桌子属性buff
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual List<AttrInfo> GetTableAttrBuff(int tableId, Type.BuffTargetType target_type)
        {
            // Merges the attributes of TABLE_ATTR buffs that apply to one table. TABLE_TYPE uses
            // tableId as the key into data_map_res_lv and compares its type column.
            List<AttrInfo> attrInfoList = new List<AttrInfo>();
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.TABLE_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (tableId == (int)nearList[j])
                            {
                                combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.TABLE_ID)
                    {
                        if (item.buff_target == tableId)
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.TABLE_TYPE)
                    {
                        // One config lookup per matching buff; the row is not cached between
                        // buffs.
                        var configData = GameDataConfig.getConfigData("data_map_res_lv", tableId);
                        if (item.buff_target == (int)configData["type"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                }
            }
            return attrInfoList;
        }

        /// <summary>
        /// 获取属性buff百分比
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual int GetTableAttrRateBuff(int tableId, Type.BuffTargetType target_type)
        {
            // Flat-value counterpart of GetTableAttrBuff with the same target rules: ALL, NEAR,
            // exact TABLE_ID and TABLE_TYPE.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.TABLE_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        value += item.value;
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        // A table listed in near_list receives the buff's value once.
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (tableId == (int)nearList[j])
                            {
                                value += item.value;
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.TABLE_ID)
                    {
                        if (item.buff_target == tableId)
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.TABLE_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_map_res_lv", tableId);
                        if (item.buff_target == (int)configData["type"])
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取菜单属性buff
        /// </summary>
        /// <param name="menuId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual List<AttrInfo> GetMenuAttrBuff(int menuId, Type.BuffTargetType target_type)
        {
            // Merges the attributes of MENU_ATTR buffs that apply to one menu item. NEAR and SELF
            // work alike here, since both need the menu id in the buff's near_list. STATE_TYPE and
            // MENU_TYPE compare the state and base_type columns of data_menu.
            List<AttrInfo> attrInfoList = new List<AttrInfo>();
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.MENU_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (menuId == (int)nearList[j])
                            {
                                combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.SELF)
                    {
                        // SELF repeats the near_list test used for NEAR.
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (menuId == (int)nearList[j])
                            {
                                combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                        combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        // The data_menu row is read once for each buff that reaches this branch.
                        var configData = GameDataConfig.getConfigData("data_menu", menuId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.MENU_ID)
                    {
                        if (item.buff_target == menuId)
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.MENU_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", menuId);
                        if (item.buff_target == (int)configData["base_type"])
                        {
                            combineAttr(attrInfoList, item.attrList, item.overLay, item.effectList.Count);
                        }
                    }
                }
            }
            return attrInfoList;
        }

        /// <summary>
        /// 获取菜品属性buff百分比
        /// </summary>
        /// <param name="menuId"></param>
        /// <param name="target_type"></param>
        /// <returns></returns>
        public virtual int GetMenuAttrRateBuff(int menuId, Type.BuffTargetType target_type)
        {
            // Sums the flat values of MENU_ATTR buffs for one menu item. Unlike GetMenuAttrBuff,
            // this method has no SELF case.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.MENU_ATTR)
                {
                    if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                    {
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                    {
                        var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                        var nearList = configData["near_list"];
                        for (int j = 0; j < nearList.Count; j++)
                        {
                            if (menuId == (int)nearList[j])
                            {
                                value += item.value;
                                break;
                            }
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", menuId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.MENU_ID)
                    {
                        if (item.buff_target == menuId)
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.MENU_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", menuId);
                        if (item.buff_target == (int)configData["base_type"])
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取成本buff
        /// </summary>
        /// <returns></returns>
        public int GetCostBuff()
        {
            // Totals the ALL_COST_DOWN buffs aimed at ALL. Item-specific ALL_COST_DOWN buffs are
            // summed by GetFoodCostBuff, which in turn skips ALL-targeted ones, so each buff is
            // counted in only one of the two.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.ALL_COST_DOWN && item.buff_target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
            }
            return value;
        }

        /// <summary>
        /// 获取菜品成本buff
        /// </summary>
        /// <returns></returns>
        public int GetFoodCostBuff(int foodId)
        {
            // Totals the ALL_COST_DOWN buffs that cover one dish, by exact id, by the state column
            // or by the base_type column of its data_menu row. Each buff has one target rule and
            // adds its value at most once.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.ALL_COST_DOWN)
                {
                    if (item.buff_target_type == Type.BuffTargetType.MENU_ID)
                    {
                        if (foodId == item.buff_target)
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        // STATE_TYPE and MENU_TYPE each look up the dish's data_menu row.
                        var configData = GameDataConfig.getConfigData("data_menu", foodId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == Type.BuffTargetType.MENU_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", foodId);
                        if (item.buff_target == (int)configData["base_type"])
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取收入buff
        /// </summary>
        /// <returns></returns>
        public int GetIncomeBuff()
        {
            // Totals the ALL_INCOME_UP buffs aimed at ALL; buffs for specific dishes are summed by
            // GetFoodSellBuff instead.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.ALL_INCOME_UP && item.buff_target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
            }
            return value;
        }

        /// <summary>
        /// 获取菜品收入buff
        /// </summary>
        /// <returns></returns>
        public int GetFoodSellBuff(int foodId)
        {
            // Income counterpart of GetFoodCostBuff, with the same three target rules applied to
            // ALL_INCOME_UP buffs.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.ALL_INCOME_UP)
                {
                    if (item.buff_target_type == Type.BuffTargetType.MENU_ID)
                    {
                        if (foodId == item.buff_target)
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == Type.BuffTargetType.STATE_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", foodId);
                        if (item.buff_target == (int)configData["state"])
                        {
                            value += item.value;
                        }
                    }
                    else if (item.buff_target_type == Type.BuffTargetType.MENU_TYPE)
                    {
                        var configData = GameDataConfig.getConfigData("data_menu", foodId);
                        if (item.buff_target == (int)configData["base_type"])
                        {
                            value += item.value;
                        }
                    }
                }
            }
            return value;
        }



        /// <summary>
        /// 获取小费百分比buff
        /// </summary>
        /// <returns></returns>
        public int GetCustomerTipBuff(int customerId)
        {
            // Sums the values of CUSTOMER_TIPS buffs whose target is ALL.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CUSTOMER_TIPS && item.buff_target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
            }
            return value;
        }


        public int GetPopularRate()
        {
            // Sums POPULAR buffs targeted at ALL. When such buffs lose effects or are removed, a
            // POPULAR_UPDATE event is sent.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.POPULAR && item.buff_target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
            }
            return value;
        }

        public int GetHeroMarketRate()
        {
            // Sums the values of MARKET_ROLE_RATE buffs targeted at ALL.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.MARKET_ROLE_RATE && item.buff_target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
            }
            return value;
        }

        public int GetCustomerEnterRate(int customerId)
        {
            // Adds the CUSTOMER_ENTER buffs whose rule covers this customer, whether by state, by
            // customer_type or by exact id. Changes to these buffs are announced with
            // CUSTOMER_ENTER_CHANGE.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type == Type.BuffType.CUSTOMER_ENTER)
                {
                    // NEAR and LAYER targets are filtered out before any config lookup.
                    if (item.buff_target_type != Type.BuffTargetType.NEAR && item.buff_target_type != Type.BuffTargetType.LAYER)
                    {
                        if (item.buff_target_type == Type.BuffTargetType.STATE_TYPE)
                        {
                            var configData = GameDataConfig.getConfigData("data_customer", customerId);
                            if (item.buff_target == (int)configData["state"])
                            {
                                value += item.value;
                            }
                        }
                        else if (item.buff_target_type == Type.BuffTargetType.CUSTOMER_LAYER_TYPE)
                        {
                            var configData = GameDataConfig.getConfigData("data_customer", customerId);
                            if (item.buff_target == (int)configData["customer_type"])
                            {
                                value += item.value;
                            }
                        }
                        else if (item.buff_target_type == Type.BuffTargetType.CUSTOMER_ID)
                        {
                            if (item.buff_target == customerId)
                            {
                                value += item.value;
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取客户满意度百分比
        /// </summary>
        /// <returns></returns>
        public int GetCustomerLikeRate(int customerId, Type.BuffTargetType target_type)
        {
            // Sums CUSTOMER_SATISFED buffs for one customer under the requested targeting mode. It
            // uses the customer rules of GetCustomerAttrRateBuff plus an ALL case that counts for
            // every customer.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CUSTOMER_SATISFED)
                {
                    continue;
                }
                // ALL adds the value without looking at the customer.
                if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.ALL)
                {
                    value += item.value;
                }
                else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.NEAR)
                {
                    var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                    var nearList = configData["near_list"];
                    for (int j = 0; j < nearList.Count; j++)
                    {
                        if (customerId == (int)nearList[j])
                        {
                            value += item.value;
                            break;
                        }
                    }
                }
                else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.LAYER)
                {
                }
                else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.STATE_TYPE)
                {
                    var configData = GameDataConfig.getConfigData("data_customer", customerId);
                    if (item.buff_target == (int)configData["state"])
                    {
                        value += item.value;
                    }
                }
                else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_LAYER_TYPE)
                {
                    var configData = GameDataConfig.getConfigData("data_customer", customerId);
                    if (item.buff_target == (int)configData["customer_type"])
                    {
                        value += item.value;
                    }
                }
                else if (item.buff_target_type == target_type && target_type == Type.BuffTargetType.CUSTOMER_ID)
                {
                    if (item.buff_target == customerId)
                    {
                        value += item.value;
                    }
                }
            }
            return value;
        }



        /// <summary>
        /// 获取全局属性
        /// </summary>
        /// <returns></returns>
        public int GetGlobalAttrBuff(Type.AttrDicType type)
        {
            // For each CLERK_ATTR buff targeted at ALL, adds the first attribute whose id equals
            // the given type. Unlike combineAttr, the value is not multiplied by the effect count.
            // Example: two such buffs listing attribute 4 with 10 and 6 give 16.
            int value = 0;
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CLERK_ATTR || item.buff_target_type != Type.BuffTargetType.ALL)
                {
                    continue;
                }
                // The break means one attribute entry per buff at most, even if the id appears
                // twice in its list.
                foreach (var info in item.attrList)
                {
                    if (info.id == (int)type)
                    {
                        value += info.value;
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the value of the first CUSTOMER_EVAL buff targeted at SELF, in list order, or 0
        /// when there is none. Several such buffs are not summed.
        /// </summary>
        public int GetCustomerEval()
        {
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CUSTOMER_EVAL || item.buff_target_type != Type.BuffTargetType.SELF)
                {
                    continue;
                }
                return item.value;
            }
            return 0;
        }


        /// <summary>
        /// 获取店员的心情（岗位类型）
        /// </summary>
        /// <param name="post"></param>
        /// <returns></returns>
        public Type.MoodType GetClerkPostMood(int post)
        {
            // Posts are reduced to two groups: 1 for posts that ClerkCtrl.IsChef accepts and 2 for
            // all others. A CLERK_MOOD buff targeted at SELF matches when its buff_target equals
            // that group. Example: a buff with buff_target 1 makes every chef post HAPPY.
            int type = Control.ClerkCtrl.GetIntance().IsChef((Type.ClerkPostType)post) ? 1 : 2;
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CLERK_MOOD || item.buff_target_type != Type.BuffTargetType.SELF || item.buff_target != type)
                {
                    continue;
                }
                return Type.MoodType.HAPPY;
            }
            return Type.MoodType.NONE;
        }


        /// <summary>
        /// 获取附近店员的心情
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public Type.MoodType GetClerkMood(int clerkId)
        {
            // Returns HAPPY as soon as any CLERK_MOOD buff targeted at NEAR lists the clerk in its
            // near_list, otherwise NONE.
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CLERK_MOOD || item.buff_target_type != Type.BuffTargetType.NEAR)
                {
                    continue;
                }
                var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                var nearList = configData["near_list"];
                // The first listed match ends the whole search.
                for (int j = 0; j < nearList.Count; j++)
                {
                    if (clerkId == (int)nearList[j])
                    {
                        return Type.MoodType.HAPPY;
                    }
                }
            }
            return Type.MoodType.NONE;
        }

        /// <summary>
        /// 获取店员附近的特效
        /// </summary>
        /// <param name="clerkId"></param>
        /// <returns></returns>
        public List<int> GetClerkEffect(int clerkId)
        {
            // Stays null until a match is found, so the method returns null rather than an empty
            // list when no effect applies, and callers must check for null.
            List<int> list = null;
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CLERK_EFFECT || item.buff_target_type != Type.BuffTargetType.NEAR)
                {
                    continue;
                }
                var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                var nearList = configData["near_list"];
                // The break adds each matching buff's id once, even if the clerk is listed twice.
                for (int j = 0; j < nearList.Count; j++)
                {
                    if (clerkId == (int)nearList[j])
                    {
                        if (list == null)
                        {
                            list = new List<int>();
                        }
                        list.Add(item.buffId);
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Yes or no form of the list overload: true when any CLERK_EFFECT buff targeted at NEAR
        /// lists the clerk.
        /// </summary>
        public bool GetClerkEffect(int clerkId, int buffId)
        {
            foreach (var item in curBuffList)
            {
                if (item.buff_type != Type.BuffType.CLERK_EFFECT || item.buff_target_type != Type.BuffTargetType.NEAR)
                {
                    continue;
                }
                var configData = GameDataConfig.getConfigData("data_buff", item.buffId);
                var nearList = configData["near_list"];
                for (int j = 0; j < nearList.Count; j++)
                {
                    if (clerkId == (int)nearList[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 邂逅事件
        /// </summary>
        /// <returns></returns>
        public List<int> GetMeetEffect()
        {
            // Selects buffs by effect_type MEET rather than by buff_type, and returns an empty
            // list, not null, when none match.
            List<int> list = new List<int>();
            foreach (var item in curBuffList)
            {
                if (item.effect_type != Type.BuffEffectType.MEET)
                {
                    continue;
                }
                list.Add(item.buffId);
            }
            return list;
        }

        /// <summary>
        /// Merges list2 into list by attribute id, adding each value times count. When overlay is
        /// false, count is forced to 1, so the bonus does not grow with the number of sources.
        /// Example: list {3:10} and list2 {3:5, 7:2} with overlay true and count 2 give {3:20,
        /// 7:4}; with overlay false they give {3:15, 7:2}.
        /// </summary>
        protected void combineAttr(List<AttrInfo> list, List<AttrInfo> list2, bool overlay, int count)
        {
            if (!overlay)
            {
                count = 1;
            }
            // isNew is set true when list already holds an entry with the same id; that entry's
            // value is then raised in place instead of appending.
            bool isNew = false;
            for (int i = 0; i < list2.Count; i++)
            {
                isNew = false;
                // Linear search by id, so the merge costs the product of the two list lengths.
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].id == list2[i].id)
                    {
                        isNew = true;
                        list[j].value += list2[i].value * count;
                        break;
                    }
                }
                if (!isNew)
                {
                    // New entries are built with new AttrInfo, so later additions change only
                    // these copies and never the attrList stored on a buff.
                    list.Add(new AttrInfo(list2[i].id, list2[i].value * count));
                }
            }
        }
    }
}
