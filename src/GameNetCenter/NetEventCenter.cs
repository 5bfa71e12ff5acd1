/*
 * Static event bus that maps each MSG_PROTO to one combined delegate and fans each message out to
 * all of its subscribers. On and Once append a callback after AddListener checks that it matches
 * the delegate type already stored for that message; Off subtracts it after RemoveListener makes
 * the same check, then drops the key once nothing is left. Send invokes the stored delegate only
 * when it has exactly the callback type for the arguments given. The overloads for zero to five
 * arguments mirror one another, so the type chosen when subscribing must also be the one used for
 * sending and unsubscribing.
 */
using System;
using System.Collections.Generic;
namespace GameNetCenter
{
    internal class NetEventCenter
    {
        /// <summary>
        /// One entry per message; the runtime type of the stored multicast delegate fixes the
        /// signature that every later subscriber to that message must share. A key holds null
        /// between AddListener seeding it and the combine that follows.
        /// </summary>
        static private Dictionary<MSG_PROTO, Delegate> _eventDic =
            new Dictionary<MSG_PROTO, Delegate>();

        #region  核心API
        //发生监听错误
        static void AddListener(MSG_PROTO MSG_PROTO, Delegate callback)
        {
            if (!_eventDic.ContainsKey(MSG_PROTO))
            {
                _eventDic.Add(MSG_PROTO, null);
            }
            Delegate d = _eventDic[MSG_PROTO];

            if (d != null && d.GetType() != callback.GetType())
            {
                throw new Exception(string.Format("尝试为事件{0}添加不同类型的委托{1}",
                    MSG_PROTO, callback.GetType()));
            }
        }
        //移除监听错误
        static void RemoveListener(MSG_PROTO MSG_PROTO, Delegate callback)
        {
            if (_eventDic.ContainsKey(MSG_PROTO))
            {
                Delegate d = _eventDic[MSG_PROTO];
                if (d == null)
                {
                    throw new Exception(string.Format("移除监听错误：事件{0}没有对应的委托", MSG_PROTO));
                }
                else if (d.GetType() != callback.GetType())
                {
                    throw new Exception(string.Format("移除监听错误：尝试为事件{0}移除不同的类型的委托，移除的对象为{1}",
                        MSG_PROTO, callback));
                }
            }
            else
            {
                throw new Exception(string.Format("移除监听错误：{0}没有时间码", MSG_PROTO));
            }
        }
        /// <summary>
        /// 移除监听(在确保没有监听的情况下）
        /// </summary>
        static private void OnRemoveListener(MSG_PROTO MSG_PROTO)
        {
            // Runs after the subtraction; once the last callback is gone the key is removed, so
            // Send finds nothing and a later On may register a different delegate type for this
            // message.
            if (_eventDic[MSG_PROTO] == null)
            {
                _eventDic.Remove(MSG_PROTO);
            }
        }
        #endregion
        #region 外部广播
        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="MSG_PROTO"></param>
        /// <param name="callBack"></param>
        static public void On(MSG_PROTO MSG_PROTO, EventCallBack callBack)
        {
            AddListener(MSG_PROTO, callBack);
            // Casting null to EventCallBack is allowed, and null plus a delegate yields that
            // delegate, so the first subscriber needs no special case. Subscribing the same method
            // twice adds it twice, and it then runs twice per Send.
            _eventDic[MSG_PROTO] = (EventCallBack)_eventDic[MSG_PROTO] + callBack;

        }
        static public void On<T>(MSG_PROTO MSG_PROTO, EventCallBack<T> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T>)_eventDic[MSG_PROTO] + callBack;
        }

