// Stand-in for UnityEngine.Resources: reads Assets/Resources/<path>.<ext> (.prefab, text files, .mat, images).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only the top Assets/Resources folder is searched; Unity also loads from every other
        /// folder named Resources anywhere under Assets.
        /// </summary>
        static string Root => Path.Combine(Application.dataPath, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path, systemTypeInstance);
            return file == null ? null : LoadFile(file, systemTypeInstance);
        }

        // Every asset in the folder and its sub-folders (or the one asset at path).
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Root, path ?? "");
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (!AssetFiles.IsAsset(f) || !AssetFiles.Gives(f, systemTypeInstance)) continue;
                    Object o = LoadFile(f, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            }
            else
            {
                Object one = Load(path, systemTypeInstance);
                if (one != null) list.Add(one);
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The cache is left as it is here, so every loaded asset stays, while Unity unloads
            // the assets that nothing references any more.
            AsyncOperation op = new AsyncOperation();
            op.Begin(null, null);
            return op;
        }

        // The file for a path given without extension (first one that gives the requested type).
        static string FindFile(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string baseName = Path.GetFileName(full);
            List<string> files = new List<string>(Directory.GetFiles(dir, baseName + ".*"));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
                if (Path.GetFileNameWithoutExtension(f) == baseName && AssetFiles.IsAsset(f) && AssetFiles.Gives(f, type))
                    return f;
            return null;
        }

        // The same file gives the same asset object each time, as in Unity.
        static Object LoadFile(string file, Type type)
        {
            bool texture = type != null && typeof(Texture).IsAssignableFrom(type);
            string key = texture ? file + "#texture" : file;
            if (s_Cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object o;
            if (AssetFiles.AssetType(file) == typeof(GameObject))
            {
                string relDir = Path.GetDirectoryName(Path.GetRelativePath(Root, file));
                o = PrefabLoader.Load(file, (name, t) => Load(name, t) ?? Load(Path.Combine(relDir, name), t), g => s_Cache[key] = g);
            }
            else o = AssetFiles.Read(file, type);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        internal static void Clear()
        {
            foreach (Object o in s_Cache.Values)
                if (o is GameObject g) Scene.DestroyNow(g);
            s_Cache.Clear();
        }
    }
}
