// Part of the UnityEngine stand-in: Instantiate, a copy of a whole object tree with references into it remapped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null)
            {
                Object copy = original.CloneAsset();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcRoot, map);
            Func<Object, Object> remap = o => map.TryGetValue(o, out Object c) ? c : o;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                    Serialization.CopyFields(c, pair.Value, remap);
            }
            root.m_Name = srcRoot.m_Name + "(Clone)";

            // Place it: under the parent (local values kept, or world values kept), or at the top of the scene.
            Transform src = srcRoot.m_Transform;
            Transform t = root.m_Transform;
            Vector3 worldPos = src.position;
            Quaternion worldRot = src.rotation;
            foreach (GameObject g in Scene.Walk(root))
                g.m_IsAsset = false;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else Scene.AddRoot(root);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.position = worldPos;
                t.rotation = worldRot;
            }
            t.OnParentChanged();

            foreach (GameObject g in Scene.Walk(root))
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour mb) Scene.Register(mb);
            if (root.activeInHierarchy) Scene.OnHierarchyActiveChanged(root, true);
            return map[original];
        }

        // New objects and fresh components (field initialisers run), not yet in the scene.
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.m_Transform;
            GameObject go = new GameObject(src.m_Name, true, st is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_FromPrefab = src.m_FromPrefab;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            t.m_EulerHint = st.m_EulerHint;
            if (st is RectTransform srt)
            {
                RectTransform rt = (RectTransform)t;
                rt.m_AnchorMin = srt.m_AnchorMin;
                rt.m_AnchorMax = srt.m_AnchorMax;
                rt.m_SizeDelta = srt.m_SizeDelta;
                rt.m_Pivot = srt.m_Pivot;
            }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
