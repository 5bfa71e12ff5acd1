/*
 * Holds game configuration tables parsed from JSON and serves them to C# and, through static
 * wrappers, to Lua. In Awake each TextAsset in configList supplies a JSON array of table names.
 * Each table is read from the "gamedata.data" bundle through TextrueManager, turned into a map
 * from row key to a column-name-to-value map, and stored under its table name; then LOGIN_START2
 * is sent. Four named tables are keyed by a string column and go to _behaviorDataList, all others
 * by an int column to _configDataList. A coroutine path reads the same tables as files under
 * ASSET_DATA_PATH/Excel and sends LOGIN_START2 once every file is counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using UnityEngine;
using LitJson;
using XLua;

namespace GameMgr
{
    [LuaCallCSharp(GenFlag.No)] //关闭 Lua默认生成机制
    public class GameDataConfig : MonoBehaviour
    {
        private static GameDataConfig _intance;

        /// <summary>
        /// Table name to Dictionary&lt;int, Dictionary&lt;string, JsonData&gt;&gt;; an unknown name
        /// makes the Hashtable indexer return null, so the getters return null.
        /// </summary>
        public Hashtable _configDataList;

        public TextAsset[] configList;

        /// <summary>
        /// Used only by the coroutine path: LoadList sets total to the file count and ToObjectJson
        /// raises loadCount once per file.
        /// </summary>
        public int total = 0;  //总加载数
        public int loadCount = 0; //加载计数

        //动作行为配置文件
        public Hashtable _behaviorDataList;
        public static GameDataConfig GetIntance()
        {
            if (_intance == null)
            {
                _intance = new GameDataConfig();
            }

            return _intance;
        }

        /// <summary>
        /// 提供Lua接口方法
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [LuaCallCSharp(GenFlag.No)] //关闭 Lua默认生成机制
        public static Dictionary<int, Dictionary<string, JsonData>> getConfig(string name)
        {
            // The Lua wrappers go through GetIntance and read whatever tables the Awake instance
            // has loaded.
            return GetIntance().getConfigData(name);
        }

        [LuaCallCSharp(GenFlag.No)] //关闭 Lua默认生成机制
        public static Dictionary<string, JsonData> getConfigData(string name, int key)
        {
            Dictionary<int, Dictionary<string, JsonData>> data = GetIntance().getConfigData(name);
            if (data != null && data.ContainsKey(key))
            {
                return data[key];
            }
            return null;
        }

        [LuaCallCSharp(GenFlag.No)] //关闭 Lua默认生成机制
        public static string getConfigStr(string name)
        {
            Dictionary<int, Dictionary<string, JsonData>> data = getConfig(name);
            // An unknown table gives null here, while getConfigDataStr gives an empty string for a
            // missing row.
            if (data == null)
            {
                return null;
            }
            return JsonMapper.ToJson(data);
        }

        [LuaCallCSharp(GenFlag.No)] //关闭 Lua默认生成机制
        public static string getConfigDataStr(string name, int key)
        {
            Dictionary<string, JsonData> data = getConfigData(name, key);
            if (data == null)
            {
                return "";
            }
            return JsonMapper.ToJson(data);
        }

        private void Awake()
        {
            _intance = this;
            _configDataList = new Hashtable();
            _behaviorDataList = new Hashtable();


            // Tables are parsed synchronously inside Awake, so they are filled once this component
            // has awoken.
            InitJsonData();

            DontDestroyOnLoad(this.gameObject);
        }

        string localExcelPath = "";
        /// <summary>
        /// Must run before InitLocalJsonData, since both coroutines build their request URLs from
        /// localExcelPath.
        /// </summary>
        void InitLocalPath()
        {
            localExcelPath = "file://" + Path.Combine(GameConfig.ASSET_DATA_PATH, "Excel");
        }

        /// <summary>
        /// 外部接口
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Dictionary<int, Dictionary<string, JsonData>> getConfigData(string name)
        {
            return (Dictionary<int, Dictionary<string, JsonData>>)_configDataList[name];
        }

        public Dictionary<string, JsonData> getConfigDataKey(string name, int key)
        {
            Dictionary<int, Dictionary<string, JsonData>> data = (Dictionary<int, Dictionary<string, JsonData>>)_configDataList[name];

            if (data != null && data.ContainsKey(key))
            {
                return data[key];
            }
            return null;
        }

        //一级标题获得二级
        public Dictionary<string, Dictionary<string, JsonData>> getBehaviorConfigData(string name)
        {
            // Same as getConfigData, but for the four tables keyed by a string.
            return (Dictionary<string, Dictionary<string, JsonData>>)_behaviorDataList[name];
        }

        //一级标题获得二级
        public Dictionary<string, JsonData> getBehaviorConfigData(string name, string key)
        {
            Dictionary<string, Dictionary<string, JsonData>> data = (Dictionary<string, Dictionary<string, JsonData>>)_behaviorDataList[name];
            if (data != null && data.ContainsKey(key))
            {
                return data[key];
            }
            return null;
        }

        public void InitJsonData()
        {

            foreach (TextAsset item in configList)
            {
                JsonData jd = JsonMapper.ToObject(item.text);

                for (int i = 0; i < jd.Count; i++)
                {
                    // Each entry in a list file is a table name and also the asset name inside the
                    // "gamedata.data" bundle.
                    string t = (string)jd[i];
                    JsonData configData = JsonMapper.ToObject(((TextAsset)TextrueManager.getInstance().LoadBundleRes("gamedata.data", t)).text);

                    // These four tables are keyed by the string in column 1, every other table by
                    // the int in column 0. ToObjectJson repeats the same list, and both must
                    // match.
                    if (t == "data_behavior" || t == "data_behavior_action" || t == "data_behavior_condition" || t == "data_global")
                    {
                        AddStringConfigDic(configData, t);
                    }
                    else
                    {
                        AddIntConfigDic(configData, t);
                    }
                }
                print("load json data ok");
            }

            // Sent once, after every list in configList has been parsed.
            EventCenter.Send(EventType.LOGIN_START2);

        }

        /// <summary>
        /// 获取数据一级标题获得二级
        /// </summary>
        /// <param name="configData"></param>
        /// <param name="fileName"></param>
        private void AddIntConfigDic(JsonData configData, string fileName)
        {

            Dictionary<int, Dictionary<string, JsonData>> configDataList = new Dictionary<int, Dictionary<string, JsonData>>();

            // Row 0 holds the column names, and rows from 1 on hold values in the same order. For
            // [["id","name"],[5,"a"]] the result is {5: {id: 5, name: "a"}}.
            JsonData key = configData[0];

            for (int i = 1; i < configData.Count; i++)
            {
                JsonData valueArr = configData[i];

                Dictionary<string, JsonData> value = new Dictionary<string, JsonData>();
                for (int j = 0; j < key.Count; j++)
                {
                    string keyj = (string)key[j];
                    JsonData valuej = valueArr[j];
                    value.Add(keyj, valuej);
                }

                //test key 重复问题
                if (configDataList.ContainsKey((int)valueArr[0]))
                {
                    // The message is printed, then Add throws ArgumentException for the repeated
                    // id, and loading ends there with that exception.
                    print("same key , key = " + (int)valueArr[0]);
                }
                configDataList.Add((int)valueArr[0], value);
            }

            // Adding a table name that is already present throws.
            _configDataList.Add(fileName, configDataList);
        }

        private void AddStringConfigDic(JsonData configData, string fileName)
        {
            Dictionary<string, Dictionary<string, JsonData>> configDataList = new Dictionary<string, Dictionary<string, JsonData>>();

            JsonData key = configData[0];

            for (int i = 1; i < configData.Count; i++)
            {
                JsonData valueArr = configData[i];

                Dictionary<string, JsonData> value = new Dictionary<string, JsonData>();
                for (int j = 0; j < key.Count; j++)
                {
                    string keyj = (string)key[j];
                    JsonData valuej = valueArr[j];
                    value.Add(keyj, valuej);
                }

                // Keyed by column 1, not column 0: for header ["id","key"] and row [3,"run"] the
                // entry goes under "run". A repeated key throws here without any message.
                configDataList.Add((string)valueArr[1], value);
            }

            _behaviorDataList.Add(fileName, configDataList);
        }



        private void Complete()
        {
            // Each finished file calls this, and only the call that brings loadCount up to total
            // sends the event.
            if (loadCount == total)
            {
                print("load config ok");

                EventCenter.Send(EventType.LOGIN_START2);
            }
        }

        //方式二：运行时加载
        void InitLocalJsonData()
        {
            StartCoroutine(LoadFileList());
        }

        private void LoadList(string text)
        {
            //加载file列表
            JsonData jd = JsonMapper.ToObject(text);
            // Reset before any coroutine starts, so Complete compares against this list alone.
            total = jd.Count;
            loadCount = 0;

            for (int i = 0; i < jd.Count; i++)
            {
                string curJson = (string)jd[i];
                StartCoroutine(LoadJson(curJson, Complete));
            }
        }

        IEnumerator LoadFileList()
        {
            string fileName = Path.Combine(localExcelPath, "fileList.json");
            UnityWebRequest request = UnityWebRequest.Get(fileName);
            yield return request.SendWebRequest();
            // On failure only the error is logged, and no table files are requested.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log(request.error);
            }
            else
            {
                LoadList(request.downloadHandler.text);
            }
        }

        private void ToObjectJson(string fileName, string text)
        {
            JsonData configData = JsonMapper.ToObject(text);

            if (fileName == "data_behavior" || fileName == "data_behavior_action" || fileName == "data_behavior_condition" || fileName == "data_global")
            {
                AddStringConfigDic(configData, fileName);
            }
            else
            {
                AddIntConfigDic(configData, fileName);
            }
            loadCount++;
        }

        /// <summary>
        /// 内部加载
        /// </summary>
        /// <param name="name"></param>
        /// <param name="complete"></param>
        /// <returns></returns>
        IEnumerator LoadJson(string name, Action complete)
        {
            string fileName = Path.Combine(localExcelPath, name + ".json");
            UnityWebRequest request = UnityWebRequest.Get(fileName);
            yield return request.SendWebRequest();
            // A failed request is logged, but its text is still parsed and counted.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log(request.error);
            }
            ToObjectJson(name, request.downloadHandler.text);
            // Runs after ToObjectJson has raised loadCount, so Complete sees this file as counted.
            complete?.Invoke();
        }
    }
}
