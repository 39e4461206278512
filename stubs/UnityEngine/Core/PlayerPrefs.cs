// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value settings kept in PlayerPrefs.json in the data folder
// (written on every change).
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string s_Path;
        private static JObject s_Values;

        private static JObject Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != s_Path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;

        /// <summary>
        /// Each change here, and each DeleteKey, is written to the file at once, while Unity keeps
        /// changes in memory until Save or application quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            string text = Values.ToString();
            File.WriteAllText(s_Path, text);
        }
    }
}
