/*
 * Persists save data as protobuf-net binary files under
 * GameConfig.UPDATE_ASSET_PATH/StreamingFile: an account list, a record list, a cleared-record
 * list, and one progress file per named save. initLocal builds the record and cleared-record paths
 * and creates the StreamingFile folder, so it must run before the list methods that rely on those
 * static paths. Most readers return null when the file is missing and a fresh empty object when it
 * is zero-length; ReadRecord has no zero-length case. The list and per-save writers recreate their
 * file whole with File.Create, while SaveAccountData merges the given record into the account list
 * it reads back first.
 */
using System;
using XLua;
using System.IO;
using ProtoBuf;
using GameNetCenter.LocalDataType;

namespace GameNetCenter
{
    [LuaCallCSharp(GenFlag.No)]
    public class LocalUserData
    {
        private static string accountPath;
        /// <summary>
        /// Static and assigned in initLocal, so every LocalUserData instance shares these paths and
        /// a later initLocal call replaces them for all of them.
        /// </summary>
        private static string clearRecordPath;
        private static string recordPath;

        /// <summary>
        /// Holds the account list as last loaded and merged by SaveAccountData, which reloads it
        /// from the file before each merge rather than trusting this copy.
        /// </summary>
        LocalDataType.AccountDataObject localAccontData = new LocalDataType.AccountDataObject();
        public void initLocal()
        {
            // These relative names are joined onto UPDATE_ASSET_PATH just below, so both files end
            // up inside UPDATE_ASSET_PATH/StreamingFile.
            var accountLocal = Path.Combine("StreamingFile", "LocalRecordData.bin");
            var clearRecordName = Path.Combine("StreamingFile", "LocalClearRecordData.bin");
            recordPath = Path.Combine(GameConfig.UPDATE_ASSET_PATH, accountLocal);
            clearRecordPath = Path.Combine(GameConfig.UPDATE_ASSET_PATH, clearRecordName);

            // Both calls reduce to the same folder, StreamingFile; the second finds it already
            // present and creates nothing.
            createDirIfNeed("StreamingFile/LocalRecordData.bin");
            createDirIfNeed("StreamingFile/LocalClearRecordData.bin");
        }
        //---------------------账号信息
        #region 账户信息
        public LocalDataType.RecordData readAccont(string name)
        {
            // A missing file yields null, while a zero-length file yields an empty RecordData, so
            // a caller can tell "no file" apart from "file with nothing in it".
            if (File.Exists(accountPath))
            {
                FileStream recordStream = File.Open(accountPath, FileMode.Open);
                LocalDataType.RecordData recordData = null;
                if (recordStream.Length == 0)
                {
                    recordData = new LocalDataType.RecordData();
                }
                else
                {
                    recordData = Serializer.Deserialize<LocalDataType.RecordData>(recordStream);
                }
                recordStream.Close();
                return recordData;
            }
            return null;
        }


