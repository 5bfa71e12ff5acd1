/*
 * A static event bus that maps each EventType to one combined delegate. On and Once append a
 * listener, Off removes one, and Send invokes the combined delegate with the given arguments.
 * AddListener and RemoveListener only check the entry: they create it as null or throw when the
 * stored delegate type differs. The public method then does the combine or the removal itself. An
 * entry left empty after Off is dropped, so the event can later take a listener of another type.
 * Send never throws on a missing or mismatched entry; it calls nothing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus of the game, keyed by the global EventType; the same API as
/// GameNetCenter.NetEventCenter. Each EventType holds one multicast delegate, so all listeners of
/// an event must share the same EventCallBack type, and Send must use the same type arguments.
/// </summary>
public class EventCenter
{
    /// <summary>
    /// One entry per event type. A value can be null between AddListener and the combine that
    /// follows it.
    /// </summary>
    static private Dictionary<EventType, Delegate> _eventDic =
        new Dictionary<EventType, Delegate>();

    #region  核心API
    //发生监听错误
    static void AddListener(EventType eventType, Delegate callback)
    {
        if (!_eventDic.ContainsKey(eventType))
        {
            // The null placeholder lets the cast and + in On work for the first listener, since
            // null + callBack gives callBack.
            _eventDic.Add(eventType, null);
        }
        Delegate d = _eventDic[eventType];

        // The exact runtime type is compared, so EventCallBack<int> and EventCallBack<long> on one
        // event throw here, as does mixing EventCallBack with EventCallBack<T>.
        if (d != null && d.GetType() != callback.GetType())
        {
            throw new Exception(string.Format("尝试为事件{0}添加不同类型的委托{1}",
                eventType, callback.GetType()));
        }
    }
    //移除监听错误
    static void RemoveListener(EventType eventType, Delegate callback)
    {
        if (_eventDic.ContainsKey(eventType))
        {
            Delegate d = _eventDic[eventType];
            if (d == null)
            {
                // The key is present but its delegate is null, for example after On was given a
                // null callback.
                throw new Exception(string.Format("移除监听错误：事件{0}没有对应的委托", eventType));
            }
            else if (d.GetType() != callback.GetType())
            {
                throw new Exception(string.Format("移除监听错误：尝试为事件{0}移除不同的类型的委托，移除的对象为{1}",
                    eventType, callback));
            }
        }
        else
        {
            // Removing from an event with no entry throws rather than doing nothing, and this
            // includes an entry already emptied and dropped by an earlier Off.
            throw new Exception(string.Format("移除监听错误：{0}没有时间码", eventType));
        }
    }
    /// <summary>
    /// 移除监听(在确保没有监听的情况下）
    /// </summary>
    static private void OnRemoveListener(EventType eventType)
    {
        // Dropping the emptied entry lets a later On register a different delegate type. It also
        // makes a further Off on this event throw.
        if (_eventDic[eventType] == null)
        {
            _eventDic.Remove(eventType);
        }
    }
    #endregion
    #region 外部广播
    /// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="callBack"></param>
    static public void On(EventType eventType, EventCallBack callBack)
    {
        AddListener(eventType, callBack);
        // AddListener has just matched the stored type, so this cast cannot fail. Registering the
        // same callback twice makes it run twice per Send.
        _eventDic[eventType] = (EventCallBack)_eventDic[eventType] + callBack;

    }
    static public void On<T>(EventType eventType, EventCallBack<T> callBack)
    {
        AddListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T>)_eventDic[eventType] + callBack;
    }

    static public void On<T, X>(EventType eventType, EventCallBack<T, X> callBack)
    {
        AddListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X>)_eventDic[eventType] + callBack;
    }

    static public void On<T, X, Y>(EventType eventType, EventCallBack<T, X, Y> callBack)
    {
        AddListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X, Y>)_eventDic[eventType] + callBack;
    }
    static public void On<T, X, Y, Z>(EventType eventType, EventCallBack<T, X, Y, Z> callBack)
    {
        AddListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X, Y, Z>)_eventDic[eventType] + callBack;

    }
    /// <summary>
    ///添加监听（该监听只执行一次后自动移除）
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="callBack"></param>
    static public void Once(EventType eventType, EventCallBack callBack)
    {
        AddListener(eventType, callBack);
        // cb is appended after callBack, so the callback runs before its own removal; cb then
        // removes itself too. A Send already in progress still finishes its snapshot of the
        // invocation list.
        EventCallBack cb = null;
        cb = () => { Off(eventType, callBack); Off(eventType, cb); };
        _eventDic[eventType] = (EventCallBack)_eventDic[eventType]
                    + callBack + cb;

    }
    static public void Once<T>(EventType eventType, EventCallBack<T> callBack)
    {
        AddListener(eventType, callBack);
        EventCallBack<T> cb = null;
        // If callBack throws, invocation stops before cb, so both stay registered and run again on
        // the next Send.
        cb = (T arg) => { Off<T>(eventType, callBack); Off<T>(eventType, cb); };
        _eventDic[eventType] = (EventCallBack<T>)_eventDic[eventType]
                    + callBack + cb;

    }

    static public void Once<T, X>(EventType eventType, EventCallBack<T, X> callBack)
    {
        AddListener(eventType, callBack);
        EventCallBack<T, X> cb = null;
        cb = (T arg1, X arg2) => { Off<T, X>(eventType, callBack); Off<T, X>(eventType, cb); };
        _eventDic[eventType] = (EventCallBack<T, X>)_eventDic[eventType]
                    + callBack + cb;

    }

    static public void Once<T, X, Y>(EventType eventType, EventCallBack<T, X, Y> callBack)
    {
        AddListener(eventType, callBack);
        EventCallBack<T, X, Y> cb = null;
        cb = (T arg1, X arg2, Y arg3) => { Off<T, X, Y>(eventType, callBack); Off<T, X, Y>(eventType, cb); };
        _eventDic[eventType] = (EventCallBack<T, X, Y>)_eventDic[eventType]
                    + callBack + cb;

    }
    static public void Once<T, X, Y, Z>(EventType eventType, EventCallBack<T, X, Y, Z> callBack)
    {
        AddListener(eventType, callBack);
        EventCallBack<T, X, Y, Z> cb = null;
        cb = (T arg1, X arg2, Y arg3, Z arg4) => { Off<T, X, Y, Z>(eventType, callBack); Off<T, X, Y, Z>(eventType, cb); };
        _eventDic[eventType] = (EventCallBack<T, X, Y, Z>)_eventDic[eventType]
                    + callBack + cb;

    }
    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="callBack"></param>
    static public void Off(EventType eventType, EventCallBack callBack)
    {
        RemoveListener(eventType, callBack);
        // Delegate subtraction removes the last occurrence of callBack. A callback not in the list
        // leaves it unchanged without an error.
        _eventDic[eventType] = (EventCallBack)_eventDic[eventType]
            - callBack;
        // OnRemoveListener reads the entry through the indexer. That is safe here only because
        // RemoveListener has already confirmed the key exists.
        OnRemoveListener(eventType);
    }
    static public void Off<T>(EventType eventType, EventCallBack<T> callBack)
    {
        RemoveListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T>)_eventDic[eventType]
            - callBack;
        OnRemoveListener(eventType);
    }

    static public void Off<T, X>(EventType eventType, EventCallBack<T, X> callBack)
    {
        RemoveListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X>)_eventDic[eventType]
            - callBack;
        OnRemoveListener(eventType);
    }

    static public void Off<T, X, Y>(EventType eventType, EventCallBack<T, X, Y> callBack)
    {
        RemoveListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X, Y>)_eventDic[eventType]
            - callBack;
        OnRemoveListener(eventType);
    }

    static public void Off<T, X, Y, Z>(EventType eventType, EventCallBack<T, X, Y, Z> callBack)
    {
        RemoveListener(eventType, callBack);
        _eventDic[eventType] = (EventCallBack<T, X, Y, Z>)_eventDic[eventType]
            - callBack;
        OnRemoveListener(eventType);
    }
    /// <summary>
    /// 广播事件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="eventType"></param>
    /// <param name="arg"></param>
    static public void Send(EventType eventType)
    {
        Delegate d;
        // An event whose listeners were all removed has no entry, so sending it does nothing.
        if (_eventDic.TryGetValue(eventType, out d))
        {
            // as yields null when the stored type differs. So a Send whose type arguments differ
            // from the listeners' calls nothing, for example Send(type, 5L) against On<int>.
            EventCallBack callBack = d as EventCallBack;
            callBack?.Invoke();
        }

    }
    static public void Send<T>(EventType eventType, T arg)
    {
        Delegate d;
        if (_eventDic.TryGetValue(eventType, out d))
        {
            EventCallBack<T> callBack = d as EventCallBack<T>;
            // Listeners run in registration order. An exception from one stops the rest and
            // reaches the sender.
            callBack?.Invoke(arg);
        }

    }
    static public void Send<T, X>(EventType eventType, T arg1, X arg2)
    {
        Delegate d;
        if (_eventDic.TryGetValue(eventType, out d))
        {
            EventCallBack<T, X> callBack = d as EventCallBack<T, X>;
            callBack?.Invoke(arg1, arg2);
        }
    }
    static public void Send<T, X, Y>(EventType eventType, T arg1, X arg2, Y arg3)
    {
        Delegate d;
        if (_eventDic.TryGetValue(eventType, out d))
        {
            EventCallBack<T, X, Y> callBack = d as EventCallBack<T, X, Y>;
            callBack?.Invoke(arg1, arg2, arg3);
        }
    }
    /// <summary>
    /// T to Z are inferred from the arguments, so passing a long or an enum where listeners expect
    /// int gives a different delegate type and nothing runs.
    /// </summary>
    static public void Send<T, X, Y, Z>(EventType eventType, T arg1, X arg2, Y arg3, Z arg4)
    {
        Delegate d;
        if (_eventDic.TryGetValue(eventType, out d))
        {
            EventCallBack<T, X, Y, Z> callBack = d as EventCallBack<T, X, Y, Z>;
            callBack?.Invoke(arg1, arg2, arg3, arg4);
        }
    }
    #endregion

}
