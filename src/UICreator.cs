using TMPro;
using UnityEngine;

/// <summary>
/// The Creator scene's screen: it presents a newly made or evolved creature, and leads back to
/// the lobby.
/// </summary>
public class UICreator : MonoBehaviour
{
    public static UICreator Instance { get; private set; }

    public TMP_Text title;
    public UICharacterInfo info;

    private void Awake()
    {
        Instance = this;
    }

    public void InitForCreate(CreatureMetadata data)
    {
        title.SetText(GameManager.Localization.GetLocalizedValue("new_torvono"));
        info.Init(data);
    }

    public void InitForEvolve(CreatureMetadata data)
    {
        title.SetText(GameManager.Localization.GetLocalizedValue("torvono_evolved"));
        info.Init(data);
    }

    public void OnContinue()
    {
        GameManager.LoadScene("Main");
    }
}
