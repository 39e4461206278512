/*
 * Chat bubble and name header for one user, tied to that user's world transform. Init stores the
 * user, header name and creature controller and applies the "own" or "other" palette; AddMessage
 * shows text in the single template bubble for 7 seconds, and ShowEmoji pops up an emoji that
 * hides itself after 7 seconds or on click once its pop-in has finished. Pointer enter and exit
 * swap the header background between its normal and hover colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WorldChatRoomItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image titleBackground;
    private Transform _content;

    public WorldChatroomChatItem TemplateItem;
    public RectTransform Rect
    {
        get;
        private set;
    }

    public CreatureController CreatureCtrl
    {
        get;
        private set;
    }

    public Transform WorldTransform
    {
        get;
        private set;
    }

    public Transform Content => _content;

    public GameObject parentObj;
    public TMP_Text header;

    public RectTransform emojiParent;
    public Image emojiSprite;

    private Coroutine _hideRoutine;

    private void Awake()
    {
        Rect = GetComponent<RectTransform>();
        // The first child is taken as the content container, so the prefab's child order matters.
        _content = transform.GetChild(0);
    }

    public void SetFinalPosition(Vector2 final)
    {
        FinalPosition = final;
    }

    public Vector2 FinalPosition
    {
        get;
        private set;
    }

    public UserMetadata User
    {
        get;
        private set;
    }

    /// <summary>
    /// With no user set, the item is styled as the local player's own.
    /// </summary>
    private bool IsContextUser => User == null || User.id == GameManager.Data.player.id;

    public void Init(UserMetadata owner, Transform worldTransform)
    {
        User = owner;

        header.SetText(owner.name);

        WorldTransform = worldTransform;
        CreatureCtrl = worldTransform.GetComponent<CreatureController>();

        AssignColors();
    }


    /// <summary>
    /// Keeps the current world transform and reruns Init, refreshing the name, controller and
    /// colours.
    /// </summary>
    public void ReplaceMeta(UserMetadata meta)
    {
        Init(meta, WorldTransform);
    }

    public void ShowEmoji(string id)
    {
        // Cancelling running tweens and the pending hide lets a new emoji restart cleanly instead
        // of being shrunk by an older hide.
        if (LeanTween.isTweening(emojiParent))
        {
            LeanTween.cancel(emojiParent);
        }
            

        if(_hideRoutine != null)
        {
            StopCoroutine(_hideRoutine);
            _hideRoutine = null;
        }

        emojiSprite.sprite = Database.Sprites.Emojis.GetSpriteById(id);
        // Clicks are ignored until the pop-in completes and sets this back to true.
        hideable = false;

        emojiParent.gameObject.SetActive(true);
        emojiParent.transform.localScale = Vector3.zero;
        LeanTween.cancel(emojiSprite.gameObject);
        emojiSprite.transform.localScale = Vector3.one;

        // Pops in from y -15 to y 35 and from scale 0 to 1 over 0.45 seconds, then punches the
        // sprite.
        emojiParent.anchoredPosition = new Vector2(0, -15);
        LeanTween.move(emojiParent, new Vector2(0, 35), 0.45f).setEaseOutBack();
        LeanTween.scale(emojiParent, Vector3.one, 0.45f).setEaseOutBack().setOnComplete(() => {
            hideable = true;

            LeanTween.scale(emojiSprite.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.75f).setEasePunch();
        });

        _hideRoutine = StartCoroutine(DelayedHide());
    }

    private System.Collections.IEnumerator DelayedHide()
    {
        yield return new WaitForSeconds(7f);
        
        HideEmoji();
    }

    private bool hideable;

    public void OnEmojiClick()
    {
        if(hideable)
        {
            HideEmoji();
        }
    }

    private void HideEmoji()
    {
        hideable = false;

        LeanTween.cancel(emojiSprite.gameObject);
        emojiSprite.transform.localScale = Vector3.one;

        if (LeanTween.isTweening(emojiParent))
        {
            LeanTween.cancel(emojiParent);
        }

        // A short grow to 1.25 over 0.4 seconds, then the parent slides back to y -15 and shrinks
        // to zero in 0.25 seconds; the parent stays active at zero scale.
        LeanTween.scale(emojiSprite.gameObject, new Vector3(1.25f, 1.25f, 1.25f), 0.4f).setEaseOutSine().setOnComplete(() => {

            LeanTween.move(emojiParent, new Vector2(0, -15), 0.25f).setEaseInBack();
            LeanTween.scale(emojiParent, Vector3.zero, 0.25f).setEaseInBack();
        });

    }


    public void AddMessage(string message)
    {
        ColorDatabase.Pallete color = Database.Colors.ChatItemPalletes.GetVariation(IsContextUser ? "own" : "other");

        // The bubble is the template itself, not a copy, so each new message replaces the previous
        // one.
        var chatBubble = TemplateItem;
       
        // Cancelling first drops the pending hide from an earlier message, so the 7-second timer
        // restarts from this one.
        LeanTween.cancel(chatBubble.gameObject);
        // The text is written both to the first child's text component and to chatText.
        chatBubble.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = message;
        chatBubble.chatText.SetText(message);

        chatBubble.gameObject.SetActive(true);

        AssignColors();

        LeanTween.delayedCall(chatBubble.gameObject, 7f, () => {
            chatBubble.gameObject.SetActive(false);
        });
    }

    private void AssignColors()
    {
        ColorDatabase.Pallete color = Database.Colors.ChatItemPalletes.GetVariation(IsContextUser ? "own" : "other");

        var chatBubble = TemplateItem;

        chatBubble.bubbleBackground.color = color.GetColor("messageBackground");
        chatBubble.chatText.color = color.GetColor("messageColor");


        // Header
        titleBackground.color = color.GetColor("headerBackground");
        header.color = color.GetColor("headerColor");
    }

    public void OnClick()
    {
        ControllerCharacterInfo infoCtrl = GameManager.PopupOpen<ControllerCharacterInfo>();
        // User must have been set by Init, since its creature is passed to the popup.
        infoCtrl.Initialize(User.creature, UICharacter.OpenType.ViewWithOptions, User);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        ColorDatabase.Pallete color = Database.Colors.ChatItemPalletes.GetVariation(IsContextUser ? "own" : "other");
        titleBackground.color = color.GetColor("headerBackgroundHover");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ColorDatabase.Pallete color = Database.Colors.ChatItemPalletes.GetVariation(IsContextUser ? "own" : "other");
        titleBackground.color = color.GetColor("headerBackground");
    }

}
