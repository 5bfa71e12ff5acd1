/*
 * Numbers the request and reply messages that pass between client and server, and defines small
 * payload structs for creating accounts, saving or selecting records, and getting or setting local
 * data by key. Only the first message has an explicit value, so each later number depends on its
 * position in the list.
 */
using UnityEngine;

namespace GameNetCenter
{
    public enum MSG_PROTO
    {
        /// <summary>
        /// Values are counted from 1: SERVER_ACCOUNT is 2 and CLIENT_CREATE is 3.
        /// </summary>
        CLIENT_ACCOUNT = 1, //账号列表
        SERVER_ACCOUNT,   

        CLIENT_CREATE,  //创建账号
        SERVER_CREATE,

        CLIENT_ACCOUNT_SELECT,  //选择账号列表
        SERVER_ACCOUNT_SELECT,

        CLIENT_SAVE,  //保存记录
        SERVER_SAVE,

        CLIENT_LOCAL_DATA,  //获得本地记录 
        SERVER_LOCAL_DATA,

        CLIENT_LOCAL_DATA_UPDATE,  //更新本地记录 
        SERVER_LOCAL_DATA_UPDATE,

        CLIENT_RECORD_LIST,  //有效存档记录
        SERVER_RECORD_LIST,

        CLIENT_GET_CLEAR_RECORD_LIST,  //获得记录
        SERVER_CLEAR_RECORD_LIST,

        /// <summary>
        /// These two client messages have no SERVER partner listed, so CLIENT_DEL_CLEAR_RECORD_LIST
        /// is 18 and CLIENT_RECORD_SELECT that follows is 19.
        /// </summary>
        CLIENT_SAVE_CLEAR_RECORD_LIST,  //保存记录
        CLIENT_DEL_CLEAR_RECORD_LIST,  //删除记录

        CLIENT_RECORD_SELECT,  //选择列表
        SERVER_RECORD_SELECT,

        CLIENT_GET_BASEINFO, //获取基础信息
        SERVER_GET_BASEINFO,

        CLIENT_SAVE_BASEINFO, //保存基础信息
        SERVER_SAVE_BASEINFO,

        CLIENT_GET_SETTING, //获取基础信息
        SERVER_GET_SETTING,

        CLIENT_SAVE_SETTING, //保存基础信息
        SERVER_SAVE_SETTING,

        CLIENT_GET_BAGLIST,
        SERVER_GET_BAGLIST,
        CLIENT_SAVE_BAGLIST,
        SERVER_SAVE_BAGLIST,

        CLIENT_GET_COLLECT,
        SERVER_GET_COLLECT,
        CLIENT_SAVE_COLLECT,
        SERVER_SAVE_COLLECT,

        CLIENT_GET_TABLE,
        SERVER_GET_TABLE,
        CLIENT_SAVE_TABLE,
        SERVER_SAVE_TABLE,

        CLIENT_GET_TABLE_BAGLIST,
        SERVER_GET_TABLE_BAGLIST,
        CLIENT_SAVE_TABLE_BAGLIST,
        SERVER_SAVE_TABLE_BAGLIST,

        CLIENT_GET_CUSTOMER,
        SERVER_GET_CUSTOMER,
        CLIENT_SAVE_CUSTOMER,
        SERVER_SAVE_CUSTOMER,

        CLIENT_GET_CLERK,
        SERVER_GET_CLERK,
        CLIENT_SAVE_CLERK,
        SERVER_SAVE_CLERK,

        CLIENT_GET_DAILYDATA,
        SERVER_GET_DAILYDATA,
        CLIENT_SAVE_DAILYDATA,
        SERVER_SAVE_DAILYDATA,

        CLIENT_GET_MENU,
        SERVER_GET_MENU,
        CLIENT_SAVE_MENU,
        SERVER_SAVE_MENU,


        /// <summary>
        /// From here each group has three members, and the SERVER_GET member comes first. By count,
        /// SERVER_GET_MARKET is 61.
        /// </summary>
        SERVER_GET_MARKET,
        CLIENT_GET_MARKET,
        CLIENT_SAVE_MARKET,

        SERVER_GET_HERO_MARKET,
        CLIENT_GET_HERO_MARKET,
        CLIENT_SAVE_HERO_MARKET,

        SERVER_GET_TRAVEL,
        CLIENT_GET_TRAVEL,
        CLIENT_SAVE_TRAVEL,

        SERVER_GET_TASK,
        CLIENT_GET_TASK,
        CLIENT_SAVE_TASK,

        /// <summary>
        /// In this group the CLIENT_SAVE member comes first.
        /// </summary>
        CLIENT_SAVE_FUNC,
        CLIENT_GET_FUNC,
        SERVER_GET_FUNC,

        CLIENT_SAVE_WISH,
        SERVER_GET_WISH,
        CLIENT_GET_WISH,
        
        SERVER_GET_CONTEST,
        CLIENT_GET_CONTEST,
        CLIENT_SAVE_CONTEST,
        
        SERVER_GET_GAMEBUFF,
        CLIENT_GET_GAMEBUFF,
        CLIENT_SAVE_GAMEBUFF,

        SERVER_GET_LETTER,
        CLIENT_GET_LETTER,
        CLIENT_SAVE_LETTER,

        SERVER_GET_STRESS,
        CLIENT_GET_STRESS,
        CLIENT_SAVE_STRESS,
    };

    /// <summary>
    /// Payload for account creation, carrying only a name.
    /// </summary>
    public struct MSG_CREATE_ACCOUNT
    {
        public string name;
    };

    public struct MSG_SAVE_RECORD
    {
        public int index;
        public string name;
    };

    public struct MSG_SELECT_RECORD
    {
        public int index;
        public string name;
        /// <summary>
        /// Kept as a plain int rather than an enum.
        /// </summary>
        public int type;    //创建
    };

    public struct MSG_GET_LOCAL_DATA
    {
        public string key;
    };

    /// <summary>
    /// A key paired with string data.
    /// </summary>
    public struct MSG_SET_LOCAL_DATA
    {
        public string key;
        public string data;
    };

}
