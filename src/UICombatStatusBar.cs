/*
 * Drives a floating health bar for one combat creature. Init binds the bar to a creature's
 * metadata, controller and game data, picks the normal or boss design, sizes and scales the bar,
 * and fills in hitpoints and experience. Each frame, Update projects the creature's world position
 * to canvas space and offsets it by team, boss status and status bar index. Floating damage and
 * text messages pass through a queue, so at most one is spawned per 0.35 seconds. Static
 * CombatManager events fade the bar out and in around stage transitions, and SetHitpoints tweens
 * the slider and fades the bar out when hitpoints reach zero. Init must run before Update,
 * messages or hitpoint changes do anything, since they all read GameData and Design.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Torvono.Combat;

public class UICombatStatusBar : MonoBehaviour
{
    /// <summary>
    /// One floating message. When isDamage is true, damage is shown with colorId and colorGroup;
    /// otherwise message is shown with colorId alone.
    /// </summary>
    [Serializable]
    public class PendingMessage
    {
        public string message;
        public string colorId;
        public string colorGroup;
        public bool isDamage;
        public int damage;
    }

    public CombatStatusBarDesign normalDesign;
    public CombatStatusBarDesign bossDesign;

    /// <summary>
    /// Holds messages that arrived while another was showing. OnMessageFinished drains them one at
    /// a time, in arrival order.
    /// </summary>
    Queue<PendingMessage> pendingMessages;
    /// <summary>
    /// True from ShowMessage until its 0.35 second delayed call fires. It decides whether a new
    /// message waits in the queue or shows at once.
    /// </summary>
    bool isShowingMessage;
    /// <summary>
    /// Nullable, so the first ToggleVisibility call always applies, because null equals neither
    /// true nor false.
    /// </summary>
    bool? _isVisible;

    /// <summary>
    /// Chosen by GameData.IsBoss, so it is only usable after Init has set GameData.
    /// </summary>
    public CombatStatusBarDesign Design
    {
        get
        {
            if (!GameData.IsBoss)
                return normalDesign;
            else
                return bossDesign;
        }
    }

    public RectTransform Rect { get; private set; }
    public GameObject expFlyTarget;
    public CanvasGroup fadeoutObj;
    public GameObject AllVisualsParent;
    public Image typeBanner;
    public UIEffectVisualContainer Effects;
    public GameObject DamageTextPivot;
    public GameObject DamageTextPivotBoss;

    /// <summary>
    /// Uses the same boss switch as Design to pick the pivot for damage text.
    /// </summary>
    public GameObject DamageTextPlace
    {
        get
        {
            if (!GameData.IsBoss)
                return DamageTextPivot;
            else
                return DamageTextPivotBoss;
        }
    }

    public UIArrow Selection;
    public UIArrow SelectionBoss;

    public GameObject DamageTextPrefab;

    /// <summary>
    /// Init writes these into sizeDelta.x: ownWidth for TeamA and opponentWidth otherwise. A
    /// dungeon boss gets ownWidth + 100, which is 300 with the defaults.
    /// </summary>
    public float ownWidth = 200;
    public float opponentWidth = 150;

    public CombatCreatureController CreatureController { get; private set; }
    public CreatureMetadata Data { get; private set; }
    public CreatureGameData GameData { get; private set; }
    public int Hitpoints { get; private set; }
    public int MaxHitpoints { get; private set; }

    /// <summary>
    /// The queue is created here, so InstantiateNewMessage works even before Init.
    /// </summary>
    void Awake()
    {
        Rect = GetComponent<RectTransform>();
        pendingMessages = new Queue<PendingMessage>();
    }

    /// <summary>
    /// Subscribes to static CombatManager events. OnDisable removes the same handlers, so a
    /// disabled bar is no longer called through the static delegates.
    /// </summary>
    void OnEnable()
    {
        CombatManager.RoundStarted += OnRoundStarted;
        CombatManager.AnimationPhaseStarted += OnAnimationsStarted;
        CombatManager.MoveToNextStageStarted += MoveToNextStageStarted;
        CombatManager.MoveToNextStageEnded += MoveToNextStageEnded;
    }


    void OnDisable()
    {
        CombatManager.RoundStarted -= OnRoundStarted;
        CombatManager.AnimationPhaseStarted -= OnAnimationsStarted;
        CombatManager.MoveToNextStageStarted -= MoveToNextStageStarted;
        CombatManager.MoveToNextStageEnded -= MoveToNextStageEnded;
    }

    void Update()
    {
        // Does nothing until Init has set a controller.
        if (CreatureController == null || CreatureController.transform == null)
            return;

        // TeamA creatures, and any creature without a Body, follow the controller's transform. All
        // others follow the body, raised 4 units on Y.
        var target = CreatureController.Body == null || GameData.Team == TeamType.TeamA ? CreatureController.transform.position : CreatureController.Body.transform.position + new Vector3(0, 4, 0);
        // Dividing by the root's X scale turns screen pixels into canvas units. For example,
        // screen point (800, 600) at scale 2 gives (400, 300).
        var pos = CombatManager.Instance.mainCamera.camera.WorldToScreenPoint(target) / UICombat.Instance.RootRect.localScale.x;

        // A dungeon boss on TeamB is pinned to the top centre, 195 units below the root's top
        // edge, whatever the creature's world position.
        if (CombatManager.Instance.IsDungeon && GameData.Team == TeamType.TeamB && Data.IsBoss)
        {
            var size = UICombat.Instance.RootRect.sizeDelta;
            pos = new Vector3(size.x / 2, size.y - 195, 0);
        }
        else if (GameData.Team == TeamType.TeamA)
        {
            pos.y -= 190;
        }
        else if (CreatureController.StatusBarIndex % 2 == 0)
        {
            pos.y += 75;
        }
        else
        {
            pos.y -= 75;
        }

        if (Rect.anchoredPosition.x != pos.x || Rect.anchoredPosition.y != pos.y)
        {
            Rect.anchoredPosition = pos;
        }
    }
    /// <summary>
    /// Returns the bar's localPosition. ShowMessage uses it as the spawn point under
    /// hitpointSliderParent.
    /// </summary>
    public Vector2 GetDamageTextCanvasPosition()
    {
        return Rect.localPosition;
    }

    /// <summary>
    /// Shows msg at once when no message is showing; otherwise queues it.
    /// </summary>
    public void InstantiateNewMessage(PendingMessage msg)
    {
        if (isShowingMessage)
        {
            pendingMessages.Enqueue(msg);
        }
        else
        {
            ShowMessage(msg);
        }
    }

    /// <summary>
    /// Runs from the delayed call scheduled in ShowMessage. It clears the flag and shows the next
    /// queued message, if there is one, which sets the flag again.
    /// </summary>
    private void OnMessageFinished()
    {
        isShowingMessage = false;
        ProcessPendingMessages();
    }

    /// <summary>
    /// Shows at most one message per call; the rest wait for the next OnMessageFinished. Calling it
    /// while a message is showing starts another message without waiting.
    /// </summary>
    public void ProcessPendingMessages()
    {
        if (pendingMessages.Count > 0)
            ShowMessage(pendingMessages.Dequeue());
    }

    /// <summary>
    /// Queues a sample text message with colorId kill.
    /// </summary>
    public void TestMessage()
    {
        InstantiateNewMessage(new PendingMessage
        {
            message = "testttt!",
            isDamage = false,
            colorId = "kill"
        });
    }

    /// <summary>
    /// Queues a sample 1000 damage message in the type color group.
    /// </summary>
    public void TestMessage2()
    {
        InstantiateNewMessage(new PendingMessage
        {
            damage = 1000,
            isDamage = true,
            colorId = "defaultDamage",
            colorGroup = "type"
        });
    }

    void ShowMessage(PendingMessage msg)
    {
        // Spawns the text under the shared UICombat hitpoint slider parent, not under this bar. It
        // sits 216 units below the bar's position for bosses and 80 units above it otherwise.
        var damageText = Instantiate(DamageTextPrefab.GetComponent<DamageText>(), UICombat.Instance.hitpointSliderParent);
        damageText.GetComponent<RectTransform>().anchoredPosition = GetDamageTextCanvasPosition() + (GameData.IsBoss ? new Vector2(0, ( -216 )) : new Vector2(0, 80));
        if (msg.isDamage)
        {
            damageText.Show(msg.damage, msg.colorId, msg.colorGroup);
        }
        else
        {
            damageText.ShowText(msg.message, msg.colorId);
        }
        // Marks the bar busy and calls OnMessageFinished after 0.35 seconds, which spaces
        // back-to-back messages by that interval.
        isShowingMessage = true;
        LeanTween.delayedCall(0.35f, OnMessageFinished);
    }

    /// <summary>
    /// Stage transitions fade the bar out and back in with the animated path.
    /// </summary>
    void MoveToNextStageStarted()
    {
        ToggleVisibility(false, true);
    }

    void MoveToNextStageEnded()
    {
        ToggleVisibility(true, true);
    }

    void OnAnimationsStarted()
    {

    }

    void OnRoundStarted()
    {
        RefreshOrderNumber();
    }

    /// <summary>
    /// Resolves GameData from CombatManager by Data.id, so the creature must already be registered
    /// there.
    /// </summary>
    public void Init(CreatureMetadata data, CombatCreatureController creatureCtrl)
    {
        // Only the busy flag is reset; messages queued before this call stay in the queue.
        isShowingMessage = false;

        CreatureController = creatureCtrl;
        Data = data;
        GameData = CombatManager.GetCreatureById(Data.id);

        Effects.Initialize(data);

        // Activates exactly one of the two designs, using the metadata boss flag.
        if (Data.IsBoss)
        {
            normalDesign.gameObject.SetActive(false);
            bossDesign.gameObject.SetActive(true);
        }
        else
        {
            normalDesign.gameObject.SetActive(true);
            bossDesign.gameObject.SetActive(false);
        }

        // Design is read after the activation above, but it chooses by GameData.IsBoss rather than
        // Data.IsBoss.
        Design.levelText.SetText(string.Format("{0}", Data.level));

        typeBanner.sprite = data.CharacterTypeData.banner;

        MaxHitpoints = data.GetHitpoints();
        // Starts at full health. The instant path writes the text and slider without a tween.
        SetHitpoints(MaxHitpoints, true);

        Selection.gameObject.SetActive(false);
        SelectionBoss.gameObject.SetActive(false);

        // Bosses show both the gen2 and gen3 markers; other creatures show only the marker
        // matching evolution 2 or 3.
        Design.gen2.SetActive(data.evolution == 2 || GameData.IsBoss);
        Design.gen3.SetActive(data.evolution == 3 || GameData.IsBoss);

        // On a first Init, _isVisible is null, so this applies and sets alpha to 0 at once.
        ToggleVisibility(false, false);

        // Only TeamA shows the experience bar, by toggling the fill bar's parent.
        Design.XpFillbar.transform.parent.gameObject.SetActive(GameData.Team == TeamType.TeamA);

        RefreshExp();

        // In dungeons, a TeamB boss is scaled 1.8 times and widened to ownWidth + 100. Every other
        // bar keeps scale 1 and its team width.
        if (CombatManager.Instance.IsDungeon)
        {
            // Size for dungeons!
            var rect = GetComponent<RectTransform>();
            var size = rect.sizeDelta;
            var creature = CombatManager.GetCreatureById(data.id);
            size.x = (creature.Team == TeamType.TeamA) ? ownWidth : opponentWidth;
            if (creature.Team == TeamType.TeamA)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else if (this.GameData.Team == TeamType.TeamB && this.Data.IsBoss)
            {
                transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                size.x = ownWidth + 100;
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            rect.sizeDelta = size;
        }
        else
        {
            var rect = GetComponent<RectTransform>();
            var size = rect.sizeDelta;
            var creature = CombatManager.GetCreatureById(data.id);
            size.x = (creature.Team == TeamType.TeamA) ? ownWidth : opponentWidth;
            rect.sizeDelta = size;
            if (creature.Team == TeamType.TeamA)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Fill is (experience + receivedExperience) / TargetExperience. For example, 30 + 20 with a
    /// target of 200 gives 0.25.
    /// </summary>
    public void RefreshExp(bool animated = false)
    {
        if (animated)
        {
            Design.XpFillbar.fillAmount = (1f / Data.TargetExperience) * (Data.experience + GameData.receivedExperience);
        }
        else
        {
            Design.XpFillbar.fillAmount = (1f / Data.TargetExperience) * (Data.experience + GameData.receivedExperience);
        }
    }

    public void RefreshOrderNumber()
    {
    }

    /// <summary>
    /// Shows the boss arrow or the normal arrow above this creature. It cancels their tweens,
    /// resets the pointer child, then loops a 1.1 scale pulse and a 50 unit bob every 0.5 seconds.
    /// The arrow is colored from the attacker's character type and this creature's character type.
    /// </summary>
    public void SetForActionSelection(CreatureGameData attacker)
    {
        LeanTween.cancel(Selection.gameObject);
        LeanTween.cancel(SelectionBoss.gameObject);

        if (Data.IsBoss)
        {
            var pointer = SelectionBoss.transform.GetChild(0).gameObject;

            // The tweens run on the pointer child, so it is cancelled separately and reset before
            // new ping-pong loops start on it.
            LeanTween.cancel(pointer);
            pointer.transform.localScale = Vector3.one;
            pointer.transform.localPosition = Vector3.zero;
            LeanTween.scale(pointer, new Vector3(1.1f, 1.1f, 1.1f), 0.5f).setLoopPingPong();
            LeanTween.moveLocalY(pointer, -50, 0.5f).setLoopPingPong();
            SelectionBoss.gameObject.SetActive(true);
            SelectionBoss.SetColor(attacker.Metadata.CharacterTypeData, this.Data.CharacterTypeData);
        }
        else
        {

            // Pointers for TeamA sit 200 units higher, so their bob runs between 200 and 150
            // rather than 0 and -50.
            float offset = GameData.Team == TeamType.TeamA ? 200 : 0;
            var pointer = Selection.transform.GetChild(0).gameObject;

            LeanTween.cancel(pointer);
            pointer.transform.localScale = Vector3.one;
            pointer.transform.localPosition = new Vector3(0, offset, 0);
            LeanTween.scale(pointer, new Vector3(1.1f, 1.1f, 1.1f), 0.5f).setLoopPingPong();
            LeanTween.moveLocalY(pointer, -50 + offset, 0.5f).setLoopPingPong();
            Selection.gameObject.SetActive(true);
            Selection.SetColor(attacker.Metadata.CharacterTypeData, this.Data.CharacterTypeData);
        }
    }

    /// <summary>
    /// Hides both arrows. Their pointer child loops are cancelled on the next
    /// SetForActionSelection.
    /// </summary>
    public void HideActionSelect()
    {
        LeanTween.cancel(Selection.gameObject);
        LeanTween.cancel(SelectionBoss.gameObject);

        Selection.gameObject.SetActive(false);
        SelectionBoss.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores a call that repeats the current state and cancels any running fade. It then either
    /// slides and fades over 0.33 seconds or snaps alpha and position at once.
    /// </summary>
    public void ToggleVisibility(bool state, bool animated = false)
    {
        if (_isVisible == state)
            return;
        _isVisible = state;

        var time = 0.33f;
        if (LeanTween.isTweening(fadeoutObj.gameObject))
        {
            LeanTween.cancel(fadeoutObj.gameObject);
        }
        if (animated)
        {
            if (state)
            {
                // Fading in starts at alpha 0, 50 units up, and eases down to 0 while the alpha
                // rises to 1.
                fadeoutObj.alpha = 0;
                var rect = fadeoutObj.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(0, 50);
                LeanTween.moveY(rect, 0, time).setEaseInSine();
                LeanTween.alphaCanvas(fadeoutObj, 1, time).setEaseInQuad();
            }
            else
            {
                // Fading out rises 50 units while the alpha drops to 0. The panel stays offset
                // until the next show resets its position.
                var rect = fadeoutObj.GetComponent<RectTransform>();
                LeanTween.moveY(rect, 50, time).setEaseInBack();
                LeanTween.alphaCanvas(fadeoutObj, 0, time).setOnComplete(() =>
                {
                }).setEaseInQuad();
            }
        }
        else
        {
            // The instant path resets the position to 0 and sets alpha straight to 1 or 0.
            var rect = fadeoutObj.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, 0);
            fadeoutObj.alpha = (state ? 1 : 0);
        }
    }

    /// <summary>
    /// With instant, the value is set and redrawn at once. Otherwise the shown fraction tweens from
    /// the old value to the new one over 0.5 seconds, while Hitpoints takes the new value
    /// immediately, so the completion callback reads the final value.
    /// </summary>
    public void SetHitpoints(int hitpoints, bool instant = false)
    {
        if (instant)
        {
            Hitpoints = hitpoints;
            DoHitpointAnimation((float)Hitpoints / MaxHitpoints, true);
            return;
        }

        // These are fractions of the maximum. For example, going from 80 to 50 out of 200 tweens
        // from 0.4 to 0.25.
        var start = (1f / MaxHitpoints) * Hitpoints;
        var end = (1f / MaxHitpoints) * hitpoints;
        // When the value is unchanged, no tween starts and so no fade runs.
        if (hitpoints != Hitpoints)
        {
            LeanTween.value(base.gameObject, delegate (float f)
            {
                DoHitpointAnimation(f);
            }, start, end, 0.5f).setOnComplete(() =>
            {
                // Redraws from the final Hitpoints, replacing the truncated text of the last tween
                // step. It hides the bar with animation at zero or below.
                DoHitpointAnimation((1f / MaxHitpoints) * Hitpoints, true);
                // If we hit zero, this affects our combat status bar!
                if (Hitpoints <= 0)
                {
                    ToggleVisibility(false, true);
                }
            });
        }
        Hitpoints = hitpoints;
    }

    /// <summary>
    /// Turns fraction t into whole hitpoints by truncation; for example, t = 0.333 of 200 gives 66.
    /// With useDirectValue the text shows Hitpoints instead, but the slider still uses the
    /// truncated value.
    /// </summary>
    void DoHitpointAnimation(float t, bool useDirectValue = false)
    {
        int value = (int)(MaxHitpoints * t);
        if (useDirectValue)
        {
            Design.amount.text = string.Format("{0}/{1}", Hitpoints, MaxHitpoints);
        }
        else
        {
            Design.amount.text = string.Format("{0}/{1}", value, MaxHitpoints);
        }
        var percent = (float)value / MaxHitpoints;
        Design.slider.value = percent;
        // Boss bars always use healthbarEmpty. Other bars use healthbarFull above 0.8,
        // healthbarEmpty below 0.35, and healthbarMiddle in between, for example at 0.5.
        var color = GameData.IsBoss ? Database.Colors.ingameDamageMessages.GetColor("healthbarEmpty") : (percent > 0.8f) ? Database.Colors.ingameDamageMessages.GetColor("healthbarFull") : (percent < 0.35f) ? Database.Colors.ingameDamageMessages.GetColor("healthbarEmpty") : Database.Colors.ingameDamageMessages.GetColor("healthbarMiddle");
        Design.slider.fillRect.GetComponent<Image>().color = color;
    }

    /// <summary>
    /// Does nothing while UICombat is locked. Otherwise it passes this creature's id to the action
    /// manager as the chosen target.
    /// </summary>
    public void OnClick()
    {
        if (UICombat.Instance.UIIsLocked)
        {
            return;
        }
        CombatManager.Instance.combatActionManager.OnWorldTargetSelected(GameData.Id);
    }
}
