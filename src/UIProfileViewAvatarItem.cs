/*
 * One avatar choice in a profile view. Initialize loads the sprite by id and starts unselected.
 * ToggleSelection shows the highlight at full opacity, or hides it and dims the image to 75
 * percent alpha. A click reports the avatar id back to the owning ViewProfile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIProfileViewAvatarItem : MonoBehaviour
{
    ViewProfile _ctx;

    string _avatar;
    public string AvatarId { get { return _avatar; } }

    public GameObject SelectionContainer;
    public Image avatarImg;

    public void Initialize(ViewProfile ctx, string avatar)
    {
        _avatar = avatar;
        _ctx = ctx;
        avatarImg.sprite = Database.Sprites.Avatars.GetSpriteById(avatar);
        ToggleSelection(false);
    }

    public void ToggleSelection(bool state)
    {
        SelectionContainer.SetActive(state);
        avatarImg.color = state ? Color.white : new Color(1, 1, 1, 0.75f);
    }

    public void OnClick()
    {
        _ctx.OnItemSelected(_avatar);
    }
}
