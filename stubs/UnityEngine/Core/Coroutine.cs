// Stand-in for Unity's UnityEngine.Coroutine: a running IEnumerator owned by a MonoBehaviour, resumed by the frame
// loop: after Update for null, WaitForSeconds, nested waits, Coroutine handles and AsyncOperations; at the end of the
// frame for WaitForEndOfFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Root;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_WaitFrame;
        private float m_WaitStart;
        internal bool m_Done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_Running.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            m_Done = true;
            s_Running.Remove(this);
        }

        internal static void StopAll(MonoBehaviour owner, IEnumerator root)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && (root == null || ReferenceEquals(c.m_Root, root))) c.Stop();
            }
        }

        // Runs the coroutine until its next yield.
        private void Advance()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    // Finished: whoever waits on this handle goes on at once.
                    Stop();
                    foreach (Coroutine waiter in s_Running.ToArray())
                    {
                        if (!waiter.m_Done && ReferenceEquals(waiter.m_Wait, this)) waiter.Advance();
                    }
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_WaitFrame = Time.frameCount;
                m_WaitStart = Time.time;
                return;
            }
        }

        private bool Ready()
        {
            switch (m_Wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case WaitForSeconds w:
                    return Time.frameCount > m_WaitFrame && Time.time >= m_WaitStart + w.m_Seconds;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return Time.frameCount > m_WaitFrame;
            }
        }

        // Resumes the coroutines whose wait is over: the end-of-frame ones, or all the others.
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (endOfFrame ? c.m_Wait is WaitForEndOfFrame : c.Ready()) c.Advance();
            }
        }
    }
}
