// Part of the UnityEngine stand-in: Unity's serialization rules, shared by JsonUtility, the asset reader and
// Instantiate. Serialized are the public and [SerializeField] instance fields (not static, readonly or
// [NonSerialized]) of serializable types: primitives, strings, enums, UnityEngine.Object references, the engine's
// value types, [Serializable] classes and structs, and one-level arrays and List<T> of those. Like Unity's
// serializer, reading leaves no null string, list or serializable class field (up to a depth of 10).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    // Resolves a JSON value for a field of a UnityEngine.Object type; assign sets a value found later.
    internal abstract class ObjectResolver
    {
        internal abstract object Resolve(JToken token, Type type, Action<object> assign);

        internal abstract void Unknown(object target, string key);
    }

    internal static class UnitySerializer
    {
        private const int MaxDepth = 10;
        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) => t.Assembly == s_Engine;

        internal static bool IsObjectType(Type t) => typeof(Object).IsAssignableFrom(t);

        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && !Lifecycle.IsCoreBase(t); t = t.BaseType) chain.Insert(0, t);
                var fields = new List<FieldInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (Type t in chain)
                {
                    if (typeof(Transform).IsAssignableFrom(t)) continue;
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (IsFieldType(f.FieldType)) fields.Add(f);
                    }
                }
                return s_Fields[type] = fields.ToArray();
            }
        }

        internal static bool IsFieldType(Type t)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum || IsObjectType(t)) return true;
            Type e = ElementType(t);
            if (e != null) return !e.IsArray && ElementType(e) == null && IsFieldType(e);
            return IsPlain(t);
        }

        // A serializable class or struct (not an engine object, array or list).
        internal static bool IsPlain(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || t.IsArray || t.ContainsGenericParameters) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || IsObjectType(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsValueType && IsEngineType(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // The element type of T[] or List<T>, else null.
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        // Gives null strings, lists and serializable class fields a value, as Unity's serializer does.
        internal static void Normalize(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (ElementType(t) != null) f.SetValue(target, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
                else if (!t.IsValueType && IsPlain(t) && depth < MaxDepth)
                {
                    object value = Create(t);
                    Normalize(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void Populate(object target, JObject json, ObjectResolver resolver, int depth)
        {
            Type type = target.GetType();
            var used = new HashSet<string> { "$type" };
            foreach (FieldInfo f in Fields(type))
            {
                JToken token = Lookup(json, f, used);
                if (token == null || (resolver == null && IsObjectType(ElementType(f.FieldType) ?? f.FieldType))) continue;
                FieldInfo field = f;
                f.SetValue(target, ReadValue(token, f.FieldType, resolver, v => field.SetValue(target, v), depth + 1));
            }
            if (resolver != null)
            {
                foreach (JProperty p in json.Properties())
                {
                    if (used.Contains(p.Name)) continue;
                    // Unity's serializer only sets fields, never properties; here, when reading
                    // with a resolver, a key that matches no field can set an engine property.
                    PropertyInfo prop = EngineProperty(type, p.Name);
                    if (prop == null)
                    {
                        resolver.Unknown(target, p.Name);
                        continue;
                    }
                    prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, resolver, v => prop.SetValue(target, v), depth + 1));
                }
            }
            Normalize(target, depth);
        }

        private static JToken Lookup(JObject json, FieldInfo f, HashSet<string> used)
        {
            var names = new List<string> { f.Name };
            // An auto-property's backing field is also found under the bare property name, so
            // "<Speed>k__BackingField" also matches "Speed", while Unity matches only the backing
            // field's full name.
            if (f.Name.StartsWith("<") && f.Name.EndsWith(">k__BackingField")) names.Add(f.Name.Substring(1, f.Name.Length - 17));
            foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes<FormerlySerializedAsAttribute>()) names.Add(a.oldName);
            foreach (string n in names)
            {
                if (json.TryGetValue(n, out JToken token))
                {
                    used.Add(n);
                    return token;
                }
            }
            return null;
        }

        // In asset files, the public settable properties of the engine stand-ins can be given too.
        private static PropertyInfo EngineProperty(Type type, string name)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.Name == name && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 &&
                    IsEngineType(p.DeclaringType) && IsFieldType(p.PropertyType)) return p;
            }
            return null;
        }

        internal static object ReadValue(JToken token, Type t, ObjectResolver resolver, Action<object> assign, int depth)
        {
            if (IsObjectType(t)) return resolver?.Resolve(token, t, assign);
            if (token == null || token.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            if (t.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(t, (string)token, true) : Enum.ToObject(t, token.ToObject<long>());
            if (t.IsPrimitive) return token.ToObject(t);
            Type e = ElementType(t);
            if (e != null)
            {
                if (!(token is JArray items)) return null;
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        int k = i;
                        array.SetValue(ReadValue(items[i], e, resolver, v => array.SetValue(v, k), depth), i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    int k = i;
                    list.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
                    list[i] = ReadValue(items[i], e, resolver, v => list[k] = v, depth);
                }
                return list;
            }
            if (!(token is JObject json) || !IsPlain(t) || depth > MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object value = Create(t);
            Populate(value, json, resolver, depth);
            return value;
        }

        // Writes a value as JsonUtility does: declared types only, enums as numbers, object references left out.
        internal static void Write(JsonWriter writer, object value, Type t, int depth)
        {
            if (t == typeof(string))
            {
                writer.WriteValue((string)value ?? "");
                return;
            }
            if (t.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(value));
                return;
            }
            if (t.IsPrimitive)
            {
                writer.WriteValue(value);
                return;
            }
            Type e = ElementType(t);
            if (e != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value) Write(writer, item, e, depth + 1);
                }
                writer.WriteEndArray();
                return;
            }
            writer.WriteStartObject();
            if (value == null && depth < MaxDepth) value = Create(t);
            if (value != null && depth <= MaxDepth)
            {
                foreach (FieldInfo f in Fields(t))
                {
                    // Unity's JsonUtility writes such a reference as an object holding the
                    // instance id instead of leaving the field out.
                    if (IsObjectType(ElementType(f.FieldType) ?? f.FieldType)) continue;
                    writer.WritePropertyName(f.Name);
                    Write(writer, f.GetValue(value), f.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        // Copies the serialized fields deeply; references to objects in map are pointed at their copies.
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
        }

        private static object CopyValue(object value, Type t, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            Type e = ElementType(t);
            if (e != null)
            {
                var source = (IList)value;
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(e, source.Count);
                    for (int i = 0; i < source.Count; i++) array.SetValue(CopyValue(source[i], e, map, depth + 1), i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in source) list.Add(CopyValue(item, e, map, depth + 1));
                return list;
            }
            if (depth >= MaxDepth || !IsPlain(t)) return null;
            object result = Create(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return result;
        }
    }
}
