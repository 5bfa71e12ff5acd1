/*
 * Caches the contents of loaded asset bundles and sprites from Resources. CacheBundleResList
 * stores an already loaded Object array under a key, along with a name-to-sprite map. Later
 * lookups by key and name return a sprite, a GameObject or any named asset, and log a warning and
 * return null when nothing matches. The static shortcuts route to the UI or map key through the
 * component that getInstance finds, which depends on Awake having recorded its host GameObject.
 * Resource sprites come instead from a folder that is loaded lazily.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameMgr
{
    public class TextrueManager : MonoBehaviour
    {
        //*****************************************Instance
        private static GameObject m_pMainObject;
        /// <summary>
        /// Set only by getInstance; every static Get shortcut dereferences it, so getInstance must
        /// run once after Awake before any of them is used.
        /// </summary>
        private static TextrueManager m_pContainer = null;
        /// <summary>
        /// Keys passed to the LoadBundle methods; a bundle must be cached under exactly this string
        /// for the UI shortcuts to find it.
        /// </summary>
        public static string DefaultUIAsset = "mainlayer.ui";
        /// <summary>
        /// The same rule holds for the map shortcuts, which all look up this key.
        /// </summary>
        public static string DefaultMapAsset = "mapscene.unity3d";
        //UI图集列表,主UI
        //图集
        private Dictionary<string, Object[]> m_pAtlasDic;
        //图集内容容器
        private Dictionary<string, Dictionary<string, Sprite>> m_pSpriteListDic;
        //UI资源包
        private Object[] m_pAtlasResDic;
        //常驻内存的包
        private List<string> m_needCacheList;

        //*****************************************Instance
        public static TextrueManager getInstance()
        {
            if (m_pContainer == null)
            {
                // m_pMainObject is recorded in Awake, so calling this before any TextrueManager
                // has woken fails with a null reference.
                m_pContainer = m_pMainObject.GetComponent<TextrueManager>();
            }
            return m_pContainer;
        }

        public static Sprite GetUISpr(string name)
        {
            return m_pContainer.LoadBundleSprite(DefaultUIAsset, name);
        }

        public static Sprite GetMapSpr(string name)
        {
            return m_pContainer.LoadBundleSprite(DefaultMapAsset, name);
        }

        public static GameObject GetUIObj(string name)
        {
            return m_pContainer.LoadBundleObject(DefaultUIAsset, name);
        }

        public static GameObject GetMapObj(string name)
        {
            return m_pContainer.LoadBundleObject(DefaultMapAsset, name);
        }

        public static TextAsset GetMapMask(string name)
        {
            // Explicit cast: a null result passes through as null, while a found asset of another
            // type throws InvalidCastException.
            return (TextAsset)m_pContainer.LoadBundleRes(DefaultMapAsset, name);
        }

        public static Sprite GetResSpr(string name)
        {
            return m_pContainer.LoadResSprite(name);
        }

        //*****************************************Cycle func
        void Awake()
        {
            initData();
        }
        //---------------------------------------------------
        //初始化数据
        private void initData()
        {
            m_pMainObject = gameObject;
            //初始化字典
            m_pAtlasDic = new Dictionary<string, Object[]>();
            m_pSpriteListDic = new Dictionary<string, Dictionary<string, Sprite>>();


            // Only mapscene.unity3d is listed, so IfNeedCache returns true for that name alone.
            m_needCacheList = new List<string>();
            //添加 将需要固定在内存里的ab包
            m_needCacheList.Add("mapscene.unity3d");
        }
        //---------------------------------------------------
        // Use this for initialization
        void Start()
        {

        }
        //---------------------------------------------------
        //是否需要常驻内存
        public bool IfNeedCache(string _bundleName)
        {
            if (m_needCacheList.IndexOf(_bundleName) < 0)
            {
                return false;
            }
            return true;
        }

        //缓存资源包列表
        public void CacheBundleResList(Object[] _bundle, string _path)
        {
            // A key that is already cached is kept as it is; the new array is ignored rather than
            // merged.
            if (m_pAtlasDic.ContainsKey(_path))
            {
                return;
            }
            //缓存Sprite
            Dictionary<string, Sprite> sprDic = new Dictionary<string, Sprite>();
            for (int i = 0; i < _bundle.Length; i++)
            {
                // Exact type comparison, so subclasses of Sprite are skipped; a duplicate sprite
                // name makes Add throw before either dictionary is updated, which leaves the key
                // uncached.
                if (_bundle[i].GetType() == typeof(Sprite))
                {
                    sprDic.Add(_bundle[i].name, (Sprite)_bundle[i]);
                }
            }
            m_pSpriteListDic.Add(_path, sprDic);
            //缓存asset
            m_pAtlasDic.Add(_path, _bundle);
        }
        //线上加载资源
        public Sprite LoadBundleSprite(string _path, string _spriteName)
        {
            // An unknown key or an unknown sprite name both fall through to the warning and return
            // null.
            if (m_pSpriteListDic.ContainsKey(_path))
            {
                Dictionary<string, Sprite> sprDic = m_pSpriteListDic[_path];
                Sprite resultSpr = null;
                if (sprDic.TryGetValue(_spriteName, out resultSpr))
                {
                    return resultSpr;
                }
            }
            Debug.LogWarning("图片名:" + _spriteName + ";在图集中找不到");
            return null;
        }
        //线上加载资源
        public GameObject LoadBundleObject(string _path, string _objName)
        {
            if (m_pAtlasDic.ContainsKey(_path))
            {
                Object[] objectList = m_pAtlasDic[_path];
                for (int i = 0; i < objectList.Length; i++)
                {
                    // Linear scan that returns the first GameObject whose name matches; assets of
                    // other types with the same name are skipped.
                    if (objectList[i].GetType() == typeof(GameObject) && objectList[i].name == _objName)
                    {
                        return (GameObject)objectList[i];
                    }
                }
            }
            Debug.LogWarning("实例:" + _objName + ";在资源集中找不到");
            return null;
        }
        //线上加载资源
        public Object LoadBundleRes(string _path, string _objName)
        {
            if (m_pAtlasDic.ContainsKey(_path))
            {
                Object[] objectList = m_pAtlasDic[_path];
                for (int i = 0; i < objectList.Length; i++)
                {
                    // Unlike LoadBundleObject, this matches any asset type, so the first entry
                    // with that name in array order wins.
                    if (objectList[i].name == _objName)
                    {
                        return objectList[i];
                    }
                }
            }
            Debug.LogWarning("实例:" + _objName + ";在资源集中找不到");
            return null;
        }
        //---------------------------------------------------
        //卸载图集
        public void DeleteBundleRes(string _spriteAtlasPath)
        {
            if (m_pAtlasDic.ContainsKey(_spriteAtlasPath))
            {
                // Only forgets the references held here; nothing in this method unloads the bundle
                // or its assets.
                m_pAtlasDic.Remove(_spriteAtlasPath);
                m_pSpriteListDic.Remove(_spriteAtlasPath);
            }
        }
        //---------------------------------------------------
        //线上加载资源
        public Sprite LoadResSprite(string resName)
        {
            //加载资源
            if (m_pAtlasResDic == null)
            {
                // Loaded once and kept; every later call scans the same array linearly, matching
                // on exact Sprite type and name.
                m_pAtlasResDic = Resources.LoadAll("UI/Image");
            }
            for (int i = 0; i < m_pAtlasResDic.Length; i++)
            {
                if (m_pAtlasResDic[i].GetType() == typeof(Sprite) && m_pAtlasResDic[i].name == resName)
                {
                    return (Sprite)m_pAtlasResDic[i];
                }
            }
            Debug.LogWarning("图片名:" + resName + ";在图集中找不到");
            return null;
        }
    }
}
