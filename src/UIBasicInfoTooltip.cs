using TMPro;

/// <summary>
/// Tooltip that shows one line of information text.
/// </summary>
public class UIBasicInfoTooltip : UITooltip
{
    public TMP_Text infoText;

    public UIBasicInfoTooltip Initialize(string text)
    {
        infoText.SetText(text);
        return this;
    }
}
