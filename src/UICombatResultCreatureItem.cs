using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team creature in the combat result: its card, the experience gained in the fight and its
/// progress toward the next level.
/// </summary>
public class UICombatResultCreatureItem : MonoBehaviour
{
    public UICharacter character;
    public TMP_Text experienceGained;
    public Slider experienceSlider;
    public CanvasGroup cGroup;

    public void Initialize(CreatureMetadata data, int exp)
    {
        character.Init(data, false);
        experienceGained.SetText($"+{exp} exp");
        experienceSlider.value = (float)data.experience / data.TargetExperience;
        // Starts from transparent and fades in over 1s, as the reward items do.
        cGroup.alpha = 0f;
        LeanTween.alphaCanvas(cGroup, 1f, 1f);
    }
}
