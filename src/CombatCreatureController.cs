/*
 * Drives one creature's on-field presence during combat, adding hit handling, damage and status
 * popups, effect icons, kill rewards and per-turn resets to the body loading of its base class.
 * Init starts the asynchronous body load and a coroutine that registers the status bar only once
 * Body exists, so _statusBar stays null until then. Static CombatManager and UICombat events call
 * back into the round, turn and effect-removal handlers while the object is enabled. On the acting
 * creature, OnActionInvokedForInvoker launches one vfx per server effect. On each target, OnHit
 * refreshes hitpoints from CombatManager, shows popups from the action log and grants experience
 * and coins when an enemy dies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TapticPlugin;
using UnityEngine;
using Torvono.Combat;


public class CombatCreatureController : CreatureController
{
    /// <summary>
    /// Creature state looked up from CombatManager by id when the status bar coroutine starts; the
    /// kill and reward logic in OnHit reads it.
    /// </summary>
    public CreatureGameData Data { get; set; }

    public GameObject targetIndicator;
    public GameObject executorIndicator;
    public GameObject SelectionObj;
    public ActiveEffectsController ActiveEffects;

    public Vector3 OffsetPosition { get; set; }
    public bool IsMarkedForSelection { get; set; }

    private BoxCollider _cldr;
    private UICombatStatusBar _statusBar;
    /// <summary>
    /// Collider size is captured in Awake so Init can derive team- or boss-specific sizes from it
    /// rather than compounding on an already changed size.
    /// </summary>
    private Vector3 originalSize;
    private int _statusbarIndex;
    private Camera lastCamera;
    public UICombatStatusBar Statusbar { get { return _statusBar; } }
    /// <summary>
    /// -1 can never equal a computed scale, which lies between 1 and 1.5, so the first SetSize call
    /// always applies a scale.
    /// </summary>
    private float lastSize = -1;

    private void Awake()
    {
        _cldr = GetComponent<BoxCollider>();
        originalSize = _cldr.size;
    }

    /// <summary>
    /// Handlers are attached only while enabled and detached in OnDisable, so a disabled creature
    /// ignores rounds, turns and effect removals.
    /// </summary>
    private void OnEnable()
    {
        CombatManager.RoundStarted += OnRoundStarted;
        CombatManager.TurnStarted += OnTurnStarted;
        UICombat.TargetSelected += OnTargetAssigned;
        UICombat.TargetUpdated += OnTargetAssigned;
        CombatManager.AnimationPhaseStarted += AnimationPhaseStarted;
        CombatManager.EffectRemove += OnRemoveEffect;
    }

    private void OnDisable()
    {
        CombatManager.RoundStarted -= OnRoundStarted;
        CombatManager.TurnStarted -= OnTurnStarted;
        UICombat.TargetSelected -= OnTargetAssigned;
        UICombat.TargetUpdated -= OnTargetAssigned;
        CombatManager.AnimationPhaseStarted -= AnimationPhaseStarted;
        CombatManager.EffectRemove -= OnRemoveEffect;
    }

    /// <summary>
    /// Registers the effect's fx with ActiveEffects and adds an icon to the status bar; a null log
    /// item is ignored.
    /// </summary>
    public void OnAddEffect(CreatureAttackLogDataItem logDataItem, GameObject fx, CombatManager.ActionPassData action)
    {
        if (logDataItem != null)
        {
            
            // Non-state effects return here, so they get neither an fx entry nor an icon.
            if (SandboxLogic.IsStateEffect(logDataItem.effectType) == false)
            {
                return;
            }
            ActiveEffects.Add(logDataItem.uniqueEffectId, fx);
            _statusBar.Effects.AddEffectVisual(logDataItem.uniqueEffectId, logDataItem.effectType, logDataItem.effectTurns,
                logDataItem.effectValue);
        }
    }

    /// <summary>
    /// Removes by the same unique effect id used in OnAddEffect, from both the fx list and the
    /// status bar icons.
    /// </summary>
    public void OnRemoveEffect(string uniqueId)
    {
        ActiveEffects.OnRemoveEffect(uniqueId);
        _statusBar.Effects.RemoveEffectVisual(uniqueId);
    }

    void OnDestroy()
    {
        // The status bar object obtained from UICombat is destroyed together with the creature.
        if (_statusBar != null)
            Destroy(_statusBar.gameObject);
    }

    /// <summary>
    /// The collider is enabled only while the creature is marked for selection, which lets it be
    /// picked; Deselect turns it off again.
    /// </summary>
    public void Select(CreatureGameData creatureGameData)
    {
        IsMarkedForSelection = true;
        _cldr.enabled = true;
        _statusBar.SetForActionSelection(creatureGameData);
    }

    public void Deselect()
    {
        IsMarkedForSelection = false;
        // Unity's overloaded null check treats a destroyed controller as null, so Deselect can be
        // called on an already destroyed creature without touching its components.
        if(this != null && _cldr != null)
            _cldr.enabled = false;
        if (this != null && _statusBar != null)
            _statusBar.HideActionSelect();
    }

    public int StatusBarIndex => _statusbarIndex;

    /// <summary>
    /// Order matters: GameData and the camera are set before base.Init starts the asynchronous body
    /// load, and the status bar coroutine then waits for that load.
    /// </summary>
    public override void Init(CreatureMetadata data, int statusbarIndex)
    {
        _statusbarIndex = statusbarIndex;
        GameData = CombatManager.GetCreatureById(data.id);
        lastCamera = CombatManager.Instance.mainCamera.camera;
        base.Init(data, statusbarIndex);

        StartCoroutine(CreateHitpointBar(data));
        SetExecutorParticleSize(data, executorIndicator);

        // Example for TeamA: an original size of (2, 4, 2) becomes (2, 2, 2) with center y 1, so
        // the box spans local y 0 to 2. Bosses on the other team get doubled width and depth and a
        // fixed height of 13, with the same bottom-aligned center.
        if (GameData.Team == TeamType.TeamA)
        {
            _cldr.size = new Vector3(originalSize.x, originalSize.y / 2, originalSize.z);
            _cldr.center = new Vector3(_cldr.center.x, _cldr.size.y / 2, _cldr.center.z);
        }
        else if(data.IsBoss)
        {
            _cldr.size = new Vector3(originalSize.x * 2, 13, originalSize.z * 2);
            _cldr.center = new Vector3(_cldr.center.x, _cldr.size.y / 2, _cldr.center.z);
        }
        // Applies the distance-based scale at once instead of waiting for the next Update.
        SetSize();
        PreloadAudio();
    }

    /// <summary>
    /// Preloads the body's hit, death, run and select sounds, plus the effect and hit sounds of
    /// each vfx in the ability for the creature's current evolution; null entries are skipped.
    /// </summary>
    void PreloadAudio()
    {
        TorvonoData baseData = MetaData.Body;
        if(baseData.OnHit != null)
            baseData.OnHit.PreloadAll();
        if (baseData.OnDeath != null)
            baseData.OnDeath.PreloadAll();
        if (baseData.OnRun != null)
            baseData.OnRun.PreloadAll();
        if (baseData.OnSelect != null)
            baseData.OnSelect.PreloadAll();

        // With no ability for this evolution, only the body sounds are preloaded.
        CombatAction ability = baseData.GetAbility(MetaData.evolution);
        if (ability == null)
            return;

        if (ability.vfxList != null)
        {
            for (int j = 0; j < ability.vfxList.Count; j++)
            {
                if (ability.vfxList[j] != null)
                {
                    for (int i = 0; i < ability.vfxList[j].FxList.Count; i++)
                    {
                        AudioData effectSound = ability.vfxList[j].FxList[i].EffectSound;
                        if (effectSound != null)
                            effectSound.PreloadAll();
                        AudioData hitSound = ability.vfxList[j].FxList[i].OnHitSound;
                        if (hitSound != null)
                            hitSound.PreloadAll();
                    }

                }

            }
        }
    }

    /// <summary>
    /// Sets up a creature outside combat: GameData is built locally instead of fetched from
    /// CombatManager, and there is no status bar, collider resizing or executor indicator sizing.
    /// </summary>
    public void CustomInit(CreatureMetadata data, TeamType team, Camera cam)
    {
        lastCamera = cam;
        GameData = new CreatureGameData(data.id, team, data, null);
        base.Init(data, 0);
        SetSize();
        PreloadAudio();
    }

    void Update()
    {
        SetSize();
    }

    /// <summary>
    /// Scales the whole creature with its distance to the camera. InverseLerp clamps 12 to 28 units
    /// into 0..1, and Lerp maps that to a scale of 1 to 1.5. Example: at 20 units normalize is 0.5
    /// and the scale is 1.25; at 10 units it is 1, and at 40 units it is 1.5.
    /// </summary>
    public void SetSize()
    {
        if (Body == null)
            return;
        if (lastCamera == null)
            return;

        float distanceToCamera = Vector3.Distance(Body.transform.position, lastCamera.transform.position);
        float normalize = Mathf.InverseLerp(12, 28, distanceToCamera);
        float scale = Mathf.Lerp(1f,1.5f, normalize);
        // Changes under 0.01 are skipped so the transform is not rewritten every frame.
        if (Mathf.Abs(lastSize - scale) > 0.01f)
        {
            transform.localScale = new Vector3(scale, scale, scale);
            lastSize = scale;
        }
    }

    /// <summary>
    /// Waits until the base class has instantiated the body before UICombat registers the bar
    /// against this controller; until then _statusBar is null.
    /// </summary>
    IEnumerator CreateHitpointBar(CreatureMetadata data)
    {
        Data = CombatManager.GetCreatureById(data.id);
        yield return new WaitUntil(() => Body != null);
        _statusBar = UICombat.Instance.RegisterHitpointSilder(data, this);
    }

    /// <summary>
    /// Only a hidden bar is touched; it reappears if the creature still has hitpoints.
    /// </summary>
    private void OnRoundStarted()
    {
        if (_statusBar.gameObject.activeSelf == false)
            _statusBar.ToggleVisibility(Data.Hitpoints > 0, true);
    }

    private void OnTurnStarted(ContractUserActionInput roundData)
    {
        ResetForTurn();
    }

    /// <summary>
    /// A stunned invoker or a dead target only shows a message on this creature's bar and launches
    /// nothing. Under taunt, the chosen targets are replaced by the single taunt target. One vfx is
    /// launched per effect in the server data, each with its effect index.
    /// </summary>
    public void OnActionInvokedForInvoker(CombatManager.ActionPassData action, List<CombatCreatureController> targets)
    {
        List<CombatCreatureController> finalTargets = null;
        if (action.logData.stunned)
        {
            DisplayMessage(action.inputData.invokerId, GameManager.Localization.GetLocalizedValue("ingame_stunned"), 50, "kill");
            return;
        }

        if (action.logData.targetIsDead)
        {
            DisplayMessage(action.inputData.invokerId, GameManager.Localization.GetLocalizedValue("ingame_dead"), 50, "kill");
            return;
        }

        if (action.logData.isTaunted)
        {
            List<CombatCreatureController> finalList = new List<CombatCreatureController>();
            finalList.Add(CombatManager.GetCharacterControllerById(action.logData.tauntTarget));
            finalTargets = finalList;
        }
        else
        {
            finalTargets = targets;
        }

        for (int i = 0; i < action.combatActions.serverData.effects.Count; i++)
        {
            ExecuteTorvonoVfx(i, action, finalTargets);
        }
    }

    /// <summary>
    /// Applies one action's result to this creature. Hitpoints come from CombatManager's current
    /// creature data rather than the log. wasDeadBeforeHit is read before they are set, so kill
    /// rewards and the disappear animation fire only on the killing hit.
    /// </summary>
    public void OnHit(CombatManager.ActionPassData action)
    {
        if (action.logData.targetIsDead)
            return;

        // A deflected action is passed to the invoker; in that call the invoker's own id matches,
        // so it takes the other branch and receives the hit itself.
        if (action.logData.isDeflected && action.inputData.invokerId != GameData.Id)
        {
            CombatCreatureController creatureController = CombatManager.GetCharacterControllerById(action.inputData.invokerId);
            creatureController.OnHit(action);
        }
        else
        {
            bool wasDeadBeforeHit = _statusBar.Hitpoints <= 0;

            CreatureGameData creatureUpdatedGameData = CombatManager.GetCreatureById(MetaData.id);
            SetHitpoints(creatureUpdatedGameData.Hitpoints);
            // A stunned action still updates hitpoints but shows no popups, log entry, rewards or
            // haptic feedback.
            if (action.logData.stunned == true)
                return;
            // Display based on action logs
            CreatureAttackLogDataItem creatureAttackLogDataItem = action.logData.GetLogDataItemByTargetId(MetaData.id);
            // Under taunt the log entry is the taunt target's, not this creature's.
            if (action.logData.isTaunted)
            {
                creatureAttackLogDataItem = action.logData.GetLogDataItemByTargetId(action.logData.tauntTarget);
            }
            if (creatureAttackLogDataItem != null)
            {
                DisplayDamages(creatureAttackLogDataItem, action.inputData.invokerId, action.logData);
                UICombat.Instance.actionLog.AddNewItem(action, creatureAttackLogDataItem);
            }



            // Rewards are given only when a TeamB creature dies on this hit. Each living creature
            // on the invoker's team gets experience computed with index, the number of creatures
            // that are not living allies. Example: 6 creatures and 2 living allies give index 4.
            if (Data.IsAlive == false && wasDeadBeforeHit == false && Data.Team == TeamType.TeamB)
            {
                List<CreatureGameData> livingAllies = CombatManager.GetCreaturesByTeam(CombatManager.GetCharacterControllerById(action.inputData.invokerId).Data.Team).Where((find) => find.IsAlive).ToList();
                int index = CombatManager.Creatures.Count - livingAllies.Count;
                for (int j = 0; j < livingAllies.Count; j++)
                {
                    var target = CombatManager.GetCharacterControllerById(livingAllies[j].Id);
                    int exp = SandboxLogic.GetTargetExperience(target.Data,GameData, livingAllies.Count, index, CombatManager.Instance.InitData.isDungeon, CombatManager.Instance.InitData.dungeonBracketIndex, CombatManager.Instance.InitData.dungeonDungeonIndex);
                    ShowFloatingExp(exp, target);
                }

                int dropCoins = 0;
                // The bracket's secondary value for this dungeon is spread over the dungeon's
                // predefined tiles, then over index, rounding up at each step. Example: a value of
                // 100 over 5 tiles is 20, and with index 4 the kill drops 5 coins.
                if (CombatManager.Instance.CanEarnCoins)
                {
                    int pieces = Database.Sandbox.ActiveDungeon.config.DungeonsList[CombatManager.Instance.InitData.dungeonDungeonIndex].predefinedTiles.Count;
                    dropCoins = Mathf.CeilToInt(Mathf.Ceil(Mathf.Ceil((float)
                        (Database.Sandbox.DungeonBrackets[CombatManager.Instance.InitData.dungeonBracketIndex]
                            .secondary[
                                CombatManager.Instance.InitData.dungeonDungeonIndex] / pieces))/ index));
                }

                if (dropCoins > 0)
                {
                    // The total is raised before the floating animation, whose finish callback
                    // then displays the new total.
                    CombatManager.Instance.coinsEarned += dropCoins;
                    ShowFloatingSecodaryCurrency(dropCoins);
                }
            }

            // hasBossSpawned is true if any creature in the combat is a boss, not only this one.
            bool hasBossSpawned = false;
            for (int i = 0; i < CombatManager.Creatures.Count; i++)
            {
                if (CombatManager.Creatures[i].IsBoss)
                    hasBossSpawned = true;
            }

            // In a fight with a boss, a creature that dies on this hit sinks out of view.
            if (GameData.IsAlive == false && wasDeadBeforeHit == false && hasBossSpawned)
                MakeDissapear(2, 3);
            TapticManager.Impact(ImpactFeedback.Light);
        }
    }

    /// <summary>
    /// Moves the body to local y -10 over time seconds after delay seconds; the body is not
    /// deactivated.
    /// </summary>
    public void MakeDissapear(float time, float delay)
    {
        LeanTween.moveLocalY(Body.gameObject, -10, time).setDelay(delay);
    }

    /// <summary>
    /// Flies coin icons from this creature to the UI; the coin label then shows CombatManager's
    /// running total rather than targetCoins.
    /// </summary>
    private void ShowFloatingSecodaryCurrency(int targetCoins)
    {
        if (targetCoins <= 0)
            return;
        var floatingParams = new UIFloatingResources.FloatingAnimationConstructor()
        {
            _amount = targetCoins,
            _type = ItemType.SecondaryCurrency,
            _startPoint = transform,
            _startCamera = JobTargetCamera.Gameplay,
            _endCamera = JobTargetCamera.UI,
            _isSpread = false,
            _startSound = false,
            _customEndPoint = false,
            _customSize = true,
            customItemSize = 100f,
            offset = new Vector3(0, 150, 0),
            finishCallback = () =>
            {
                UICombat.Instance.goldCoins.ValueAmount.SetText(CombatManager.Instance.coinsEarned);
            }
        };


        GameManager.CommonUI.FloatingResources.RunFloatingResourceBunch(floatingParams);
    }

    /// <summary>
    /// Flies experience icons from the dead creature to the receiver's status bar; only on arrival
    /// does the receiver show the EXP text and refresh its bar.
    /// </summary>
    private void ShowFloatingExp(int exp, CombatCreatureController target)
    {
        if (exp <= 0)
            return;
        var floatingParams = new UIFloatingResources.FloatingAnimationConstructor()
        {
            _amount = exp,
            _type = ItemType.Experience,
            _startPoint = transform,
            _startCamera = JobTargetCamera.Gameplay,
            _endPoint = target._statusBar.expFlyTarget,
            _endCamera = JobTargetCamera.UI,
            _isSpread = false,
            _startSound = false,
            _customSize = true,
            _customEndPoint = true,
            customItemSize = 35f,
            offset = new Vector3(0, 100, 0),
            finishCallback = () =>
            {
                target.DisplayMessage(target.Data.Id, string.Format("+{0} EXP", exp), 40, "exp");
                target._statusBar.RefreshExp(true);
            }
        };
        GameManager.CommonUI.FloatingResources.RunFloatingResourceBunch(floatingParams);
    }

    /// <summary>
    /// Effects are added to every passed target by matching its id and this effect's id in the log.
    /// The vfx is launched only at targets whose status bar still shows hitpoints above zero. A
    /// fresh vfx instance is created per launch and given the tile of CombatManager's last tile.
    /// </summary>
    private void ExecuteTorvonoVfx(int index, CombatManager.ActionPassData actionData, List<CombatCreatureController> targets)
    {
        TorvonoVfxSystem vfx = actionData.combatActions.vfxList[index];

        CombatCreatureController invoker = CombatManager.GetCharacterControllerById(actionData.inputData.invokerId);
        List<CombatCreatureController> finalTargets = targets.Where((find) => find._statusBar.Hitpoints > 0).ToList();

        for (int i = 0; i < targets.Count; i++)
        {
            CombatCreatureController target = targets[i];
            target.OnAddEffect(actionData.logData.GetLogDataItemByTargetIdAndType(target.Data.Id, actionData.combatActions.serverData.effects[index].EffectId), null, actionData);
        }


        if (vfx != null)
        {
            TorvonoVfxSystem.TorvonoVfxParams parms = new TorvonoVfxSystem.TorvonoVfxParams()
            {
                start = invoker,
                targets = finalTargets,
                actionData = actionData,
                index = index
            };
            Instantiate(vfx).LaunchFx(parms, CombatManager.Instance.tileManager.GetTile(CombatManager.Instance.LastTile));
        }
    }



    /// <summary>
    /// Replaces every material slot of every skinned mesh under the body with the single material
    /// looked up by id.
    /// </summary>
    public void ChangeMaterial(string id)
    {
        var material = Database.Materials.CharacterMaterials.GetMaterial(id);
        var renders = Body.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var render in renders)
        {
            render.sharedMaterials = new Material[] { material };
        }
    }

    /// <summary>
    /// Only positive mana gains show a popup and get an action log entry.
    /// </summary>
    public void OnExecuteRoundEndAnimations(RoundEndStateCreatureItem item)
    {
        if (item.manaGain > 0)
        {
            DisplayMessage(item.creatureId, string.Format("+{0} mana", item.manaGain), 50, "mana");
            UICombat.Instance.actionLog.AddNewManaItem(item.creatureId, item.manaGain);
        }
    }

    /// <summary>
    /// The text appears on this creature's own status bar; before the bar exists nothing is shown.
    /// </summary>
    private void DisplayMessage(string invokerId, string message, float size, string colorId = "kill")
    {
        if (_statusBar != null)
            Instantiate(_statusBar.DamageTextPrefab, _statusBar.DamageTextPivot.transform).GetComponent<DamageText>()
                .ShowText(message, colorId, size);
    }

    /// <summary>
    /// Queues status bar messages for one log entry. Stun, kill, dodge (or otherwise critical),
    /// deflect and taunt each add a label. A number message follows unless the value is zero or the
    /// hit was dodged.
    /// </summary>
    private void DisplayDamages(CreatureAttackLogDataItem logData, string attacker, CreatureAttackLogData attackLogs)
    {
        if (logData.effectType == EffectType.Stun)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_stunned");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }

        if (logData.killingBlow)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_kill");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }

        if (logData.isDodge)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_dodged");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }
        else if (logData.isCritical)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_critical");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }

        if (attackLogs.isDeflected)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_deflected");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }



        if (attackLogs.isTaunted)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.message = GameManager.Localization.GetLocalizedValue("ingame_taunted");
            m.colorId = "kill";
            _statusBar.InstantiateNewMessage(m);
        }


        string attackerTypeId = CombatManager.GetCharacterControllerById(attacker).MetaData.CharacterTypeData.id;
        CombatCreatureController targeted = CombatManager.GetCharacterControllerById(logData.targetId);
        string colorId = "defaultDamage";
        string colorType = "";
        int totalValue = logData.totalValue;


        // Strong damage takes the attacker's type color and weak damage the target's; otherwise
        // the default is used. Damage is shown negative and heal positive: a damage total of 30
        // shows -30, and a heal total of -12 shows 12.
        if (logData.effectType == EffectType.Damage)
        {
            if (logData.damageIsStrong)
            {
                colorId = attackerTypeId;
                colorType = "type";

            }
            else if (logData.damageIsWeak)
            {
                colorId = targeted.MetaData.CharacterTypeData.id;
                colorType = "type";
            }
            totalValue = -totalValue;
        }
        else if (logData.effectType == EffectType.Heal)
        {
            colorId = "defaultHeal";
            colorType = "";
            totalValue = Mathf.Abs(totalValue);
        }

        if (logData.totalValue != 0 && logData.isDodge == false)
        {
            UICombatStatusBar.PendingMessage m = new UICombatStatusBar.PendingMessage();
            m.colorId = colorId;
            m.colorGroup = colorType;
            m.isDamage = true;
            m.damage = totalValue;
            _statusBar.InstantiateNewMessage(m);
        }
    }

    /// <summary>
    /// Puts the creature back in its idle state at each turn start; the bar is shown or hidden from
    /// the current hitpoints in CombatManager.
    /// </summary>
    public void ResetForTurn()
    {
        if (_statusBar != null)
        {
            CreatureGameData updatedData = CombatManager.GetCreatureById(MetaData.id);
            _statusBar.ToggleVisibility(updatedData.Hitpoints > 0, false);
        }
        

        targetIndicator.SetActive(false);
        // Only living bodies are snapped back to the local origin and zero rotation, so a dead
        // creature keeps the position it ended in, for example after MakeDissapear.
        if (GameData.IsAlive)
        {
            Body.transform.localPosition = Vector3.zero;
            Body.transform.localEulerAngles = Vector3.zero;
        }
        
    }

    /// <summary>
    /// Also rebinds the animator, stops every coroutine on this controller (including a pending
    /// status bar registration) and restores hitpoints to MetaData.GetHitpoints(null).
    /// </summary>
    public void FullReset()
    {
        ResetForTurn();
        Body.Animator.Rebind();
        StopAllCoroutines();
        SetHitpoints(MetaData.GetHitpoints(null));
    }

    public void ToggleExecutorSelection(string id)
    {
        // Bosses never show the executor indicator.
        executorIndicator.SetActive(id == MetaData.id && GameData.IsBoss == false);
    }

    public void ToggleTargetSelection(string id)
    {
        targetIndicator.SetActive(id == MetaData.id);
    }

    /// <summary>
    /// Writes straight to the bar, so the status bar must already be registered.
    /// </summary>
    public void SetHitpoints(int hitpoints)
    {
        _statusBar.SetHitpoints(hitpoints,false);
    }

    void OnTargetAssigned(ContractUserActionInput roundInputData)
    {
    }



    /// <summary>
    /// The executor indicator is hidden once the animation phase begins.
    /// </summary>
    private void AnimationPhaseStarted()
    {
        executorIndicator.SetActive(false);
    }

}
