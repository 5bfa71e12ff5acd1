// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: calls go to a handler registered for the Java class
// name (the native SDK stand-in); with none registered they fail as on a device without that class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message, string javaStackTrace = "") : base(message)
        {
            JavaStackTrace = javaStackTrace;
        }

        public string JavaStackTrace { get; }
    }

    public class AndroidJavaObject
    {
        static readonly Dictionary<string, Func<string, object[], object>> s_Handlers = new Dictionary<string, Func<string, object[], object>>();

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            // Only checks that a handler exists; unlike Unity, the constructor arguments are never
            // passed on.
            Handler();
        }

        // The stand-in for a Java class: handler(methodName, args) answers every call on it.
        public static void Register(string className, Func<string, object[], object> handler) => s_Handlers[className] = handler;
        public static void Unregister(string className) => s_Handlers.Remove(className);
        internal static void ClearRegistry() => s_Handlers.Clear();

        Func<string, object[], object> Handler()
        {
            if (!s_Handlers.TryGetValue(m_ClassName, out Func<string, object[], object> h))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + m_ClassName);
            return h;
        }

        object Send(string methodName, object[] args) => Handler()(methodName, args ?? new object[0]);

        public void Call(string methodName, params object[] args) => Send(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Convert<T>(Send(methodName, args));
        public void CallStatic(string methodName, params object[] args) => Send(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Send(methodName, args));
        /// <summary>
        /// The field name goes to the handler as if it were a method with no arguments; Unity reads
        /// the Java field itself.
        /// </summary>
        public T GetStatic<T>(string fieldName) => Convert<T>(Send(fieldName, new object[0]));

        static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public new static void Register(string className, Func<string, object[], object> handler) => AndroidJavaObject.Register(className, handler);
        public new static void Unregister(string className) => AndroidJavaObject.Unregister(className);
    }
}
