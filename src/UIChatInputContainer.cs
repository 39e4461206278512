using TMPro;
using UnityEngine;

/// <summary>
/// The lobby chat's input line; a finished line is sent to the room as the player's message.
/// </summary>
public class UIChatInputContainer : MonoBehaviour
{
    public TMP_InputField InputField;

    public bool IsFocusedToChat => InputField.isFocused;

    private void OnEnable()
    {
        InputField.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnDisable()
    {
        InputField.onEndEdit.RemoveListener(OnEndEdit);
    }

    private void OnEndEdit(string text)
    {
        Send();
    }

    /// <summary>
    /// Sends the typed line, if any, and clears the field.
    /// </summary>
    public void Send()
    {
        string text = InputField.text.Trim();

        if (text.Length == 0)
        {
            return;
        }

        GameManager.Connection.SendChatMessage(GameManager.Data.userMeta.id, text);
        InputField.SetTextWithoutNotify(string.Empty);
    }
}
