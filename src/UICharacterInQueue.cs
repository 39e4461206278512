/*
 * Shows one creature in the combat turn queue, tinted by team, enlarged while it is the creature
 * to act, and tinted with the dead color when it falls. Init fills the card without the lobby
 * mark, caches the RectTransform and resets the entry to normal size, so Init must run before
 * SetTurn.
 */
using UnityEngine;
using UnityEngine.UI;
using Torvono.Combat;

public class UICharacterInQueue : MonoBehaviour
{
	public const float classicWith = 111;
	public const float activeWidth = 150;

	public const float classicScale = 1;
	public const float activeScale = 1.66845f;

	public UICharacter character;
	public Image levelBackground;
	public CreatureMetadata Data { get; private set; }

	RectTransform _rectTransform;

	public Color localColor;
	public Color opponentColor;

	public Color deadColor;

	public UICharacterInQueue Init(CreatureMetadata data)
    {
		Data = data;
		character.Init(data, false);

		// The selection marker shows only when a turn is under way (Turn is not -1) and the
		// current turn belongs to this creature.
		character.Selection.gameObject.SetActive(CombatManager.Instance.Turn != -1 && Data.id == CombatManager.Instance.CurrentTurn);

		if (levelBackground != null)
		{
			levelBackground.color = CombatManager.CreatureIsFromLocalTeam(data.id) ? localColor : opponentColor;
		}

		_rectTransform = GetComponent<RectTransform>();

		SetTurn(false);

		return this;
	}

	public void SetTurn(bool state)
    {
		_rectTransform.sizeDelta = Vector2.one * (state ? activeWidth : classicWith);
		_rectTransform.transform.localScale = state ? new Vector3(activeScale, activeScale, activeScale) : new Vector3(classicScale, classicScale, classicScale);

		character.Selection.gameObject.SetActive(CombatManager.Instance.Turn != -1 && Data.id == CombatManager.Instance.CurrentTurn);

		// Rebuilding the parent horizontal layout at once moves neighbouring entries to fit the
		// new size. A HorizontalLayoutGroup must exist above this object.
		LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<HorizontalLayoutGroup>().GetComponent<RectTransform>());
	}

	public void ShowInfo()
	{
		if (UICombat.Instance.UIIsLocked)
        {
			return;
        }

		GameManager.PopupOpen<ControllerCharacterInfo>().Initialize(Data, UICharacter.OpenType.ViewOnly);
	}

    public void SetDead(bool state)
    {
        // Passing false leaves the colors unchanged.
        if (state)
        {
            if (levelBackground != null)
            {
                levelBackground.color = deadColor;
            }

            character.character.color = deadColor;
        }
    }
}
