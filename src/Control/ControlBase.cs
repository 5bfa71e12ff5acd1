/*
 * Lazy singleton base for controllers: GetIntance builds T on first use, and the base constructor
 * runs InitControl, so a controller's message hooks are registered when it is first fetched.
 */
using System.Collections.Generic;
using GameMgr;
using GameNetCenter;
using LitJson;

namespace Control
{
    public abstract class ControlBase<T> : DataCtrl where T : new()
    {

        private static T _intance;

        public static T GetIntance()
        {
            if(_intance == null)
            {
                _intance = new T();
            }
            return _intance;
        }

        /// <summary>
        /// Base constructors run before the subclass constructor body, so InitControl must not rely
        /// on fields that the subclass constructor sets.
        /// </summary>
        public ControlBase()
        {
            InitControl();
        }
        
        public abstract void InitControl();
        
        //存档接口
        public abstract void SaveFuncRecordData();
        public abstract void InitFuncRecordData();
        public abstract void ClearFuncRecordData();
        public void InitMsgCount(int count)
        {
            RecordDataCtrl.AddMsg(count);
        }

        public Dictionary<string ,JsonData> GetConfigData(string name , int key)
        {
            return GameDataConfig.getConfigData(name ,key);
        }

        public Dictionary<int, Dictionary<string ,JsonData>> GetConfig(string name)
        {
            return GameDataConfig.getConfig(name);
        }
    }
}
