// Part of the UnityEngine stand-in: builds a prefab asset (an inactive template outside the scene) from a .prefab JSON file.
// Format: {"name":"X","components":[{"type":"Full.Type","fields":{...}}],"children":[...]} (optional "active": false on a node).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const int MaxPlaceholderDepth = 6;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        [ThreadStatic] static List<Component> s_Added;   // components made by AddOnDemand's placeholders, woken after
        static readonly ConcurrentDictionary<string, Type> s_Types = new ConcurrentDictionary<string, Type>();

        // resolve(name, type): an asset of the same bundle (or a Resources path). register: called with
        // the root as soon as it exists, so a prefab that names itself gets the same object.
        internal static GameObject Load(string file, Func<string, Type, Object> resolve, Action<GameObject> register)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
                GameObject root = BuildNode(doc.RootElement, null, fileName, pending, file);
                root.m_Name = fileName;   // a prefab's root is named after its asset, as in Unity
                register?.Invoke(root);

                HashSet<(Component, string)> set = new HashSet<(Component, string)>();
                foreach ((Component c, JsonElement fields) in pending)
                    ApplyFields(c, fields, root, resolve, set, file);
                AddPlaceholders(root, set);
                return root;
            }
        }

        static GameObject BuildNode(JsonElement node, Transform parent, string defaultName, List<(Component, JsonElement)> pending, string file)
        {
            string name = node.TryGetProperty("name", out JsonElement n) && n.ValueKind == JsonValueKind.String ? n.GetString() : defaultName;
            bool rect = parent is RectTransform;
            if (node.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                    if (c.TryGetProperty("type", out JsonElement t) && t.GetString() == "UnityEngine.RectTransform") rect = true;

            GameObject go = new GameObject(name, true, rect);
            go.m_FromPrefab = true;
            if (node.TryGetProperty("active", out JsonElement a) && a.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }

            if (node.TryGetProperty("components", out comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.TryGetProperty("type", out JsonElement t) ? t.GetString() : null;
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab " + file + ": unknown component type '" + typeName + "'");
                        continue;
                    }
                    Component comp = typeof(Transform).IsAssignableFrom(type) ? go.m_Transform : Scene.AddComponent(go, type, false);
                    if (comp != null && c.TryGetProperty("fields", out JsonElement fields) && fields.ValueKind == JsonValueKind.Object)
                        pending.Add((comp, fields));
                }
            }
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                    BuildNode(child, go.m_Transform, "GameObject", pending, file);
            return go;
        }

        // A full type name, searched in every assembly loaded beside this one (same load context).
        internal static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return null;
            if (s_Types.TryGetValue(fullName, out Type cached)) return cached;
            Type found = null;
            AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly) ?? AssemblyLoadContext.Default;
            foreach (Assembly asm in context.Assemblies)
            {
                found = asm.GetType(fullName, false);
                if (found != null) break;
            }
            if (found != null) s_Types[fullName] = found;
            return found;
        }

        // ---- field values from the file ----

        static void ApplyFields(Component c, JsonElement fields, GameObject root, Func<string, Type, Object> resolve, HashSet<(Component, string)> set, string file)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = FindField(c.GetType(), p.Name);
                PropertyInfo prop = f == null ? FindProperty(c.GetType(), p.Name) : null;
                if (f == null && (prop == null || !prop.CanWrite))
                {
                    Debug.LogWarning("Prefab " + file + ": " + c.GetType().FullName + " has no field '" + p.Name + "'");
                    continue;
                }
                Type type = f != null ? f.FieldType : prop.PropertyType;
                object value = Convert(p.Value, type, root, resolve, file);
                if (f != null) f.SetValue(c, value);
                else prop.SetValue(c, value);
                set.Add((c, p.Name));
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static object Convert(JsonElement v, Type type, GameObject root, Func<string, Type, Object> resolve, string file)
        {
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive)
            {
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type)) return ResolveObject(v.GetString(), type, root, resolve, file);
            if (type.IsArray || Serialization.IsList(type))
            {
                Type et = Serialization.ElementType(type);
                List<object> items = new List<object>();
                foreach (JsonElement e in v.EnumerateArray())
                    items.Add(Convert(e, et, root, resolve, file));
                if (type.IsArray)
                {
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in items) list.Add(o);
                return list;
            }
            // A struct or serializable class: an object by field name, or an array of its fields in order (e.g. [x, y, z]).
            object inst = Serialization.NewInstance(type, 0);
            if (v.ValueKind == JsonValueKind.Array)
            {
                FieldInfo[] fs = type.GetFields(Flags);
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray())
                {
                    if (i >= fs.Length) break;
                    fs[i].SetValue(inst, Convert(e, fs[i].FieldType, root, resolve, file));
                    i++;
                }
            }
            else if (v.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    FieldInfo f = FindField(type, p.Name);
                    if (f != null) { f.SetValue(inst, Convert(p.Value, f.FieldType, root, resolve, file)); continue; }
                    PropertyInfo prop = FindProperty(type, p.Name);
                    if (prop != null && prop.CanWrite) prop.SetValue(inst, Convert(p.Value, prop.PropertyType, root, resolve, file));
                    else Debug.LogWarning("Prefab " + file + ": " + type.FullName + " has no field '" + p.Name + "'");
                }
            }
            return inst;
        }

        // An asset of that name (same bundle or Resources path); failing that, a child path inside this prefab.
        static Object ResolveObject(string name, Type type, GameObject root, Func<string, Type, Object> resolve, string file)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool component = typeof(Component).IsAssignableFrom(type);
            Object asset = resolve?.Invoke(name, component ? typeof(GameObject) : type);
            if (asset is GameObject ago && component) return ago.m_Transform.m_GameObject.FindComponent(type);
            if (asset != null) return asset;
            Transform child = root.m_Transform.FindPathNoCreate(name);
            if (child != null)
            {
                if (type == typeof(GameObject)) return child.m_GameObject;
                if (component) return child.m_GameObject.FindComponent(type);
            }
            Debug.LogWarning("Prefab " + file + ": no asset or child '" + name + "' for a field of type " + type.Name);
            return null;
        }

        // ---- blank placeholders ----

        // Every serialized Unity-object field the file left unset gets a blank child named after the field
        // (with the component its type needs); lists and arrays stay empty; other assets stay null.
        static void AddPlaceholders(GameObject root, HashSet<(Component, string)> set)
        {
            // Unity leaves a serialized object reference that the asset does not set as a null
            // (missing) reference. This stub instead fills each such field on every component of
            // the prefab with a blank child named after the field, adding the component the
            // field's type needs, up to MaxPlaceholderDepth levels deep.
            Queue<(Component, int)> work = new Queue<(Component, int)>();
            foreach (GameObject g in Scene.Walk(root))
                foreach (Component c in g.m_Components.ToArray())
                    work.Enqueue((c, 0));
            RunPlaceholders(work, set);
        }

        static void RunPlaceholders(Queue<(Component, int)> work, HashSet<(Component, string)> set)
        {
            while (work.Count > 0)
            {
                (Component c, int depth) = work.Dequeue();
                Serialization.FillDefaults(c, 0);
                foreach (FieldInfo f in Serialization.Fields(c.GetType()))
                {
                    if (set.Contains((c, f.Name)) || !Serialization.IsObjectField(f.FieldType)) continue;
                    if (f.GetValue(c) as Object != null) continue;
                    Object placeholder = MakePlaceholder(c.m_GameObject, f.Name, f.FieldType, depth, work);
                    if (placeholder != null) f.SetValue(c, placeholder);
                }
            }
        }

        // GetComponent of a missing component on a prefab-made object: added with its placeholders, then woken.
        internal static Component AddOnDemand(GameObject go, Type type)
        {
            // In Unity, GetComponent for a component the object lacks returns null and adds
            // nothing. Here the component is added, its own unset reference fields get
            // placeholders, and each added MonoBehaviour on a live, non-asset, active object is
            // then passed to Scene.Activate.
            int before = go.m_Components.Count;
            Component c = Scene.AddComponent(go, type, false);
            if (c == null) return null;
            Queue<(Component, int)> work = new Queue<(Component, int)>();
            List<Component> added = go.m_Components.GetRange(before, go.m_Components.Count - before);
            foreach (Component x in added) work.Enqueue((x, 0));
            List<Component> outer = s_Added;
            s_Added = added;
            try { RunPlaceholders(work, new HashSet<(Component, string)>()); }
            finally { s_Added = outer; }
            foreach (Component x in added)
                if (x is MonoBehaviour mb && mb.IsAlive && !mb.m_GameObject.m_IsAsset && mb.m_GameObject.activeInHierarchy) Scene.Activate(mb);
            return c;
        }

        static Object MakePlaceholder(GameObject owner, string fieldName, Type type, int depth, Queue<(Component, int)> work)
        {
            bool isTransform = typeof(Transform).IsAssignableFrom(type);
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;   // sprites, materials, ...
            if (type == typeof(Component) || (type != typeof(GameObject) && !isTransform && !Scene.CanCreate(type)))
            {
                // An abstract type: only a child already there can fill it.
                Transform existing = FindDirectChild(owner.m_Transform, fieldName);
                return existing?.m_GameObject.FindComponent(type);
            }
            if (depth >= MaxPlaceholderDepth) return null;
            Transform child = FindDirectChild(owner.m_Transform, fieldName)
                ?? CreateChild(owner.m_Transform, fieldName, owner.m_Transform is RectTransform || type == typeof(RectTransform));
            GameObject go = child.m_GameObject;
            if (type == typeof(GameObject)) return go;
            if (type == typeof(RectTransform)) return Scene.UseRectTransform(go);
            if (isTransform) return go.m_Transform;
            Component comp = go.FindComponent(type);
            if (comp == null)
            {
                int before = go.m_Components.Count;
                comp = Scene.AddComponent(go, type, false);
                for (int i = before; i < go.m_Components.Count; i++)
                {
                    work.Enqueue((go.m_Components[i], depth + 1));
                    s_Added?.Add(go.m_Components[i]);
                }
            }
            return comp;
        }

        static Transform FindDirectChild(Transform t, string name)
        {
            foreach (Transform c in t.m_Children)
                if (c.m_GameObject.m_Name == name) return c;
            return null;
        }

        // A blank child of a prefab-made object (placeholders, and Transform.Find of a missing child).
        internal static Transform CreateChild(Transform parent, string name, bool rect)
        {
            GameObject p = parent.m_GameObject;
            GameObject go = new GameObject(name, true, rect);
            go.m_FromPrefab = true;
            go.m_IsAsset = p.m_IsAsset;
            go.layer = p.layer;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            return go.m_Transform;
        }
    }
}
