/*
 * Routes messages between game code, which can also reach it from Lua through XLua, and the
 * in-process Server. sendMsg hands a message id and string payload straight to Server.recvMsg, and
 * Server answers by calling recv. recv republishes the reply through NetEventCenter, keyed by the
 * message id. NetMgr is a lazily created singleton, so every caller shares one instance.
 */
using GameBase;
using LitJson;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Networking;

namespace GameNetCenter
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class NetMgr
    {
        private static NetMgr _intance = null;

        [XLua.LuaCallCSharp(XLua.GenFlag.No)]
        public static NetMgr GetIntance()
        {
            if (null == _intance)
            {
                _intance = new NetMgr();
            }

            return _intance;
        }

        public event EventHandler<MsgEventArgs> getAccountList;
        public event EventHandler<MsgEventArgs> getRecordList;
        public event EventHandler<MsgEventArgs> createAccount;
        public event EventHandler<MsgEventArgs> getUserData;
        public event EventHandler<MsgEventArgs> getBaseInfo;

        private NetMgr()
        {
            GameMgr.LogMgr.Log1("init netMgr");
        }

        [XLua.LuaCallCSharp(XLua.GenFlag.No)]
        public void sendMsg(MSG_PROTO msgId, string msgData)
        {
            GameMgr.LogMgr.LogMsg("send msg =" + msgId);
            // Synchronous call into the Server component, which must have run Awake first or
            // GetIntance returns null.
            Server.GetIntance().recvMsg(msgId, msgData);
        }

        [XLua.LuaCallCSharp(XLua.GenFlag.No)]
        public void recv(MSG_PROTO msgId, string recvData)
        {
            // Payload is the JSON or raw string Server produced, or an empty string when there was
            // nothing to send.
            NetEventCenter.Send<string>(msgId, recvData);
        }
    }

    public class MsgEventArgs : EventArgs
    {
        public MSG_PROTO msgId;
        public string msgData { get; set; }
    }
}
