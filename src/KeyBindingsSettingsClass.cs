/*
 * Holds key bindings as a serializable list of key/binding pairs, which Save writes as JSON
 * through FileSaveManager under the name "KeyBindingsSettings".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class KeyBindingsSettingsClass {
    [System.Serializable]
    public class KeyBindingsSettingsClassItem {
        public string key;
        public string binding;
    }

    public string GetBinding(string key) {
        // Returns null when the list is null or the key is absent, and the first entry wins if a
        // key appears twice.
        return bindings?.FirstOrDefault(find => find.key == key)?.binding;
    }

    public List<KeyBindingsSettingsClassItem> bindings = new List<KeyBindingsSettingsClassItem>();

    public void AddOrOverride(string key, string value) {
        if (bindings == null) {
            bindings = new List<KeyBindingsSettingsClassItem>();
        }

        // Updates the first entry with this key in place or else appends one, so repeated calls
        // for a key add no duplicates.
        var existing = bindings.FirstOrDefault(find => find.key == key);
        if (existing == null) {
            existing = new KeyBindingsSettingsClassItem();
            bindings.Add(existing);
        }

        existing.key = key;
        existing.binding = value;
    }

    public void Save() {
        FileSaveManager.SaveSettings(JsonUtility.ToJson(this), "KeyBindingsSettings");
    }
}
