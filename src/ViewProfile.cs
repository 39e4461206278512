/*
 * Profile popup showing the main avatar and a grid of selectable avatars. Initialize enables the
 * username button only on the player's own profile, rebuilds the avatar grid and marks the avatar
 * id saved under the "avatar" PlayerPrefs key. Picking an avatar saves it under that key,
 * highlights only the matching item, updates the main image and raises UIMain.AvatarChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewProfile : PopupView
{
    public Image avatarMain;

    public UIButton UsernameButton;
    public UIButton UseNftButton;

    public UIProfileViewAvatarItem AvatarTemplate;
    public Transform AvatarParent;

    private List<UIProfileViewAvatarItem> spawnedObj;

    public void Initialize(UserMetadata userMeta)
    {
        if (userMeta.id == GameManager.Data.player.id)
        {
            UsernameButton.Title.SetText(userMeta.CompactName);
            UsernameButton.SetInteractionState(true, 0.5f);

            // On the player's own profile the NFT button stays disabled with the feature_disabled
            // text; on other profiles both buttons are disabled.
            UseNftButton.SetInteractionState(false, 0.5f, GameManager.Localization.GetLocalizedValue("feature_disabled"));
        }
        else
        {
            UsernameButton.Title.SetText(userMeta.CompactName);
            UsernameButton.SetInteractionState(false, 0.5f);
            UseNftButton.SetInteractionState(false, 0.5f);
        }

        InitAvatars();

        var id = PlayerPrefs.GetString("avatar");
        // With no saved id, the main image and the selection are left as they are.
        if (!string.IsNullOrEmpty(id))
        {
            avatarMain.sprite = Database.Sprites.Avatars.GetSpriteById(id);
            for (int i = 0; i < spawnedObj.Count; i++)
            {
                if (spawnedObj[i].AvatarId == id)
                {
                    spawnedObj[i].ToggleSelection(true);
                }
            }
        }
    }

    private void InitAvatars()
    {
        // Earlier items are destroyed first, so repeated Initialize calls do not stack avatars;
        // then one item is made per avatar in the database.
        if (spawnedObj == null)
        {
            spawnedObj = new List<UIProfileViewAvatarItem>();
        }

        if (spawnedObj.Count > 0)
        {
            for (int i = 0; i < spawnedObj.Count; i++)
            {
                Destroy(spawnedObj[i].gameObject);
            }

            spawnedObj.Clear();
        }

        for (int i = 0; i < Database.Sprites.Avatars.Items.Count; i++)
        {
            UIProfileViewAvatarItem avatar = Instantiate(AvatarTemplate);
            avatar.transform.SetParent(AvatarParent, false);
            avatar.gameObject.SetActive(true);
            avatar.Initialize(this, Database.Sprites.Avatars.Items[i].id);
            spawnedObj.Add(avatar);
        }
    }

    public void OnUsernamePressed()
    {
        GameManager.PopupOpen<ControllerSettings>(controller, false);
    }

    public void OnItemSelected(string avatar)
    {
        PlayerPrefs.SetString("avatar", avatar);
        PlayerPrefs.Save();

        for (int i = 0; i < spawnedObj.Count; i++)
        {
            spawnedObj[i].ToggleSelection(spawnedObj[i].AvatarId == avatar);
        }

        avatarMain.sprite = Database.Sprites.Avatars.GetSpriteById(avatar);

        UIMain.AvatarChanged?.Invoke(avatar);
    }
}
