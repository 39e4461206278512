/*
 * Drives a VFX preview scene. It steps through the characters in Database, rebuilds the playing
 * field with the chosen team sizes and an optional boss, and plays a character's ability, basic
 * attack or low-health action on the spawned creatures. Launched systems and registered auras are
 * tracked so StopAll can end them. With the autoDestroy toggle on, each launch clears the previous
 * effects first. Awake must run before Start, because SetActiveVFX uses the playing field found
 * there.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class TorvonoVfxLauncher : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last launcher to wake is the one referenced.
    /// </summary>
    public static TorvonoVfxLauncher Instance;
    public TorvonoVfxPlayingField _playingField { get; private set; }
    public UIButton lowHpAbilityButton;
    public TMP_Text vfxName;

    [SerializeField]
    private int friendlySize = 3;

    [SerializeField]
    private int enemySize = 3;

    public TMP_Dropdown friendlySizeDd;
    public TMP_Dropdown enemySizeDd;

    private TorvonoVfxSystem CurrentVfx = null;
    private List<TorvonoVfxSystem> _ongoingSystems = new List<TorvonoVfxSystem>();
    private List<GameObject> _ongoingAuras = new List<GameObject>();

    private int vfxIndex = 0;

    public List<int> to;

    public Toggle autoDestroy;

    private bool addBoss = false;


    private void Awake()
    {
        _playingField = Object.FindObjectOfType<TorvonoVfxPlayingField>();
        Instance = this;
    }

    private void Start()
    {
        vfxIndex = 0;
        SetActiveVFX();
    }

    public void OnTeamAmountValueChanged()
    {
        // Dropdown index 0 means a team of one, index 2 a team of three.
        friendlySize = friendlySizeDd.value + 1;
        enemySize = enemySizeDd.value + 1;
        SetActiveVFX();
    }

    public void AgienstBoss()
    {
        // Each call flips the boss option and rebuilds the field with it.
        addBoss = !addBoss;
        SetActiveVFX();
    }

    /// <summary>
    /// Builds a new list from Database on every access; vfxIndex is a position in this list.
    /// </summary>
    public List<TorvonoData> ItemList
    {
        get
        {
            return Database.Characters.characters.ToList();
        }
    }

    public void SwitchToRight()
    {
        StopAll();
        vfxIndex++;
        // Wraps past the end: with 5 characters, index 4 moves to 0.
        if (vfxIndex >= ItemList.Count)
        {
            vfxIndex = 0;
        }

        SetActiveVFX();
    }

    /// <summary>
    /// Rebuilding the field rerolls the unique ids and random evolutions of every creature except
    /// the previewed one.
    /// </summary>
    public void Randomize()
    {
        SetActiveVFX();
    }

    public void SwitchToLeft()
    {
        StopAll();
        // Wraps below zero to the last character.
        vfxIndex--;
        if (vfxIndex < 0)
        {
            vfxIndex = ItemList.Count - 1;
        }

        SetActiveVFX();
    }

    public void SelectAbilityObj()
    {
        var current = ItemList[vfxIndex];
        var action = current.GetAbility(1);
        var vfx = action.vfxList[0];
    }

    public void SelectLowHpObj()
    {
        var current = ItemList[vfxIndex];
        var action = Database.Characters.GetCombatAction(current.serverStats.lowHealthTrigger);
        var vfx = action.vfxList[0];
    }

    public void SelectBasicObj()
    {
        var current = ItemList[vfxIndex];
        CombatAction action;

        if (current.customDirectAttack)
        {
            action = current.CustomDirectAttack;
        }
        else
        {
            action = Database.Characters.GetCombatAction("direct_attack");
        }
    }

    /// <summary>
    /// Shows the name of the current character's ability 1, or "ability missing" when it has none.
    /// It shows the low-health button only if the character has that trigger, then rebuilds the
    /// field around this character.
    /// </summary>
    private void SetActiveVFX()
    {
        var current = ItemList[vfxIndex];

        CombatAction action = ItemList[vfxIndex].GetAbility(1);

        if (action != null)
        {
            // Only the first VFX of the ability is kept as the current one.
            this.CurrentVfx = action.vfxList[0];
            vfxName.SetText(action.AbilityName);
        }
        else
        {
            CurrentVfx = null;
            vfxName.SetText("ability missing");
        }

        lowHpAbilityButton.gameObject.SetActive(ItemList[vfxIndex].serverStats.hasLowHealthTrigger);

        _playingField.Regenerate(friendlySize, enemySize, current.id, addBoss);
    }

    /// <summary>
    /// Plays the character's custom direct attack when it is flagged, otherwise the shared
    /// "direct_attack" action.
    /// </summary>
    public void Basic()
    {
        var current = ItemList[vfxIndex];
        CombatAction action;

        if (current.customDirectAttack)
        {
            action = current.CustomDirectAttack;
        }
        else
        {
            action = Database.Characters.GetCombatAction("direct_attack");
        }

        RunFX(action);
    }

    public void Run()
    {
        var current = ItemList[vfxIndex];
        RunFX(current.GetAbility(1));
    }

    public void LowHpAbility()
    {
        var current = ItemList[vfxIndex];
        RunFX(Database.Characters.GetCombatAction(current.serverStats.lowHealthTrigger));
    }

    public void ChangeEnvironment()
    {
        _playingField.NextTile();
        SetActiveVFX();
    }

    /// <summary>
    /// Spawns the action's first VFX prefab and picks targets from TargetType and TargetTeam. It
    /// launches the VFX from the source creature on the current tile and records it for StopAll.
    /// </summary>
    public void RunFX(CombatAction combatAction)
    {
        if (!Application.isPlaying)
        {
            Debug.LogError("Used when application is running!");
            return;
        }

        // With the toggle on, every earlier system and aura ends before the new one starts.
        if (autoDestroy.isOn)
        {
            StopAll();
        }

        // Spawn a new vfx system clone of the corresponding prefab.
        TorvonoVfxSystem vfxSystem = Instantiate(combatAction.vfxList[0]);
        // The source creature is read from this instance, while targets come from _playingField.
        TorvonoVfxPlayingField field = FindObjectOfType<TorvonoVfxPlayingField>();

        List<CombatCreatureController> targets = null;
        // The source is friendly slot 1, or slot 0 in a team of one.
        switch (combatAction.TargetType)
        {
            case TargetType.All:
                // All hits the whole friendly list for TeamA, otherwise the whole enemy list.
                targets = combatAction.TargetTeam == TeamType.TeamA ? _playingField.fcombatCreatures : _playingField.ecombatCreatures;
                break;
            case TargetType.Self:
                // Self targets the same friendly creature that is used as the source.
                targets = new System.Func<List<CombatCreatureController>>(() =>
                {
                    var lst = new List<CombatCreatureController>();
                    lst.Add(_playingField.fcombatCreatures[Mathf.Min(1, _playingField.fcombatCreatures.Count - 1)]);
                    return lst;
                }).Invoke();
                break;
            case TargetType.Target:
                // For a team other than TeamA, the target is enemy index min(1, count-1): index 1
                // in a team of three, index 0 in a team of one. For TeamA, the target is friendly
                // index 0.
                targets = combatAction.TargetTeam != TeamType.TeamA ? new System.Func<List<CombatCreatureController>>(() =>
                {
                    var lst = new List<CombatCreatureController>();
                    lst.Add(_playingField.ecombatCreatures[Mathf.Min(1, _playingField.ecombatCreatures.Count - 1)]);
                    return lst;
                }).Invoke() : new System.Func<List<CombatCreatureController>>(() =>
                {
                    var lst = new List<CombatCreatureController>();
                    lst.Add(_playingField.fcombatCreatures[0]);
                    return lst;
                }).Invoke();
                break;
            default:
                // Any other target type launches with an empty target list.
                targets = new List<CombatCreatureController>();
                break;
        }

        // Prepare the parameters of the call.
        TorvonoVfxSystem.TorvonoVfxParams param = new TorvonoVfxSystem.TorvonoVfxParams
        {
            start = field.fcombatCreatures[Mathf.Min(1, field.fcombatCreatures.Count - 1)],
            targets = targets
        };

        // Begin the vfx.
        vfxSystem.LaunchFx(param, _playingField.currentTile);
        _ongoingSystems.Add(vfxSystem);
    }

    /// <summary>
    /// Auras collected here are fired and destroyed by StopAll; the list is recreated if it is
    /// null.
    /// </summary>
    public void AddAura(GameObject aura)
    {
        if (_ongoingAuras == null)
            _ongoingAuras = new List<GameObject>();
        
        _ongoingAuras.Add(aura);
    }

    /// <summary>
    /// Calls KillFx on each system that still exists; a destroyed Unity object compares equal to
    /// null and is skipped. Each remaining aura fires its reference system's effect once and is
    /// then destroyed. Both lists end empty.
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < _ongoingSystems.Count; i++)
        {
            if (_ongoingSystems[i] != null)
            {
                _ongoingSystems[i].KillFx();
            }
        }

        _ongoingSystems.Clear();

        if (_ongoingAuras != null)
        {
            for (int a = 0; a < _ongoingAuras.Count; a++)
            {
                if (_ongoingAuras[a] != null)
                {
                    var fx = _ongoingAuras[a].GetComponent<TorvonoVfxReferenceSystem>();

                    if(fx != null)
                    {
                        fx.Launch();
                    }

                    Destroy(_ongoingAuras[a].gameObject);
                }
            }

            _ongoingAuras.Clear();
        }
    }
}
