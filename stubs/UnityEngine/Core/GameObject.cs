// Stand-in for UnityEngine.GameObject: a named node holding its Transform and components, with active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;            // part of a loaded prefab asset: not in the scene, gets no messages
        internal bool m_FromPrefab;         // made from a prefab file: missing children/components are created on demand
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rectTransform = false)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            if (!asset) Scene.AddRoot(this);
        }

        public GameObject gameObject => this;

        public Transform transform
        {
            get
            {
                CheckAlive();
                return m_Transform;
            }
        }

        /// <summary>
        /// Any int is kept, whereas Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => m_Tag;
            // Any non-empty string becomes the tag, whereas Unity throws for a tag that is not
            // defined in the project.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            CheckAlive();
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Scene.OnHierarchyActiveChanged(this, now);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            CheckAlive();
            return Scene.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            CheckAlive();
            Component c = FindComponent(type);
            // On an object built from a prefab file, a missing component is created here instead
            // of giving null, which Unity's GetComponent never does.
            if (c == null && m_FromPrefab && Scene.CanCreate(type))
                c = PrefabLoader.AddOnDemand(this, type);
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (c.IsAlive && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (c.IsAlive && c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
                if (c.IsAlive && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_Transform.m_Children)
            {
                c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list, includeInactive);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(this, result, includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, list, includeInactive, type);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, List<T> list, bool includeInactive, Type type = null)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (c.IsAlive && (type == null ? c is T : type.IsInstanceOfType(c))) list.Add((T)(object)c);
            foreach (Transform child in go.m_Transform.m_Children)
                CollectInChildren(child.m_GameObject, list, includeInactive, type);
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components)
                    if (c.IsAlive && c is T x) list.Add(x);
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            CheckAlive();
            if (!Scene.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- find ----

        // An active object by name, or by path "a/b" from a root ("/a/b" names a root exactly).
        public static GameObject Find(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in Scene.Roots)
                {
                    if (root.m_Name != rootName || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    Transform t = root.m_Transform.FindActivePath(path.Substring(slash + 1));
                    if (t != null) return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject root in Scene.Roots)
            {
                GameObject found = FindActiveByName(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindActiveByName(GameObject go, string name)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return null;
            if (go.m_Name == name) return go;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject found = FindActiveByName(child.m_GameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        internal void CheckAlive()
        {
            if (m_Destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
