/*
 * Fills a creature detail panel from its metadata: name, level and evolution, type art, the type
 * it is strong against, its stats and its experience progress.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICharacterInfo : MonoBehaviour
{
	public TMP_Text name;
	public TMP_Text level;
	public Image typeIcon;
	public Image typeBackground;

	public UIStats stats;

	public TMP_Text typeStrentgh;
	public Image typeStrentghIcon;

	public TMP_Text experience;
	public Slider experienceSlider;

	public void Init(CreatureMetadata data)
	{
		name.text = data.name;
		level.text = string.Format("Level {0} Evolution {1}", data.level, data.evolution);
		typeIcon.sprite = data.CharacterTypeData.icon;
		typeBackground.sprite = data.CharacterTypeData.background;

		// Only the first strongAgainst entry is shown, so the list needs at least one entry.
		typeStrentghIcon.sprite = Database.Characters.GetCharacterType(data.CharacterTypeData.serverStats.strongAgainst[0]).icon;
		typeStrentgh.color = Database.Characters.GetCharacterType(data.CharacterTypeData.serverStats.strongAgainst[0]).Color;

		stats.Init(data.CharacterTypeData, data);

		// Example: 30 of 120 experience sets the slider value to 0.25.
		experienceSlider.SetValueWithoutNotify(1f / data.TargetExperience * data.experience);
		experience.SetText(string.Format("{0}/{1} exp", data.experience, data.TargetExperience));
	}
}
