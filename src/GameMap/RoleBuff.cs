/*
 * Keeps one role's buffs, stores the owner's type and id as protobuf members, and sends each new
 * buff either into its own list or into the global buff that MapOptManager holds. The three add
 * methods, for clerk, customer and table, first read the buff's row from "data_buff" and ignore
 * INIT-effect buffs. They then choose a destination from the buff type and target type, and only
 * while operation has started send the change event that matches the buff type. Tick sends
 * periodic effect events, and the getters total the attributes and rates of the local buffs aimed
 * at SELF.
 */
using System.Collections.Generic;
using GameMgr;
using GameNetCenter;
using GameBase.Type;
using GameNetCenter.LocalDataType;
using ProtoBuf;

namespace GameMap
{
    /// <summary>
    /// curBuffList and combineAttr are not declared here, so they come from GameBase.BuffBase; only
    /// bType and bId are added as serialized state.
    /// </summary>
    [ProtoContract]
    [System.Serializable]
    public class RoleBuff : GameBase.BuffBase
    {
        /// <summary>
        /// Compared with RoleType.CLERK in OnBuffRemove, and set back to 0 by ClearBuff.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        private int bType;
        /// <summary>
        /// The owner's id, sent as the first argument of CLERK_BUFF_REMOVE.
        /// </summary>
        [ProtoMember(2)]
        private int bId;

        //设置本身的类型信息
        public void SetTypeInfo(int type, int id)
        {
            // Must be called before buffs are removed, because OnBuffRemove reads these fields to
            // decide whether to report a removal and whom to report.
            this.bType = type;
            this.bId = id;
        }

        //心跳事件
        public override void Tick(double time)
        {
            // The base tick runs before the effect loop, so the loop sees the list in whatever
            // state the base left it.
            base.Tick(time);

            for (int i = curBuffList.Count - 1; i >= 0; i--)
            {
                BuffEffectType iType = curBuffList[i].effect_type;
                if (iType == BuffEffectType.TIME || iType == BuffEffectType.LOOP)
                {
                    // TIME and LOOP buffs fire once each time the tick time reaches their next due
                    // time.
                    if (time >= curBuffList[i].nextEffectTime)
                    {
                        // Adds one interval to the stored due time instead of restarting from the
                        // current time, so a late tick fires only once and later ticks catch up.
                        // Example: due 10, interval 5, tick at 21 fires and moves the due time to
                        // 15. The next tick fires and moves it to 20, and the tick after that
                        // moves it to 25.
                        curBuffList[i].nextEffectTime += curBuffList[i].effectLoopTime;

                        var data = GameMgr.GameDataConfig.getConfigData("data_buff", curBuffList[i].buffId);

                        EventCenter.Send(EventType.CLERK_BUFF_EFFECT, (int)data["effect_id"]);

                        // next_buff is read as a pair, so it needs at least two entries; a shorter
                        // list sends no skill update.
                        if (data["next_buff"].Count > 1)
                        {
                            EventCenter.Send(EventType.CLERK_SKILL_UPDATE, (int)data["next_buff"][0], (int)data["next_buff"][1]);
                        }
                    }
                }
            }
        }

        //buff移除
        protected override void OnBuffRemove(int buffId, int bId)
        {
            // Only containers owned by a clerk report removals. this.bId is the owner id held in
            // the field, not the parameter of the same name.
            if (this.bType == (int)RoleType.CLERK)
            {
                // 服务员buff移除
                EventCenter.Send(EventType.CLERK_BUFF_REMOVE, this.bId, buffId);
            }
        }

        //清除本身BUFF
        public override void ClearBuff(string key)
        {
            // Clears the owner info and the local list, then deletes the same key from the global
            // buff, because buffs aimed at other targets were stored there under that key.
            this.bType = 0;
            this.bId = 0;
            curBuffList.Clear();

            MapOptManager.GetIntance().GetGlobalBuff().DelBuff(key);
        }

        //服务员添加buff时，可能是自己的
        public int AddBuffClerk(int buffId, double now, string key)
        {
            var buff = GameMgr.GameDataConfig.getConfigData("data_buff", buffId);
            // INIT-effect buffs are skipped and return 0.
            if ((int)buff["effect_type"] == (int)BuffEffectType.INIT)
            {
                return 0;
            }

            BuffType type = (BuffType)(int)buff["buff_type"];
            BuffTargetType targetType = (BuffTargetType)(int)buff["buff_target_type"];
            // MENU_ATTR buffs always stay local whatever their target. Other SELF-targeted buffs
            // also stay local but return early.
            if (type == BuffType.MENU_ATTR)
            {
                this.AddBuff(buffId, now, key);
            }
            else
            {
                // 目标为玩家自己
                if (targetType == BuffTargetType.SELF)
                {
                    // This is the only path that returns 1. It sends CLERK_BUFF_CHANGE straight
                    // away, even before operation starts, and skips the type events below.
                    this.AddBuff(buffId, now, key);
                    EventCenter.Send(EventType.CLERK_BUFF_CHANGE);

                    return 1;
                }
                else
                {
                    MapOptManager.GetIntance().GetGlobalBuff().AddBuff(buffId, now, key);
                }
            }

            // 如果是在经营过程中才进行以下处理
            if (MapOptManager.GetIntance().optStart)
            {
                // Events are sent only while optStart is true. A MENU_ATTR buff matches no branch,
                // so it sends nothing.
                if (type == BuffType.CLERK_ATTR)
                {
                    EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
                }
                else if (type == BuffType.CUSTOMER_ATTR)
                {
                    EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
                }
                else if (type == BuffType.TABLE_ATTR)
                {
                    EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
                }
                else if (type == BuffType.POPULAR)
                {
                    EventCenter.Send(EventType.POPULAR_UPDATE);
                }
            }
            return 0;
        }

