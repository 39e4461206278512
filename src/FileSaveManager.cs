/*
 * Stores settings as JSON text files named "<settingsName>.json" in a folder under the persistent
 * data path, and creates that folder on every load and save.
 */
using System.IO;
using UnityEngine;

public static class FileSaveManager {
    public static string dataDir => (UnityEngine.Application.persistentDataPath + "/FileSaveManager/");

    static bool FileExists(string fileName) {
        return File.Exists(fileName);
    }

    public static T LoadSettings<T>(string settingsName) {
        return JsonUtility.FromJson<T>(LoadSettings(settingsName));
    }

    public static string LoadSettings(string settingsName) {
        var filePath = dataDir + settingsName + ".json";
        System.IO.Directory.CreateDirectory(dataDir);
        if (!FileExists(filePath)) {
            // A missing file yields an empty string, which the generic LoadSettings passes on to
            // JsonUtility.FromJson as is.
            return string.Empty;
        }

        return File.ReadAllText(filePath);
    }

    public static void SaveSettings(string json, string settingsName) {
        var filePath = dataDir + settingsName + ".json";
        System.IO.Directory.CreateDirectory(dataDir);

        if (FileExists(filePath)) {
            // Any existing file is removed before the new JSON is written.
            File.Delete(filePath);
        }

        File.WriteAllText(filePath, json);
    }
}
