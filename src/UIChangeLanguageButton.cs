/*
 * A language button that stores an ISO code, shows that language's name, and shows its indicator
 * only while the code equals the current language.
 */
using UnityEngine;

public class UIChangeLanguageButton : UIButton
{
    public GameObject selectionIndicator;
    
    public string ISO { get; private set; }
    
    public void Init(string iso)
    {
        ISO = iso;
        Title.SetText(LocalizationManager.ISOToLanguage(iso));
        SetSelectionIndicator();
    }

    public void SetSelectionIndicator()
    {
        selectionIndicator.SetActive(ISO.Equals(LocalizationManager.Language));
    }
}