        //客户添加BUFF，可能是自己的，也可能是添加到客户对应的服务员，服务员对应的桌子，门口广告
        public void AddBuffCustomer(int buffId, double now, string key)
        {
            var buff = GameMgr.GameDataConfig.getConfigData("data_buff", buffId);
            if ((int)buff["effect_type"] == (int)BuffEffectType.INIT)
            {
                return;
            }

            BuffType type = (BuffType)(int)buff["buff_type"];
            // Unlike the clerk and table versions, this has no MENU_ATTR case: any buff not aimed
            // at SELF goes to the global buff.
            if ((int)buff["buff_target_type"] != (int)BuffTargetType.SELF)
            {
                MapOptManager.GetIntance().GetGlobalBuff().AddBuff(buffId, now, key);
            }
            else
            {
                this.AddBuff(buffId, now, key);
            }

            // 如果是在经营过程中才进行以下处理
            if (MapOptManager.GetIntance().optStart)
            {
                // Same events as for clerks, and sent only during operation.
                if (type == BuffType.CLERK_ATTR)
                {
                    EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
                }
                else if (type == BuffType.CUSTOMER_ATTR)
                {
                    EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
                }
                else if (type == BuffType.TABLE_ATTR)
                {
                    EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
                }
                else if (type == BuffType.POPULAR)
                {
                    EventCenter.Send(EventType.POPULAR_UPDATE);
                }
            }
        }

        //桌子添加BUFF，有可能是自己的，也有可能是服务员的
        public void AddBuffTable(int buffId, double now, string key)
        {
            var buff = GameMgr.GameDataConfig.getConfigData("data_buff", buffId);
            if ((int)buff["effect_type"] == (int)BuffEffectType.INIT)
            {
                return;
            }

            BuffType type = (BuffType)(int)buff["buff_type"];
            BuffTargetType targetType = (BuffTargetType)(int)buff["buff_target_type"];
            // Routes like AddBuffClerk but without the early return, so SELF buffs still reach the
            // event block below.
            if (type == BuffType.MENU_ATTR)
            {
                this.AddBuff(buffId, now, key);
            }
            else if (targetType != BuffTargetType.SELF)
            {
                MapOptManager.GetIntance().GetGlobalBuff().AddBuff(buffId, now, key);
            }
            else
            {
                this.AddBuff(buffId, now, key);
            }

            // 如果是在经营过程中才进行以下处理
            if (MapOptManager.GetIntance().optStart)
            {
                if (type == BuffType.CLERK_ATTR)
                {
                    EventCenter.Send(EventType.CLERK_BUFF_CHANGE);
                }
                else if (type == BuffType.CUSTOMER_ATTR)
                {
                    EventCenter.Send(EventType.CUSTOMER_BUFF_CHANGE);
                }
                else if (type == BuffType.TABLE_ATTR)
                {
                    EventCenter.Send(EventType.TABLE_BUFF_CHANGE);
                }
                else if (type == BuffType.POPULAR)
                {
                    EventCenter.Send(EventType.POPULAR_UPDATE);
                }
            }
        }

        /// <summary>
        /// Merges the attribute lists of local CLERK_ATTR buffs aimed at SELF through combineAttr,
        /// passing each buff's overLay and the count of its effectList. Returns an empty list when
        /// no buff matches.
        /// </summary>
        public override List<AttrInfo> GetClerkAttrBuff(int clerkId, BuffTargetType target_type)
        {
            List<AttrInfo> list = new List<AttrInfo>();
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.CLERK_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    combineAttr(list, info.attrList, info.overLay, info.effectList.Count);
                }
            }

            return list;
        }
        /// <summary>
        /// Sums the value field of matching buffs; for example, buffs with values 10 and 5 give 15,
        /// and no match gives 0.
        /// </summary>
        public override int GetClerkAttrRateBuff(int clerkId, BuffTargetType target_type)
        {
            int value = 0;
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.CLERK_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    value += info.value;
                }
            }

            return value;
        }

        /// <summary>
        /// Same merge as the clerk version, filtered to CUSTOMER_ATTR buffs aimed at SELF.
        /// </summary>
        public override List<AttrInfo> GetCustomerAttrBuff(int id, BuffTargetType target_type)
        {
            List<AttrInfo> list = new List<AttrInfo>();
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.CUSTOMER_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    combineAttr(list, info.attrList, info.overLay, info.effectList.Count);
                }
            }

            return list;
        }
        /// <summary>
        /// Adds the values of local CUSTOMER_ATTR buffs aimed at SELF, and gives 0 when none match.
        /// </summary>
        public override int GetCustomerAttrRateBuff(int id, BuffTargetType target_type)
        {
            int value = 0;
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.CUSTOMER_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    value += info.value;
                }
            }

            return value;
        }

        /// <summary>
        /// Merges the attribute lists of local TABLE_ATTR buffs aimed at SELF, and returns an empty
        /// list when none match.
        /// </summary>
        public override List<AttrInfo> GetTableAttrBuff(int id, BuffTargetType target_type)
        {
            List<AttrInfo> list = new List<AttrInfo>();
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.TABLE_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    combineAttr(list, info.attrList, info.overLay, info.effectList.Count);
                }
            }

            return list;
        }
        /// <summary>
        /// Adds the values of local TABLE_ATTR buffs aimed at SELF, and gives 0 when none match.
        /// </summary>
        public override int GetTableAttrRateBuff(int id, BuffTargetType target_type)
        {
            int value = 0;
            foreach (var info in curBuffList)
            {
                if (info.buff_type == BuffType.TABLE_ATTR && info.buff_target_type == BuffTargetType.SELF)
                {
                    value += info.value;
                }
            }

            return value;
        }
    }
}
