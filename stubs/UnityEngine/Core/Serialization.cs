// Part of the UnityEngine stand-in: Unity's rule for serialized fields, and copying them for Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Decides which fields count as serialized by walking a type from its topmost base down, and
    /// caches that list per type. For Instantiate, it copies those fields from one object to
    /// another and sends every UnityEngine.Object reference through a remap function. Arrays, lists
    /// and [Serializable] classes are copied deep, down to a fixed nesting depth. Fresh instances
    /// get an empty string, array, list or nested object wherever a serialized field would
    /// otherwise be null.
    /// </summary>
    internal static class Serialization
    {
        const int MaxDepth = 7;   // nesting limit for serializable classes, as Unity has one
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        // Serialized fields of a type and its bases: public or [SerializeField], not [NonSerialized],
        // not static/const/readonly, of a type Unity serializes.
        internal static FieldInfo[] Fields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                List<FieldInfo> list = new List<FieldInfo>();
                Stack<Type> chain = new Stack<Type>();
                for (Type x = t; x != null && x != typeof(Object) && x != typeof(object) && x != typeof(ValueType); x = x.BaseType)
                    chain.Push(x);
                foreach (Type x in chain)
                    foreach (FieldInfo f in x.GetFields(Flags))
                        if (IsSerialized(f)) list.Add(f);
                return list.ToArray();
            });
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (IsList(t))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            return IsSerializableCustom(t);
        }

        // A [Serializable] struct or class of the game or of the engine (not a .NET collection or delegate).
        internal static bool IsSerializableCustom(Type t)
        {
            // A field typed as an interface or abstract class is never serialized here, even when
            // it carries [SerializeReference], which Unity does serialize by reference.
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || t.IsPointer) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static readonly ConcurrentDictionary<Type, bool> s_Plain = new ConcurrentDictionary<Type, bool>();

        // A struct holding no references (Vector3, Color, ...): copied as it is.
        static bool IsPlainValue(Type type)
        {
            return s_Plain.GetOrAdd(type, t =>
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && !(f.FieldType.IsValueType && f.FieldType != t && IsPlainValue(f.FieldType)))
                        return false;
                return true;
            });
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsObjectField(Type t) => typeof(Object).IsAssignableFrom(t);

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : (IsList(t) ? t.GetGenericArguments()[0] : null);

        // Copies the serialized fields of src onto dst (same type); object references go through remap.
        internal static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, depth));
        }

        internal static object CopyValue(object value, Type type, Func<Object, Object> remap, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                return o == null ? null : remap(o);
            }
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type == typeof(string)) return value ?? "";
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array srcArr = value as Array;
                Array arr = Array.CreateInstance(et, srcArr?.Length ?? 0);
                for (int i = 0; i < arr.Length; i++)
                    arr.SetValue(CopyValue(srcArr.GetValue(i), et, remap, depth + 1), i);
                return arr;
            }
            if (IsList(type))
            {
                Type et = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                if (value is IList srcList)
                    foreach (object item in srcList)
                        list.Add(CopyValue(item, et, remap, depth + 1));
                return list;
            }
            if (type.IsValueType && value != null && IsPlainValue(type)) return value;
            if (depth >= MaxDepth) return type.IsValueType ? value : null;
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : NewInstance(type, depth);
            object copy = NewInstance(type, depth);
            CopyFields(value, copy, remap, depth + 1);
            return copy;
        }

        // A fresh instance, field initialisers run; serialized fields left null get Unity's defaults.
        internal static object NewInstance(Type type, int depth)
        {
            object o;
            if (type.IsValueType) o = Activator.CreateInstance(type);
            else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                o = Activator.CreateInstance(type, true);
            else o = RuntimeHelpers.GetUninitializedObject(type);
            FillDefaults(o, depth + 1);
            return o;
        }

        // Unity never leaves a serialized string, array, list or serializable class null.
        internal static void FillDefaults(object o, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (!t.IsValueType && IsSerializableCustom(t)) f.SetValue(o, NewInstance(t, depth));
            }
        }
    }
}
