/*
 * Shows one creature in a popup: its stats, attributes, level and experience, abilities, rendered
 * face and its level-up, evolve and combat buttons. Initialize stores the creature and options,
 * and Refresh rebuilds every widget from them. When switchable, OnLeft and OnRight step through
 * the player's creature list and refresh. OnLevelUp changes the creature, spends currency, saves,
 * refreshes and sends the new values to the connection. A face render is requested only when the
 * creature id differs from lastRenderId, which OnDisable clears, so reopening requests a fresh
 * render.
 */
using GameAnalyticsSDK;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ViewCharacterInfo : PopupView
{
	public enum StatType
	{
		Hitpoints = 0,
		Damage = 1,
		Defense = 2,
		Karma = 3,
		Speed = 4,
	}

	/* 	·	 · 	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 ·	 ·	 ·	 · 	·	 ·
	 * 
	 * 	I n s p e c t o r   V a r i a b l e s
	 * 
	 * ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 */
	[SerializeField]
	private UIStat health;
	[SerializeField]
	private UIStat damage;
	[SerializeField]
	private UIStat defense;
	[SerializeField]
	private UIStat speed;
	[SerializeField]
	private UIStat karma;

	/* 	·	 · 	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 ·	 ·	 ·	 · 	·	 ·
	 * 
	 * 	P r i v a t e   V a r i a b i l e s
	 * 
	 * ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 */
	private UserMetadata _userMeta;
	/// <summary>
	/// ViewOnly hides level-up and evolve in Refresh.
	/// </summary>
	private UICharacter.OpenType _openType;
	/// <summary>
	/// False until the first Initialize finishes, so that Initialize's Refresh passes false to the
	/// parts.
	/// </summary>
	private bool hasOpenedBefore;
	/// <summary>
	/// Gates OnLeft and OnRight.
	/// </summary>
	private bool _switchable;
	/// <summary>
	/// Receives the new list index after each switch.
	/// </summary>
	private System.Action<int> _selectionChanged;
	/// <summary>
	/// While true, UIToggleAllAttributes does nothing.
	/// </summary>
	private bool isDragging;
	/// <summary>
	/// Id of the creature whose render texture is currently shown.
	/// </summary>
	private string lastRenderId;
	/// <summary>
	/// Index into GameManager.Data.creatures when switchable, otherwise 0.
	/// </summary>
	private int selectedCreature;
	private CreatureMetadata _data;

	[SerializeField]
	private RawImage creatureFace;
	[SerializeField]
	private UIAttributePart[] parts;
	[SerializeField]
	private GameObject AttributeToggler;
	[SerializeField]
	private GameObject Features;

	[SerializeField]
	private TMP_Text creatureName;
	[SerializeField]
	private Image creatureType;
	[SerializeField]
	private Image evolutionIcon;
	[SerializeField]
	private TMP_Text creatureLevel;
	[SerializeField]
	private List<Image> abilityImages;
	[SerializeField]
	private Slider xpSlider;
	[SerializeField]
	private TMP_Text xpProgress;
	[SerializeField]
	private NotificationTarget notifTargetLevelUp;
	[SerializeField]
	private NotificationTarget notifTargetEvolve;

	public UIButton leftBtn, rightButton;
	[SerializeField]
	private UIButton LevelUp, EvolveUp, CombatButton;
	
	public void Initialize(
		CreatureMetadata data,
		UICharacter.OpenType openType = UICharacter.OpenType.ViewWithOptions,
		UserMetadata user = null,
		bool switchable = false,
		System.Action<int> selectionChanged = null)
	{
		// Every field is set before Refresh because Refresh reads _openType and _userMeta.
		_selectionChanged = selectionChanged;

		_switchable = switchable;
		_data = data;
		_userMeta = user;
		_openType = openType;
		foreach (UIAttributePart x in parts)
		{
			// Parts are reset before Refresh reads their IsSelected into showAttributes.
			x.SilentSelect();
		}

		leftBtn.gameObject.SetActive(switchable);
		rightButton.gameObject.SetActive(switchable);

		// Compare selection update
		if (switchable)
		{
			// List.IndexOf gives -1 for a creature not in the list; OnRight then moves to 0 and
			// OnLeft to the last index.
			selectedCreature = GameManager.Data.creatures.IndexOf(data);
		}
		else
		{
			selectedCreature = 0;
		}

		Refresh(data);

		// Set after Refresh, so only later refreshes pass true to the parts.
		hasOpenedBefore = true;
	}

	public void Refresh()
	{
		// Redraws from the stored creature, after a level-up or a switch.
		Refresh(_data);
	}

	private void OnDisable()
	{
		// Unload renderer from our studio
		lastRenderId = "";
		PhotoStudio.Instance.StopRenderer(_data);
	}

	public void OnDragStarted()
	{
		isDragging = true;
		PhotoStudio.Instance.OnDragStarted();
		PhotoStudio.Instance.ToggleDrag(true);
	}

	public void OnDragEnded()
	{
		isDragging = false;
		PhotoStudio.Instance.ToggleDrag(false);
	}

	//* 	····	 · 	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 ·	 ·	 ·	 · 	·	·	·	·	·	·	·	 ·	 ·	 ·	 ·	 ·	 ·	 · 	·	 ·
	//* 
	//* 	U P D A T E
	//* 
	//* ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 · 	·	·	·	·	·	·	·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·

	private void Refresh(CreatureMetadata data)
	{
		_data = data;

		// Is it your character
		bool myCharacter = GameManager.Data.GetCreatureById(data.id) != null;

		// If the UICharacter is NPC type, dont show AttributeToggler
		bool npcCharacter = data.isBot || data.isBoss;
		// Bots and bosses hide the toggler and features; the parts loop below also hides every
		// part for them.
		AttributeToggler.SetActive(!npcCharacter);
		Features.SetActive(!npcCharacter);

		// Enable/disable attribute parts depending on character type
		if (npcCharacter)
		{
			foreach (UIAttributePart part in parts)
			{
				part.gameObject.SetActive(false);
			}
		}
		else
		{
			foreach (UIAttributePart part in parts)
			{
				part.gameObject.SetActive(true);
			}
		}

		// Viewing only, or viewing another player's creature: no upgrades, and the combat button
		// is shown disabled at half opacity only when a user was given.
		if (_openType == UICharacter.OpenType.ViewOnly || !myCharacter)
		{
			LevelUp.gameObject.SetActive(false);
			EvolveUp.gameObject.SetActive(false);

			CombatButton.SetInteractionState(false, 0.5f, GameManager.Localization.GetLocalizedValue("feature_disabled"));

			if( this._userMeta != null)
				CombatButton.gameObject.SetActive(true);
			else
				CombatButton.gameObject.SetActive(false);
		}
		else
		{
			CombatButton.gameObject.SetActive(false);
			// Own creature: level-up shows until max level, evolve until max evolution.
			LevelUp.gameObject.SetActive(data.HasNotReachedMaxLevel);
			EvolveUp.gameObject.SetActive(!data.HasReachedMaxEvolution);

			// Experience is checked before currency, so the message names the first failing
			// condition.
			if (data.experience < data.TargetExperience)
			{
				LevelUp.SetInteractionState(false, 0.5f, GameManager.Localization.GetLocalizedValue("not_enough_experience"));
			}
			else if (GameManager.Data.player.secondaryCurrency < _data.LevelUpPrice)
			{
				LevelUp.SetInteractionState(false, 0.5f, GameManager.Localization.GetLocalizedValue("not_enough") + " " + Database.Items.GetItemByType(ItemType.SecondaryCurrency).GetName());
			}
			else
			{
				LevelUp.SetInteractionState(true);
			}

			// Evolve stays disabled in alpha releases; otherwise it follows CanEvolve.
			if (GameManager.IsAlphaRelease)
			{
				EvolveUp.SetInteractionState(false, 0.5f, GameManager.Localization.GetLocalizedValue("evolving_is_disabled_in_pre_alpha_release"));
			}
			else
			{
				EvolveUp.SetInteractionState(data.CanEvolve, 0.5f, GameManager.Localization.GetLocalizedValue("not_enough_levels_to_evolve"));
			}
		}

		// Prices are written even when the buttons are hidden.
		LevelUp.Title.SetText(data.LevelUpPrice);
		EvolveUp.Title.SetText(Database.Sandbox.Settings.evolvePrice);
		// Get attributes afterwards
		bool[] showAttributes = parts.Select(find => find.IsSelected).ToArray();

		// Creature Name
		creatureName.SetText(data.CompactName);

		creatureLevel.SetText($"{GameManager.Localization.GetLocalizedValue("lvl_abbr").ToUpper()} {data.level}");
		creatureType.sprite = data.CharacterTypeData.icon;

		// Fill is experience over target, e.g. 30 of 120 gives 0.25.
		xpSlider.SetValueWithoutNotify((1f / data.TargetExperience) * data.experience);
		xpProgress.SetText($"{GameManager.Localization.GetLocalizedValue("exp_abbr").ToUpper()} {data.experience}/{data.TargetExperience}");

		evolutionIcon.sprite = Database.Sprites.GetSpriteByEvolution(data.evolution);

		// Toggling attributes alone does not re-render, since the id is unchanged.
		if (lastRenderId != data.id)
		{
			var renderTexture = PhotoStudio.Instance.GetRenderer(data, showAttributes);

			creatureFace.texture = renderTexture;
			lastRenderId = data.id;
		}

		// Needs at least as many actions as ability images.
		var actions = data.Body.AllActions;
		for (int i = 0; i < abilityImages.Count; i++)
		{
			abilityImages[i].sprite = actions[i].icon;

			// Evolution 2 lights abilities 0 and 1; later ones are drawn half transparent.
			if (data.evolution - 1 >= i)
			{
				abilityImages[i].color = Color.white;
			}
			else
			{
				abilityImages[i].color = new Color(1, 1, 1, 0.5f);
			}
		}

		// Got to hide all incase theres no parts
		for (int i = 0; i < parts.Length; i++)
		{
			// Parts beyond the creature's attribute count, null attributes and all parts of bots
			// and bosses are hidden; the others take the attribute and body name at the same
			// index.
			if (i >= data.attributes.Length || npcCharacter)
			{
				parts[i].gameObject.SetActive(false);
			}
			else
			{
				if (data.attributes[i] == null)
				{
					parts[i].gameObject.SetActive(false);
					continue;
				}
				parts[i].Initialize(data.attributes[i], data.Body.attributeNames[i], hasOpenedBefore);
			}
		}

		// Each stat widget is optional.
		health?.Init(showAttributes, data);
		damage?.Init(showAttributes, data);
		speed?.Init(showAttributes, data);
		karma?.Init(showAttributes, data);
		defense?.Init(showAttributes, data);

		// Level-up is flagged only with enough experience, below max level and for an owned
		// creature.
		notifTargetLevelUp.gameObject.SetActive(data.EnoughExperienceToLevelUp && data.HasNotReachedMaxLevel && myCharacter);
		notifTargetEvolve.gameObject.SetActive(data.CanEvolve && myCharacter);

		// Started on every Refresh, so several may wait at once.
		StartCoroutine(SetAttributeIcons());
	}

	private IEnumerator SetAttributeIcons()
	{
		// Waits for the studio to provide a body, then names each part's icon after the mesh at
		// the same index.
		yield return new WaitUntil(() => PhotoStudio.Instance.BodyVideo != null);

		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].SetIcon(PhotoStudio.Instance.BodyVideo.attributes[i].sharedMesh.name);
		}
	}

	/// <summary>
	/// Only checks that the evolve price is affordable; the evolve itself runs in the Creator scene
	/// once it has loaded, after all popups close.
	/// </summary>
	public void OnEvolveUp()
	{
		if (GameManager.Data.player.secondaryCurrency < Database.Sandbox.Settings.evolvePrice)
		{
			GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("not_enough") + " " + Database.Items.GetItemByType(ItemType.SecondaryCurrency).GetName(), SystemMessages.MessageType.info);
			return;
		}

		GameManager.PopupCloseAll();
		GameManager.LoadScene("Creator", () =>
		{
			CreatorManager.Instance.Evolve(_data);
		});
	}

	/// <summary>
	/// Blocked with an info message when currency is below the level-up price.
	/// </summary>
	public void OnLevelUp()
	{
		if (GameManager.Data.player.secondaryCurrency < _data.LevelUpPrice)
		{
			GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("not_enough") + " " + Database.Items.GetItemByType(ItemType.SecondaryCurrency).GetName(), SystemMessages.MessageType.info);
			return;
		}

		// Read before experience and level change, so the charge uses the value shown before the
		// upgrade.
		var levelSpent = _data.LevelUpPrice;
		// Level up the creature
		_data.experience = 0;
		_data.level++;



		#region Analytics

		string eventName = "torvono_level_up";
		// The event id joins visual, type and evolution after the event name; its value is the new
		// level.
		GameAnalytics.NewDesignEvent($"{eventName}:{_data.visual}:{_data.type}:{_data.evolution}", _data.level);

		#endregion

		#region Notification

		// Outside alpha releases, reaching either evolve target level queues the upgrade
		// notification.
		if (!GameManager.IsAlphaRelease)
		{
			if (_data.level == Database.Sandbox.Settings.evolveTarget1)
			{
				NotificationRegistry.Instance.AddToSequence("upgrade_torvono", 1, 1, _data.id);
			}
			else if (_data.level == Database.Sandbox.Settings.evolveTarget2)
			{
				NotificationRegistry.Instance.AddToSequence("upgrade_torvono", 1, 1, _data.id);
			}
		}


		#endregion

		GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("creature_upgraded_to_level", _data.level), SystemMessages.MessageType.success);
		// Spending comes before the save, so the saved data holds the new level and balance
		// together.
		GameManager.Data.player.SpendSecondary(levelSpent, "level_up", _data.visual);
		SaveManager.Save(GameManager.Data);

		// Redraws with the new level before the update is sent.
		Refresh();

		GameManager.Connection.SendUpdateCreature(_data.id, _data.experience, _data.level, _data.evolution);

		//Removes 'you have enough exp to level up' notifications from notifications sequence
		if (!_data.EnoughExperienceToLevelUp && !_data.CanEvolve)
		{
			NotificationRegistry.Instance.RemoveFromSequence("upgrade_torvono", 1, 1, _data.id);
		}

		// Plays the attack animation on the rendered body.
		PhotoStudio.Instance.BodyVideo.TriggerAnimation(BodyBehaviour.AnimationType.Attack);

		if (UIMain.Instance != null)
		{
			UIMain.Instance.RefreshTeam();
		}
	}

	public void OnAbilityClick(int ability)
	{
		// Abilities are numbered from 1: ability 1 reads actions[0]; anything above 1 only shows a
		// locked message.
		if (ability > 1)
		{
			GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("ability_locked"), SystemMessages.MessageType.info);
			return;
		}

		var actions = _data.Body.AllActions;


		GameManager.CommonUI.GetTooltip<UIBasicInfoTooltip>().Initialize(actions[ability - 1].GetDescription()).Open();
	}

	public void OnSeeNameClick()
	{
		GameManager.CommonUI.GetTooltip<UIBasicInfoTooltip>().Initialize(_data.name).Open();
	}

	public void OnButtonCombat()
	{
		// Leaves this popup before opening the duel request with no previous popup.
		Back();
		GameManager.PopupOpen<ControllerDuelRequest>(null, false);
	}

	public void UIToggleAllAttributes()
	{
		if (isDragging)
		{
			return;
		}

		// If the first part is not selected, every part is selected, otherwise every part is
		// deselected; the stats are then rebuilt without a new render.
		bool anyNotSelected = !parts[0].IsSelected;

		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].CustomToggle(anyNotSelected);
			parts[i].Refresh(hasOpenedBefore);
		}

		bool[] showAttributes = parts.Select(find => find.IsSelected).ToArray();
		health?.Init(showAttributes, _data);
		damage?.Init(showAttributes, _data);
		speed?.Init(showAttributes, _data);
		karma?.Init(showAttributes, _data);
		defense?.Init(showAttributes, _data);
	}

	//* 	····	 · 	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 ·	 ·	 ·	 · 	·	·	·	·	·	·	·	 ·	 ·	 ·	 ·	 ·	 ·	 · 	·	 ·
	//* 
	//* 	I S W I T C H -
	//* 
	//* ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 · 	·	·	·	·	·	·	·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·

	private int MaxCreature => GameManager.Data.creatures.Count - 1;

	public void OnRight()
	{
		if (!_switchable)
		{
			return;
		}

		// Wraps at the end: with 3 creatures, index 2 goes to 0.
		selectedCreature = selectedCreature + 1 > MaxCreature ? 0 : ++selectedCreature;

		// The callback runs before _data changes to the new creature.
		_selectionChanged?.Invoke(selectedCreature);

		_data = GameManager.Data.creatures[selectedCreature];
		Refresh();
	}

	public void OnLeft()
	{
		if (!_switchable)
		{
			return;
		}

		// Wraps at the start: with 3 creatures, index 0 goes to 2.
		selectedCreature = selectedCreature - 1 < 0 ? MaxCreature : --selectedCreature;

		_selectionChanged?.Invoke(selectedCreature);

		_data = GameManager.Data.creatures[selectedCreature];
		Refresh();
	}
}
