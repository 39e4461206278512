// Stand-in for Unity's UnityEngine.MonoBehaviour: base of scripts; coroutines and Invoke by method name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        private static readonly List<Invocation> s_Invocations = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.m_Live || m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }

        public void StopAllCoroutines() => Coroutine.StopAll(this, null);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        /// <summary>
        /// A repeat rate of zero or less turns this into a one-shot Invoke here; Unity's
        /// InvokeRepeating throws for a rate that small.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            s_Invocations.Add(new Invocation { Owner = this, Method = methodName, Time = UnityEngine.Time.time + time, Repeat = repeatRate });
        }

        public void CancelInvoke() => s_Invocations.RemoveAll(i => ReferenceEquals(i.Owner, this));

        public void CancelInvoke(string methodName) => s_Invocations.RemoveAll(i => ReferenceEquals(i.Owner, this) && i.Method == methodName);

        // Runs the Invoke calls that are due this frame.
        internal static void RunInvocations()
        {
            foreach (Invocation call in s_Invocations.ToArray())
            {
                if (!s_Invocations.Contains(call) || UnityEngine.Time.time < call.Time) continue;
                if (call.Repeat > 0f) call.Time += call.Repeat;
                else s_Invocations.Remove(call);
                // A method name with no matching parameterless method is skipped silently in this
                // stub; Unity logs that the method couldn't be called.
                Lifecycle.Send(call.Owner, call.Method);
            }
        }
    }
}
