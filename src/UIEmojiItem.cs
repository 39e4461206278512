/*
 * One button in an emoji picker. Clicking it toggles the owning EmojiController and sends a chat
 * message from the current user, made of an emoji prefix followed by this item's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEmojiItem : MonoBehaviour
{
    EmojiController _ctx;
    string _id;
    public Image picture;

    public void Initialize(string id, Sprite sprite, EmojiController ctx)
    {
        _ctx = ctx;
        _id = id;
        picture.sprite = sprite;
    }

    public void OnClick()
    {
        _ctx.Toggle();
        GameManager.Connection.SendChatMessage(GameManager.Data.userMeta.id, "<emoji>:" + _id);
    }
}
