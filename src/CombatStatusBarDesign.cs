using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One layout of the combat status bar (normal or boss); UICombatStatusBar fills whichever is
/// active.
/// </summary>
public class CombatStatusBarDesign : MonoBehaviour
{
    public TMP_Text levelText;
    public GameObject gen2;
    public GameObject gen3;
    public Image XpFillbar;
    public TMP_Text amount;
    public Slider slider;
}
