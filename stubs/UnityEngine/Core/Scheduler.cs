// Part of the UnityEngine stand-in: runs coroutines, Invoke calls and pending async operations frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the running coroutines, pending Invoke entries and async operations in lists, and
    /// advances them when the host loop calls RunCoroutines, RunInvokes and RunOperations. A
    /// coroutine runs at once up to its first yield and keeps nested IEnumerators on a stack. It
    /// resumes only in a later frame, once its wait (null, WaitForSeconds, WaitForEndOfFrame,
    /// another Coroutine or an AsyncOperation) is over; an exception logs and ends it. Scene stops
    /// a script's coroutines and invokes when the script is deactivated with its object or
    /// destroyed.
    /// </summary>
    internal static class Scheduler
    {
        sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
            internal float repeat;   // <= 0: once
        }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner != (object)owner || co.m_Done || !match(co)) continue;
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        // Runs the routine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;   // stopped from inside its own step
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;   // the enclosing routine goes on at once
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = y;
                co.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Waiting = null;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.m_Waiting;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount <= co.m_YieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= co.m_ResumeTime;
            if (y is Coroutine other) return other.m_Done;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        // Resumes every coroutine whose wait is over (after Update, or at the end of the frame).
        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !Ready(co, endOfFrame)) continue;
                if (!co.m_Owner.IsAlive) { Finish(co); continue; }
                Advance(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (Messages.Find(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.time > Time.time) continue;
                if (!e.owner.IsAlive) { s_Invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat;
                else s_Invokes.Remove(e);
                MethodInfo m = Messages.Find(e.owner.GetType(), e.method, 0);
                if (m != null) Messages.Invoke(e.owner, m, null);
            }
        }

        // ---- async operations ----

        internal static void AddOperation(AsyncOperation op) => s_Operations.Add(op);

        internal static void RunOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                bool ready;
                try { ready = op.m_Poll == null || op.m_Poll(); }
                catch (Exception e) { Debug.LogException(e); ready = true; }
                if (!ready) continue;
                s_Operations.Remove(op);
                op.Complete();
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Coroutines) co.m_Done = true;
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Operations.Clear();
        }
    }
}
