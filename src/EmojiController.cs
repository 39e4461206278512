/*
 * Runs the emoji picker panel. Toggle pops the panel open or shrinks it closed with scale tweens.
 * Enabling the controller builds one picker entry from the template for each emoji in the sprite
 * database. Disabling destroys the entries, and each enable also destroys any leftovers before
 * building, so entries are not duplicated.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmojiController : MonoBehaviour
{
    public GameObject togglingParent;
    public UIEmojiItem template;
    public Transform itemParent;

    List<UIEmojiItem> items;

    public const string emojiTag = "<emoji>:";
    public const string animationTag = "/anim ";

    public void Toggle()
    {
        if (!togglingParent.activeSelf)
        {
            togglingParent.gameObject.SetActive(true);

            // Cancelling a running close tween stops its completion callback from hiding the panel
            // right after it reopens.
            if (LeanTween.isTweening(togglingParent))
            {
                LeanTween.cancel(togglingParent);
            }

            togglingParent.transform.localScale = Vector3.zero;
            LeanTween.scale(togglingParent, Vector3.one, 0.45f).setEaseOutBack().setOnComplete(() =>
            {
            });
        }
        else
        {
            if (LeanTween.isTweening(togglingParent))
            {
                LeanTween.cancel(togglingParent);
            }

            // The panel is deactivated only when the shrink finishes, so it stays visible while it
            // animates.
            LeanTween.scale(togglingParent, Vector3.zero, 0.25f).setEaseInBack().setOnComplete(() =>
            {
                togglingParent.gameObject.SetActive(false);
            });
        }
    }

    void OnEnable()
    {
        Reset();

        if (items == null)
        {
            items = new List<UIEmojiItem>();
        }

        var list = Database.Sprites.Emojis.Items;

        for (int i = 0; i < list.Count; i++)
        {
            var item = Instantiate(template);
            items.Add(item);
            item.gameObject.SetActive(true);

            item.transform.SetParent(itemParent.transform);
            item.transform.localScale = Vector3.one;

            // Each entry gets the emoji id, its sprite and this controller.
            item.Initialize(list[i].id, list[i].sprite, this);
        }
    }

    void OnDisable()
    {
        Reset();
    }

    void Reset()
    {
        if (items == null)
        {
            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i].gameObject);
        }

        items.Clear();
    }
}
