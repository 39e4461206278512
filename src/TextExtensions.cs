using TMPro;

/// <summary>
/// Shortcuts for setting a text to a number or to a localized text.
/// </summary>
public static class TextExtensions
{
    public static void SetText(this TMP_Text text, int value)
    {
        text.text = value.ToString();
    }

    public static void Translate(this TMP_Text text, string key, params object[] args)
    {
        text.text = LocalizationManager.Instance.GetLocalizedValue(key, args);
    }
}