        static public void On<T, X>(MSG_PROTO MSG_PROTO, EventCallBack<T, X> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X>)_eventDic[MSG_PROTO] + callBack;
        }

        static public void On<T, X, Y>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y>)_eventDic[MSG_PROTO] + callBack;
        }
        static public void On<T, X, Y, Z>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z>)_eventDic[MSG_PROTO] + callBack;

        }
        static public void On<T, X, Y, Z, W>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z, W> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z, W>)_eventDic[MSG_PROTO] + callBack;

        }

        /// <summary>
        ///添加监听（该监听只执行一次后自动移除）
        /// </summary>
        /// <param name="MSG_PROTO"></param>
        /// <param name="callBack"></param>
        static public void Once(MSG_PROTO MSG_PROTO, EventCallBack callBack)
        {
            // Appends the callback followed by a remover; on Send the callback runs first, then
            // the remover subtracts the pair callBack+cb, which takes that adjacent two-entry
            // sequence out of the invocation list. The Send in progress still finishes, because it
            // invokes the delegate snapshot it has already fetched.
            AddListener(MSG_PROTO, callBack);
            // Declared as null first so the lambda can capture the variable and name itself in the
            // pair it removes.
            EventCallBack cb = null;
            cb = () => { Off(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }
        static public void Once<T>(MSG_PROTO MSG_PROTO, EventCallBack<T> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            EventCallBack<T> cb = null;
            // Same self-removing pair as the parameterless Once; the remover ignores its argument
            // and calls the Off overload of the same type, so RemoveListener's type check passes.
            cb = (T arg) => { Off<T>(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack<T>)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }

        static public void Once<T, X>(MSG_PROTO MSG_PROTO, EventCallBack<T, X> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            EventCallBack<T, X> cb = null;
            cb = (T arg1, X arg2) => { Off<T, X>(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack<T, X>)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }

        static public void Once<T, X, Y>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            EventCallBack<T, X, Y> cb = null;
            cb = (T arg1, X arg2, Y arg3) => { Off<T, X, Y>(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y>)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }
        static public void Once<T, X, Y, Z>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            EventCallBack<T, X, Y, Z> cb = null;
            cb = (T arg1, X arg2, Y arg3, Z arg4) => { Off<T, X, Y, Z>(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z>)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }
        static public void Once<T, X, Y, Z, W>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z, W> callBack)
        {
            AddListener(MSG_PROTO, callBack);
            EventCallBack<T, X, Y, Z, W> cb = null;
            cb = (T arg1, X arg2, Y arg3, Z arg4, W arg5) => { Off<T, X, Y, Z, W>(MSG_PROTO, callBack + cb); };
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z, W>)_eventDic[MSG_PROTO]
                        + callBack + cb;

        }
        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="MSG_PROTO"></param>
        /// <param name="callBack"></param>
        static public void Off(MSG_PROTO MSG_PROTO, EventCallBack callBack)
        {
            // Subtracting a callback that is not in the list leaves the delegate unchanged, and
            // OnRemoveListener then keeps the key.
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }
        static public void Off<T>(MSG_PROTO MSG_PROTO, EventCallBack<T> callBack)
        {
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T>)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }

        static public void Off<T, X>(MSG_PROTO MSG_PROTO, EventCallBack<T, X> callBack)
        {
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X>)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }

        static public void Off<T, X, Y>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y> callBack)
        {
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y>)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }

        static public void Off<T, X, Y, Z>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z> callBack)
        {
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z>)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }
        static public void Off<T, X, Y, Z, W>(MSG_PROTO MSG_PROTO, EventCallBack<T, X, Y, Z, W> callBack)
        {
            RemoveListener(MSG_PROTO, callBack);
            _eventDic[MSG_PROTO] = (EventCallBack<T, X, Y, Z, W>)_eventDic[MSG_PROTO]
                - callBack;
            OnRemoveListener(MSG_PROTO);
        }
        /// <summary>
        /// 广播事件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="MSG_PROTO"></param>
        /// <param name="arg"></param>
        static public void Send(MSG_PROTO MSG_PROTO)
        {
            Delegate d;
            // A message with no entry is a no-op.
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                // 'as' yields null when the stored delegate has another signature, so sending with
                // the wrong argument types, e.g. Send<string> to EventCallBack<int> listeners,
                // calls nobody without any error.
                EventCallBack callBack = d as EventCallBack;
                // Listeners run in subscription order; an exception thrown by one stops the
                // remaining ones in this Send.
                callBack?.Invoke();
            }

        }
        static public void Send<T>(MSG_PROTO MSG_PROTO, T arg)
        {
            Delegate d;
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                EventCallBack<T> callBack = d as EventCallBack<T>;
                callBack?.Invoke(arg);
            }

        }
        static public void Send<T, X>(MSG_PROTO MSG_PROTO, T arg1, X arg2)
        {
            Delegate d;
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                EventCallBack<T, X> callBack = d as EventCallBack<T, X>;
                callBack?.Invoke(arg1, arg2);
            }
        }
        static public void Send<T, X, Y>(MSG_PROTO MSG_PROTO, T arg1, X arg2, Y arg3)
        {
            Delegate d;
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                EventCallBack<T, X, Y> callBack = d as EventCallBack<T, X, Y>;
                callBack?.Invoke(arg1, arg2, arg3);
            }
        }
        static public void Send<T, X, Y, Z>(MSG_PROTO MSG_PROTO, T arg1, X arg2, Y arg3, Z arg4)
        {
            Delegate d;
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                EventCallBack<T, X, Y, Z> callBack = d as EventCallBack<T, X, Y, Z>;
                callBack?.Invoke(arg1, arg2, arg3, arg4);
            }
        }
        static public void Send<T, X, Y, Z, W>(MSG_PROTO MSG_PROTO, T arg1, X arg2, Y arg3, Z arg4, W agr5)
        {
            Delegate d;
            if (_eventDic.TryGetValue(MSG_PROTO, out d))
            {
                EventCallBack<T, X, Y, Z, W> callBack = d as EventCallBack<T, X, Y, Z, W>;
                callBack?.Invoke(arg1, arg2, arg3, arg4, agr5);
            }
        }
        #endregion

    }
}
