// Part of the UnityEngine stand-in: the one scene (root objects), component lifecycle messages and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a single scene as a list of root GameObjects, plus the live MonoBehaviours in creation
    /// order. It drives their Awake, OnEnable, Start, update, OnDisable and OnDestroy messages when
    /// components are added, when activeInHierarchy changes and when a script is enabled or
    /// disabled. Destroy calls are queued, with delayed ones held until Time.time reaches their
    /// time, and ProcessDestroys carries them out at the end of the frame. Destroying a GameObject
    /// walks its subtree, sends OnDisable and then OnDestroy, unlinks it from its parent or the
    /// root list, and drops its scripts' coroutines and invokes through Scheduler. Unlike Unity,
    /// there is exactly one scene, so there are no separate per-scene root lists.
    /// </summary>
    internal static class Scene
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();   // live scene scripts, in creation order
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> s_DelayedDestroys = new List<(Object, float)>();

        internal static IEnumerable<GameObject> Roots => s_Roots.ToArray();

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
        internal static int RootIndex(GameObject go) => s_Roots.IndexOf(go);

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject go in Walk(root))
                    yield return go;
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                foreach (GameObject g in Walk(child.m_GameObject))
                    yield return g;
        }

        // Components of a type on active scene objects (FindObjectsOfType).
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.IsAlive || !type.IsInstanceOfType(c)) continue;
                    if (c is Behaviour b && !b.m_Enabled) continue;
                    yield return c;
                }
            }
        }

        // ---- components ----

        internal static bool CanCreate(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour)
                && !type.ContainsGenericParameters;
        }

        // Adds a component, with the components its RequireComponent attributes name; runs Awake/OnEnable if active.
        internal static Component AddComponent(GameObject go, Type type, bool runMessages)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (!CanCreate(type))
            {
                Debug.LogError("AddComponent asking for invalid type '" + type.FullName + "'");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                    return UseRectTransform(go);
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.FindComponent(t) == null && CanCreate(t))
                        AddComponent(go, t, runMessages);

            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
                if (runMessages && go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);

        // Replaces a GameObject's Transform with a RectTransform that keeps its place in the tree.
        internal static RectTransform UseRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform rt0) return rt0;
            RectTransform rt = new RectTransform();
            rt.CopyFrom(old);
            rt.Attach(go);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            return rt;
        }

        // ---- lifecycle ----

        // Awake (once) and OnEnable for a script whose object is active in the scene.
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.IsAlive && mb.m_Enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
            if (stopCoroutines) Scheduler.StopCoroutines(mb, c => true);
        }

        // An object's activeInHierarchy changed: run the messages on it and on every child that follows it.
        internal static void OnHierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                if (active)
                {
                    if (!go.activeInHierarchy) return;
                    Activate(mb);
                }
                else Deactivate(mb, true);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                GameObject cg = child.m_GameObject;
                if (!cg.m_ActiveSelf || cg.m_Destroyed) continue;
                if (active && !go.activeInHierarchy) return;
                OnHierarchyActiveChanged(cg, active);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.IsAlive || mb.m_GameObject.m_IsAsset) return;
            if (!mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else Deactivate(mb, false);
        }

        // Start for every script that is active and enabled and has not started (new ones made by a Start too).
        internal static void RunStarts()
        {
            // RunStarts stops after 100 passes even if scripts are still waiting, a cap Unity does
            // not have; a script first made on the last pass gets its Start only on the next call.
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    CallStart(mb);
                }
                if (!any) return;
            }
        }

        static void CallStart(MonoBehaviour mb)
        {
            MethodInfo m = Messages.Find(mb.GetType(), "Start", 0);
            if (m == null) return;
            object r = Messages.Invoke(mb, m, null);
            if (r is System.Collections.IEnumerator routine && mb.isActiveAndEnabled)
                Scheduler.StartCoroutine(mb, routine, "Start");
        }

        internal static void RunUpdates(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.isActiveAndEnabled) continue;
                Messages.Call(mb, message);
            }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours => s_Behaviours.ToArray();

        // ---- messages sent by name ----

        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                MethodInfo m = Messages.Find(mb.GetType(), methodName, -1);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
                received = true;
                Messages.Invoke(mb, m, ps.Length == 0 ? null : new[] { value });
            }
            return received;
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is GameObject g && g.m_IsAsset || obj is Component c && c.m_GameObject.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (t > 0f) { s_DelayedDestroys.Add((obj, Time.time + t)); return; }
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        // End of frame: objects whose Destroy time has come are destroyed now.
        internal static void ProcessDestroys()
        {
            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroys[i].time > Time.time) continue;
                if (!s_DestroyQueue.Contains(s_DelayedDestroys[i].obj)) s_DestroyQueue.Add(s_DelayedDestroys[i].obj);
                s_DelayedDestroys.RemoveAt(i);
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            s_DestroyQueue.Remove(obj);
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + t.name + "' instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool wasActive = go.activeInHierarchy && !go.m_IsAsset;
            if (wasActive)
            {
                foreach (GameObject g in Walk(go))
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.IsAlive) Deactivate(mb, false);
            }
            foreach (GameObject g in Walk(go))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !mb.IsAlive) continue;
                    if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                }
            }
            Transform tr = go.m_Transform;
            if (tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr);
            else s_Roots.Remove(go);
            tr.m_Parent = null;
            foreach (GameObject g in Walk(go))
            {
                foreach (Component c in g.m_Components)
                {
                    if (c is MonoBehaviour mb) Forget(mb);
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_GameObject.activeInHierarchy) Deactivate(mb, false);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                Forget(mb);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            s_Behaviours.Remove(mb);
            Scheduler.StopCoroutines(mb, x => true);
            Scheduler.CancelInvoke(mb, null);
        }

        // Destroys every scene object (EngineHost.Reset).
        internal static void Clear()
        {
            s_DelayedDestroys.Clear();
            foreach (GameObject root in s_Roots.ToArray())
                DestroyGameObject(root);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_DestroyQueue.Clear();
        }
    }
}
