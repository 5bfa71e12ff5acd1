// Stand-in for UnityEngine.Transform: parent/children tree with local position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models one node of the object tree, holding local position, rotation and scale, and computes
    /// world values by walking up through the parents. SetParent moves the node between parents or
    /// the scene's root list and keeps the world pose if asked; it then tells Scene when the
    /// object's activeInHierarchy has changed. Find and FindActivePath walk a slash-separated path
    /// of child names.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Vector3? m_EulerHint;   // the angles last set, returned while the rotation is unchanged

        internal Transform() { }

        // ---- local values ----

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = value; m_EulerHint = null; }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_EulerHint ?? m_LocalRotation.eulerAngles;
            set { m_LocalRotation = Quaternion.Euler(value); m_EulerHint = value; }
        }

        // ---- world values ----

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set
            {
                m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value;
                m_EulerHint = null;
            }
        }

        public Vector3 eulerAngles
        {
            get => m_Parent == null ? localEulerAngles : rotation.eulerAngles;
            set
            {
                if (m_Parent == null) localEulerAngles = value;
                else rotation = Quaternion.Euler(value);
            }
        }

        public Vector3 lossyScale
        {
            get => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;
        }

        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent != null ? m_Parent.TransformPoint(p) : p;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent != null ? m_Parent.InverseTransformPoint(point) : point;
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(SafeDiv(p.x, m_LocalScale.x), SafeDiv(p.y, m_LocalScale.y), SafeDiv(p.z, m_LocalScale.z));
        }

        static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;

        // Moves along the object's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
                throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            CheckAlive();
            if (parent == m_Parent) return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Can't set a transform's parent to itself or its child."); return; }
            GameObject go = m_GameObject;
            if (parent != null && parent.m_GameObject.m_IsAsset != go.m_IsAsset)
            {
                Debug.LogError("Setting the parent of a transform which resides in a Prefab Asset is disabled to prevent data corruption (GameObject: '" + go.m_Name + "').");
                return;
            }

            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = go.activeInHierarchy;

            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Scene.RemoveRoot(go);
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
            else if (!go.m_IsAsset) Scene.AddRoot(go);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(ps.x != 0f ? worldScale.x / ps.x : worldScale.x, ps.y != 0f ? worldScale.y / ps.y : worldScale.y, ps.z != 0f ? worldScale.z / ps.z : worldScale.z);
            }
            OnParentChanged();

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) Scene.OnHierarchyActiveChanged(go, nowActive);
        }

        internal virtual void OnParentChanged() { }

        public int GetSiblingIndex()
        {
            if (m_Parent != null) return m_Parent.m_Children.IndexOf(this);
            return Scene.RootIndex(m_GameObject);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = m_Parent?.m_Children;
            if (list == null) { Scene.SetRootIndex(m_GameObject, index); return; }
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // A child by name or by path "a/b"; on prefab-made objects a missing child is created.
        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException("name");
            Transform t = FindPath(n, false);
            // Unity's Transform.Find returns null for a missing child; here, on an object made
            // from a prefab, the missing path is built through PrefabLoader.CreateChild instead.
            if (t == null && m_GameObject.m_FromPrefab && n.Length > 0)
                t = FindPath(n, true);
            return t;
        }

        internal Transform FindPathNoCreate(string path) => FindPath(path, false);

        Transform FindPath(string path, bool create)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next == null)
                {
                    if (!create) return null;
                    next = PrefabLoader.CreateChild(cur, part, cur is RectTransform);
                }
                cur = next;
            }
            return cur;
        }

        // Like FindPath, only through active children (for GameObject.Find).
        internal Transform FindActivePath(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.m_GameObject.m_Name == part && c.m_GameObject.m_ActiveSelf) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        // Walks the children by index, as Unity's enumerator does.
        public IEnumerator GetEnumerator() => new Enumerator(this);

        sealed class Enumerator : IEnumerator
        {
            readonly Transform outer;
            int currentIndex = -1;
            internal Enumerator(Transform outer) { this.outer = outer; }
            public object Current => outer.GetChild(currentIndex);
            public bool MoveNext() => ++currentIndex < outer.childCount;
            public void Reset() => currentIndex = -1;
        }
    }
}
