// Stand-in for XLua's ObjectTranslator: moves values between C# and Lua.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;

namespace XLua
{
    internal static class ObjectTranslator
    {
        internal static DynValue ToLua(LuaEnv env, object value)
        {
            if (value == null) return DynValue.Nil;
            if (value is LuaTable t) return DynValue.NewTable(t.Table);
            if (value is DynValue d) return d;
            return DynValue.FromObject(env.script, value);
        }

        // A Lua value as the C# type asked for: tables as LuaTable, functions as delegates, the rest as MoonSharp converts them.
        internal static object ToClr(LuaEnv env, DynValue v, Type type)
        {
            if (v == null || v.IsNil())
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (v.Type == DataType.Table && (type == typeof(LuaTable) || type == typeof(object)))
            {
                return new LuaTable(env, v.Table);
            }
            if ((v.Type == DataType.Function || v.Type == DataType.ClrFunction) && typeof(Delegate).IsAssignableFrom(type))
            {
                return MakeDelegate(env, v, type);
            }
            if (type == typeof(object)) return v.ToObject();
            return v.ToObject(type);
        }

        // A delegate of the given type that calls the Lua function and converts its first result.
        static Delegate MakeDelegate(LuaEnv env, DynValue function, Type delegateType)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = Expression.NewArrayInit(typeof(object),
                parameters.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            var call = new LuaCall(env, function, invoke.ReturnType);
            Expression body = Expression.Call(Expression.Constant(call), typeof(LuaCall).GetMethod("Invoke"), args);
            if (invoke.ReturnType != typeof(void)) body = Expression.Convert(body, invoke.ReturnType);
            return Expression.Lambda(delegateType, body, parameters).Compile();
        }

        internal class LuaCall
        {
            readonly LuaEnv env;
            readonly DynValue function;
            readonly Type returnType;

            public LuaCall(LuaEnv env, DynValue function, Type returnType)
            {
                this.env = env;
                this.function = function;
                this.returnType = returnType;
            }

            public object Invoke(object[] args)
            {
                env.CheckAlive();
                var luaArgs = new DynValue[args.Length];
                for (int i = 0; i < args.Length; i++) luaArgs[i] = ToLua(env, args[i]);
                // Only the first Lua result is used, and out or ref parameters get nothing back;
                // XLua maps further Lua results onto a delegate's out and ref parameters.
                DynValue result = env.script.Call(function, luaArgs);
                if (returnType == typeof(void)) return null;
                return ToClr(env, result.ToScalar(), returnType);
            }
        }
    }
}
