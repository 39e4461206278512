/*
 * Wraps a creature card that follows lobby-active changes while enabled. Selecting it passes the
 * creature id to the callback given at Init; with no callback, it opens the info popup with
 * options instead.
 */
using System;
using UnityEngine;

public class UICharacterSelect : MonoBehaviour
{
	public UICharacter character;

	public CreatureMetadata Data { get; private set; }

	Action<string> _Action;

	void OnEnable()
    {
		NavigationController.ActiveWorldCreatureChanged.AddListener(OnActiveCreatureChanged);
	}

	void OnDisable()
    {
		NavigationController.ActiveWorldCreatureChanged.RemoveListener(OnActiveCreatureChanged);
	}

	public UICharacterSelect Init(CreatureMetadata data, Action<string> onSelect)
	{
		_Action = onSelect;

		Data = data;
		character.Init(data);
		// Init leaves the lobby mark enabled but starts with the selection marker off.
		character.Selection.gameObject.SetActive(false);
		return this;
	}

	void OnActiveCreatureChanged(string id)
    {
		if (character != null && Data != null)
		{
			character.ToggleActiveInLobby(id == Data.id);
		}
	}

	public void Refresh()
	{

	}

	public void ClearListeners()
	{

	}

	public void OnSelect()
	{
		if (_Action != null)
		{
			_Action(Data.id);
		}
        else
		{
			GameManager.PopupOpen<ControllerCharacterInfo>().Initialize(Data, UICharacter.OpenType.ViewWithOptions);
		}
	}
}
