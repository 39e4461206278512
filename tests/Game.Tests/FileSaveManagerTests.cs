/*
 * Round-trips user settings through FileSaveManager under a name, and checks a name that was never
 * saved.
 */
using Xunit;

public class FileSaveManagerTests
{
    [Fact]
    public void SettingsSavedAreLoadedBack()
    {
        var settings = new SimpleUserSettingsClass { musicLevel = 40, language = "de" };
        FileSaveManager.SaveSettings(UnityEngine.JsonUtility.ToJson(settings), "SaveTest");
        // A second save, with language unset, replaces the first: 30 and "en" come back, not "de".
        FileSaveManager.SaveSettings(UnityEngine.JsonUtility.ToJson(new SimpleUserSettingsClass { musicLevel = 30 }), "SaveTest");

        var loaded = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SaveTest");

        Assert.Equal(30, loaded.musicLevel);
        Assert.Equal("en", loaded.language);
    }

    [Fact]
    public void AMissingSettingsFileGivesNull()
    {
        // Null, not a default object.
        Assert.Null(FileSaveManager.LoadSettings<SimpleUserSettingsClass>("NeverSaved"));
    }
}
