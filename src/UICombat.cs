/*
 * Drives the combat screen's UI by listening to static combat events and passing player input back
 * to the combat manager. OnEnable subscribes handlers to CombatManager events and to this class's
 * own TargetSelected event, and OnDisable removes that same set, so the handlers only run while
 * the object is enabled. On combat init the turn queue is filled in descending speed order, the
 * two user panels are bound, and the stage counter and autoplay label are set. Ability
 * descriptions fade in and out with LeanTween. The ready, leave, settings and autoplay buttons
 * call into the combat and game managers, and leave and settings do nothing while UIIsLocked is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Torvono.Combat;

public class UICombat : UIManager
{
	/// <summary>
	/// Assigned in Awake, so it points to whichever instance woke last.
	/// </summary>
	public static UICombat Instance { get; private set; }

	public delegate void CombatUIActionEventHandler(ContractUserActionInput input);
	/// <summary>
	/// Raised with the chosen target's input. This class handles it by fading the ability
	/// description out.
	/// </summary>
	public static CombatUIActionEventHandler TargetSelected;
	public static CombatUIActionEventHandler TargetUpdated;

	/// <summary>
	/// Tracks whether the action log is shown. It starts false and flips on each ToggleLog call.
	/// </summary>
	bool _isVisible;

	public UICombatUser user1;
	public UICombatUser user2;
    public GameObject StageNumberWrapper;
    public TMP_Text stageNumber;
    public TMP_Text timer;
	public Transform hitpointSliderParent;

    /// <summary>
    /// Prefab cloned once per creature by RegisterHitpointSilder. The attribute lets data
    /// serialized under the name hitpointSlider still load into this field.
    /// </summary>
    [FormerlySerializedAs("hitpointSlider")]
    public UICombatStatusBar statusBar;

    public UIButton ReadyButton;
    public UIActionLog actionLog;
	public UITurnQueue turnQueue;
	public UIActionSelectContainer actionSelect;

	public UIResourceBox goldCoins;
	public UIResourceBox torvonoTokens;
	public UIButton autoplay;

	public GameObject AbilityDescriptionParent;
	public CanvasGroup AbilityDescriptionContent;
	public TMP_Text AbilityName;
	public TMP_Text AbilityDescriptions;

	public CanvasGroup mainFader;
	/// <summary>
	/// Created on the first RegisterHitpointSilder call, so it stays null until some creature
	/// registers a bar.
	/// </summary>
	public List<UICombatStatusBar> HitpointSliders
	{
		get; private set;
	}

	private void Awake()
	{
		Instance = this;

        ReadyButton.SetInteractionState(true);
        ReadyButton.gameObject.SetActive(true);

        // Any running fader tween is cancelled before alpha is reset to 0. The screen then fades
        // fully in over 0.5 s after a 2 s delay, so the combat UI appears about 2.5 s after Awake.
        LeanTween.cancel(mainFader.gameObject);
		mainFader.alpha = 0;
		LeanTween.alphaCanvas(mainFader, 1, .5f).setDelay(2f).setEaseOutSine();
    }

	void OnEnable()
	{
		// The timer and the ability description start hidden each time the object is enabled.
		timer.gameObject.SetActive(false);

		AbilityDescriptionContent.gameObject.SetActive(false);

        CombatManager.CombatInit += OnCombatInit;
		CombatManager.TurnStarted += OnTurnStarted;
		CombatManager.TurnInputStarted += OnTurnInputStarted;
        CombatManager.RoundStarted += OnRoundStarted;
        CombatManager.ActionInvoked += OnActionInvoked;
		CombatManager.AnimationPhaseStarted += OnAnimationPhaseStarted;
		TargetSelected += OnTargetSelected;
        CombatManager.MoveToNextStageEnded += MoveToNextStageEnded;
	}

	void OnDisable()
	{
		CombatManager.CombatInit -= OnCombatInit;
		CombatManager.TurnInputStarted -= OnTurnInputStarted;
		CombatManager.TurnStarted -= OnTurnStarted;
        CombatManager.RoundStarted -= OnRoundStarted;
		CombatManager.ActionInvoked -= OnActionInvoked;
        CombatManager.AnimationPhaseStarted -= OnAnimationPhaseStarted;
		CombatManager.MoveToNextStageEnded -= MoveToNextStageEnded;
		TargetSelected -= OnTargetSelected;
    }

    private void MoveToNextStageEnded()
    {
        UpdateStage();
	}

	void OnCombatInit()
	{
        // Sorted fastest first. Creatures with speeds 12, 7 and 9 enter the queue in the order 12,
        // 9, 7.
        List<CreatureGameData> creatures = CombatManager.Creatures.OrderByDescending(i => i.Metadata.stats.speed).ToList();
		turnQueue.Init();
		for (int i = 0; i < creatures.Count; i++)
		{
			CreatureGameData creature = creatures[i];
			turnQueue.AddItemToQueue(creature.Metadata);
		}

        CombatManager.Instance.combatActionManager.Initialize();
		// Binds the first two entries of CombatManager.Users to the two user panels.
		user1.Initialize(CombatManager.Users[0]);
		user2.Initialize(CombatManager.Users[1]);
        ReadyButton.gameObject.SetActive(true);

        // The stage counter is only shown in dungeon combats, but its text is refreshed either
        // way.
        StageNumberWrapper.SetActive(CombatManager.Instance.IsDungeon);
        UpdateStage();

        RefreshAutoplayText();
    }

    private void UpdateStage()
    {
        // Stage is shown one-based, so an internal Stage of 0 displays as 1.
        stageNumber.SetText($"{(CombatManager.Instance.Stage + 1)}");
    }

    public void OnTargetSelected(ContractUserActionInput input)
    {
        RemoveSelection();
    }

    private void RemoveSelection()
    {
        // Cancels both the content fade and the delayed auto-hide scheduled on the parent, so a
        // pending hide cannot fire over this fade.
        LeanTween.cancel(AbilityDescriptionContent.gameObject);
        LeanTween.cancel(AbilityDescriptionParent);

        LeanTween.alphaCanvas(AbilityDescriptionContent, 0, .5f).setEaseInSine();
    }

    public void ToggleAbilityDescriptionContainer(CombatAction action)
    {
        if (action.serverData.id == "direct_attack") // Hide Direct Attack UI
		{
            RemoveSelection();
            return;
        }

        LeanTween.cancel(AbilityDescriptionContent.gameObject);
        LeanTween.cancel(AbilityDescriptionParent);

        AbilityDescriptionContent.gameObject.SetActive(true);
		AbilityDescriptionContent.alpha = 0;

		// Cancelling first, above, keeps a previous ability's delayed hide from cutting this one
		// short.
		LeanTween.alphaCanvas(AbilityDescriptionContent, 1, .5f).setEaseInOutSine();
		// After 4 s the content fades to 0 over 1 s. The call is keyed to the parent object, so
		// RemoveSelection and the next toggle can cancel it.
		LeanTween.delayedCall(AbilityDescriptionParent, 4f, () => { LeanTween.alphaCanvas(AbilityDescriptionContent, 0, 1).setEaseInSine(); });

		AbilityName.SetText(action.AbilityName);
		AbilityDescriptions.SetText(action.GetDescription());
    }

    /// <summary>
    /// OnLeaveMatch and OnSettings read this through Instance, and when it is true both return
    /// without opening a popup.
    /// </summary>
    public bool UIIsLocked { get; set; }

    public void OnReadyButton()
    {
        // The button is disabled before Ready is sent. It is hidden when the round starts and
        // shown again on the next combat init.
        ReadyButton.SetInteractionState(false);
        CombatManager.Instance.Ready();
    }

    private void OnAnimationPhaseStarted()
    {
	    // Closes the topmost tooltip when the animation phase begins.
	    UICommon.Instance.CloseLastTooltip();
	}

	public UICombatStatusBar RegisterHitpointSilder(CreatureMetadata data, CombatCreatureController creatureCtrl)
	{
		if (HitpointSliders == null)
			HitpointSliders = new List<UICombatStatusBar>();
		// Each call clones a new bar under hitpointSliderParent and returns it to the caller.
		UICombatStatusBar bar = Instantiate(statusBar, hitpointSliderParent);
		HitpointSliders.Add(bar);
		bar.Init(data, creatureCtrl);
		return bar;
	}

	void OnRoundStarted()
	{
        ReadyButton.gameObject.SetActive(false);
	}

	void OnTurnStarted(ContractUserActionInput data)
	{
		// Both turn handlers move the current-turn marker. A started turn also refreshes which
		// queue entries show as dead.
		turnQueue.SetCurrentTurn(data.invokerId);
		turnQueue.RefreshDeadState();

	}

	void OnTurnInputStarted(string uniqueId)
	{
		turnQueue.SetCurrentTurn(uniqueId);
    }

    void OnActionInvoked(CombatManager.ActionPassData action)
    {

    }

    public void ToggleLog()
    {
        _isVisible = !_isVisible;
        actionLog.gameObject.SetActive(_isVisible);
    }

    public void OnLeaveMatch()
    {
        if (Instance.UIIsLocked) return;

        GameManager.CommonUI.CloseAllTooltips();

        // The popup receives an empty callback and OnContinue, and only OnContinue ends the match.
        GameManager.PopupOpen<ControllerValidate>().Initialize(GameManager.Localization.GetLocalizedValue("validate_leave_match_title"), GameManager.Localization.GetLocalizedValue("validate_leave_match"), GameManager.Localization.GetLocalizedValue("validate_yes"), GameManager.Localization.GetLocalizedValue("validate_no"), () => { }, OnContinue);
    }

    public void OnSettings()
    {
        if (Instance.UIIsLocked) return;

        GameManager.PopupOpen<ControllerSettings>();
    }

    private void OnContinue()
    {
        // Clears cross-scene result data, tells the server the game is finished, then ends combat
        // locally with false and an empty string.
        CrossSceneData.CombatFinishData = null;
        GameManager.Connection.SendNetworkMessage("FINISH_GAME", string.Empty);
        CombatManager.Instance.CombatEnded(false,"");
    }

    public void OnToggleAutoplay()
	{
        // Flips the shared flag and posts a one-line "title : on/off" message. It only asks
        // autoplay to start when switching on, then updates the button label.
        CombatManager.AutoPlay = !CombatManager.AutoPlay;

        var title = GameManager.Localization.GetLocalizedValue("autoplay");
        var separator = " : ";
        var status = CombatManager.AutoPlay ? GameManager.Localization.GetLocalizedValue("on") : GameManager.Localization.GetLocalizedValue("off");

        GameManager.AddSystemMessage(title + separator + status, SystemMessages.MessageType.info);

        if (CombatManager.AutoPlay)
		{
            CombatManager.Instance.CheckIfAutoplayShouldStart();        
        }

        RefreshAutoplayText();
	}

	private void RefreshAutoplayText()
	{
        var title = GameManager.Localization.GetLocalizedValue("autoplay");
        // The button label stacks the title and the status on two lines.
        var singleLine = "\n";
        var status = CombatManager.AutoPlay ? GameManager.Localization.GetLocalizedValue("on") : GameManager.Localization.GetLocalizedValue("off");

        autoplay.Title.SetText(title + singleLine + status);
    }

}
