// Stand-in for Unity's UnityEngine.JsonUtility: JSON by Unity's serialization rules (see UnitySerializer), with
// Newtonsoft.Json reading and writing the text. An empty string reads as null (or default).
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                UnitySerializer.Write(writer, obj, obj.GetType(), 0);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (!(UnitySerializer.Parse(json) is JObject data)) throw new ArgumentException("JSON must represent an object type.");
            object result = UnitySerializer.Create(type);
            UnitySerializer.Populate(result, data, null, 0);
            return result;
        }
    }
}
