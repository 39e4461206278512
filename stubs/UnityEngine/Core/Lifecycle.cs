// Part of the UnityEngine stand-in: the live scene objects and Unity's message order (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), end-of-frame destruction and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static string ActiveSceneName = "";
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        private static readonly List<Component> s_Components = new List<Component>();
        private static List<Component> s_PendingStart = new List<Component>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<(Object obj, float time)> s_TimedDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static bool IsCoreBase(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) ||
            t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        internal static bool RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
            return i >= 0;
        }

        internal static List<GameObject> PreOrder(GameObject root)
        {
            var result = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                result.Add(t.gameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
            return result;
        }

        internal static void MakeLive(GameObject root, string scene)
        {
            foreach (GameObject go in PreOrder(root))
            {
                go.m_Live = true;
                go.m_Scene = scene;
                foreach (Component c in go.m_Components) Register(c);
            }
            if (root.transform.parent == null && !Roots.Exists(r => ReferenceEquals(r, root))) Roots.Add(root);
        }

        internal static void Register(Component c)
        {
            if (c.m_Registered || c is Transform) return;
            c.m_Registered = true;
            s_Components.Add(c);
        }

        internal static void SetScene(GameObject root, string scene)
        {
            foreach (GameObject go in PreOrder(root)) go.m_Scene = scene;
        }

        // Brings one component's messages up to date with its object's state.
        internal static void Sync(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            GameObject go = c.m_GameObject;
            bool active = go.m_Live && !go.m_Destroyed && go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (c.m_Destroyed) return;
                active = go.m_Live && !go.m_Destroyed && go.activeInHierarchy;
            }
            bool enabled = active && c.IsEnabled;
            if (enabled && !c.m_EnabledNotified)
            {
                c.m_EnabledNotified = true;
                Send(c, "OnEnable");
                if (!c.m_Started && !c.m_StartQueued)
                {
                    c.m_StartQueued = true;
                    s_PendingStart.Add(c);
                }
            }
            else if (!enabled && c.m_EnabledNotified)
            {
                c.m_EnabledNotified = false;
                Send(c, "OnDisable");
            }
            if (!active && c is MonoBehaviour mb) Coroutine.StopAll(mb, null);
        }

        internal static void SyncTree(GameObject root)
        {
            foreach (GameObject go in PreOrder(root))
            {
                foreach (Component c in go.m_Components.ToArray()) Sync(c);
            }
        }

        private static MethodInfo FindMessage(Type type, string name, Type[] parameters)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                found = t.GetMethod(name, flags, null, parameters, null);
                if (found != null) break;
            }
            s_Messages[(type, name)] = found;
            return found;
        }

        // Calls a message by name on the most derived declaration; an exception is logged, as Unity does.
        internal static void Send(object target, string name) => Send(target, name, Type.EmptyTypes, null);

        // A trigger message: OnTriggerEnter(Collider other)...
        internal static void Send(object target, string name, Collider other) =>
            Send(target, name, new[] { typeof(Collider) }, new object[] { other });

        private static void Send(object target, string name, Type[] parameters, object[] arguments)
        {
            MethodInfo m = FindMessage(target.GetType(), name, parameters);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, arguments);
                // Here any message whose method returns IEnumerator is started as a coroutine,
                // Awake and Update included. Unity starts coroutines only from Start and certain
                // event messages, such as the trigger ones, and rejects Awake and Update as
                // coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                List<Component> list = s_PendingStart;
                s_PendingStart = new List<Component>();
                foreach (Component c in list)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledNotified) continue;
                    c.m_Started = true;
                    Send(c, "Start");
                }
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Destroyed && c.m_Started && c.m_EnabledNotified) Send(c, message);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f) s_TimedDestroy.Add((obj, Time.time + delay));
            else if (!s_PendingDestroy.Exists(o => ReferenceEquals(o, obj))) s_PendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroy[i].time > Time.time) continue;
                QueueDestroy(s_TimedDestroy[i].obj, 0f);
                s_TimedDestroy.RemoveAt(i);
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    EndComponent(c, true);
                    EndComponent(c, false);
                    RemoveRef(c.m_GameObject.m_Components, c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.m_Dying) return;
            List<GameObject> all = PreOrder(root);
            foreach (GameObject go in all) go.m_Dying = true;
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray()) EndComponent(c, true);
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray()) EndComponent(c, false);
            }
            root.transform.Detach();
            foreach (GameObject go in all)
            {
                go.m_Destroyed = true;
                go.transform.m_Destroyed = true;
            }
        }

        // First pass: OnDisable; second pass: OnDestroy (only after Awake) and the end of its coroutines and Invokes.
        private static void EndComponent(Component c, bool disable)
        {
            if (c.m_Destroyed || c is Transform) return;
            if (disable)
            {
                if (!c.m_EnabledNotified) return;
                c.m_EnabledNotified = false;
                Send(c, "OnDisable");
                return;
            }
            if (c.m_Awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb)
            {
                Coroutine.StopAll(mb, null);
                mb.CancelInvoke();
            }
            c.m_Destroyed = true;
        }

        internal static void DestroyScene()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                if (root.m_Scene != DontDestroyScene) DestroyNow(root);
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                UnitySerializer.CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = so.name + "(Clone)";
                Send(copy, "Awake");
                Send(copy, "OnEnable");
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object clone = original.CloneMemberwise();
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.Attach(parent);
            else root.transform.position = source.transform.position;
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            if (parent == null || parent.gameObject.m_Live)
            {
                MakeLive(root, parent != null ? parent.gameObject.m_Scene : ActiveSceneName);
                SyncTree(root);
            }
            return original is GameObject ? root : (Object)map[original];
        }

        // Copies a GameObject tree without running messages; map takes each original object to its copy.
        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneNode(source, null, map, pairs);
            foreach ((Component from, Component to) in pairs)
            {
                UnitySerializer.CopyFields(from, to, map);
                if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
            }
            return root;
        }

        private static GameObject CloneNode(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = GameObject.CreateInert(source.name);
            go.SetActiveInert(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform.GetType() != typeof(Transform)) go.AddInert(source.transform.GetType());
            if (parent != null) go.transform.Attach(parent);
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                if (!child.gameObject.m_Destroyed) CloneNode(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }
    }
}
