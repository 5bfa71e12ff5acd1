// Part of the UnityEngine stand-in: finds script messages (Awake, Update, ...) by name, any access level, base classes too.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking argCount parameters (-1: 0 or 1 parameter, 0 preferred).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return s_Cache.GetOrAdd((type, name, argCount), key => Lookup(key.Item1, key.Item2, key.Item3));
        }

        static MethodInfo Lookup(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo oneArg = null;
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || (argCount == -1 && n == 0)) return m;
                    if (argCount == -1 && n == 1 && oneArg == null) oneArg = m;
                }
                if (oneArg != null) return oneArg;
            }
            return null;
        }

        // Calls a parameterless message if the script has it; an exception is logged, as Unity does.
        internal static object Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return null;
            return Invoke(target, m, null);
        }

        internal static bool Has(MonoBehaviour target, string name) => Find(target.GetType(), name, 0) != null;

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
