/*
 * Binds one UI slider to an audio setting chosen by settingType. On enable it loads the saved
 * settings and sets the slider without firing its change event. On change it plays a feedback
 * sound, updates the label, notifies AudioManager and sets the mixer level. On disable it writes
 * the slider value back to the saved settings. Levels are stored as whole percents from 0 to 100
 * and shown on the slider as 0 to 1; only Music, Sound and Ambiance are handled by the switches.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class UISettingsSlider : MonoBehaviour
{
    public enum SettingType
    {
        None,
        Music,
        Sound,
        AudioMaster,
        Graphics,
        Fps,
        MeshQuality,
        Ambiance,
        LobbyMovement
    }

    public SettingType settingType;
    public TMP_Text currentValue;
    public Slider slider;

    public AudioData soundEffect;

    void OnEnable()
    {
        SimpleUserSettingsClass settings = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings");
        // SetValueWithoutNotify keeps OnValueChanged from running, so loading plays no sound and
        // pushes nothing to the mixer.
        switch (settingType)
        {
            case SettingType.Music:
                slider.SetValueWithoutNotify((float)settings.musicLevel / 100);
                currentValue.Translate("setting_music", settings.musicLevel);
                break;
            case SettingType.Sound:
                slider.SetValueWithoutNotify((float)settings.soundLevel / 100);
                currentValue.Translate("setting_sound", settings.soundLevel);
                break;
            case SettingType.Ambiance:
                slider.SetValueWithoutNotify((float)settings.ambianceLevel / 100);
                currentValue.Translate("setting_ambiance", settings.ambianceLevel);
                break;
        }
    }

    void OnDisable()
    {
        this.SaveData();
    }

    /// <summary>
    /// The listed types reset to 100 percent and any other type to 50. The value is then applied
    /// through OnValueChanged, as if the user had moved the slider.
    /// </summary>
    public void SetToDefaltValue()
    {
        var defaultValue = 50f;

        switch (settingType)
        {
            case SettingType.Music:
                defaultValue = 100;
                break;
            case SettingType.Sound:
                defaultValue = 100;
                break;
            case SettingType.Ambiance:
                defaultValue = 100;
                break;
        }

        defaultValue /= 100f;

        slider.value = defaultValue;

        OnValueChanged(defaultValue);
    }

    /// <summary>
    /// Maps 0 to 1 onto decibels. Anything below 1 percent after truncation gives -80; otherwise
    /// the result runs linearly from -20 at 0 to 0 at 1, so 0.5 gives -10.
    /// </summary>
    public static float GetVolumeFromSliderValue(float t)
    {
        var value = ((int)(t * 100));
        if (value == 0)
        {
            return -80;
        }
        return Mathf.Lerp(-20, 0, t);
    }

    /// <summary>
    /// Volume is truncated to a whole percent, so 0.456 gives 45. Sound only updates its label and
    /// mixer level, while Music and Ambiance also raise their AudioManager events.
    /// </summary>
    public void OnValueChanged(float value)
    {
        var volume = (int)(value * 100);
        if (soundEffect != null)
        {
            soundEffect.Play();
        }

        switch (this.settingType)
        {
            case SettingType.Music:
                AudioManager.BackgroundVolumeChanged?.Invoke(volume);
                currentValue.Translate("setting_music", volume);
                break;
            case SettingType.Sound:
                currentValue.Translate("setting_sound", volume);
                break;
            case SettingType.Ambiance:
                AudioManager.AmbianceVolumeChanged?.Invoke(volume);
                currentValue.Translate("setting_ambiance", volume);
                break;
            default:
                break;
        }

        switch (settingType)
        {
            case SettingType.Music:
                AudioManager.SetMixerVolumeLevel(this.settingType, GetVolumeFromSliderValue(value));
                break;
            case SettingType.Sound:
                AudioManager.SetMixerVolumeLevel(this.settingType, GetVolumeFromSliderValue(value));
                break;
            case SettingType.Ambiance:
                AudioManager.SetMixerVolumeLevel(this.settingType, GetVolumeFromSliderValue(value));
                break;
            default:
                break;
        }
    }

    void SaveData()
    {
        var volume = (int)(slider.value * 100);

        // Settings are reloaded before writing, so only this slider's field changes and the other
        // saved levels are kept. A null load starts from a new settings object.
        SimpleUserSettingsClass settings = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings");

        if (settings == null)
        {
            settings = new SimpleUserSettingsClass();
        }

        switch (settingType)
        {
            case SettingType.Music:
                settings.musicLevel = volume;
                break;
            case SettingType.Sound:
                settings.soundLevel = volume;
                break;
            case SettingType.Ambiance:
                settings.ambianceLevel = volume;
                break;
        }
        settings.Save();
    }

}
