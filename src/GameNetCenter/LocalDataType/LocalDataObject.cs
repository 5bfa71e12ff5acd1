/*
 * Plain data holders for the local save system. Each class is marked both [Serializable] and
 * ProtoContract, so the same objects can go through BinaryFormatter or protobuf-net. An
 * AccountDataObject lists RecordData entries, a RecordData holds its save-slot Records, and
 * ClearRecordData keeps finished-run results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using ProtoBuf;

namespace GameNetCenter.LocalDataType
{
    [Serializable]
    [ProtoContract]//存档文件 list
    public class AccountDataObject
    {
        /// <summary>
        /// ProtoMember numbers are the protobuf field tags, so renumbering one stops existing data
        /// from reading back into that field.
        /// </summary>
        [ProtoMember(1)]
        public List<RecordData> accountList = new List<RecordData>();
    }

    [Serializable]
    [ProtoContract]//存档文件
    public class RecordData
    {
        [ProtoMember(1)]
        public int rIndex = 0;//实际的存档数
        [ProtoMember(2)]
        public string name = null;
        [ProtoMember(3)]
        public List<Record> rList = new List<Record>();
    }

    [Serializable]
    [ProtoContract]
    public class Record
    {
        [ProtoMember(1)]
        public double saveTime = 0;
        [ProtoMember(2)]
        public string recordName = null;
        [ProtoMember(3)]
        public string useName = null;
        [ProtoMember(4)]
        public int money = 0;
        [ProtoMember(5)]
        public Dictionary<string, string> attrDic = new Dictionary<string, string>();
        /// <summary>
        /// Slot number starting at 1; Server treats index 1 as the auto-save slot.
        /// </summary>
        [ProtoMember(6)]
        public int index = 0;
    }

    [Serializable]
    [ProtoContract]
    public class ClearRecordData
    {
        [ProtoMember(1)]
        public int completeCount = 0;
        [ProtoMember(2)]
        public List<int> clerkList = new List<int>();
        [ProtoMember(3)]
        public List<int> menuList = new List<int>();
        [ProtoMember(4)]
        public List<int> customerList = new List<int>();
        [ProtoMember(5)]
        public List<int> itemList = new List<int>();
        [ProtoMember(6)]
        public List<int> tableList = new List<int>();
        /// <summary>
        /// Server.SaveClearRecord keeps this sorted by descending score and renumbers each entry's
        /// rank from 1.
        /// </summary>
        [ProtoMember(7)]
        public List<ClearRecord> list = new List<ClearRecord>();
    }
}
