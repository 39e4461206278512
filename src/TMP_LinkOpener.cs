/*
 * Makes links in the attached TextMeshPro text clickable. While enabled, it listens to
 * GlobalInputManager.WorldClick and finds the link under the pointer, then acts by the link ID. A
 * creature_info link opens a character info popup, or prefills a chat greeting when chat has focus
 * outside combat. An application_open link opens its URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Torvono.Combat;

[RequireComponent(typeof(TMP_Text))]
public class TMP_LinkOpener : MonoBehaviour {
    private TMP_Text text;

    private void Awake() {
        text = GetComponent<TMP_Text>();
    }

    private void OnEnable() {
        // Subscribing here and unsubscribing in OnDisable keeps disabled objects from reacting and
        // stops handlers from piling up across re-enables.
        GlobalInputManager.WorldClick += OnClick;
    }

    private void OnDisable() {
        GlobalInputManager.WorldClick -= OnClick;
    }

    private void OnClick(InputAction.CallbackContext context) {
        var screenPos = GlobalInputManager.GetScreenPosition();
        var linkId = TMP_TextUtilities.FindIntersectingLink(text, screenPos, null);
        
        // -1 means the pointer is over no link in this text.
        if (linkId == -1) return;

        TMP_LinkInfo link = text.textInfo.linkInfo[linkId];
        string linkIdString = link.GetLinkID();

        // While any popup is open, only application_open links and empty link IDs pass this check,
        // and other links are ignored.
        if (GameManager.CommonUI.Popups.AnyPopupIsOpen && !string. IsNullOrEmpty(linkIdString) && !linkIdString.Contains("application_open")) {
            return;
        }

        if (linkIdString.Contains("creature_info")) {
            var parsedLinkId = GameTextUtility.GetCreatureId(linkIdString);
            if (!string.IsNullOrEmpty(parsedLinkId)) {
                // In combat the creature comes from CombatManager. Elsewhere it comes from the
                // room, where it may no longer be present.
                if (GameManager.Instance.sceneLoading.ActiveScene() == "Combat") {
                    var creature = CombatManager.GetCreatureById(parsedLinkId).Metadata;
                    GameManager.PopupOpen<ControllerCharacterInfo>().Initialize(creature, UICharacter.OpenType.ViewWithOptions, null);
                } else {
                    var creature = GameManager.RoomManager.GetCreatureById(parsedLinkId);
                    if (creature != null) {
                        var metadata = creature.MetaData;

                        if (UIMain.Instance.ChatInputContainer.IsFocusedToChat) {
                            // Replaces the chat input without raising change events, so a creature
                            // named X gives "Hello X, ".
                            UIMain.Instance.ChatInputContainer.InputField.SetTextWithoutNotify("Hello " + metadata.name +", ");
                        } else {
                            GameManager.PopupOpen<ControllerCharacterInfo>().Initialize(metadata, UICharacter.OpenType.ViewWithOptions, null);
                        }
                    } else {
                        GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("selected_user_left_the_lobby"));
                    }
                }
            }

            return;
        }

        if (linkIdString.Contains("application_open")) {
            // Opens the URL taken from between the quotes of the link ID.
            Application.OpenURL(GameTextUtility.GetApplicationUrl(linkIdString));
        }
    }
}
