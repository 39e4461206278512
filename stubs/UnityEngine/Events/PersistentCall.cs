// Stand-in for Unity's persistent UnityEvent listeners: a call wired in the editor and kept in the
// asset, a public method of a target object called by name with the event's argument, or with the
// fixed argument the asset gives (a string or number), or with none.
using System;
using System.Collections.Generic;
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
            Object target = m_Target;
            // An object named in the asset ("#Name") stands for its component that has the method, as the editor
            // wires it.
            if (target is GameObject go && !Methods(typeof(GameObject), args.Length).Any())
            {
                target = go.GetComponents<Component>().FirstOrDefault(c => Methods(c.GetType(), args.Length).Any()) ?? target;
            }
            MethodInfo method = Methods(target.GetType(), args.Length).OrderByDescending(m => m.GetParameters().Length).First();
            ParameterInfo[] parameters = method.GetParameters();
            method.Invoke(target, parameters.Select((p, i) => p.ParameterType.IsInstanceOfType(args[i])
                ? args[i] : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }

        private IEnumerable<MethodInfo> Methods(Type type, int count) => type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == m_MethodName && (m.GetParameters().Length == count || m.GetParameters().Length == 0));
    }
}
