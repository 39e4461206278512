/*
 * Serializable user preferences, covering audio levels, quality, frame rate, lobby movement, the
 * intro flag and the language, which Save writes as JSON through FileSaveManager under the name
 * "SimpleUserSettings".
 */
using UnityEngine;

[System.Serializable]
public class SimpleUserSettingsClass {
    public int musicLevel;
    public int soundLevel;
    public int ambianceLevel;
    public int qualityLevel;
    public int fpsLevel;
    public int lobbyMovement;
    public bool watchedIntro;

    public string language;

    public const int defaultMusicLevel = 100;
    public const int defaultSoundLevel = 100;
    public const int defaultAmbianceLevel = 100;
    public const int defaultQualityLevel = 1;
    public const int defaultFps = 1;
    public const int defaultLobbyMovement = 0;

    /// <summary>
    /// Sets the defaults: audio levels 100, quality and fps 1, lobby movement 0 and language "en".
    /// watchedIntro stays false.
    /// </summary>
    public SimpleUserSettingsClass() {
        musicLevel = defaultMusicLevel;
        soundLevel = defaultSoundLevel;
        ambianceLevel = defaultAmbianceLevel;

        fpsLevel = defaultFps;
        qualityLevel = defaultQualityLevel;
        lobbyMovement = defaultLobbyMovement;
        language = "en";
    }

    public void Save() {
        FileSaveManager.SaveSettings(JsonUtility.ToJson(this), "SimpleUserSettings");
    }
}
