/*
 * Holds the player's placed tables (by map position id, each with a current level resource id
 * res_id) and a bag of spare table items, loaded from the user record or from two separate server
 * JSON messages. Most values are worked out as a base from the data_map_res_lv config row of a
 * table's res_id plus per-table bonus fields such as cost, seat_price, popular and attrListAdd.
 * Bag items cover both applying consumable items (UseItem) and swapping a table's level resource
 * with one held in the bag (UseTaleItem). Changes are reported through EventCenter and pushed into
 * PlayerCtrl popularity and TaskCtrl achievements and tasks.
 */
using System;
using System.Collections.Generic;
using LitJson;

using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameMap;
using GameMgr;
using GameBase;
using GameBase.Type;

namespace Control
{
    class TableCtrl : ControlBase<TableCtrl>
    {
        /// <summary>
        /// Open tables. Each entry's id is a position from data_map_res, and res_id is its current
        /// level row in data_map_res_lv.
        /// </summary>
        TableList tableList;
        /// <summary>
        /// Spare table resources by res_id with a count. Entries whose count has dropped to zero
        /// stay in the list.
        /// </summary>
        TableBagList tableBagList;


        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_TABLE, onGetTable);
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_TABLE_BAGLIST, onGetTableBagList);
        }

        public override void InitFuncRecordData()
        {
            // PlayerCtrl.InitPopular is called right after tableList is replaced, here as well as
            // in onGetTable.
            tableList = Server.GetIntance().GetUserRecordData().tableList;
            ControlBase<PlayerCtrl>.GetIntance().InitPopular();

            tableBagList = Server.GetIntance().GetUserRecordData().tableBagList;

            // Two acknowledgements are sent because this record covers both data sets, which
            // arrive as two separate messages (onGetTable and onGetTableBagList), each
            // acknowledging once.
            RecordDataCtrl.GetIntance().OnMsgBack();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
        

        }


        public override void ClearFuncRecordData()
        {
            // Both lists are dereferenced, so this expects both to have been loaded or created by
            // _geTableList.
            tableList.list.Clear();
            tableList = null;
            tableBagList.list.Clear();
            tableBagList= null;
        }

        void onGetTable(string data)
        {
            tableList = JsonMapper.ToObject<TableList>(data);
            ControlBase<PlayerCtrl>.GetIntance().InitPopular();
            RecordDataCtrl.GetIntance().OnMsgBack();
        }
        void onGetTableBagList(string data)
        {
            tableBagList = JsonMapper.ToObject<TableBagList>(data);
            RecordDataCtrl.GetIntance().OnMsgBack();
        }


        //返回特定等级及以上摊位数量
        public int GetTableCount(int lv)
        {
            int count = 0;
            // Only tables whose level row is of type TABLE or SPECIAL count. For example,
            // qualifying tables with stars 1, 3 and 5 give 2 for lv 3 and 3 for lv 1.
            foreach (TableData data in tableList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.res_id);
                if ((int)cfg["type"] == (int)TableType.TABLE || (int)cfg["type"] == (int)TableType.SPECIAL)
                {
                    if ((int)cfg["star"] >= lv)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        //包厢数目
        public int RoomCount
        {
            get
            {
                int count = 0;
                foreach (TableData data in tableList.list)
                {
                    // Unlike most lookups, this one uses the position id in data_map_res, whose
                    // base_type 3 marks a room, not the level row.
                    if ((int)GetConfigData("data_map_res", data.id)["base_type"] == 3)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        TableList _geTableList()
        {
            // Creates empty versions of both lists when they are missing, so callers of
            // GetTableData get a usable list before any load.
            if (tableList == null)
            {
                tableList = new TableList();
                tableList.list = new List<TableData>();
            }
            if (tableBagList == null)
            {
                tableBagList = new TableBagList();
                tableBagList.list = new List<TableItemData>();
            }

            return tableList;
        }

        public TableList GetTableData()
        {
           return _geTableList();
        }

        public List<int> GetTableIdList()
        {
            List<int> idList = new List<int>();
            tableList.list.ForEach((TableData data) => { idList.Add(data.id); });
            return idList;
        }

        public void UpdateMapLv(int lv)
        {
            // Opens every position whose open_lv is at or below lv. OpenPosTable skips positions
            // already open, so repeated calls with the same or higher levels add only new ones.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> data in GameDataConfig.getConfig("data_map_res"))
            {
                Dictionary<string, JsonData> resCfg = data.Value;
                if (lv >= (int)resCfg["open_lv"])
                {
                    OpenPosTable((int)resCfg["id"]);
                }
            }

        }

        //新开摊位
        public void OpenPosTable(int posId)
        {
            // A position already open is left alone, without an event or a popularity update.
            foreach (TableData data in tableList.list)
            {
                if (data.id == posId)
                {
                    return;
                }
            }
            // The record for the new table is built by RecordDataCtrl._newTable.
            TableData tableData = RecordDataCtrl._newTable(posId);
            
            tableList.list.Add(tableData);

            ControlBase<PlayerCtrl>.GetIntance().UpdateTablePopular();
            EventCenter.Send<int>(EventType.TABLE_ADD, posId);
        }

        List<AttrInfo> NewAttrList(int resId)
        {
            List<AttrInfo> list = new List<AttrInfo>();
            // like_attr is a list of [attribute id, value] pairs from the level row, turned into
            // fresh AttrInfo objects.
            JsonData attrList = GetConfigData("data_map_res_lv", resId)["like_attr"];
            for (int i = 0; i < attrList.Count; i++)
            {
                AttrInfo info = new AttrInfo();
                info.id = (int)attrList[i][0];
                info.value = (int)attrList[i][1];
                list.Add(info);
            }
            return list;
        }

        int GetBaseCost(int tableId)
        {
            // Depends on the table existing, because tableData is dereferenced without a check.
            TableData tableData = GetTableInfo(tableId);
            return (int)GetConfigData("data_map_res_lv", tableData.res_id)["daily_cost"];
        }

        public void TableLvUp(int tableId, int resId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    // res_id is written first because ResetTableAttr rebuilds the attributes from
                    // the new level row, plus the stored item bonuses in attrListAdd.
                    data.res_id = resId;

                    ResetTableAttr(tableId);

                    EventCenter.Send<int>(EventType.TABLE_LV_UPDATE, tableId);

                    ControlBase<PlayerCtrl>.GetIntance().UpdateTablePopular();
                    // Refreshes the table count and table level achievements in TaskCtrl after the
                    // level change.
                    ControlBase<TaskCtrl>.GetIntance().AddTable();
                    return;
                }
            }
        }

        public TableData GetTableInfo(int id)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == id)
                {
                    return data;
                }
            }
            return null;
        }

        public List<ItemInfo> GetUseItemList(int id)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == id)
                {
                    return data.itemUseList;
                }
            }
            return null;
        }
        public int GetTableCost(int id)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == id)
                {
                    Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.res_id);
                    // Accumulated item cost bonus plus the level's daily_cost. For example, cost
                    // 20 and daily_cost 100 give 120. An unknown id gives 0.
                    return data.cost + (int)cfg["daily_cost"];
                }
            }
            return 0;
        }

        public int GetTotalCost()
        {
            int cost = 0; ;
            foreach (TableData data in tableList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.res_id);
                // Same sum as GetTableCost over all tables, without the maint_cost percentage that
                // GetCostList applies.
                cost += (data.cost + (int)cfg["daily_cost"]);  
            }
            return cost;
        }

        public List<DailyData> GetCostList()
        {
            List<DailyData> list = new List<DailyData>();
            foreach (TableData data in tableList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.res_id);
                int baseCost = data.cost + (int)cfg["daily_cost"];
                // maint_cost is read as a percentage. With a base of 120 and maint_cost 25,
                // addCost is 0.25 and the entry is Convert.ToInt32(150.0) = 150. Convert.ToInt32
                // rounds to the nearest integer, with halves going to the even neighbour.
                float addCost = MapOptManager.GetIntance().GetTableAttr(data.id, "maint_cost") / 100.0f;
                // Entries are keyed by the level res_id, so two tables on the same level give two
                // entries with the same id.
                list.Add(new DailyData(data.res_id, Convert.ToInt32(baseCost * (1 + addCost))));
            }
            return list;
        }

        public List<AttrInfo> GetTableAttr(int tableId)
        {
            TableData data = GetTableInfo(tableId);
            // A non-empty cached list is returned as is. Otherwise the list is rebuilt, which also
            // stores the result on the table.
            if (data.attrList != null && data.attrList.Count > 0)
            {
                return (data.attrList);
            }

            return ResetTableAttr(tableId);

        }

        List<AttrInfo> ResetTableAttr(int tableId)
        {

            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    if (data.attrList == null)
                    {
                        data.attrList = new List<AttrInfo>();
                    }

                    // The level's like_attr values form the base, and then the stored per-table
                    // item bonuses are added on top once (lv = 1).
                    data.attrList = NewAttrList(data.res_id);
                    combineAttr(data.attrList, data.attrListAdd,1);

                    return data.attrList;
                }
            }
            return null;
        }


        /// <summary>
        /// Merges list2 into list by attribute id. Matching entries in list are increased in place
        /// by value * lv, and unmatched ones are appended as new objects. For example, list
        /// [(1,10)] and list2 [(1,5),(2,3)] with lv 1 give [(1,15),(2,3)].
        /// </summary>
        protected void combineAttr(List<AttrInfo> list, List<AttrInfo> list2,int lv)
        {
            bool isUpdate = false;
            for (int j = 0; j < list2.Count; j++)
            {
                isUpdate = false;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].id == list2[j].id)
                    {
                        isUpdate = true;
                        list[i].value += list2[j].value * lv;
                        break;
                    }
                }
                if (!isUpdate)
                {
                    list.Add(new AttrInfo(list2[j].id, list2[j].value * lv));
                }
            }
        }

        public void UseItem(int id, int itemId)
        {
            // Nothing happens unless at least one of the item is in the bag. Only effect_type 1 is
            // applied, and for other types the item is not consumed.
            if (ControlBase<BagCtrl>.GetIntance().GetItemCount(itemId) < 1)
            {
                return;
            }

            Dictionary<string, JsonData> cfg = GetConfigData("data_item", itemId);
            if ((int)cfg["effect_type"] == 1)
            {
                foreach (TableData data in tableList.list)
                {
                    if (data.id == id)
                    {
                        // count is how many times this item was used on this table before, taken
                        // from itemUseList.
                        int count = 0;
                        foreach (ItemInfo info in data.itemUseList)
                        {
                            if (info.id == itemId)
                            {
                                count = info.count;
                                break;
                            }
                        }

                        int oldPopular = data.popular;
                        double rate = 1;
                        if (count > 0)
                        {
                            // Each earlier use halves the effect. The first use gives rate 1 and
                            // the third gives 0.5^2 = 0.25. UpdateAttrInfo applies this rate only
                            // to attribute bonuses.
                            rate = System.Math.Pow(0.5, count);
                        }
                        UpdateAttrInfo(cfg["effect_value"], data.attrListAdd, data.attrList, data.id, rate, ref data.cost, ref data.seat_price, ref data.popular);
                        bool isUpdated = false;

                        // Records the use so the next use of the same item on this table is halved
                        // again.
                        foreach (ItemInfo info in data.itemUseList)
                        {
                            if (info.id == itemId)
                            {
                                info.count++;

                                isUpdated = true;
                                break;
                            }
                        }

                        if (!isUpdated)
                        {
                            data.itemUseList.Add(new ItemInfo(itemId, 1));
                        }

                        // The item is taken from the bag only after a table with this id was
                        // found, so an unknown table id consumes nothing.
                        ControlBase<BagCtrl>.GetIntance().UseBagItem(itemId, 1);

                        EventCenter.Send(EventType.TABLE_UPDATE);
                        EventCenter.Send<string>(EventType.UI_TIP, "道具使用成功");

                        ControlBase<TaskCtrl>.GetIntance().RandomTaskUpdate(RankTaskSubType.TABLE_ITEM_USE,0,1);

                        // Table popularity is recomputed only when the item actually changed the
                        // popular bonus (effect type 29).
                        if (data.popular != oldPopular)
                        {
                            ControlBase<PlayerCtrl>.GetIntance().UpdateTablePopular();
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// newList holds [type, value] pairs. Types 4, 28 and 29 add their full value to the
        /// table's cost, seat_price and popular through the refs. Any other type is an attribute
        /// bonus scaled by rate and rounded up. It is added to addList, the stored bonus that
        /// ResetTableAttr reapplies, and to baseList, the current attributes, so the change shows
        /// without a rebuild.
        /// </summary>
        void UpdateAttrInfo(JsonData newList, List<AttrInfo> addList, List<AttrInfo> baseList,int menuId, double rate, ref int cost, ref int seat_price, ref int popular)
        {
            int type = 0;
            int value = 0;
            bool isUpdated = false;
            for (int i = 0; i < newList.Count; i++)
            {
                type = (int)newList[i][0];
                if (type == 4)   //常驻成本加成
                {
                    cost += (int)newList[i][1];
                }
                else if (type == 28)    //就座费加成
                {
                    seat_price += (int)newList[i][1];
                }
                else if (type == 29)    //人气加成
                {
                    popular += (int)newList[i][1];
                }
                else 
                {
                    // Example: a value of 10 at rate 0.25 gives Math.Ceiling(2.5) = 3, and at rate
                    // 0.5 gives 5.
                    value = Convert.ToInt32(Math.Ceiling((int)newList[i][1] * rate));//菜单项加成
                    isUpdated = false;
                    foreach (AttrInfo info in addList)
                    {
                        if (info.id == type)
                        {
                            info.value += value;
                            isUpdated = true;
                            break;
                        }
                    }
                    if (!isUpdated)
                    {
                        AttrInfo info = new AttrInfo();
                        info.id = type;
                        info.value = value;
                        addList.Add(info);
                    }

                    isUpdated = false;
                    foreach (AttrInfo info in baseList)
                    {
                        if (info.id == type)
                        {
                            info.value += value;
                            isUpdated = true;
                            break;
                        }
                    }
                    if (!isUpdated)
                    {
                        AttrInfo info = new AttrInfo();
                        info.id = type;
                        info.value = value;
                        baseList.Add(info);
                    }
                }
            }
        }

        public int GetMaxNum()
        {
            // The number of open tables, which is also the number of placed positions.
            return tableList.list.Count;
        }

        //就座起始费用
        public int GetTableSeatPrice(int tableId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    // Seat price is the level row's customer_cost plus the table's accumulated
                    // type 28 bonus. The Base variant below returns only the config part, and both
                    // give 0 for an unknown id.
                    return (int)GetConfigData("data_map_res_lv", data.res_id)["customer_cost"] + data.seat_price;
                }
            }
            return 0;
        }

        public int GetTableSeatPriceBase(int tableId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    return (int)GetConfigData("data_map_res_lv", data.res_id)["customer_cost"];
                }
            }
            return 0;
        }

        public int GetTablePopular(int tableId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    // Popularity is the level row's base_popularity plus the table's accumulated
                    // type 29 bonus. GetTablePopularBase returns only the config part.
                    return (int)GetConfigData("data_map_res_lv", data.res_id)["base_popularity"] + data.popular;
                }
            }
            return 0;
        }

        public int GetTablePopularBase(int tableId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    return (int)GetConfigData("data_map_res_lv", data.res_id)["base_popularity"];
                }
            }
            return 0;
        }

        public int GetTotalScore()
        {
            int score = 0;
            foreach (TableData data in tableList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.res_id);
                // Sums the score of each table's level row, then adds the score of the shop's
                // current game level from data_map_lv.
                score += (int)cfg["score"];
            }
            //店铺分数
            int gameLv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            Dictionary<string, JsonData> gameLvCfg = GetConfigData("data_map_lv", gameLv);
            score += (int)gameLvCfg["score"];

            return score;
        }

        public int GetTotalAttr()
        {
            int attr = 0;
            foreach (TableData data in tableList.list)
            {
                // GetTableAttr can rebuild and store a table's attribute list, so this sum may
                // change table data as a side effect.
                foreach (AttrInfo info in GetTableAttr(data.id))
                {
                    attr += info.value;
                }
            }
            return attr;
        }

        public void AddTableOrder(int tableId, int foodIndex)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    // Appends the food index to the first table with this id. Unknown ids are
                    // ignored.
                    data.orderList.Add(foodIndex);
                    break;
                }
            }
        }

        public List<DailyMenu> GetTableOrder(int tableId)
        {
            foreach (TableData data in tableList.list)
            {
                if (data.id == tableId)
                {
                    List<DailyMenu> orderList = new List<DailyMenu>();
                    // Walks from newest to oldest and keeps at most 20 entries that DailyDataCtrl
                    // can still resolve. Indices that return null are skipped and do not count
                    // toward the 20. An unknown table gives null.
                    for (int i = data.orderList.Count - 1; i >= 0; i--)
                    {
                        DailyMenu info = ControlBase<DailyDataCtrl>.GetIntance().GetOrderInfo(data.orderList[i]);
                        if (info != null)
                        {
                            orderList.Add(info);
                            if (orderList.Count >= 20)
                            {
                                break;
                            }
                        }
                    }
                    return orderList;
                }
            }

            return null;
        }

        public int MaxTableCount(int gameLv)
        {
            int count = 0;
            // Counts positions with open_lv at or below gameLv, the same rule UpdateMapLv uses to
            // open them.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> data in GetConfig("data_map_res"))
            {
                if (gameLv >= (int)data.Value["open_lv"])
                {
                    count++;
                }
            }
            return count;
        }


        public bool AddTableBagItem(int id, int count)
        {
            // The config row is read first because its name is used in the pickup tip in both
            // branches.
            Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv",id);
            foreach (TableItemData data in tableBagList.list)
            {
                if (data.id == id)
                {
                    // An existing entry only grows, so the distinct item count is unchanged and
                    // the bag count task is not re-checked.
                    data.count+=count;
                    EventCenter.Send<int, string, int>(EventType.UI_MAIN_TIP, 3, "获得设施:" + (string)cfg["name"], id);
                    EventCenter.Send<int, int>(EventType.NEW_TABLE_ITEM, id, count);
                    return true;
                }
            }

            TableItemData tableItem = new TableItemData();
            tableItem.id = id;
            tableItem.count = count;
            tableBagList.list.Add(tableItem);

            EventCenter.Send<int, string,int>(EventType.UI_MAIN_TIP, 3, "获得设施:" + (string)cfg["name"], id);
            // A new entry increases the number of distinct bag entries, which is passed to the
            // table bag count task check.
            ControlBase<TaskCtrl>.GetIntance().TableBagCountTaskUpdate(tableBagList.list.Count);

            EventCenter.Send<int, int>(EventType.NEW_TABLE_ITEM, id, count);
            return true;
        }

        public int GetTableBagCount(int id)
        {
            foreach (TableItemData data in tableBagList.list)
            {
                if (data.id == id)
                {
                    return data.count;
                }
            }
            return 0;
        }

        public bool UseTaleItem(int resId, int tableId)
        {
            // The old res_id is read before TableLvUp overwrites it, so the replaced level can go
            // back to the bag. The table must exist.
            int oldId = GetTableInfo(tableId).res_id;

            bool isUseAdd = false;
            bool isUse = false;
            foreach(TableItemData data in tableBagList.list)
            {
                if (data.id == resId)
                {
                    // Fails with no change when the wanted item has no entry or a count of zero.
                    // Otherwise one is consumed and the table is switched to that level at once.
                    if (data.count == 0)
                    {
                        return false;
                    }
                    data.count--;
                    isUse = true;
                    TableLvUp(tableId, resId);
                    break;
                }
            }
            if (!isUse)
            {
                return false;
            }


            // Returns the replaced level to the bag, either by raising an existing entry's count
            // or by adding a new TableItemData for it.
            foreach (TableItemData data in tableBagList.list)
            {
                if (data.id == oldId)
                {                  
                    data.count++;
                    isUseAdd = true;
                }
                
            }
            if (!isUseAdd && isUse)
            {
                tableBagList.list.Add(new TableItemData(oldId));
            }

            return true;
        }

        public List<TableItemData> GetTableBagList(TableType type)
        {
            List<TableItemData> list = new List<TableItemData>();
            foreach (TableItemData data in tableBagList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv",data.id);
                // Only items of the requested type with star above 0 and a positive count are
                // listed, so used-up entries and zero-star rows are hidden.
                if ((int)cfg["type"] == (int)type)
                {
                    if ((int)cfg["star"] > 0 && data.count > 0)
                    {
                        list.Add(data);
                    }
                }
            }
            return list;
        }

        public List<int> GetTableBagIdList(TableType type)
        {
            List<int> list = new List<int>();
            foreach (TableItemData data in tableBagList.list)
            {
                Dictionary<string, JsonData> cfg = GetConfigData("data_map_res_lv", data.id);
                if ((int)cfg["type"] == (int)type)
                {
                    if ((int)cfg["star"] > 0 && data.count > 0)
                    {
                        list.Add(data.id);
                    }
                }
            }
            return list;
        }

        public int[] GetTablePos(int tableId)
        {
            Dictionary<string, JsonData> cfg = GameDataConfig.getConfigData("data_map_res", tableId);
            int gameLv = ControlBase<PlayerCtrl>.GetIntance().GetGameLv();
            JsonData list = cfg["pos"];

            // pos holds one [x, y] pair per game level, indexed from 1. At game level 3 it reads
            // pos[2]. When the list has fewer entries than the level, {0, 0} is returned.
            if (list.Count >= gameLv)
            {
                int srcX = (int)list[gameLv - 1][0];
                int endY = (int)list[gameLv - 1][1];

                return new int[] { srcX, endY };
            }

            return new int[] {0,0};
        }

        public float GetTotalPopular()
        {
            float popular = 0;

            foreach (TableData data in tableList.list)
            {
                Dictionary<string, JsonData> resCfg = GetConfigData("data_map_res_lv", data.res_id);

                // Tables whose level row is missing are skipped, so they add neither the base nor
                // their bonus.
                if (resCfg != null)
                {
                    popular += (int)resCfg["base_popularity"];
                    popular += data.popular;
                }
            }
            return popular;
        }
    }
}
