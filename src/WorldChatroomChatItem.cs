/*
 * Holds the text and background image that the chat room item styles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldChatroomChatItem : MonoBehaviour
{
    public TMP_Text chatText;
    public Image bubbleBackground;
}
