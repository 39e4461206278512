using TMPro;
using UnityEngine;

/// <summary>
/// Shows the binding of one key from the saved key bindings and lets it be changed.
/// </summary>
public class UIKeyRebind : MonoBehaviour
{
    public string key;
    public string defaultBinding;
    public TMP_Text bindingText;

    private void OnEnable()
    {
        string binding = Load().GetBinding(key);
        bindingText.SetText(string.IsNullOrEmpty(binding) ? defaultBinding : binding);
    }

    public void Rebind(string binding)
    {
        KeyBindingsSettingsClass settings = Load();
        settings.AddOrOverride(key, binding);
        settings.Save();
        bindingText.SetText(binding);
    }

    private static KeyBindingsSettingsClass Load()
    {
        // No saved file yet gives null.
        return FileSaveManager.LoadSettings<KeyBindingsSettingsClass>("KeyBindingsSettings") ?? new KeyBindingsSettingsClass();
    }
}
