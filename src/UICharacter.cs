/*
 * Shows one creature card: its level, type icon and color, the lobby-active mark, and a photo
 * requested from the photo studio. Init clears the markers, shows the rotator object and asks for
 * the photo; the callback swaps in the texture once it arrives. A pending request is dropped on
 * re-init or disable, and the previous texture is destroyed first so the card can be reused.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICharacter : MonoBehaviour
{
	public enum OpenType
    {
		ViewOnly,
		ViewWithOptions
    }

	public TMP_Text level;
	public Image background;
	public Image type;

	public RawImage character;

	public Image Selection;
	public GameObject Glow;
	public GameObject rotator;

	public GameObject ActiveInLobby;

	public GameObject MustSelectSomething;

	CreatureMetadata _data;

	bool activeTorvonoEnabled;

	void OnNewSelfieCreated(Texture2D texture, string creatureId)
	{
		// A reused card may have been given another creature since the request, so only a photo
		// for the current id is applied; the null checks skip a destroyed card.
		if (_data.id == creatureId)
		{
			if (this != null && character != null)
			{
				character.gameObject.SetActive(true);
				character.texture = texture;
				rotator.SetActive(false);
				Glow.SetActive(true);
			}
		}
	}

	PhotoStudio.PhotoShootOperation _operation;

	void OnDisable()
    {
		DestroyPrevious();

		if (this._operation != null && this._operation.waitingToBeProcessed)
		{
			this._operation.requests = 0;
			this._operation = null;
		}
	}

	public void ToggleActiveInLobby(bool state)
	{
		// The mark stays hidden unless the last Init enabled it.
		if (!activeTorvonoEnabled)
        {
			ActiveInLobby.SetActive(false);
			return;
        }

		ActiveInLobby.SetActive(state);
	}

	void DestroyPrevious()
    {
		if (character != null && character.texture != null)
        {
			Destroy(character.texture);
			Resources.UnloadUnusedAssets();
		}
	}

	public void Init(CreatureMetadata data, bool showActiveTorvono = true)
	{
		activeTorvonoEnabled = showActiveTorvono;

		DestroyPrevious();

		_data = data;
		if (_data != null)
		{
			level.text = _data.level.ToString();
			ActiveInLobby.SetActive(false);
			Selection.gameObject.SetActive(false);
			MustSelectSomething.gameObject.SetActive(false);
			Glow.SetActive(false);
			character.gameObject.SetActive(false);
			rotator.SetActive(true);

			if (_operation != null)
            {
				if (_operation.waitingToBeProcessed)
                {
					_operation.requests = 0;
					_operation = null;
				}
			}

			_operation = PhotoStudio.Instance.GetPhotoAsync(_data, OnNewSelfieCreated);

			type.sprite = _data.CharacterTypeData.icon;
			background.color = Database.Colors.creatureTypeColors.GetColor(_data.CharacterTypeData.id);

			if (GameManager.Data.userMeta != null && GameManager.Data.userMeta.creature != null)
			{
				ToggleActiveInLobby(_data.id == GameManager.Data.userMeta.creature.id);
			}

			return;
		}

		Debug.LogError("Error! data is null");
	}
}
