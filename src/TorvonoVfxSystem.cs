/*
 * Plays a configured list of combat visual steps and estimates how long they take. LaunchFx starts
 * SequencedLaunch, which runs FxList in order. For each item it may trigger animations, camera
 * shake and sound, then branches on vfxType: Move runs the invoker to the first target and back,
 * Custom only waits, Projectile tweens spawned projectiles to every target and reacts on arrival,
 * and Effect spawns a prefab at each target with critical, dodge and aura handling. Spawned
 * objects collect in _effects until KillFx destroys them and this GameObject.
 * GetTotalAnimationsTime mirrors the per-item waits, and the fields obj, from and to pass the
 * return-hop state from RunToTarget to OnValueUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using Metadesc.CameraShake;
using UnityEngine;
using Torvono.Combat;

public class TorvonoVfxSystem : MonoBehaviour
{
    #region Models

    /// <summary>
    /// Chooses which branch SequencedLaunch takes for an item and which term GetTotalAnimationsTime
    /// adds for it.
    /// </summary>
    public enum TorvonoVfxType
    {
        Custom,
        Projectile,
        Effect,
        Move
    }

    /// <summary>
    /// Resolved to a world position by GetTargetPosition. targetTeam and friendlyTeam use the team
    /// anchors of the WorldTile. In TriggerAnimations, only invoker animates the invoker; every
    /// other value animates the targets.
    /// </summary>
    public enum TorvonoVfxTargetType
    {
        target,
        invoker,
        custom,
        targetTeam,
        friendlyTeam
    }

    /// <summary>
    /// Used for the target, custom and invoker target types. direct means the creature's root
    /// transform and hitPoint its OnHitPoint reference; projectileSpawn and any other value fall to
    /// Ability1Spawn.
    /// </summary>
    public enum TorvonoVfxTargetTypeSpecial
    {
        direct,
        projectileSpawn,
        hitPoint
    }

    /// <summary>
    /// Sets how long an Effect item holds the sequence before the next item starts: zero,
    /// timeOffset, or the particle duration plus timeOffset clamped at zero.
    /// </summary>
    public enum TorvonoVfxContinuationType
    {
        instant,
        useParticleTimeAndOffset, //particle time + delay offset
        staticTime
    }

    /// <summary>
    /// One configurable step of the sequence. Each field is read only by the branch that needs it:
    /// effect fields by Effect items, projectile fields by Projectile items, endDelay by Move and
    /// Custom.
    /// </summary>
    [System.Serializable]
    public class TorvonoVfxSequenceItem
    {
        public TorvonoVfxType vfxType;
        public TorvonoVfxTargetType targetType;
        public TorvonoVfxTargetTypeSpecial targetTypeSpecial;
        /// <summary>
        /// GetTargetPosition zeroes y before it adds the offset, so the offset's y still applies.
        /// </summary>
        public bool ignoreVerticalPosition = false;
        /// <summary>
        /// Extra seconds after moveTime for a Move item, or the whole wait for a Custom item.
        /// </summary>
        public float endDelay;

        public bool ShakeEffect;
        public ShakeEffectType ShakeEffectType;
        /// <summary>
        /// Seconds before the shake fires through LeanTween.delayedCall. The sequence itself does
        /// not wait for it.
        /// </summary>
        public float shakeEffectDelay;

        public GameObject effectPrefab;
        public bool ControlDirection;
        public bool ControlParticleDirection;
        /// <summary>
        /// An aura is parented to the target's body and handed to TorvonoVfxLauncher rather than
        /// _effects, so KillFx leaves it alive.
        /// </summary>
        public bool isPersistantAura;

        public GameObject projectilePrefab;
        /// <summary>
        /// Passed to LeanTween.move as the tween duration in seconds, so a larger value gives a
        /// slower flight.
        /// </summary>
        public float projectileSpeed = 0.75f;
        public TorvonoVfxContinuationType continuationType;
        public float timeOffset;
        /// <summary>
        /// Values of zero or below count as one round; each round fires one projectile per target.
        /// </summary>
        public int projectileCount;
        /// <summary>
        /// Seconds waited after each projectile is launched. A round over N targets therefore takes
        /// N times this value.
        /// </summary>
        public float projectileDelay;
        public GameObject OnHitEffect;
        public AudioData OnHitSound;
        public bool OnHitShakeEffect;
        public bool hasOnHitAnimation;
        public bool onHitPunchEffect;
        /// <summary>
        /// Added to the landing position when the OnHitEffect prefab is spawned.
        /// </summary>
        public Vector3 projectileHitOffset;
        public BodyBehaviour.AnimationType onHitAnimation;
        public ShakeEffectType OnHitShakeEffectType;
        public bool disableProjectileOnFinish;
        /// <summary>
        /// When set, the wait after a Projectile item leaves out the flight time and uses only
        /// timeOffset.
        /// </summary>
        public bool ignoreProjectileSpeedDelay;
        /// <summary>
        /// Offset for the projectile start, and also for friendlyTeam, custom, invoker and fallback
        /// target positions.
        /// </summary>
        public Vector3 positionOffset;
        public bool randomizeStartPosition;
        public float randomizeStartPositionMultiplier;
        /// <summary>
        /// Offset for the target and targetTeam positions.
        /// </summary>
        public Vector3 endPositionOffset;
        public bool randomizeEndPosition;
        /// <summary>
        /// Radius of the scatter for the extra critical-hit copy; randomizeEndPosition itself adds
        /// an unscaled unit-sphere offset.
        /// </summary>
        public float randomizeEndPositionMultiplier;
        /// <summary>
        /// criticalFx and dodgeFx enable the critical and dodge reactions in the Effect branch.
        /// hasAnimation plays animationType before the branch runs. spawnPendingZees registers
        /// spawned creatures and suppresses hurt and death handling for Effect items.
        /// </summary>
        public bool criticalFx, dodgeFx, hasAnimation, spawnPendingZees;
        public BodyBehaviour.AnimationType animationType;
        
        public AudioData EffectSound;
        public void Migrate()
        {
        }

        public bool IsMove => vfxType == TorvonoVfxType.Move;
        public bool IsCustom => vfxType == TorvonoVfxType.Custom;
        public bool IsProjectile => vfxType == TorvonoVfxType.Projectile;
        public bool IsEffect => vfxType == TorvonoVfxType.Effect;
        public bool IsProjectileOrEffect => vfxType == TorvonoVfxType.Effect || vfxType == TorvonoVfxType.Projectile;

        private string GetFxName
        {
            get
            {
                switch (vfxType)
                {
                    case TorvonoVfxType.Custom: return "Custom";
                    case TorvonoVfxType.Projectile: return "Projectile";
                    case TorvonoVfxType.Effect: return "Effect";
                    case TorvonoVfxType.Move: return "Move";
                }

                return "";
            }
        }
    }

    /// <summary>
    /// Data for one launch. start is the invoker and targets the creatures hit. actionData carries
    /// the server effect list and log data, and index picks this item's entry in
    /// serverData.effects.
    /// </summary>
    public class TorvonoVfxParams
    {
        public CombatCreatureController start;
        public List<CombatCreatureController> targets;
        public CombatManager.ActionPassData actionData;
        public int index;
    }

    /// <summary>
    /// Member names are passed to ShakeManager.AddShake as strings through ToString, so renaming a
    /// member changes the shake key.
    /// </summary>
    public enum ShakeEffectType
    {
        MiniExplosion,
        Hit,
        VerticalExplosion,
        LongExplosion
    }

    #endregion

    /// <summary>
    /// moveTime and the two attack parts match the literal 0.5 second spans in RunToTarget, and
    /// resetTime is the return-hop tween length. The estimate in GetTotalAnimationsTime stays
    /// accurate only while both places agree.
    /// </summary>
    private const float moveTime = 0.5f;
    private const float attackTimeFirstPart = 0.5f;
    private const float attackTimeSecondtPart = 0.5f;
    private const float resetTime = 0.45f;
    /// <summary>
    /// Spawned effects owned by this instance; KillFx cancels their tweens and destroys them.
    /// Persistent auras are never added here.
    /// </summary>
    private List<GameObject> _effects = new List<GameObject>();
    
    //from the configurator
    public List<TorvonoVfxSequenceItem> FxList;

    /// <summary>
    /// Recomputed on every read by walking FxList.
    /// </summary>
    public float TotalTime => GetTotalAnimationsTime();
    
    public void LogAnimationTime()
    {
        Debug.LogError( GetTotalAnimationsTime());
    }
    /// <summary>
    /// Sums the same waits that SequencedLaunch yields. A Move item adds 0.5 + endDelay + 0.5 + 0.5
    /// + 0.45, which is 1.95 plus endDelay. A Custom item adds endDelay. For an Effect item that
    /// uses particle time, the duration is read from the prefab's root ParticleSystem; if the root
    /// has none, it counts as zero.
    /// </summary>
    private float GetTotalAnimationsTime()
    {
        var totalTime = 0f;

        for (var i = 0; i < FxList.Count; i++)
        {
            var fx = FxList[i];

            switch (fx.vfxType)
            {
                case TorvonoVfxType.Custom:
                    totalTime += fx.endDelay;
                    continue;
                case TorvonoVfxType.Projectile:
                    int repeatAmount = fx.projectileCount <= 0 ? 1 : fx.projectileCount;
                    // Example: speed 0.75, timeOffset 0, speed delay included, count 3, delay 0.1
                    // gives 0.75 + 0.75 + 0.3 = 1.8 seconds.
                    totalTime += fx.projectileSpeed + Mathf.Max(fx.timeOffset + (fx.ignoreProjectileSpeedDelay ? 0 : fx.projectileSpeed), 0) + (repeatAmount * fx.projectileDelay);
                    continue;
                case TorvonoVfxType.Effect:
                    switch (fx.continuationType)
                    {
                        case TorvonoVfxContinuationType.instant:
                            totalTime += 0f;
                            continue;
                        case TorvonoVfxContinuationType.staticTime:
                            totalTime += fx.timeOffset;
                            continue;
                        case TorvonoVfxContinuationType.useParticleTimeAndOffset:
                            var particleSystem = fx.effectPrefab.GetComponent<ParticleSystem>();
                            var waitTime = particleSystem != null ? particleSystem.main.duration : 0;
                            totalTime += Mathf.Max(waitTime + fx.timeOffset, 0);
                            continue;
                    }
                    continue;

                case TorvonoVfxType.Move:
                    totalTime += moveTime;
                    
                    totalTime += fx.endDelay;
                    totalTime += attackTimeFirstPart;
                    totalTime += attackTimeSecondtPart;
                    totalTime += resetTime;
                    continue;
            }
            
            totalTime += 0f;
        }

        return totalTime;
    }

    /// <summary>
    /// Stores the launch data and runs the sequence as a coroutine on this component. The coroutine
    /// ends with KillFx, which destroys this GameObject, so each instance plays one sequence.
    /// </summary>
    public void LaunchFx(TorvonoVfxParams parameters, WorldTile worldTile)
    {
        _params = parameters;
        _worldTile = worldTile;
        StartCoroutine(SequencedLaunch(FxList, parameters, worldTile));
    }
    
    /// <summary>
    /// Written by RunToTarget just before the return tween starts and read by OnValueUpdate on
    /// every tween step. A second Move item returning at the same time would overwrite them.
    /// </summary>
    private GameObject obj;
    private Vector3 from;
    private Vector3 to;
    private WorldTile _worldTile;

    private TorvonoVfxParams _params;
    private Coroutine _current;
    private Coroutine _onHit;

    /// <summary>
    /// LeanTween callback for the return hop. It moves obj from 'from' to 'to' and adds a vertical
    /// arc that peaks at torvonoJump halfway. For example, value 0.25 lifts it 1 unit, value 0.5 lifts
    /// it 2 units, and value 1 brings it back to 0.
    /// </summary>
    void OnValueUpdate(float value) {
        var torvonoJump = 2f;
        
        var b = new Vector3(0, 0);
        if (value <= 0.5f)
        {
            b.y = Mathf.Lerp(0, torvonoJump, value * 2);
        }
        else
        {
            b.y = Mathf.Lerp(torvonoJump, 0, (value - 0.5f) * 2);
        }
    
        // The lerp works in local space, so the body arcs back to its parent's origin, since
        // RunToTarget sets to to zero.
        obj.transform.localPosition = (Vector3.Lerp(from, to, value) + b);
    }

    /// <summary>
    /// Runs the items strictly in order, each yielding its wait before the next begins. Tween
    /// callbacks and delayed calls started by an item can still fire after the sequence has moved
    /// on. When isAuraActivation is true, the Effect branch skips hurt and death handling.
    /// </summary>
    IEnumerator SequencedLaunch(List<TorvonoVfxSequenceItem> sequence, TorvonoVfxParams parameters, WorldTile worldTile, bool isAuraActivation = false)
    {
        if (sequence.Count < 0)
        {
            Debug.LogError("Trying to run empty vfx sequence!");
            yield break;
        }

        for (int i = 0; i < sequence.Count; i++)
        {
            TorvonoVfxSequenceItem fxSettings = sequence[i];
            float waitTime = 0f;
            if (fxSettings.hasAnimation)
            {
                // Fires before the item's own branch, on the invoker or on all targets depending
                // on targetType.
                TriggerAnimations(fxSettings.targetType, fxSettings.animationType, parameters);
            }

            if (fxSettings.spawnPendingZees)
            {
                if (CombatManager.Instance != null)
                {
                    // Registers the creatures the server log reports as spawned, only while a
                    // CombatManager exists.
                    CombatManager.Instance.AddNewControllers(parameters.actionData.logData.spawnedCreatures);
                }
            }

            if (fxSettings.ShakeEffect)
            {
                LeanTween.delayedCall(fxSettings.shakeEffectDelay, (o) => { ShakeManager.I.AddShake(fxSettings.ShakeEffectType.ToString()); });
            }

            if (fxSettings.vfxType == TorvonoVfxType.Move)
            {
                MoveToTarget(fxSettings, parameters);
                fxSettings.EffectSound?.Play(parameters.start.Body.transform);
                // This wait covers only the run-in and endDelay. The attack, voice line and return
                // hop keep running inside RunToTarget while later items play.
                yield return new WaitForSeconds(moveTime + fxSettings.endDelay);
                }
            else if (fxSettings.IsCustom)
            {
                fxSettings.EffectSound?.Play(parameters.start.Body.transform);
                yield return new WaitForSeconds(fxSettings.endDelay);
            }
            else if (fxSettings.vfxType == TorvonoVfxType.Projectile)
            {
                int repeatAmount = fxSettings.projectileCount <= 0 ? 1 : fxSettings.projectileCount;
                
                fxSettings.EffectSound?.Play(parameters.start.Body.transform);
                
                for (int repetition = 0; repetition < repeatAmount; repetition++)
                {
                    for (int projectilePerTarget = 0; projectilePerTarget < parameters.targets.Count; projectilePerTarget++)
                    {
                        // A creature without Data is treated as TeamA when choosing team anchors.
                        var type = parameters.start.Data?.Team ?? TeamType.TeamA;
                        
                        CombatCreatureController currentTarget = parameters.targets[projectilePerTarget];
                        // Computed once per projectile, so the randomized end offset differs
                        // between rounds and targets.
                        Vector3 targetPosition = GetTargetPosition(fxSettings, parameters, currentTarget, worldTile, type);
                        GameObject vfx = Instantiate(fxSettings.projectilePrefab, targetPosition, Quaternion.identity);
                        vfx.GetComponent<ParticleSystem>();
                        
                        _effects.Add(vfx);

                        var speed = fxSettings.projectileSpeed;
                        
                        // The start point overrides the instantiate position: the invoker's
                        // Ability1Spawn, plus positionOffset, plus an optional random point inside
                        // a sphere of the given radius.
                        vfx.transform.position = parameters.start.Body.bodyReferences.Ability1Spawn.transform.position + fxSettings.positionOffset + (fxSettings.randomizeStartPosition ? Random.insideUnitSphere * fxSettings.randomizeStartPositionMultiplier : Vector3.zero);
                        // addCameraShake is true only for the first projectile of the first round
                        // and gates both the hit shake and the hit sound. playSingleSound is true
                        // for every target in the last round and gates the death sound.
                        bool addCameraShake = repetition == 0 && projectilePerTarget == 0;
                        bool playSingleSound = repetition == repeatAmount - 1;
                        
                        // The completion callback runs after speed seconds and captures this
                        // iteration's target and flags, so each projectile reacts on its own
                        // target.
                        LeanTween.move(vfx.gameObject, targetPosition, speed).setOnComplete(() =>
                        {
                            
                            if (fxSettings.disableProjectileOnFinish)
                            {
                                vfx.gameObject.SetActive(false);
                            }
                            
                            //Spawn hit effect
                            if (fxSettings.OnHitEffect != null)
                            {
                                GameObject hitVfx = Instantiate(fxSettings.OnHitEffect, targetPosition + fxSettings.projectileHitOffset, Quaternion.identity);
                                _effects.Add(hitVfx);
                            }
                            
                            if (fxSettings.OnHitShakeEffect && addCameraShake)
                            {
                                ShakeManager.I.AddShake(fxSettings.OnHitShakeEffectType.ToString());
                            }
                            
                            //Trigger hit animation/hurt
                            if (fxSettings.hasOnHitAnimation)
                            {
                                currentTarget.Body.TriggerAnimation(fxSettings.onHitAnimation);
                            }

                            if (addCameraShake)
                            {
                                fxSettings.OnHitSound?.Play(parameters.start.Body.transform);
                            }

                            if (fxSettings.onHitPunchEffect)
                            {
                                // Knocks the target away along the line from the invoker, 1.75 to
                                // 2 units. Tweens on the body are cancelled and its local position
                                // reset first, so repeated punches do not pile up.
                                Vector3 punchPos = (parameters.start.Body.transform.position - currentTarget.Body.transform.position).normalized * Random.Range(1.75f, 2f);
                                LeanTween.cancel(currentTarget.Body.gameObject);
                                currentTarget.Body.transform.localPosition = Vector3.zero;
                                LeanTween.moveLocal(currentTarget.Body.gameObject, punchPos, 0.25f).setEasePunch();
                            }

                            if (currentTarget != null)
                            {
                                if (fxSettings.targetType == TorvonoVfxTargetType.target)
                                {
                                    currentTarget.Body.TriggerAnimation(BodyBehaviour.AnimationType.Hurt);
                                }
                                
                                if (currentTarget.Data != null)
                                {
                                    currentTarget.Body.SetAnimationState("IsAlive", currentTarget.Data.IsAlive);
                                    if (!currentTarget.Data.IsAlive && playSingleSound)
                                    {

                                        // Delayed 0.35 seconds so the death sound follows the hurt
                                        // reaction.
                                        LeanTween.delayedCall(0.35f, () =>
                                        {
                                            Database.Characters.GetCharacter(currentTarget.MetaData.BodyId).OnDeath?.Play(currentTarget.transform);
                                        });
                                    }
                                }
                            }
                        });
                        // Set to the same value on every iteration. If targets is empty, it stays
                        // 0 and no projectile is fired.
                        waitTime = Mathf.Max(fxSettings.timeOffset + (fxSettings.ignoreProjectileSpeedDelay ? 0f : speed), 0);
                        yield return new WaitForSeconds(fxSettings.projectileDelay);
                    }
                }
            }
            else
            {
                fxSettings.EffectSound?.Play(parameters.start.Body.transform);
                for (var j = 0; j < parameters.targets.Count; j++)
                {
                    CombatCreatureController currentTarget = parameters.targets[j];
                    var type = parameters.start.Data?.Team ?? TeamType.TeamA;
                    Vector3 targetPosition = GetTargetPosition(fxSettings, parameters, currentTarget, worldTile, type);
                    GameObject vfx = Instantiate(fxSettings.effectPrefab, targetPosition, Quaternion.identity);
                    
                    var fxParticles = vfx.GetComponent<ParticleSystem>();
                    
                    if (fxSettings.ControlParticleDirection)
                    {
                        vfx.gameObject.transform.LookAt(targetPosition);
                    }
                    
                    if (fxSettings.ControlDirection)
                    {
                        // Turns the invoker's body toward the target, keeping only the yaw. A
                        // delayed call on this GameObject resets the local rotation to zero after
                        // 1.5 seconds.
                        parameters.start.Body.transform.LookAt(parameters.targets[j].transform.position);
                        parameters.start.Body.transform.localEulerAngles = new Vector3(0, parameters.start.Body.transform.localEulerAngles.y, 0);

                        var dirTarget = parameters.start.Body.transform;
                       
                        if (fxSettings.ControlDirection)
                        {

                            LeanTween.delayedCall(gameObject, 1.5f, () =>
                            {
                                if (dirTarget != null && dirTarget.transform != null)
                                {
                                    dirTarget.transform.localEulerAngles = new Vector3(0, 0, 0);
                                }
                               
                            });
                        }
                        
                    }
                    
                    var isDodge = false;
                    //Critical Hit or not
                    if (parameters.actionData != null && parameters.actionData.logData != null)
                    {
                        // Finds the log entry for this target and this item's server effect. This
                        // needs currentTarget.Data to be non-null.
                        var effect = parameters.actionData.combatActions.serverData.effects[parameters.index];
                        var current = parameters.actionData.logData.GetLogDataItemByTargetIdAndType(currentTarget.Data.Id, effect.EffectId);

                        if (fxSettings.isPersistantAura && current != null && !string.IsNullOrEmpty(current.uniqueEffectId))
                        {
                            // Lets the target's active effect with this unique id take over the
                            // spawned visual.
                            currentTarget.ActiveEffects.GetActiveEffectById(current.uniqueEffectId).UpdateVisual(vfx);
                        }
                        if (current != null && current.isCritical && fxSettings.criticalFx)
                        {
                            // A critical hit enlarges the effect by half and, 0.2 seconds later,
                            // spawns a second copy scattered within randomizeEndPositionMultiplier
                            // of the target position.
                            vfx.transform.localScale *= 1.5f;
                            LeanTween.delayedCall(0.2f, () =>
                            {
                                GameObject criticalVfx = Instantiate(fxSettings.effectPrefab, targetPosition + Random.insideUnitSphere * fxSettings.randomizeEndPositionMultiplier, Quaternion.identity);
                                _effects.Add(criticalVfx);
                            });
                        }

                        if (current != null && current.isDodge)
                        {
                            isDodge = true;
                            if (fxSettings.dodgeFx)
                            {
                                // Random.Range with int bounds returns 0 or 1. A 1 sidesteps left
                                // with positive tilt and turn; a 0 sidesteps right with negative
                                // angles. Ping-pong once moves out over 0.25 seconds and back over
                                // another 0.25.
                                var choose = Random.Range(0, 2);
                                var pos = choose == 1 ? Vector3.left * Random.Range(1.3f,1.5f) : Vector3.right * Random.Range(1.3f, 1.5f);
                                var tiltAngle = choose == 1 ? Random.Range(5f, 10f)   : Random.Range(-5f, -10f);
                                var turnAngle = choose == 1 ? Random.Range(15f, 20f) : Random.Range(-15f, -20f);
                                LeanTween.cancel(currentTarget.Body.gameObject);
                                currentTarget.Body.transform.localPosition = Vector3.zero;
                                LeanTween.moveLocal(currentTarget.Body.gameObject, pos, 0.25f).setLoopPingPong(1).setEaseOutExpo();
                                LeanTween.rotateLocal(currentTarget.Body.gameObject, new Vector3(0,
                                    turnAngle,tiltAngle ), 0.25f).setLoopPingPong(1).setEaseOutExpo();
                            }
                        }
                    }

                    if (parameters.actionData != null)
                    {
                        // Every removed effect in the log is applied to each target in turn; this
                        // requires logData to be non-null.
                        for (int q = 0; q < parameters.actionData.logData.removedEffects.Count; q++)
                        {
                            var removedEffect = parameters.actionData.logData.removedEffects[q];
                            currentTarget.OnRemoveEffect(removedEffect.uniqueId);
                        }
                    }
                    
                    //To make sure we can persist auras when the torvono uses the effect on members
                    if (fxSettings.isPersistantAura)
                    {

                        // Parenting keeps the world position while the aura follows the target's
                        // body from then on.
                        vfx.transform.SetParent(currentTarget.Body.transform, true);
                        vfx.GetComponent<TorvonoVfxReferenceSystem>().Setup(currentTarget);
                    }

                    if (currentTarget != null && !isAuraActivation && !fxSettings.spawnPendingZees)
                    {
                        // A dodge skips the hurt animation, and so does any item not aimed at the
                        // target or without hasOnHitAnimation.
                        if (fxSettings.targetType == TorvonoVfxTargetType.target && fxSettings.hasOnHitAnimation && !isDodge)
                        {
                            currentTarget.Body.TriggerAnimation(BodyBehaviour.AnimationType.Hurt);
                        }
                        if (currentTarget.Data != null)
                        {
                            currentTarget.Body.SetAnimationState("IsAlive", currentTarget.Data.IsAlive);
                            if (!currentTarget.Data.IsAlive)
                            {
                                LeanTween.delayedCall(0.35f, () =>
                                {
                                    Database.Characters.GetCharacter(currentTarget.MetaData.BodyId).OnDeath?.Play(currentTarget.transform);
                                });
                            }
                        }
                    }

                    // Ordinary effects are destroyed by KillFx, while auras pass to
                    // TorvonoVfxLauncher when one exists.
                    if (!fxSettings.isPersistantAura)
                    {
                        _effects.Add(vfx);
                    }
                    else
                    {
                        if (TorvonoVfxLauncher.Instance != null)
                        {
                            TorvonoVfxLauncher.Instance.AddAura(vfx);
                        }
                    }

                    // continue here moves to the next target and skips the particle-time lines
                    // below. Only useParticleTimeAndOffset reaches them. The wait that counts is
                    // the one set for the last target.
                    switch (fxSettings.continuationType)
                    {
                        case TorvonoVfxContinuationType.instant:
                            waitTime = 0f;
                            continue;
                        case TorvonoVfxContinuationType.staticTime:
                            waitTime = fxSettings.timeOffset;
                            continue;
                        case TorvonoVfxContinuationType.useParticleTimeAndOffset:
                            break;
                        default:
                            continue;
                    }
                    
                    var fxTime = fxParticles != null ? fxParticles.main.duration : 0;
                    // Example: a duration of 2 with timeOffset -0.5 waits 1.5 seconds; with
                    // timeOffset -3 the clamp gives 0.
                    waitTime = Mathf.Max(fxTime + fxSettings.timeOffset, 0);
                }
            }

            // One wait per item, taken after all targets of that item have been handled.
            yield return new WaitForSeconds(waitTime);
        }

        if (CombatManager.Instance != null)
        {
            for (int i = 0; i < parameters.targets.Count; i++)
            {
                // Hit results reach each target only after the whole sequence has played, and only
                // while a CombatManager exists.
                parameters.targets[i].OnHit(parameters.actionData);
            }
        }

        // Lingers 10 seconds so pending tweens, delayed calls and particles can finish before
        // cleanup.
        yield return new WaitForSeconds(10);
        KillFx();
    }

    /// <summary>
    /// Cancels tweens on, and destroys, every tracked effect that still exists, then destroys this
    /// GameObject, which also ends its coroutines. Auras handed to TorvonoVfxLauncher are not
    /// touched.
    /// </summary>
    public void KillFx()
    {
        if (_current != null)
        {
            StopCoroutine(_current);
        }
        if (_current != null)
        {
            StopCoroutine(_onHit);
        }
        for (int i = 0; i < _effects.Count; i++)
        {
            if (_effects[i] != null)
            {
                LeanTween.cancel(_effects[i].gameObject);
                Destroy(_effects[i]);
            }
        }
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Starts the run animation and run sound, then moves toward targets[0], so a Move item needs
    /// at least one target.
    /// </summary>
    private void MoveToTarget(TorvonoVfxSequenceItem fxSettings, TorvonoVfxParams parameters)
    {
        
        parameters.start.Body.TriggerAnimation(BodyBehaviour.AnimationType.Move);
        if (parameters.start.MetaData.Body.OnRun != null)
        {
            parameters.start.MetaData.Body.OnRun.Play(parameters.start.Body.transform);
        }

        
        StartCoroutine(RunToTarget(parameters.start, parameters.targets[0]));
        
        
        // Lerps to the target's attackPoint over 0.5 seconds while facing it and leaving
        // footsteps, then plays Attack. After 0.5 seconds it plays the hit voice, and after
        // another 0.5 it returns to Idle. Finally it tweens OnValueUpdate over resetTime to hop
        // back.
        IEnumerator RunToTarget(CombatCreatureController start, CombatCreatureController target)
        {
            float elapsedTime = 0f;
            var startPosition = start.Body.transform.position;

            while (elapsedTime < 0.5f)
            {
                elapsedTime += Time.deltaTime;
                // InverseLerp clamps to 0 to 1, so a frame that overshoots still lands exactly on
                // the attack point. Example: 0.25 seconds elapsed gives t = 0.5.
                var t = Mathf.InverseLerp(0f, 0.5f, elapsedTime);
                start.Body.transform.position = Vector3.Lerp(startPosition, target.Body.bodyReferences.attackPoint.position, t);
                start.Body.transform.LookAt(target.Body.transform);
                DoSurface(start);
                yield return null;
            }
            
            start.Body.TriggerAnimation(BodyBehaviour.AnimationType.Attack);
            yield return new WaitForSeconds(0.5f);
            
            var startVoice = Database.Characters.GetCharacter(start.MetaData.BodyId);
            
            if (startVoice != null && startVoice.OnHit != null)
            {
                startVoice.OnHit.Play(parameters.start.Body.transform);
            }

            yield return new WaitForSeconds(0.5f);

            start.Body.TriggerAnimation(BodyBehaviour.AnimationType.Idle);

            from = start.Body.transform.localPosition;
            to = Vector3.zero;
            obj = start.Body.gameObject;
            LeanTween.value(start.Body.gameObject, OnValueUpdate, 0.0f, 1.0f, resetTime);
        }
    }



    /// <summary>
    /// Only invoker animates the invoker; target, custom and both team types animate every target.
    /// </summary>
    private void TriggerAnimations(TorvonoVfxTargetType targetType, BodyBehaviour.AnimationType anim, TorvonoVfxParams parameters)
    {
        if (targetType == TorvonoVfxTargetType.invoker)
        {
            parameters.start.Body.TriggerAnimation(anim);
        }
        else
        {
            for (int i = 0; i < parameters.targets.Count; i++)
            {
                parameters.targets[i].Body.TriggerAnimation(anim);
            }
        }
    }
    
    /// <summary>
    /// Picks a base point by target type, adds the optional random unit-sphere offset, optionally
    /// flattens y, then adds the type's offset. Example: an invoker on TeamB with targetTeam gets
    /// the TeamA anchor plus endPositionOffset. Because y is zeroed after the random offset,
    /// flattening also drops the random height.
    /// </summary>
    private Vector3 GetTargetPosition(TorvonoVfxSequenceItem vfxItem, TorvonoVfxParams parameters, CombatCreatureController combatCreature, WorldTile worldTile, TeamType type)
    {
        Vector3 pos = Vector3.zero;
        Vector3 offsetPos = Vector3.zero;

        switch (vfxItem.targetType)
        {
            case TorvonoVfxTargetType.targetTeam:
                // Any team other than TeamB counts as TeamA, so the opposite anchor is TeamB.
                pos = type == TeamType.TeamB ? worldTile.positions.TeamA.transform.position : worldTile.positions.TeamB.transform.position;
                offsetPos = vfxItem.endPositionOffset;
                break;
            case TorvonoVfxTargetType.friendlyTeam:
                pos = type == TeamType.TeamB ? worldTile.positions.TeamB.transform.position : worldTile.positions.TeamA.transform.position;
                offsetPos = vfxItem.positionOffset;
                break;
            
            case TorvonoVfxTargetType.target:
                switch (vfxItem.targetTypeSpecial)
                {
                    case TorvonoVfxTargetTypeSpecial.direct:
                        pos = combatCreature.transform.position;
                        break;
                    case TorvonoVfxTargetTypeSpecial.hitPoint:
                        pos = combatCreature.Body.bodyReferences.OnHitPoint.transform.position;
                        break;
                    default:
                        pos = combatCreature.Body.bodyReferences.Ability1Spawn.transform.position;
                        break;
                }
                offsetPos = vfxItem.endPositionOffset;
                break;
            case TorvonoVfxTargetType.custom:
                switch (vfxItem.targetTypeSpecial)
                {
                    case TorvonoVfxTargetTypeSpecial.direct:
                        pos = combatCreature.transform.position;
                        break;
                    case TorvonoVfxTargetTypeSpecial.hitPoint:
                        pos = combatCreature.Body.bodyReferences.OnHitPoint.transform.position;
                        break;
                    default:
                        pos = combatCreature.Body.bodyReferences.Ability1Spawn.transform.position;
                        break;
                }
                
                offsetPos = vfxItem.positionOffset;

                break;

            case TorvonoVfxTargetType.invoker:
                switch (vfxItem.targetTypeSpecial)
                {
                    case TorvonoVfxTargetTypeSpecial.direct:
                        pos = parameters.start.transform.position;
                        break;
                    case TorvonoVfxTargetTypeSpecial.hitPoint:
                        pos = parameters.start.Body.bodyReferences.OnHitPoint.transform.position;
                        break;
                    default:
                        pos = parameters.start.Body.bodyReferences.Ability1Spawn.transform.position;
                        break;
                }

                offsetPos = vfxItem.positionOffset;
                break;
            default:
                pos = parameters.start.Body.bodyReferences.Ability1Spawn.transform.position;
                offsetPos = vfxItem.positionOffset;
                break;
        }

        pos += vfxItem.randomizeEndPosition ? Random.insideUnitSphere : Vector3.zero;
        if (vfxItem.ignoreVerticalPosition)
        {
            pos.y = 0;
        }
        return pos + offsetPos;
    }

    /// <summary>
    /// Starts below zero so the first DoSurface call spawns a footstep at once.
    /// </summary>
    private float surfaceCooldown = -1;

    /// <summary>
    /// Counts down by frame time and acts only when the countdown has run out and the body is not
    /// flying. It spawns a pooled footstep, plays the surface sound, and resets the countdown to
    /// the prefab's spawnOffset (at least 0.02), or 0.15 if no footstep prefab is found. Example: a
    /// spawnOffset of 0.1 at 60 frames per second gives a step about every six frames.
    /// </summary>
    private void DoSurface(CombatCreatureController controller)
    {
        surfaceCooldown -= Time.deltaTime;

        if (surfaceCooldown > 0) return;

        if (!controller.Body.isFlying)
        {
            var pos = controller.transform.position;
            WorldTile tile = null;
            // Outside combat the tile comes from the launcher's playing field; in combat it comes
            // from the manager's last tile.
            if (CombatManager.Instance == null)
            {
                tile = TorvonoVfxLauncher.Instance._playingField.currentTile;
            }
            else
            {
                tile = CombatManager.Instance.tileManager.GetTile(CombatManager.Instance.LastTile);
            }

            var footstep = GameManager.Database.prefabDatabase.GetFootstepPrefab(tile.surface);
            if (footstep != null && !string.IsNullOrEmpty(footstep.poolingId))
            {
                Pooling.GetObject(footstep.poolingId).transform.position = pos;
            }
            Database.Audio.PlaySurfaceSound(tile.surface, controller.Body.transform.position);
            
            surfaceCooldown = footstep != null ? Mathf.Max(footstep.spawnOffset, 0.02f) : 0.15f;
        }
    }
}
