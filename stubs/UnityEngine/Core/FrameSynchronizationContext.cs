// Part of the UnityEngine stand-in: like Unity's own synchronization context, it runs await continuations of the
// game's code on the frame loop's thread, once per frame.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private static readonly FrameSynchronizationContext s_Instance = new FrameSynchronizationContext();
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        internal static void Install()
        {
            if (Current != s_Instance) SetSynchronizationContext(s_Instance);
        }

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    d(s);
                    done.Set();
                }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs what was posted before this call; what those callbacks post waits for the next frame.
        internal static void RunPosted()
        {
            int count = s_Instance.m_Queue.Count;
            for (int i = 0; i < count && s_Instance.m_Queue.TryDequeue(out var item); i++)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
