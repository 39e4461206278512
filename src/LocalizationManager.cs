using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key. Each language is one "ISO.json" file of keys and texts in the
/// downloaded localization folder; the chosen language is remembered in PlayerPrefs.
/// </summary>
[CreateAssetMenu(fileName = "Localization", menuName = "Scriptable objects/Localization", order = 0)]
public class LocalizationManager : ScriptableObject
{
    public const string DefaultLanguage = "en";
    private const string LanguageKey = "language";
    private const string AssetKey = "Localization";

    private static LocalizationManager _instance;
    private static string _language;

    private Dictionary<string, string> _texts;
    private string _loadedLanguage;

    /// <summary>
    /// The shared localization asset, loaded on first use unless one was set.
    /// </summary>
    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<LocalizationManager>(AssetKey);
            }

            return _instance;
        }
        set => _instance = value;
    }

    /// <summary>
    /// The ISO code of the language in use.
    /// </summary>
    public static string Language => _language ??= PlayerPrefs.GetString(LanguageKey, DefaultLanguage);

    /// <summary>
    /// The language's own name, e.g. "Deutsch" for "de".
    /// </summary>
    public static string ISOToLanguage(string iso)
    {
        return CultureInfo.GetCultureInfo(iso).NativeName;
    }

    public void ChangeLanguage(string iso)
    {
        _language = iso;
        PlayerPrefs.SetString(LanguageKey, iso);
        PlayerPrefs.Save();
        Load();
    }

    /// <summary>
    /// A key with no text in the language gives the key itself.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        if (_loadedLanguage != Language)
        {
            Load();
        }

        return _texts.TryGetValue(key, out string text) ? text : key;
    }

    /// <summary>
    /// The text with its {0}, {1}... replaced by the arguments.
    /// </summary>
    public string GetLocalizedValue(string key, params object[] args)
    {
        return string.Format(GetLocalizedValue(key), args);
    }

    private void Load()
    {
        string path = FileManager.RootDirectory + "/" + LogicFileDownloader.LocalizationDirectory + "/" + Language + ".json";
        _texts = File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();
        _loadedLanguage = Language;
    }
}
