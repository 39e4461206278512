using TMPro;
using UnityEngine;

/// <summary>
/// Floating combat number or message: rises, fades out and destroys itself.
/// </summary>
public class DamageText : MonoBehaviour
{
    public TMP_Text text;
    public CanvasGroup group;
    public float lifetime = 1f;
    public float rise = 50f;

    /// <summary>
    /// Damage comes negative and heals positive; positive values get a plus sign. colorGroup
    /// "type" takes the colour from the creature type colours.
    /// </summary>
    public void Show(int damage, string colorId, string colorGroup)
    {
        Color color = colorGroup == "type"
            ? Database.Colors.creatureTypeColors.GetColor(colorId)
            : Database.Colors.ingameDamageMessages.GetColor(colorId);
        Display(damage > 0 ? "+" + damage : damage.ToString(), color, 0);
    }

    /// <summary>
    /// A size of zero keeps the prefab's font size.
    /// </summary>
    public void ShowText(string message, string colorId, float size = 0)
    {
        Display(message, Database.Colors.ingameDamageMessages.GetColor(colorId), size);
    }

    private void Display(string message, Color color, float size)
    {
        text.SetText(size > 0 ? $"<size={size}>{message}</size>" : message);
        text.color = color;

        group.alpha = 1f;
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + rise, lifetime).setEaseOutSine();
        LeanTween.alphaCanvas(group, 0f, lifetime / 2).setDelay(lifetime / 2);
        Destroy(gameObject, lifetime);
    }
}
