// Part of the UnityEngine stand-in: reads the game's assets, JSON files under Resources.AssetRoot keyed by their path
// without ".json". A file with "$type" is an object asset (a ScriptableObject, loaded once and shared); one with
// "roots" is a scene; any other is a prefab: {"name", "active", "tag", "layer", "position" (local), "rotation" (Euler
// angles), "components": [{"$type", ...fields}], "children": [prefabs or "@Key"]}. In an object field, "@Key" is
// another asset, "#Type" the object of this prefab or scene that carries a component of that type (else the object of
// that name), and an inline object with "$type" is built in place. Fields of the game's types whose engine type
// (GameObject, a component, Sprite...) the file leaves empty are filled as the editor would have wired them: a new
// child object carrying the component, a blank object, a one-element list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static bool s_LoadedReferences;

        private static JObject Read(string key)
        {
            string path = Path.Combine(Resources.AssetRoot, key + ".json");
            return File.Exists(path) ? UnitySerializer.Parse(File.ReadAllText(path)) as JObject : null;
        }

        private static string LastSegment(string key) => key.Substring(key.LastIndexOf('/') + 1);

        internal static Object Load(string key)
        {
            if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
            JObject json = Read(key);
            if (json == null || json["roots"] != null) return null;
            var context = new BuildContext();
            if (json["$type"] == null)
            {
                GameObject prefab = GameObject.CreateInert(LastSegment(key));
                s_Cache[key] = prefab;
                context.BuildInto(prefab, json, null);
                context.Finish();
                return prefab;
            }
            Type type = FindType((string)json["$type"]);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                Debug.LogWarning($"Asset '{key}': no object type '{json["$type"]}'.");
                return null;
            }
            var asset = (Object)UnitySerializer.Create(type);
            asset.name = LastSegment(key);
            s_Cache[key] = asset;
            context.PopulateObject(asset, json);
            context.Finish();
            return asset;
        }

        // Builds a scene's root objects, not yet live; null when there is no such scene.
        internal static List<GameObject> BuildScene(string name)
        {
            JObject json = Read("Scenes/" + name);
            if (json == null) return null;
            var context = new BuildContext();
            var roots = new List<GameObject>();
            foreach (JToken root in json["roots"] as JArray ?? new JArray())
            {
                GameObject go = context.BuildChild(root, null);
                if (go != null) roots.Add(go);
            }
            context.Finish();
            return roots;
        }

        internal static Object Convert(Object value, Type type, bool warn)
        {
            if (value == null) return null;
            if (type.IsInstanceOfType(value)) return value;
            GameObject go = value as GameObject ?? (value as Component)?.gameObject;
            Object result = null;
            if (go != null && type == typeof(GameObject)) result = go;
            else if (go != null && typeof(Component).IsAssignableFrom(type)) result = go.GetComponent(type);
            if (result == null && warn) Debug.LogWarning($"Asset: '{value.name}' has no {type.Name}.");
            return result;
        }

        // A type by full name, or by simple name among the UnityEngine.Object types (the game's before the engine's).
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out Type known)) return known;
                Type found = Search(name);
                if (found == null && !s_LoadedReferences)
                {
                    s_LoadedReferences = true;
                    var names = new List<AssemblyName> { new AssemblyName("Game") };
                    names.AddRange(Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0]);
                    foreach (AssemblyName n in names)
                    {
                        try
                        {
                            Assembly.Load(n);
                        }
                        catch (Exception)
                        {
                            // Not every referenced name can be loaded here.
                        }
                    }
                    found = Search(name);
                }
                if (found != null) s_Types[name] = found;
                return found;
            }
        }

        private static Type Search(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(name, false);
                if (t != null) return t;
            }
            Type engine = null;
            foreach (Assembly a in assemblies)
            {
                string an = a.GetName().Name;
                if (a.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.Name != name || !typeof(Object).IsAssignableFrom(t)) continue;
                    if (!UnitySerializer.IsEngineType(t)) return t;
                    engine = engine ?? t;
                }
            }
            return engine;
        }
    }

    // One prefab, scene or object asset being built: its objects, the "#Type" references still to resolve, and
    // the objects whose empty engine fields are filled at the end.
    internal sealed class BuildContext : ObjectResolver
    {
        private readonly List<GameObject> m_Built = new List<GameObject>();
        private readonly List<GameObject> m_FromJson = new List<GameObject>();
        private readonly List<(string type, Type fieldType, Action<object> assign)> m_Pending = new List<(string, Type, Action<object>)>();
        private readonly List<Object> m_Objects = new List<Object>();
        private GameObject m_Owner;

        // A child entry: an object description, or "@Key" for a copy of that prefab.
        internal GameObject BuildChild(JToken entry, Transform parent)
        {
            if (entry is JObject json)
            {
                GameObject go = GameObject.CreateInert("GameObject");
                BuildInto(go, json, parent);
                return go;
            }
            string key = entry.Type == JTokenType.String ? ((string)entry).TrimStart('@') : null;
            var prefab = key != null ? AssetFiles.Load(key) as GameObject : null;
            if (prefab == null)
            {
                Debug.LogWarning($"Asset: no prefab '{entry}'.");
                return null;
            }
            GameObject copy = Lifecycle.CloneTree(prefab, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            if (parent != null) copy.transform.Attach(parent);
            m_Built.AddRange(Lifecycle.PreOrder(copy));
            return copy;
        }

        internal void BuildInto(GameObject go, JObject json, Transform parent)
        {
            if (json["name"] != null) go.name = (string)json["name"];
            if (json["active"] != null) go.SetActiveInert((bool)json["active"]);
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (json["position"] != null) go.transform.m_LocalPosition = ReadVector(json["position"]);
            if (json["rotation"] != null) go.transform.m_LocalRotation = Quaternion.Euler(ReadVector(json["rotation"]));
            if (parent != null) go.transform.Attach(parent);
            if (parent is RectTransform) go.AddInert(typeof(RectTransform));
            m_Built.Add(go);
            m_FromJson.Add(go);
            var components = new List<(Component, JObject)>();
            foreach (JToken entry in json["components"] as JArray ?? new JArray())
            {
                Type type = AssetFiles.FindType((string)entry["$type"]);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning($"Asset: '{go.name}' has no component type '{entry["$type"]}'.");
                    continue;
                }
                components.Add((go.AddInert(type), (JObject)entry));
            }
            foreach (JToken child in json["children"] as JArray ?? new JArray()) BuildChild(child, go.transform);
            foreach ((Component c, JObject entry) in components)
            {
                GameObject saved = m_Owner;
                m_Owner = go;
                UnitySerializer.Populate(c, entry, this, 0);
                m_Owner = saved;
            }
        }

        private static Vector3 ReadVector(JToken v) => new Vector3((float?)v["x"] ?? 0f, (float?)v["y"] ?? 0f, (float?)v["z"] ?? 0f);

        internal void PopulateObject(Object target, JObject json)
        {
            GameObject saved = m_Owner;
            m_Owner = null;
            UnitySerializer.Populate(target, json, this, 0);
            m_Owner = saved;
            m_Objects.Add(target);
        }

        internal override object Resolve(JToken token, Type type, Action<object> assign)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.String)
            {
                string text = (string)token;
                if (text.StartsWith("@"))
                {
                    Object asset = AssetFiles.Load(text.Substring(1));
                    if (asset == null) Debug.LogWarning($"Asset: no asset '{text.Substring(1)}'.");
                    return AssetFiles.Convert(asset, type, true);
                }
                if (text.StartsWith("#")) m_Pending.Add((text.Substring(1), type, assign));
                else if (text.Length > 0) Debug.LogWarning($"Asset: '{text}' is not \"@Key\" or \"#Type\".");
                return null;
            }
            if (!(token is JObject json)) return null;
            if (json["$type"] == null) return AssetFiles.Convert(BuildChild(json, m_Owner?.transform), type, true);
            Type t = AssetFiles.FindType((string)json["$type"]);
            if (t == null || !typeof(Object).IsAssignableFrom(t))
            {
                Debug.LogWarning($"Asset: no object type '{json["$type"]}'.");
                return null;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject child = NewChild(t.Name, m_Owner, t);
                m_Built.Add(child);
                m_FromJson.Add(child);
                Component c = child.AddInert(t);
                GameObject saved = m_Owner;
                m_Owner = child;
                UnitySerializer.Populate(c, json, this, 0);
                m_Owner = saved;
                return AssetFiles.Convert(c, type, true);
            }
            var inline = (Object)UnitySerializer.Create(t);
            PopulateObject(inline, json);
            return AssetFiles.Convert(inline, type, true);
        }

        internal override void Unknown(object target, string key) =>
            Debug.LogWarning($"Asset: {target.GetType().Name} has no serialized field or property '{key}'.");

        internal void Finish()
        {
            foreach ((string typeName, Type fieldType, Action<object> assign) in m_Pending)
            {
                Object found = Find(typeName);
                if (found == null) Debug.LogWarning($"Asset: nothing carries a '{typeName}'.");
                else assign(AssetFiles.Convert(found, fieldType, true));
            }
            foreach (GameObject go in m_FromJson.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    UnitySerializer.Normalize(c, 0);
                    Fill(c, go, 0);
                }
            }
            foreach (Object o in m_Objects.ToArray())
            {
                Fill(o, null, 0);
                if (o is ScriptableObject)
                {
                    Lifecycle.Send(o, "Awake");
                    Lifecycle.Send(o, "OnEnable");
                }
            }
        }

        private Object Find(string typeName)
        {
            foreach (GameObject go in m_Built)
            {
                foreach (Component c in go.m_Components)
                {
                    for (Type t = c.GetType(); t != null && !Lifecycle.IsCoreBase(t); t = t.BaseType)
                    {
                        if (t.Name == typeName || t.FullName == typeName) return c;
                    }
                }
            }
            return m_Built.Find(go => go.name == typeName);
        }

        // Fills the empty engine-typed fields of one of the game's objects (and of its serializable members).
        private static void Fill(object target, GameObject owner, int depth)
        {
            if (UnitySerializer.IsEngineType(target.GetType()) || depth > 10) return;
            foreach (FieldInfo f in UnitySerializer.Fields(target.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector), false)) continue;
                Type t = f.FieldType;
                Type e = UnitySerializer.ElementType(t);
                object value = f.GetValue(target);
                if (e == null && Fillable(t))
                {
                    // Unity leaves an unassigned engine-typed field null, but here the field gets
                    // a new object named after it: a GameObject, or a component on a new
                    // GameObject, placed under owner when there is one, or else a blank object of
                    // that type.
                    if (value as Object == null) f.SetValue(target, Make(t, f.Name, owner));
                }
                else if (e != null && Fillable(e))
                {
                    // Unity keeps an empty list empty, but here an empty or null list of a
                    // fillable engine type is replaced by a list holding one new object, and a
                    // list that already has items is left alone.
                    if (value is IList list && list.Count > 0) continue;
                    IList filled = t.IsArray ? Array.CreateInstance(e, 1) : (IList)Activator.CreateInstance(t);
                    if (t.IsArray) filled[0] = Make(e, f.Name, owner);
                    else filled.Add(Make(e, f.Name, owner));
                    f.SetValue(target, filled);
                }
                else if (value != null && !t.IsValueType && UnitySerializer.IsPlain(t)) Fill(value, owner, depth + 1);
                else if (value is IList items && e != null && !e.IsValueType && UnitySerializer.IsPlain(e))
                {
                    foreach (object item in items)
                    {
                        if (item != null) Fill(item, owner, depth + 1);
                    }
                }
            }
        }

        private static bool Fillable(Type t) =>
            UnitySerializer.IsEngineType(t) && UnitySerializer.IsObjectType(t) && !t.IsAbstract && !Lifecycle.IsCoreBase(t) &&
            (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ||
             t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);

        private static Object Make(Type t, string name, GameObject owner)
        {
            if (name.StartsWith("<")) name = name.Substring(1, name.IndexOf('>') - 1);
            if (t == typeof(GameObject)) return NewChild(name, owner, t);
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject child = NewChild(name, owner, t);
                Component c = child.GetComponent(t) ?? child.AddInert(t);
                foreach (Component k in child.m_Components) UnitySerializer.Normalize(k, 0);
                return c;
            }
            var blank = (Object)UnitySerializer.Create(t);
            blank.name = name;
            return blank;
        }

        // A child of owner (a standalone template when there is no owner), a RectTransform under a RectTransform.
        private static GameObject NewChild(string name, GameObject owner, Type type)
        {
            GameObject go = GameObject.CreateInert(name);
            if (owner != null) go.transform.Attach(owner.transform);
            if (owner?.transform is RectTransform || type == typeof(RectTransform)) go.AddInert(typeof(RectTransform));
            return go;
        }
    }
}
