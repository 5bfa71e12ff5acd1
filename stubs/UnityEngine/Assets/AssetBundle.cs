// Stand-in for UnityEngine.AssetBundle: a bundle is a folder; text files are TextAssets, .prefab files GameObjects.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    // The build has no dependencies between bundles.
    public sealed class AssetBundleManifest : Object
    {
        readonly string m_BundlesFolder;
        readonly string m_OwnBundle;

        internal AssetBundleManifest(string bundlesFolder, string ownBundle)
        {
            m_Name = "AssetBundleManifest";
            m_BundlesFolder = bundlesFolder;
            m_OwnBundle = ownBundle;
        }

        // The bundle folders beside the manifest's own.
        public string[] GetAllAssetBundles()
        {
            List<string> list = new List<string>();
            if (Directory.Exists(m_BundlesFolder))
                foreach (string d in Directory.GetDirectories(m_BundlesFolder))
                {
                    string n = Path.GetFileName(d);
                    if (n != m_OwnBundle) list.Add(n);
                }
            list.Sort(StringComparer.Ordinal);
            return list.ToArray();
        }

        public string[] GetAllDependencies(string assetBundleName) => new string[0];
        public string[] GetDirectDependencies(string assetBundleName) => new string[0];
    }

    public sealed class AssetBundle : Object
    {
        const string ManifestName = "AssetBundleManifest";
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        readonly string m_Folder;
        readonly List<string> m_Files = new List<string>();
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        AssetBundleManifest m_Manifest;
        bool m_Unloaded;

        AssetBundle(string folder)
        {
            m_Folder = folder;
            m_Name = Path.GetFileName(folder);
            List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
                if (AssetFiles.IsAsset(f) && Path.GetFileNameWithoutExtension(f) != ManifestName) m_Files.Add(f);
        }

        // A folder path; a missing folder logs an error and gives null, as a missing file does in Unity.
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (s_Loaded.TryGetValue(full, out AssetBundle loaded) && !loaded.m_Unloaded)
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle b = new AssetBundle(full);
            s_Loaded[full] = b;
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.Begin(null, () => r.m_Bundle = LoadFromFile(path));
            return r;
        }

        // Asset paths as Unity lists them: lower case, under "assets/".
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (string f in m_Files)
                names.Add(("assets/" + Path.GetRelativePath(m_Folder, f).Replace('\\', '/')).ToLowerInvariant());
            return names.ToArray();
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            // Only a null name is checked here; Unity also throws an ArgumentException for an
            // empty name and a NullReferenceException for a null type.
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (!CheckLoaded()) return null;
            // Any bundle in this stub gives a manifest for this name, listing the folders beside
            // its own; in Unity only the bundle named after the build's output folder holds the
            // AssetBundleManifest, and other bundles give null.
            if (type == typeof(AssetBundleManifest) || (name == ManifestName && !m_Files.Exists(f => Path.GetFileNameWithoutExtension(f) == name)))
            {
                if (name != ManifestName) return null;
                return m_Manifest ?? (m_Manifest = new AssetBundleManifest(Path.GetDirectoryName(m_Folder), m_Name));
            }
            string file = FindFile(name, type);
            return file == null ? null : LoadFile(file, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.Begin(null, () => r.m_Asset = LoadAsset(name, type));
            return r;
        }

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));

        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAllAssets(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public Object[] LoadAllAssets(Type type)
        {
            if (!CheckLoaded()) return new Object[0];
            List<Object> list = new List<Object>();
            foreach (string f in m_Files)
            {
                if (!AssetFiles.Gives(f, type)) continue;
                Object o = LoadFile(f, type);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        // false: only the bundle goes, the assets already loaded stay; true: those assets are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Unloaded) return;
            m_Unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Assets.Values)
                    Scene.DestroyNow(o);
            m_Assets.Clear();
            if (s_Loaded.TryGetValue(m_Folder, out AssetBundle b) && b == (object)this) s_Loaded.Remove(m_Folder);
            m_Destroyed = true;
        }

        bool CheckLoaded()
        {
            if (!m_Unloaded) return true;
            Debug.LogError("This AssetBundle has been unloaded.");
            return false;
        }

        // By asset name (file name without extension), or by file name or path in the bundle; case does not matter.
        string FindFile(string name, Type type)
        {
            string n = name.Replace('\\', '/');
            foreach (string f in m_Files)
            {
                if (!AssetFiles.Gives(f, type)) continue;
                string rel = Path.GetRelativePath(m_Folder, f).Replace('\\', '/');
                if (string.Equals(Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(f), n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(rel, n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals("assets/" + rel, n, StringComparison.OrdinalIgnoreCase))
                    return f;
            }
            return null;
        }

        // Each file gives one asset object while the bundle is loaded.
        Object LoadFile(string file, Type type)
        {
            bool texture = type != null && typeof(Texture).IsAssignableFrom(type);
            string key = texture ? file + "#texture" : file;
            if (m_Assets.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object o;
            if (AssetFiles.AssetType(file) == typeof(GameObject))
                o = PrefabLoader.Load(file, (n, t) => m_Unloaded ? null : LoadAsset(n, t), g => m_Assets[key] = g);
            else o = AssetFiles.Read(file, type);
            if (o != null) m_Assets[key] = o;
            return o;
        }

        internal static void Clear()
        {
            foreach (AssetBundle b in new List<AssetBundle>(s_Loaded.Values))
                b.Unload(true);
            s_Loaded.Clear();
        }
    }
}
