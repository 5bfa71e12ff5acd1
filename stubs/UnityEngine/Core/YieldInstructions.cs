// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;          // what the top routine yielded last
        internal int m_YieldFrame;          // frame of that yield (a wait ends on a later frame)
        internal float m_ResumeTime;        // for WaitForSeconds, in scaled time
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Something that finishes on a later frame: asset loads, web requests.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal Func<bool> m_Poll;        // polled once a frame until it says the work is finished
        internal Action m_Finish;          // runs once, just before isDone turns true

        internal AsyncOperation() { }

        public bool isDone => m_IsDone;

        // Queues the operation; the frame loop completes it on a later frame.
        internal void Begin(Func<bool> poll, Action finish)
        {
            m_Poll = poll;
            m_Finish = finish;
            Scheduler.AddOperation(this);
        }

        internal void Complete()
        {
            if (m_IsDone) return;
            try { m_Finish?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            m_IsDone = true;
        }
    }
}
