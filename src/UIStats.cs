using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stats panel of a creature, headed in its type's colour.
/// </summary>
public class UIStats : MonoBehaviour
{
    public Image header;
    public UIStat[] stats;

    public void Init(CharacterType type, CreatureMetadata data)
    {
        header.color = type.Color;
        foreach (UIStat stat in stats)
        {
            stat.Init(null, data);
        }
    }
}