        [LuaCallCSharp(GenFlag.No)]
        public void SaveAccountData(LocalDataType.RecordData rData)
        {
            GameMgr.LogMgr.Log1("保存 数据");
            // FileMode.Open throws when the file does not exist, so the account file has to be
            // there before a save.
            var recordStream = File.Open(accountPath, FileMode.Open);
            if (recordStream.Length == 0)
            {
                localAccontData = new LocalDataType.AccountDataObject();
            }
            else
            {
                localAccontData = Serializer.Deserialize<LocalDataType.AccountDataObject>(recordStream);
            }
            var account = rData.name;
            var flag = false;
            // Accounts are keyed by name: the first entry with the same name is replaced in place,
            // otherwise the record is appended, so saving "a" twice leaves a single "a" entry.
            for (var i = 0; i < localAccontData.accountList.Count; i++)
            {
                if (localAccontData.accountList[i].name == rData.name)
                {
                    localAccontData.accountList[i] = rData;
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                localAccontData.accountList.Add(rData);
            }
            Serializer.Serialize<LocalDataType.AccountDataObject>(recordStream, localAccontData);
            recordStream.Close();
            // The existence check only gates the log line; it does not confirm what was written.
            if (File.Exists(accountPath))
            {
                GameMgr.LogMgr.Log1("保存成功");
            }
        }
        #endregion
        //-----------------改为记录列表
        #region 进度格信息
        /*
    * 读取记录格的信息列表
    */
        public LocalDataType.RecordData ReadRecordList(string name)
        {
            // Same contract as readAccont, null when missing and an empty RecordData when
            // zero-length, with a log line for the missing case.
            if (File.Exists(recordPath))
            {
                FileStream dataStream = File.Open(recordPath, FileMode.Open);
                LocalDataType.RecordData data = null;
                if (dataStream.Length == 0)
                {
                    data = new LocalDataType.RecordData();
                }
                else
                {
                    data = Serializer.Deserialize<LocalDataType.RecordData>(dataStream);
                }

                dataStream.Close();
                return data;
            }
            else
            {
                GameMgr.LogMgr.Log("存档为空");
                return null;
            }
        }

        /*
        * 保存记录格的信息列表
        */
        [LuaCallCSharp(GenFlag.No)]
        public void SaveRecordList(LocalDataType.RecordData data)
        {
            // File.Create truncates any existing file, so afterwards the file holds exactly data
            // and nothing from the earlier list.
            var dataStream = File.Create(recordPath);
            Serializer.Serialize<LocalDataType.RecordData>(dataStream, data);
            dataStream.Close();
            if (File.Exists(recordPath))
            {
                GameMgr.LogMgr.Log("列表保存成功");
            }
        }

        /*@
        * 删除列表的信息
        */
        public void DelRecordList()
        {
            // A missing file is skipped rather than treated as an error; afterwards ReadRecordList
            // returns null.
            if (File.Exists(recordPath))
            {
                File.Delete(recordPath);
            }
        }
        #endregion


        #region 重置当前用户通过过得关卡
        public LocalDataType.ClearRecordData ReadClearRecorList()
        {
            // Same null-or-empty contract as ReadRecordList, but nothing is logged when the file
            // is missing.
            if (File.Exists(clearRecordPath))
            {
                FileStream dataStream = File.Open(clearRecordPath, FileMode.Open);
                LocalDataType.ClearRecordData data = null;
                if (dataStream.Length == 0)
                {
                    data = new LocalDataType.ClearRecordData();
                }
                else
                {
                    data = Serializer.Deserialize<LocalDataType.ClearRecordData>(dataStream);
                }
                dataStream.Close();
                return data;
            }
            else
            {
                return null;
            }
        }

        [LuaCallCSharp(GenFlag.No)]
        public void SaveClearRecordList(LocalDataType.ClearRecordData data)
        {
            // Replaces the whole file, so callers must pass the complete cleared list, not just a
            // new entry.
            var dataStream = File.Create(clearRecordPath);
            Serializer.Serialize<LocalDataType.ClearRecordData>(dataStream, data);
            dataStream.Close();
            if (File.Exists(clearRecordPath))
            {
                GameMgr.LogMgr.Log1("记录保存成功");

            }
        }


        [LuaCallCSharp(GenFlag.No)]
        public void DelClearRecordList()
        {
            if (File.Exists(clearRecordPath))
            {
                File.Delete(clearRecordPath);
            }
        }
        #endregion


        //-----------------保存具体记录信息
        /*
      * 保存游戏进度
      */
        #region 根据不同存档保存游戏进度
        [LuaCallCSharp(GenFlag.No)]
        public void SaveRecord(LocalDataType.UserRecordObject data, string dataName)
        {
            // Each save slot is its own file named after dataName, e.g. "slot1" becomes
            // UPDATE_ASSET_PATH/StreamingFile/slot1.bin; the folder itself is created by
            // initLocal.
            string pathNow = Path.Combine(GameConfig.UPDATE_ASSET_PATH, "StreamingFile", dataName +".bin");
            var dataStream = File.Create(pathNow);
            Serializer.Serialize(dataStream, data);
            dataStream.Close();
            if (File.Exists(pathNow))
            {
                GameMgr.LogMgr.Log("进度保存成功");
            }
        }

        /*
        * 删除存储的关卡和进度
        */
        public void DelRecord(string dataName)
        {
            // Builds the same path as SaveRecord and ReadRecord, which keeps the three in step; a
            // missing file is ignored.
            string pathNow = Path.Combine(GameConfig.UPDATE_ASSET_PATH, "StreamingFile", dataName + ".bin");
            if (File.Exists(pathNow))
            {
                File.Delete(pathNow);
            }
        }

        /*
        * 读取游戏进度
        */
        [LuaCallCSharp(GenFlag.No)]
        public LocalDataType.UserRecordObject ReadRecord(string dataName)
        {
            string pathNow = Path.Combine(GameConfig.UPDATE_ASSET_PATH, "StreamingFile" ,dataName + ".bin");
            if (File.Exists(pathNow))
            {
                LocalDataType.UserRecordObject data = null;
                // Unlike the list readers there is no zero-length branch, so an empty file goes
                // straight to the deserializer.
                FileStream dataStream = File.Open(pathNow, FileMode.Open);
                data = Serializer.Deserialize<LocalDataType.UserRecordObject>(dataStream);
                dataStream.Close();
				return data;
			}
			else
			{
				GameMgr.LogMgr.Log1("不存在存档");
				return null;
			}
        }
        #endregion

        /// <summary>
        /// Creates, level by level under UPDATE_ASSET_PATH, each folder in the directory part of a
        /// '/'-separated relative path.
        /// </summary>
        private void createDirIfNeed(string path)
        {
            // An empty path, or one containing no '/', names no folder and is left alone.
            if (path != "")
            {
                var index = path.LastIndexOf('/');
                if (index != -1)
                {
                    // Drops the file name: "StreamingFile/LocalRecordData.bin" becomes
                    // "StreamingFile", and "a/b/c.bin" becomes "a/b", which splits into "a" and
                    // "b".
                    path = path.Substring(0, index);
                    var p = path.Split('/');
                    var curPath = GameConfig.UPDATE_ASSET_PATH;
                    foreach (var pp in p)
                    {
                        // Parents are created before children: for "a/b" this makes
                        // UPDATE_ASSET_PATH/a, then UPDATE_ASSET_PATH/a/b.
                        curPath = curPath + "/" + pp;
                        if (!Directory.Exists(curPath))
                        {
                            Directory.CreateDirectory(curPath);
                        }
                    }
                }
            }

        }

    }
}
