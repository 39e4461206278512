// Stand-in for Unity's UnityEngine.Object: names, instance ids, Destroy/Instantiate and Unity's "fake null"
// (a destroyed object equals null and is false as a bool).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        internal int m_InstanceId = ++s_NextId;
        internal bool m_Destroyed;
        private string m_Name = "";

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : m_Name;
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID() => m_InstanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

        public override int GetHashCode() => m_InstanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            Lifecycle.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            Lifecycle.SetScene(go, Lifecycle.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Lifecycle.Instantiate(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Lifecycle.Instantiate(original, parent, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Lifecycle.Instantiate(original, null, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        /// <summary>
        /// Unity promises no order for the result, but here it is the first match: roots in their
        /// list order, each tree walked parent before children.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        // Objects on active GameObjects of the loaded scenes (no prefabs or assets).
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject root in Lifecycle.Roots.ToArray())
            {
                foreach (GameObject go in Lifecycle.PreOrder(root))
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) result.Add(go);
                    foreach (Component c in go.m_Components)
                    {
                        if (type.IsInstanceOfType(c)) result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        internal Object CloneMemberwise()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            return copy;
        }
    }
}
