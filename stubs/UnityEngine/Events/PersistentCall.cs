// Stand-in for Unity's persistent UnityEvent listeners: a call wired in the editor and kept in the
// asset, a public method of a target object called by name with the event's argument, or with the
// fixed argument the asset gives (a string or number), or with none.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        [SerializeField]
        private Object m_Target;
        [SerializeField]
        private string m_MethodName;
        [SerializeField]
        private string m_Argument;

        internal static void InvokeAll(PersistentCall[] calls, params object[] args)
        {
            foreach (PersistentCall call in calls ?? Array.Empty<PersistentCall>())
            {
                call.Invoke(args);
            }
        }

        private void Invoke(object[] args)
        {
            if (m_Target == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(m_Argument))
            {
                args = new object[] { m_Argument };
            }
            MethodInfo method = m_Target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == m_MethodName && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0))
                .OrderByDescending(m => m.GetParameters().Length).First();
            ParameterInfo[] parameters = method.GetParameters();
            method.Invoke(m_Target, parameters.Select((p, i) => p.ParameterType.IsInstanceOfType(args[i])
                ? args[i] : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
    }
}
