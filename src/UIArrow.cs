/*
 * Picks the arrow sprite from how the invoking character type matches up against the target;
 * strong is checked before weak, so strong wins if both apply, otherwise normal is used.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIArrow : MonoBehaviour
{
    public Image arrowGraphics;

    public void SetColor(CharacterType invoker, CharacterType target)
    {
        if (invoker.IsStrongAgainst(target.id))
        {
            arrowGraphics.sprite = Database.Sprites.AttackStrong;
        }
        else if (invoker.IsWeakAgainst(target.id))
        {
            arrowGraphics.sprite = Database.Sprites.AttackWeak;
        }
        else
        {
            arrowGraphics.sprite = Database.Sprites.AttackNormal;
        }
    }
}
