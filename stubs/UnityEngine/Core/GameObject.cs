// Stand-in for Unity's UnityEngine.GameObject: a named, taggable object holding components and a Transform in a tree.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform;
        private bool m_ActiveSelf = true;

        // Live objects are in a scene; the others are prefab templates or objects still being built.
        internal bool m_Live;
        internal string m_Scene = "";
        internal bool m_Dying;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        private GameObject(string name, bool live)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (live) Lifecycle.MakeLive(this, Lifecycle.ActiveSceneName);
        }

        internal static GameObject CreateInert(string name) => new GameObject(name, false);

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// No range check in this stub; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// This is a plain string comparison; Unity logs an error when the compared tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            if (m_Live && !m_Destroyed) Lifecycle.SyncTree(this);
        }

        internal void SetActiveInert(bool value) => m_ActiveSelf = value;

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Lifecycle.Roots.ToArray())
            {
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (root.name != path.Substring(0, slash) || !root.activeInHierarchy) continue;
                    Transform found = root.transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                    continue;
                }
                foreach (GameObject go in Lifecycle.PreOrder(root))
                {
                    if (go.name == name && go.activeInHierarchy && !go.m_Destroyed) return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var added = new List<Component>();
            Component c = AddInert(componentType, added);
            if (m_Live && !m_Destroyed)
            {
                foreach (Component a in added) Lifecycle.Register(a);
                foreach (Component a in added) Lifecycle.Sync(a);
            }
            return c;
        }

        // Adds a component (and the ones it requires) without running any message.
        internal Component AddInert(Type type, List<Component> added = null)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddInert(req.m_Type0, added);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(m_Transform)) ReplaceTransform(type);
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            added?.Add(c);
            return c;
        }

        // Swaps the Transform for a RectTransform, keeping its place in the tree and its local values.
        private void ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_Parent = old.m_Parent;
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform child in t.m_Children) child.m_Parent = t;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.FindIndex(c => ReferenceEquals(c, old))] = t;
            t.CopyLocal(old);
            m_Components[0] = t;
            m_Transform = t;
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t) result.Add(t);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive || activeInHierarchy, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool visible, bool includeInactive, List<T> result)
        {
            if (!visible) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T t) result.Add(t);
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.gameObject, includeInactive || child.gameObject.m_ActiveSelf, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }
}
