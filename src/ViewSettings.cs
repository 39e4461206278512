/*
 * Settings popup. On open it shows the logout, quit, username and blockchain controls only in the
 * lobby, and hides disabled tabs. Outside the lobby it also hides the account tab, then opens the
 * matching default tab. It loads the saved movement mode, shows the matching rebind group, writes
 * the privacy and terms links, and adds one language button per localization JSON file. A username
 * change needs a trimmed length of 5 to 15 and text different from the current name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class ViewSettings : PopupView
{
    /// <summary>
    /// Links a tab id to its content, its button and its selection image; disabled hides the
    /// button.
    /// </summary>
    [System.Serializable]
    public class IdToTab
    {
        public bool disabled;
        public bool disabledOnMobile;
        public string id;
        public GameObject content;
        public UIButton button;
        public Image selection;
    }

    /// <summary>
    /// Tab opened in the lobby; outside it, combatDefaultTab is used because the account tab is
    /// hidden there.
    /// </summary>
    public string defaultTab = "account";

    public string combatDefaultTab = "graphics";

    public TMP_Text privacy;
    public TMP_Text terms;
    public UIButton Logout;
    public UIButton QuitGame;

    public GameObject ChangeUsername;
    public UIButton changeUsernameButton;

    public UIPicker MovementPicker;
    public UIKeyRebind[] MovementMouseRebind;
    public UIKeyRebind[] MovementKeyboardRebind;

    public GameObject BlockchainContainer;
    public TMP_Text blockchainId;

    public TMP_InputField textNameEnter;

    public List<IdToTab> tabsData;

    public Color Selected;
    public Color Default;

    public Transform languageButtonParent;
    public UIChangeLanguageButton languageButton;

    private List<UIChangeLanguageButton> _languageButtons = new List<UIChangeLanguageButton>();

    public override void OnOpen()
    {
        base.OnOpen();

        if (GameManager.Instance.UserIsInLobby)
        {
            Logout.gameObject.SetActive(true);
            QuitGame.gameObject.SetActive(true);
            ChangeUsername.SetActive(true);
            // Inside the lobby, the blockchain section still needs Web3Controller.AccessAllowed.
            BlockchainContainer.SetActive(Web3Controller.AccessAllowed);
        }
        else
        {
            Logout.gameObject.SetActive(false);
            QuitGame.gameObject.SetActive(false);
            ChangeUsername.SetActive(false);
            BlockchainContainer.SetActive(false);
        }

        blockchainId.SetText(Web3Controller.Account);
        textNameEnter.text = GameManager.Data.player.name;

        for (int i = 0; i < tabsData.Count; i++)
        {
            if (GameManager.Instance.UserIsInLobby)
            {
                tabsData[i].button.gameObject.SetActive(!tabsData[i].disabled);
            }
            else
            {
                // Outside the lobby, the account tab stays hidden even when it is not disabled.
                tabsData[i].button.gameObject.SetActive(!tabsData[i].disabled && tabsData[i].id != "account");
            }
        }

        OnTabClicked(GameManager.Instance.UserIsInLobby ? defaultTab : combatDefaultTab);

        // The change-name button stays off until an edit passes the username check.
        changeUsernameButton.SetInteractionState(false);

        // Movement value 0 shows the mouse rebinds and 1 the keyboard rebinds; any other value
        // hides both.
        MovementPicker.Value = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings").lobbyMovement;
        ToggleKeyRebinds();

        Refresh();
        InitLanguagePanel();
    }

    private void Refresh()
    {
        privacy.SetText(GameTextUtility.GetApplicationOpenLink(GameManager.Instance.connectionProfile.privacyPolicy, "privacy_policy_link_title", "46C5E8"));
        terms.SetText(GameTextUtility.GetApplicationOpenLink(GameManager.Instance.connectionProfile.termsAndServices, "terms_link_title", "46C5E8"));
    }

    private void InitLanguagePanel()
    {
        DirectoryInfo dir = new DirectoryInfo(FileManager.RootDirectory + "/localization");
        FileInfo[] files = dir.GetFiles();

        // Runs once for each view: every open instantiates a fresh view (PopupController.OnOpen),
        // so _languageButtons starts empty.
        foreach (FileInfo f in files)
        {
            if (f.Name.Contains(".json"))
            {
                // The language code is the file name without ".json", so "en.json" gives "en".
                string iso = f.Name.Replace(".json", string.Empty);
                var nLanguageButton = Instantiate(languageButton, languageButtonParent);

                nLanguageButton.Init(iso);

                // Each click switches to this button's language and then refreshes the selection
                // indicator on every language button.
                nLanguageButton.onClick.AddListener(() => 
                {
                    LocalizationManager.Instance.ChangeLanguage(iso);

                    foreach (var btn in _languageButtons)
                    {
                        btn.SetSelectionIndicator();
                    }
                });

                _languageButtons.Add(nLanguageButton);
            }
        }
    }

    /// <summary>
    /// Shows only the content whose id matches and colours its selection image; an unknown id hides
    /// every tab's content.
    /// </summary>
    public void OnTabClicked(string tab)
    {
        for (int i = 0; i < tabsData.Count; i++)
        {
            IdToTab data = tabsData[i];
            data.content.SetActive(data.id == tab);
            data.selection.color = data.id == tab ? data.selection.color = Selected : Default;
        }

        Refresh();
    }

    /// <summary>
    /// Clears the blockchain display, closes all popups and forces the loading screen.
    /// </summary>
    public void OnSignOutFromBlockchain()
    {
        Web3Controller.SignOut();
        BlockchainContainer.SetActive(false);
        blockchainId.SetText(string.Empty);

        GameManager.PopupCloseAll();
        GameManager.Instance.ForceLoadingScreen();
    }

    public void OnQuitGame()
    {
        GameManager.PopupCloseAll();
        Application.Quit();
    }

    /// <summary>
    /// Closes all popups and forces the loading screen.
    /// </summary>
    public void LogOut()
    {
        GameManager.PopupCloseAll();
        GameManager.Instance.ForceLoadingScreen();
    }

    public void OnUsernameEditEnd()
    {
        string name = textNameEnter.text.Trim();
        // Length is checked on the trimmed text, but the comparison with the current name uses the
        // raw text: "  Bob  " trims to 3 characters and fails, while "Player1" passes unless it is
        // already the name.
        changeUsernameButton.SetInteractionState(GameManager.Data.player.name != textNameEnter.text && !string.IsNullOrEmpty(name) && name.Length >= 5 && name.Length <= 15);
    }

    /// <summary>
    /// Runs the same check on every edit, so the button follows the text as it is typed.
    /// </summary>
    public void OnUsernameValueChanged()
    {
        string name = textNameEnter.text.Trim();
        changeUsernameButton.SetInteractionState(GameManager.Data.player.name != textNameEnter.text && !string.IsNullOrEmpty(name) && name.Length >= 5 && name.Length <= 15);
    }

    public void ChangeName()
    {
        string nameText = textNameEnter.text.Trim();

        // Checked again on submit; a passing name is sent trimmed, a failing one shows a localized
        // error and clears the field.
        if (GameManager.Data.player.name != textNameEnter.text && !string.IsNullOrEmpty(nameText) && nameText.Length >= 5 && nameText.Length <= 15)
        {
            GameManager.Connection.ChangeUsername(nameText);
        }
        else
        {
            GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("invalid_username"), SystemMessages.MessageType.error);
            nameText = "";
        }

        // The field ends up holding either the trimmed name or an empty string.
        textNameEnter.text = nameText;
        changeUsernameButton.SetInteractionState(false);
    }

    public void OnMovementButtonsValueChanged()
    {
        // Loads the stored settings and changes only lobbyMovement before saving, so the other
        // saved values keep their state.
        SimpleUserSettingsClass settings = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings");
        settings.lobbyMovement = MovementPicker.Value;
        settings.Save();
        ToggleKeyRebinds();
    }

    private void ToggleKeyRebinds()
    {
        for (int i = 0; i < MovementMouseRebind.Length; i++)
        {
            MovementMouseRebind[i].gameObject.SetActive(MovementPicker.Value == 0);
        }

        for (int i = 0; i < MovementKeyboardRebind.Length; i++)
        {
            MovementKeyboardRebind[i].gameObject.SetActive(MovementPicker.Value == 1);
        }
    }
}
