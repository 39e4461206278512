/*
 * Animates a flying icon. It first makes a short random hop from its start, then flies to the
 * final position, and on arrival may invoke the finish callback, pops the end object's scale,
 * plays the end sound and destroys itself. Items set up with Initialize fade during the flight,
 * while inventory items set up with InitializeInventoryItem shrink instead. The tweens ignore time
 * scale, so the motion keeps running while time scale is zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingResourceItem : MonoBehaviour
{
    public Image Icon;
    public CanvasGroup cGroup;
    public Animator animator;

    public RectTransform rectTr;
    
    private Vector3 _finalPositionTarget;
    private GameObject _finalObject;

    private ItemType _type;

    private bool isResource = true;

    private int scalingType = 0;

    private bool moreAggresiveFinishScale;

    private bool _endSound;

    private System.Action lastEvent;

    private bool _invokeEndEvent;
    
    /// <summary>
    /// Resets the mode to the fading resource flight and takes the icon and the start sound from
    /// the item type.
    /// </summary>
    public void Initialize(UIFloatingResources.FloatingAnimationConstructor template, RuntimeAnimatorController controller, bool toRight, float size, Vector3 finalPos, GameObject endObject, bool isSpread = false, ItemType type = ItemType.Unknown, bool endSound = true, bool invokeEndEvent = false)
    {
        isResource = true;
        scalingType = 0;
        _finalPositionTarget = finalPos;
        _finalObject = endObject;
        _type = type;
        _endSound = endSound;
        _invokeEndEvent = invokeEndEvent;
        lastEvent = template.finishCallback;
        moreAggresiveFinishScale = template.hasAggresiveFinish;
        rectTr.sizeDelta = new Vector2(size, size);
        var itemData = Database.Items.GetItemByType(_type);
        Icon.sprite = itemData.GetIcon();
        RunFirstAnim(toRight, isSpread);
        Database.Items.GetItemByType(_type).FloatingAudioStart?.Play();
    }

    private void RunFirstAnim(bool toRight, bool isSpread)
    {
        float randomTopAmount = 0;
        
        // Spread hops move up or down by up to 130 units; other hops move only upward, by 0 to
        // 110.
        if (isSpread)
        {
            randomTopAmount = UnityEngine.Random.Range(-130, 130);
        }
        else
        {
            randomTopAmount = UnityEngine.Random.Range(0f, 110f);
        }

        float randomSideAmount = 0;
        
        if (isSpread)
        {
            randomSideAmount = toRight ? UnityEngine.Random.Range(50, 150) : UnityEngine.Random.Range(-50, -150);
        }
        else
        {
            randomSideAmount = toRight ? UnityEngine.Random.Range(30, 110) : UnityEngine.Random.Range(-30, -110);
        }
        
        Vector3 targed = rectTr.anchoredPosition + new Vector2(randomSideAmount, randomTopAmount);;
        float distance = Vector3.Distance(this.transform.localPosition, targed);
        // The hop takes 0.0025s per unit of distance, so a 100-unit hop lasts 0.25s.
        float duration = 0.0025f * distance;
        cGroup.alpha = 1f;
        LeanTween.moveLocal(this.gameObject, targed, duration).setOnComplete(OnFirstComplete).setEaseOutSine().setIgnoreTimeScale(true);
    }
    
    private void OnFirstComplete()
    {
        float distance = Vector3.Distance(this.transform.localPosition, _finalPositionTarget);
        // The second leg takes 0.0004s per unit plus a base of 0.35s for resources or 0.3s for
        // inventory items. For a resource 1000 units away this is 0.75s; the alpha waits 0.375s
        // and then fades to 0.15 over 0.375s, finishing 0.01s before the 0.76s move ends.
        float duration = 0.0004f * distance;

        float time = isResource ? 0.35f : 0.3f;

        float alphaDelayDuration;

        
        if (scalingType == 0)
        {
            alphaDelayDuration = (time + duration) / 2;
            LeanTween.alphaCanvas(cGroup, 0.15f, alphaDelayDuration).setDelay(alphaDelayDuration);
            LeanTween.moveLocal(this.gameObject, _finalPositionTarget, (time + duration + 0.01f)).setOnComplete(()=>{OnFinished();}).setEaseInCubic().setIgnoreTimeScale(true);
        }
        else
        {
            // Inventory items shrink to 75% of their current scale during the flight.
            float newScale = this.transform.localScale.x * 0.75f;
            LeanTween.scale(this.gameObject, new Vector3(newScale, newScale, newScale), time + duration).setEaseInSine();
            LeanTween.moveLocal(this.gameObject, _finalPositionTarget, (time + duration + 0.01f)).setOnComplete(()=>{OnFinished();}).setEaseInQuint().setIgnoreTimeScale(true);
        }
    }

    public void InitializeInventoryItem(Vector3 finalPos, GameObject endObject)
    {
        isResource = false;
        scalingType = 1;
        _finalPositionTarget = finalPos;
        _finalObject = endObject;

        // Range(0, 2) returns 0 or 1, so the hop goes either way with equal chance; 1 sends it
        // left.
        var rnd = UnityEngine.Random.Range(0, 2);
        
        RunFirstAnim(rnd == 1 ? false : true, false);
    }

    private void OnFinished()
    {
        // The callback is cleared after the first finish even when it is not invoked, so it can
        // run at most once.
        if (lastEvent != null)
        {
            if (_invokeEndEvent)
                lastEvent();
            lastEvent = null;
        }
        
        if (_finalObject != null)
        {
            // The end object jumps to 2× (aggressive finish) or 1.25× and eases back to 1 over
            // 0.25s; cancelling first stops an earlier pop from fighting this one.
            float scale = moreAggresiveFinishScale ? 2f : 1.25f;
            _finalObject.transform.localScale = Vector3.one * scale;
            LeanTween.cancel(_finalObject);
            LeanTween.scale(_finalObject, Vector3.one, 0.25f).setEaseInOutSine().setIgnoreTimeScale(true);
        }

        Database.Items.GetItemByType(_type).FloatingAudioEnd?.Play();
        
        // Each instance animates once and is then destroyed.
        Destroy(gameObject);
    }
}
