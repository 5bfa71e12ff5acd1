/*
 * Loads Unity AssetBundles by name, either at once or through a coroutine, and picks the
 * hot-update folder (GameConfig.RootAssetBundlePath) or the packaged folder
 * (GameConfig.RootAssetBundlePathLocal) by whether updateResDic registered the name. Each load
 * through LoadAssetBundle or LoadAssetBundleAsync ends in cacheAsset. cacheAsset records the name
 * in assetCache, keeps the bundle in assetBundleCache and hands all its assets to TextrueManager.
 * UnLoadAsset and UnLoadAssetFalse undo that state, the first destroying the loaded assets and the
 * second keeping them. The caches are static, but async loads run their coroutines on the instance
 * set in Awake, and updateResDic must run before a load for its folder choice to apply.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using UnityEngine;

namespace GameMgr
{
    /// <summary>
    /// 资源加载器方法类
    /// </summary>
    public class AssertLoader : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake; LoadAssetbundleAsync starts its coroutines on this object, so async loads
        /// need a live instance in the scene.
        /// </summary>
        public static AssertLoader _intance;

        /// <summary>
        /// Bundle names registered by updateResDic; a true entry sends loads to the hot-update
        /// folder instead of the packaged one. Only true is ever stored here.
        /// </summary>
        public static Dictionary<string, bool> resAssetDic = new Dictionary<string, bool>();

        /// <summary>
        /// Marks a bundle name as loaded: cacheAsset stores 1, and only the key is ever checked.
        /// UnLoadAsset removes the key, UnLoadAssetFalse leaves it.
        /// </summary>
        public static Dictionary<string, int> assetCache = new Dictionary<string, int>();
        public static Dictionary<string, AssetBundle> assetBundleCache = new Dictionary<string, AssetBundle>(); //资源AB包缓存

        /// <summary>
        /// Filled by LoadManifestFile with the manifest asset read from the bundle named
        /// "assetbundle".
        /// </summary>
        private static AssetBundleManifest resManifest = null;             //资源assetbundle

        /// <summary>
        /// Per-name counters kept by LoadAsset and UnloadAsset on this instance, apart from the
        /// static caches.
        /// </summary>
        private Dictionary<string, int> dicCount = new Dictionary<string, int>();

        private void Awake()
        {
            // If several instances wake, the last Awake to run decides which object hosts the
            // coroutines.
            _intance = this;
        }

        public static AssertLoader GetIntance()
        {
            if (_intance == null)
            {
                _intance = new AssertLoader();
            }
            return _intance;
        }

        public static bool isInUpdateDic(string fileName)
        {
            // Both the registration and a true flag are required; an unknown name gives false, so
            // loads fall back to the packaged folder.
            return resAssetDic.ContainsKey(fileName) && resAssetDic[fileName];
        }


        //更新本地缓存文件目录
        public static void updateResDic(string[] files)
        {
            LogMgr.Log1("更新dic");
            foreach (string file in files)
            {
                // Only the text before the first colon is used. Listed paths are relative to
                // UPDATE_ASSET_PATH ("assetbundle/ui_main:abc"), while loads look a bundle up by its
                // name, so the name right under the bundle folder is registered ("ui_main").
                string[] f = file.Split(':');
                string[] p = f[0].Split('/');
                if (p.Length > 1)
                    f[0] = p[1];
                // Empty names, the two version files and names already present are skipped, so
                // repeated calls with overlapping lists never throw on Add. A deeper path keeps
                // only its second segment: "a/b/c:x" registers "b".
                if (f[0] != "" && f[0] != "version" && f[0] != "resVersion" && !resAssetDic.ContainsKey(f[0]))
                {
                    resAssetDic.Add(f[0], true);
                }
            }
        }



        /// <summary>
        /// 加载AssetBundle资源(同步)
        /// </summary>
        /// <param name="name">AB包名称</param>
        /// <returns></returns>
        public static AssetBundle LoadAssetBundle(string name)
        {
            // A name that is already cached returns the cached bundle, or null once
            // UnLoadAssetFalse has dropped it.
            if (assetCache.ContainsKey(name))
            {
                AssetBundle cached;
                assetBundleCache.TryGetValue(name, out cached);
                return cached;
            }
            _Loaddependencies(name);
            // A registered name loads from RootAssetBundlePath, any other from
            // RootAssetBundlePathLocal; both branches cache the bundle before returning it.
            if (isInUpdateDic(name))
            {
                return LoadFromPersistantDataPath(name);
            }
            else
            {
                return LoadFromStreamingAssetsPath(name);
            }
        }

        /// <summary>
        /// 加载 AB包所需资源（脚本）
        /// </summary>
        /// <param name="name"></param>
        private static void _Loaddependencies(string name)
        {
        }

        private static void _LoadAssetBundle(string name)
        {
            // Same folder choice as LoadAssetBundle, but nothing is returned, and a cached name
            // returns at once without reloading.
            if (assetCache.ContainsKey(name))
            {
                return;
            }

            if (isInUpdateDic(name))
            {
                LoadFromPersistantDataPath(name);
            }
            else
            {
                LoadFromStreamingAssetsPath(name);
            }
        }

        /// <summary>
        /// 加载AssetBundle资源(异步)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="callback"></param>
        public static void LoadAssetBundleAsync(string name, Action<AssetBundle> callback)
        {
            // A cached name calls back at once with null rather than the cached bundle, and no
            // load is started.
            if (assetCache.ContainsKey(name))
            {
                if (callback != null) callback(null);
                return;
            }

            _Loaddependencies(name);

            if (isInUpdateDic(name))
            {
                LoadFromPersistantDataPathAsync(name, callback);
            }
            else
            {
                LoadFromStreamingAssetsPathAsync(name, callback);
            }
        }

        /// <summary>
        /// 加载外部文件>>>xml或者文本
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string LoadAssetManifest(string name)
        {
            //读取版本号
            if (isInUpdateDic(name))
            {
                // Text files are read from UPDATE_ASSET_PATH or STREAMING_ASSET_PATH joined with
                // "/", which are other roots than the bundle loaders use. The same registration
                // check picks the hot-update copy, and File.ReadAllText throws if the file is
                // absent.
                return File.ReadAllText(GameConfig.UPDATE_ASSET_PATH + "/" + name, Encoding.UTF8);
            }
            else
            {
                return File.ReadAllText(GameConfig.STREAMING_ASSET_PATH + "/" + name, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 卸载资源
        /// </summary>
        /// <param name="name"></param>
        public static void UnLoadAsset(string name)
        {
            if (assetCache.ContainsKey(name))
            {
                // Both cache entries go, and TextrueManager drops its list of the bundle's assets
                // before Unload(true) destroys them.
                assetCache.Remove(name);

                //删除缓存资源列表
                TextrueManager.getInstance().DeleteBundleRes(name);
                // Unload(true) also destroys every object already loaded from the bundle,
                // including those cacheAsset handed to TextrueManager.
                assetBundleCache[name].Unload(true);
                assetBundleCache.Remove(name);
            }
        }

        /// <summary>
        /// 释放内存  false标识只是 卸载包头 但是包里的东西还在 true 代表全部卸载
        /// </summary>
        /// <param name="name"></param>
        public static void UnLoadAssetFalse(string name)
        {
            if (assetCache.ContainsKey(name))
            {
                // Unload(false) frees the bundle while objects loaded from it stay usable. The
                // assetCache key is kept, so the loaders still treat the name as loaded and don't
                // load it again.
                if (assetBundleCache.ContainsKey(name))
                {
                    AssetBundle scacheAsset = assetBundleCache[name];
                    if (scacheAsset != null) scacheAsset.Unload(false);
                    assetBundleCache.Remove(name);
                }
            }
        }

        /// <summary>
        /// 缓存包资源
        /// 以后使用 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="bundle"></param>
        public static void cacheAsset(string name, AssetBundle bundle)
        {
            // Dictionary.Add throws on a repeated name, so callers must check assetCache first, as
            // LoadAssetBundle and LoadAssetBundleAsync do.
            assetCache.Add(name, 1);
            assetBundleCache.Add(name, bundle);

            // LoadAllAssets loads every asset in the bundle now; TextrueManager keeps them under
            // the bundle name, and UnLoadAsset removes them through the same name.
            TextrueManager.getInstance().CacheBundleResList(bundle.LoadAllAssets(), name);
        }

        /// <summary>
        /// 从StreammingAssetsPath加载assetbundle
        /// </summary>
        /// <param name="name"></param>
        public static AssetBundle LoadFromStreamingAssetsPath(string name)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(GameConfig.RootAssetBundlePathLocal, name));
            cacheAsset(name, bundle);
            return bundle;
        }

        /// <summary>
        /// 从PersistantDataPath加载
        /// </summary>
        /// <param name="name"></param>
        public static AssetBundle LoadFromPersistantDataPath(string name)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(GameConfig.RootAssetBundlePath, name));
            cacheAsset(name, bundle);
            return bundle;
        }


        /// <summary>
        ///  异步加载方法
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private static IEnumerator LoadAsyncCoroutine(string path, Action<AssetBundle> callback, string name)
        {
            AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(path);
            // Resumes once the request finishes; the bundle is cached before the callback runs, so
            // the callback can already find it in assetBundleCache.
            yield return abcr;
            cacheAsset(name, abcr.assetBundle);
            callback(abcr.assetBundle);
        }

        private static void LoadAssetbundleAsync(string finalPath, Action<AssetBundle> callback, string name)
        {
            // Coroutines need a MonoBehaviour to run on, so this uses the Awake instance; Unity
            // stops them if that GameObject is destroyed or deactivated.
            _intance.StartCoroutine(LoadAsyncCoroutine(finalPath, callback, name));
        }

        /// <summary>
        /// 从StreammingAssetsPath加载assetbundle
        /// </summary>
        /// <param name="assetbundle"></param>
        /// <param name="callback"></param>
        private static void LoadFromStreamingAssetsPathAsync(string assetbundle, Action<AssetBundle> callback)
        {
            LoadAssetbundleAsync(Path.Combine(GameConfig.RootAssetBundlePathLocal, assetbundle), callback, assetbundle);
        }
        /// <summary>
        /// 从PersistantDataPath加载
        /// </summary>
        /// <param name="assetbundle"></param>
        /// <param name="callback"></param>
        private static void LoadFromPersistantDataPathAsync(string assetbundle, Action<AssetBundle> callback)
        {
            LoadAssetbundleAsync(Path.Combine(GameConfig.RootAssetBundlePath, assetbundle), callback, assetbundle);
        }

        /// <summary>
        /// 加载assetbundleManifest文件
        /// </summary>
        public static void LoadManifestFile()
        {
            string finalPath1 = Path.Combine(GameConfig.RootAssetBundlePath, "assetbundle");
            string finalPath2 = Path.Combine(GameConfig.RootAssetBundlePathLocal, "assetbundle");

            // The hot-update manifest is used only when hot updates are enabled and its file
            // exists; otherwise the packaged one is read. "AssetBundleManifest" is the name Unity
            // gives the manifest asset inside that bundle.
            if (GameConfig.EnableHotUpdates && File.Exists(finalPath1))
            {
                resManifest = AssetBundle.LoadFromFile(finalPath1).LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }
            else
            {
                resManifest = AssetBundle.LoadFromFile(finalPath2).LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }
        }

        /// <summary>
        /// 卸载assetbundle计数器
        /// </summary>
        public void LoadAsset(string name)
        {
            int count;
            // TryGetValue leaves count at 0 for a new name, so the first call stores 1.
            dicCount.TryGetValue(name, out count);
            dicCount[name] = count + 1;
        }

        /// <summary>
        /// 卸载assetbundle计数器
        /// </summary>
        public void UnloadAsset()
        {
            int count;
            // The key is this component's own name, which Unity takes from its GameObject, not a
            // bundle name passed in; a missing key stores -1.
            dicCount.TryGetValue(this.name, out count);
            dicCount[this.name] = count - 1;
        }

        /// <summary>
        /// 卸载assetbundle计数器
        /// </summary>
        public void ClearAsset()
        {
        }

    }
}
