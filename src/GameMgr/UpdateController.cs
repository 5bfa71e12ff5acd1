/*
 * Runs a hot-update check against an HTTP server and downloads changed asset files into the local
 * update folder. StartUpdate hashes every file under the asset bundle root and posts that list,
 * with the local version, through the _request coroutine. It then branches on the reply: "0" means
 * nothing to fetch, "1" hands off to UpdatePackge, and any other reply is a newline-separated list
 * that downloadFiles fetches entry by entry. Each download is written only if its MD5 matches and
 * its path stays inside the update folder. The static methods run their coroutines on the instance
 * stored in Awake, so that component must be awake before StartUpdate is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace GameMgr
{

    public class UpdateController : MonoBehaviour
    {
        static UpdateController _instance;
        public static UpdateController Instance => _instance;
        void Awake()
        {
            // The last Awake wins; request and downloadFiles dereference this field, so calling
            // them before any Awake throws.
            _instance = this;
        }

        /// <summary>
        /// 请求超时时间
        /// </summary>
        public static int Timeout = 4;

        /// <summary>
        /// Prefixes both the check URL and every download URL, so downloaded names are paths
        /// relative to this host.
        /// </summary>
        private static string Host = "http://localhost:12345";

        /// <summary>
        /// 请求地址
        /// </summary>
        private static string RequestUrl = Host + "/need-to-update-files";

        public static System.Action UpdateCompleteAction;

        /// <summary>
        /// Invoked when the server answers "1"; on that path UpdateCompleteAction is not invoked
        /// here.
        /// </summary>
        public static System.Action UpdatePackge;
        public static void StartUpdate()
        {
            LogMgr.Log1("本地资源目录=>" + GameConfig.UPDATE_ASSET_PATH);
            if (GameConfig.EnableHotUpdates)
            {
                request((resp) =>
                {
                    LogMgr.Log1("服务器返回数据=>" + resp);
                    // Recomputes the local hash list and reloads AssertLoader with it before
                    // reporting completion.
                    if (resp == "0")
                    {
                        string md5 = GetResourcesMd5(GameConfig.RootAssetBundlePath);
                        // Backslashes become forward slashes so that paths compare equal whatever
                        // separator the platform produced.
                        md5 = md5.Replace("\\", "/");
                        AssertLoader.updateResDic(md5.Split('\n'));
                        UpdateCompleteAction?.Invoke();
                    }
                    else if (resp == "1")
                    {
                        UpdatePackge?.Invoke();
                    }
                    else
                    {
                        // The reply must have at least two lines: the first is taken as version
                        // and the second as resVersion.
                        string[] fileurls = resp.Split('\n');
                        string version  = fileurls[0];
                        string resVersion = fileurls[1];
                        
                        // The whole array, including those two lines, is passed on; downloadFiles
                        // drops empty lines and lines keyed version or resVersion.
                        downloadFiles(fileurls, () =>
                        {
                            LogMgr.Log1("更新完成");
                            GameConfig.version = version;
                            GameConfig.resVersion = resVersion;
                            // Version and resVersion are written newline-joined, and only after
                            // every download coroutine has reported.
                            File.WriteAllText(GameConfig.updateVersionPath,version + "\n" + resVersion);
                            AssertLoader.updateResDic(fileurls);
                            UpdateCompleteAction?.Invoke();
                        });
                    }
                });
            }
            else
            {
                UpdateCompleteAction?.Invoke();
            }
        }
        static void request(Action<string> resp)
        {
            _instance.StartCoroutine(_instance._request(resp));
        }
        IEnumerator _request(Action<string> resp)
        {
            //post 传递文件列表
            WWWForm form = new WWWForm();
            string str = GetResourcesMd5(GameConfig.RootAssetBundlePath);
            string localversion = GetLocalVersion();
            str = str.Replace("\\", "/");
            AssertLoader.updateResDic(str.Split('\n'));
            form.AddField("need-to-update-files", str);
            form.AddField("version-file", localversion);
            using (UnityWebRequest req = UnityWebRequest.Post(RequestUrl, form))
            {
                req.timeout = Timeout;
                yield return req.SendWebRequest();

                // On network or HTTP failure the callback is skipped and completion is signalled
                // directly, so the game continues with its local assets.
                if (req.isNetworkError || req.isHttpError)
                {
                    LogMgr.Log1(req.error);
                    UpdateCompleteAction?.Invoke();
                }
                else
                {
                    LogMgr.Log1("Form upload complete!");
                    resp?.Invoke(req.downloadHandler.text);
                }
            }
        }

        /// <summary>
        /// Reads "key:value" lines from the pack version file, then raises each value to the
        /// maximum found in the update version file. Missing files leave a value at 0. For example,
        /// pack "version:1.0" and update "version:1.2" give "version:1.2\nresVersion:0".
        /// Convert.ToSingle parses with the current culture.
        /// </summary>
        public static string GetLocalVersion()
        {
            float version = 0f;
            float resVersion = 0f;
            if (File.Exists(GameConfig.packVersionPath))
            {
                string packver = File.ReadAllText(GameConfig.packVersionPath, Encoding.UTF8);
                foreach (string v in packver.Split('\n'))
                {
                    string[] vv = v.Split(':');
                    if (vv[0] == "version")
                    {
                        version = Convert.ToSingle(vv[1]);
                    }
                    else if (vv[0] == "resVersion")
                    {
                        resVersion = Convert.ToSingle(vv[1]);
                    }
                }
                
            }
            if (File.Exists(GameConfig.updateVersionPath))
            {
                string upver = File.ReadAllText(GameConfig.updateVersionPath, Encoding.UTF8);
                foreach (string v in upver.Split('\n'))
                {
                    string[] vv = v.Split(':');
                    if (vv[0] == "version")
                    {
                        version = Math.Max(Convert.ToSingle(vv[1]), version);
                    }
                    else if (vv[0] == "resVersion")
                    {
                        resVersion = Math.Max(Convert.ToSingle(vv[1]), resVersion);
                    }
                }
            } 
            return "version:" + version + "\nresVersion:" + resVersion;
        }
        
        /// <summary>
        /// 获取StreamingAsset 目录下所有资源，并返回 
        /// </summary>
        public static string GetResourcesMd5(string dir)
        {
            string md5 = "";
            if (Directory.Exists(dir))
            {
                var dirInfo = new DirectoryInfo(dir);
                //计算文件下面文件的md5
                foreach (var fileinfo in dirInfo.GetFiles())
                {
                    // Strips UPDATE_ASSET_PATH plus one separator, so dir must lie under that
                    // path; a file "<root>/ab/x.ab" becomes "ab/x.ab".
                    var filename = fileinfo.FullName.Substring(GameConfig.UPDATE_ASSET_PATH.Length + 1); //获取相对路径
                    md5 = md5 + filename + ":";
                    var saltMD5 = GetMD5HashFromFile(fileinfo.FullName);
                    // Each entry is one "relativePath:md5" line; files come before the contents of
                    // subdirectories, which are appended recursively.
                    md5 = md5 + saltMD5 + "\n";
                }
                foreach (var di in dirInfo.GetDirectories())
                {
                    md5 += GetResourcesMd5(di.FullName);
                }
                
            }
            // A directory that does not exist yields an empty string.
            return md5;
        }
        /// <summary>
        /// 获取文件MD5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static string GetMD5HashFromFile(string fileName)
        {
            FileStream file = new FileStream(fileName, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();

            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            // Produces 32 lowercase hex characters without dashes, the same form _downloadFile
            // compares against.
            return BitConverter.ToString(retVal).Replace("-", "").ToLower();
        }
        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        static string Md5String(string str)
        {
            MD5 md5 = MD5.Create();
            byte[] result = Encoding.UTF8.GetBytes(str);
            byte[] output = md5.ComputeHash(result);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in output)
            {
                // "x2" gives the same lowercase two-digit hex form as GetMD5HashFromFile.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 完成下载的文件
        /// </summary>
        static int completeUpdateFiles;
        static void downloadFiles(string[] fileurls, Action complete)
        {
            // Entries are gathered first so that every coroutine receives the final count before
            // any of them starts.
            List<string[]> names = new List<string[]>();
            foreach (var url in fileurls)
            {
                if (url == "")
                    continue;
                // An entry is "name:md5"; one without a colon gets an empty MD5, which can never
                // match a hash, so that file is skipped.
                string[] ss = url.Split(':');
                if (ss[0] == "" || ss[0] == "version" || ss[0] == "resVersion")
                    continue;
                names.Add(ss);
            }
            foreach (var ss in names)
                _instance.StartCoroutine(_instance._downloadFile(Host + "/" + ss[0], ss[0], ss.Length > 1 ? ss[1] : "", names.Count, complete));
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="md5">the file's MD5 as the server listed it; a file that differs is not written</param>
        /// <returns></returns>
        IEnumerator _downloadFile(string url, string filename, string md5, int allcount, Action complete)
        {
            // Every coroutine is started at once, so the downloads run concurrently and may finish
            // in any order.
            LogMgr.Log1("共有" + allcount + "个文件需要下载，开始下载=>" + url);
            using (UnityWebRequest req = UnityWebRequest.Get(url))
            {
                req.timeout = Timeout;
                yield return req.SendWebRequest();

                if (req.isNetworkError || req.isHttpError)
                {
                    LogMgr.Log1(url + " -- " + req.error);
                    // Failures still count toward the total, so completion fires even when some
                    // files are not fetched.
                    completeUpdateFiles++;
                }
                else if (!IsInsideUpdateFolder(filename) || BitConverter.ToString(MD5.Create().ComputeHash(req.downloadHandler.data)).Replace("-", "").ToLower() != md5)
                {
                    // This branch rejects a name that resolves outside the update folder or data
                    // whose MD5 differs from the listed one; the file is logged and counted but
                    // not written.
                    LogMgr.Log1(url + " -- " + filename);
                    completeUpdateFiles++;
                }
                else
                {
                    LogMgr.Log1("Form upload complete!\n\n" + req.downloadHandler.text);
                    if (!Directory.Exists(GameConfig.UPDATE_ASSET_PATH))
                        Directory.CreateDirectory(GameConfig.UPDATE_ASSET_PATH);
                    createDirIfNeed(filename);
                    // Parent directories are created first, because FileStream will not create
                    // missing folders.
                    createFile(Path.Combine(GameConfig.UPDATE_ASSET_PATH, filename), req.downloadHandler.data);
                    completeUpdateFiles++;
                }
                // Only the coroutine whose increment makes the shared counter equal allcount
                // invokes complete.
                if (completeUpdateFiles == allcount)
                {
                    complete?.Invoke();
                }
            }
        }

        private static bool IsInsideUpdateFolder(string filename)
        {
            // An empty update path resolves against the working directory.
            string basePath = string.IsNullOrEmpty(GameConfig.UPDATE_ASSET_PATH) ? "." : GameConfig.UPDATE_ASSET_PATH;
            // The trailing separator stops a sibling such as "<root>2" from passing the prefix
            // test against "<root>".
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, so "../x" ends outside root and is refused.
            string full = Path.GetFullPath(Path.Combine(basePath, filename));
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        void createFile(string savePath, byte[] bytes)
        {
            Stream sw;

            // FileMode.Create truncates any existing file, so a re-downloaded asset replaces the
            // old one.
            sw = new FileStream(savePath, FileMode.Create);
            BinaryWriter binWriter = new BinaryWriter(sw);
            sw.Write(bytes, 0, bytes.Length);
            sw.Flush();
            sw.Close();
            sw.Dispose();
        }

        void createDirIfNeed(string path)
        {
            if (path == "")
                return;
            // Only the part before the last '/' is treated as folders. A bare file name needs
            // none.
            int l = path.LastIndexOf('/');
            if (l != -1)
            {
                path = path.Substring(0, l);
                string [] dirs = path.Split('/');
                path = GameConfig.UPDATE_ASSET_PATH;
                foreach (string dir in dirs)
                {
                    // Builds each ancestor in turn under UPDATE_ASSET_PATH. "a/b/c.ab" creates
                    // "<root>/a" and then "<root>/a/b".
                    path = path + "/" + dir;
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                }
            }
        }
    }

}
