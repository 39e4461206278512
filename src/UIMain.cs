using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's HUD: currencies, the team strip, the chat input and the content roots that the
/// dungeon view hides.
/// </summary>
public class UIMain : UIManager
{
    public static UIMain Instance { get; private set; }

    public static Action<string> AvatarChanged;

    public RectTransform Content;
    public RectTransform DynamicContent;
    public UIResourceBox TorvonoCoins;
    public UITeam team;
    public GameObject spaceClicker;
    public UIChatInputContainer ChatInputContainer;
    public Image avatar;

    private void Awake()
    {
        Instance = this;
        AvatarChanged = OnAvatarChanged;
    }

    public void OnAvatarPressed()
    {
        GameManager.PopupOpen<ControllerProfile>().Initialize(GameManager.Data.userMeta);
    }

    private void OnAvatarChanged(string id)
    {
        avatar.sprite = Database.Sprites.Avatars.GetSpriteById(id);
    }

    /// <summary>
    /// Fills the HUD from the save; run when the lobby is entered and when it shows again.
    /// </summary>
    public void Init()
    {
        spaceClicker.SetActive(false);
        TorvonoCoins.Refresh();
        RefreshTeam();
        OnAvatarChanged(PlayerPrefs.GetString("avatar"));
    }

    public void RefreshTeam()
    {
        team.Init(GameManager.Data.Team, true);
    }
}
