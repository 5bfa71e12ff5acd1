/*
 * Base component for UI views: it provides virtual Unity lifecycle hooks for subclasses, child
 * lookup helpers, and sprite and prefab loaders that forward to GameMgr.TextrueManager. ToClose
 * records a close type, and OnDestroy reads it to decide whether to announce that the view closed.
 */
using UnityEngine;


namespace GameUI
{
    public class UIBase : MonoBehaviour
    {
        public DlgCloseType closeType = DlgCloseType.ALL;
        private string _viewName;
        public string viewName
        {
            get { return _viewName; }
            set { _viewName = value; }
        }

        protected virtual void Awake()
        {
        }
        protected virtual void Start()
        {


        }
        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            // Destroying a view without ToClose leaves the default ALL, which sends nothing; any
            // other type broadcasts CLOSE_VIEW with viewName.
            if (closeType == DlgCloseType.ALL)
            {
                return;
            }
            EventCenter.Send(EventType.CLOSE_VIEW, viewName);
        }

        /// <summary>
        /// closeType must be set before Destroy, because OnDestroy runs later and reads it.
        /// </summary>
        public void ToClose(DlgCloseType type)
        {
            closeType = type;
            Destroy(this.gameObject);
        }

        public T FindComp<T>(GameObject obj)
        {
            return (T)obj.gameObject.GetComponent<T>();
        }

        /// <summary>
        /// The child must exist: Transform.Find returns null when it does not, and reading
        /// gameObject from that null throws.
        /// </summary>
        public T FindComp<T>(GameObject obj, string name)
        {
            return (T)obj.transform.Find(name).gameObject.GetComponent<T>();
        }

        public T FindComp<T>(GameObject obj, string name, string name2)
        {
            return (T)obj.transform.Find(name).Find(name2).gameObject.GetComponent<T>();
        }

        public T FindComp<T>(string name)
        {
            return (T)transform.Find(name).gameObject.GetComponent<T>();
        }
        public T FindComp<T>(string name, string name2)
        {
            return (T)transform.Find(name).Find(name2).gameObject.GetComponent<T>();
        }


        public GameObject FindObj(GameObject obj, string name)
        {
            return obj.transform.Find(name).gameObject;
        }
        public GameObject FindObj(GameObject obj, string name, string name2)
        {
            return obj.transform.Find(name).Find(name2).gameObject;
        }

        public GameObject FindObj(string name)
        {
            return transform.Find(name).gameObject;
        }
        public GameObject FindObj(string name, string name2)
        {
            return transform.Find(name).Find(name2).gameObject;
        }



        /// <summary> 以下是加载图片的方法                     </summary>
        public static Sprite GetUISpr(string name)
        {
            return GameMgr.TextrueManager.GetUISpr(name);
        }
        public static Sprite GetMapSpr(string name)
        {
            return GameMgr.TextrueManager.GetMapSpr(name);
        }

        public static GameObject GetUIObj(string name)
        {
            return GameMgr.TextrueManager.GetUIObj(name);
        }
        public static GameObject GetMapObj(string name)
        {
            return GameMgr.TextrueManager.GetMapObj(name);
        }
    }
}
