/*
 * Shows the end-of-combat result popup and applies its outcome to the save. Initialize sets the
 * title and sounds and silences the music. Outside a replay, it also collects each reward and adds
 * the earned experience to the current team before saving. After 0.75 seconds, OnPanelShown clears
 * the previous entries and starts OnPanelItemsShow. That coroutine pops each reward with a
 * counting number, fades in the reward and team lists, restores the music and then enables the
 * return and next-dungeon buttons. canQuit keeps OpenMain inert until that sequence ends.
 * OnFinish, shared by OpenMain and OnPlayNext, clears cross-scene combat data and unloads combat
 * sounds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Torvono.Combat;

public class ViewCombatResult : PopupView
{
    [SerializeField] private ContractGameFinish _contract;

    public Animator animator;

    /// <summary>
    /// Durations in seconds for each big reward: the time it is held on screen, the pause after
    /// hiding, and the scale-up time.
    /// </summary>
    public float showTime = 1f;
    public float hideTime = 0.05f;
    public float scaleUpTime = 0.25f;

    public CanvasGroup GradientOver;
    public CanvasGroup rewardsText;

    public GameObject BigRewardParent;
    public Image BigRewardImage;
    public TMPro.TMP_Text BigRewardText;

    public UIButton returnButton;
    public UIButton NextDungeon;

    public TMPro.TMP_Text title;
    public TMPro.TMP_Text title2;

    public UICombatResultCreatureItem PrefabCharacter;
    public Transform characterLayoutParent;

    public UICombatResultRewardItem PrefabReward;
    public Transform rewardsLayoutParent;

    public AudioData VictoryOpenSound;
    public AudioData LooseOpenSound;
    public AudioData ItemPopSound; 
    public AudioData ValueCounter;
    public AudioData ItemShowSound;
    public AudioData CharacterShowSound;

    /// <summary>
    /// Last whole number shown by the reward counter, so the tick sound plays once per change of
    /// that number.
    /// </summary>
    private int lastValue;

    /// <summary>
    /// Set only when the result sequence has finished or there is no contract; OpenMain ignores
    /// clicks until then.
    /// </summary>
    private bool canQuit;
    
    public void Initialize(ContractGameFinish contract)
    {
        canQuit = false;
        _contract = contract;

        // Without a contract the popup just shows the replay text and may be closed at once, with
        // no animation or rewards.
        if (_contract == null)
        {
            title.SetText("Replay completed!");
            canQuit = true;
            return;
        }

        NextDungeon.gameObject.SetActive(false);

        GameManager.Audio.EnableLowpass(true);

        // Victory means the contract's winner id matches the local player's id.
        bool victory = contract.winnerId == GameManager.Data.player.id;
        title.text = title2.text = victory
            ? GameManager.Localization.GetLocalizedValue("victory")
            : GameManager.Localization.GetLocalizedValue("defeat");

        GradientOver.gameObject.SetActive(false);
        BigRewardParent.SetActive(false);

        rewardsText.gameObject.SetActive(false);
        returnButton.gameObject.SetActive(false);

        if (victory)
            VictoryOpenSound?.Play();
        else
            LooseOpenSound?.Play();

        // Music and ambience stay silent until OnPanelItemsShow fades them back to full over two
        // seconds.
        GameManager.Audio.BackgroundMusic.SetSourceVolume(0);
        GameManager.Audio.Ambience.SetSourceVolume(0);

        // Rebind resets the animator to its default state before the panel content is shown after
        // 0.75 seconds.
        animator.Rebind();
        LeanTween.delayedCall(0.75f, OnPanelShown);

        // A replay shows its recorded result but pays nothing and changes nothing in the save.
        if (CombatManager.Instance != null && CombatManager.Instance.IsReplay)
            return;

        for (int i = 0; i < _contract.rewards.Count; i++)
            _contract.rewards[i].Collect("dungeon_reward",
                victory ? "victory" : "defeat");

        int summExp = 0;
        if (CombatManager.Instance != null)
        {
            List<string> creaturesForExp = GameManager.Data.CurrentTeamCreatures;
            for (var i = 0; i < creaturesForExp.Count; i++)
            {
                string current = creaturesForExp[i];
                var meta = GameManager.Data.GetCreatureById(current);
                // A team creature with no entry in the contract receives 0 experience.
                var exp = _contract.creatures.FirstOrDefault(find => find.Id == current)?.receivedExperience ?? 0;

                // Eligibility is captured before the gain, so the upgrade notification is queued
                // only for creatures that become eligible now.
                var hasApprovedLevel = meta.HasNotReachedMaxLevel && meta.EnoughExperienceToLevelUp;

                meta.experience += exp;
                summExp += exp;

                // Experience is capped at the target; for example, 90 of 100 plus 25 stores 100.
                if (meta.experience >= meta.TargetExperience)
                {
                    meta.experience = meta.TargetExperience;
                }

                // The update is sent for every team creature, including those that gained nothing.
                GameManager.Connection.SendUpdateCreature(meta.id, meta.experience, meta.level, meta.evolution);

                if (meta.HasNotReachedMaxLevel && meta.EnoughExperienceToLevelUp && !hasApprovedLevel)
                {
                    NotificationRegistry.Instance.AddToSequence("upgrade_torvono", 1, 1, meta.id, false);
                }
            }
        }

        // Without a combat manager the rewards are still collected and the event reports 0.
        GameAnalytics.NewDesignEvent("exp_gained_from_dungeon", summExp);
        SaveManager.Save(GameManager.Data);
    }

    /// <summary>
    /// Runs the display sequence with a built-in contract of three rewards and the player as
    /// winner, without collecting rewards or saving.
    /// </summary>
    public void TestSequence()
    {
        _contract = new ContractGameFinish();

        List<Item> allItems = new List<Item>();

        Item egg = new Item()
        {
            amount = 5,
            itemId = Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId,
            uniqueId = ""
        };

        allItems.Add(egg);

        Item gold = new Item()
        {
            amount = 50,
            itemId = Database.Items.GetItemByType(ItemType.PrimaryCurrency).itemId,
            uniqueId = ""
        };

        allItems.Add(gold);

        Item karma = new Item()
        {
            amount = 150,
            itemId = Database.Items.GetItemByType(ItemType.SecondaryCurrency).itemId,
            uniqueId = ""
        };

        allItems.Add(karma);

        _contract.rewards = allItems;
        _contract.winnerId = GameManager.Data.player.id;
        _contract.looserId = string.Empty;
        _contract.creatures = new List<CreatureGameData>();

        GradientOver.gameObject.SetActive(false);
        rewardsText.gameObject.SetActive(false);
        BigRewardParent.SetActive(false);

        animator.Rebind();
        LeanTween.delayedCall(0.75f, OnPanelShown);
    }
    
    /// <summary>
    /// Removes reward and creature entries left from an earlier showing before new ones are
    /// created.
    /// </summary>
    private void OnPanelShown()
    {
        // Destroy everything from previous view;
        for (int i = rewardsLayoutParent.childCount - 1; i >= 0; i--)  
            Destroy(rewardsLayoutParent.GetChild(i).gameObject);

        for (int i = characterLayoutParent.childCount - 1; i >= 0; i--)
            Destroy(characterLayoutParent.GetChild(i).gameObject); 
         
        StartCoroutine(OnPanelItemsShow());
    }

    /// <summary>
    /// Tweens from 0 to value over the given time with sine easing, feeding each frame's value to
    /// OnValueUpdated.
    /// </summary>
    private void CountTo(int value, float time)
    {
        LeanTween.value(gameObject, OnValueUpdated, 0, value, time)
            .setEaseInOutSine();
    }

    private void OnValueUpdated(float value)
    {
        BigRewardText.SetText($"+{(int) value}");
        if (lastValue != (int) value)
        {
            ValueCounter?.Play();
            lastValue = (int) value;
        }
    }

    /// <summary>
    /// Each reward scales in over scaleUpTime and counts up over half of showTime plus scaleUpTime.
    /// It stays for showTime plus scaleUpTime, then hides for hideTime, which with the defaults
    /// makes 1.3 seconds per reward. Only after all rewards do the lists, the return button and the
    /// next-dungeon button appear.
    /// </summary>
    private IEnumerator OnPanelItemsShow()
    {
        for (int i = 0; i < _contract.rewards.Count; i++)
        {
            var item = Database.Items.GetItemById(_contract.rewards[i].itemId);
            BigRewardImage.sprite = item.Icon;
            BigRewardText.SetText($"+0");
            BigRewardParent.gameObject.SetActive(true);

            BigRewardParent.transform.localScale = Vector3.zero;

            LeanTween.scale(BigRewardParent, Vector3.one, scaleUpTime).setEaseOutBack();

            ItemPopSound?.Play();
            CountTo(_contract.rewards[i].amount, showTime / 2f + scaleUpTime);

            yield return new WaitForSeconds(showTime + scaleUpTime);

            BigRewardParent.gameObject.SetActive(false);

            yield return new WaitForSeconds(hideTime);
        }

        GradientOver.gameObject.SetActive(true);
        rewardsText.gameObject.SetActive(true);

        GradientOver.alpha = 0;
        rewardsText.alpha = 0;

        LeanTween.alphaCanvas(GradientOver, 1f, 0.5f);
        LeanTween.alphaCanvas(rewardsText, 1f, 0.5f);

        GameManager.Audio.BackgroundMusic.SetSourceVolumeFade(1, 2f);
        GameManager.Audio.Ambience.SetSourceVolumeFade(1, 2f);

        yield return new WaitForSeconds(0.5f);

        bool victory = _contract == null || _contract.winnerId == GameManager.Data.player.id;

        // Reward and creature entries are added 0.15 seconds apart, each with its sound.
        for (int i = 0; i < _contract.rewards.Count; i++)
        {
            var prefab = Instantiate(PrefabReward, rewardsLayoutParent);
            prefab.Initialize(_contract.rewards[i]); 

            ItemShowSound?.Play();

            yield return new WaitForSeconds(0.15f);
        }
        List<string> creaturesForExp = GameManager.Data.CurrentTeamCreatures;
        for (var i = 0; i < creaturesForExp.Count; i++)
        {
            string current = creaturesForExp[i];
            var prefab = Instantiate(PrefabCharacter, characterLayoutParent);
            var meta = GameManager.Data.GetCreatureById(current);
            var exp = _contract.creatures.FirstOrDefault(find => find.Id == current);
            // Creatures absent from the contract are shown with 0 experience.
            prefab.Initialize(meta, exp != null ? exp.receivedExperience : 0);

            CharacterShowSound?.Play();

            yield return new WaitForSeconds(0.15f);
        }
    
        returnButton.gameObject.SetActive(true);
        // Quitting is allowed only after every entry is shown.
        canQuit = true;

        if (!victory)
        {
            NextDungeon.gameObject.SetActive(false);
            yield break;
        }
        
        // The next-dungeon button stays hidden after a defeat, when energy is short, with no combat
        // manager, or when the current dungeon is the last one in the list.
        if (!GameManager.Data.player.EnoughEnergy())
            yield break;
        
        // With five dungeons, index 3 shows the button, and index 4, the last, hides it.
        if(CombatManager.Instance == null)
            NextDungeon.gameObject.SetActive(false);
        else if (CombatManager.Instance.InitData.dungeonDungeonIndex < Database.Sandbox.ActiveDungeon.config.DungeonsList.Count - 1)
        {
            var energyPerDungeon = GameManager.Instance.Config.ENERGY_PER_DUNGEON;
            NextDungeon.gameObject.SetActive(true);
        }
        else
            NextDungeon.gameObject.SetActive(false);
    }

    public void OpenReplay()
    {
        GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("not_implemented"), SystemMessages.MessageType.error);
    }

    /// <summary>
    /// Clicks before canQuit is set do nothing; otherwise the main scene loads and combat state is
    /// cleared.
    /// </summary>
    public void OpenMain()
    {
        if (!canQuit)
        {
            return;
        }

        GameManager.LoadScene("Main", null, true, 0f);
        OnFinish();
    }

    /// <summary>
    /// Turns off the lowpass filter enabled in Initialize and clears the replay and cross-scene
    /// combat data before the next scene uses them.
    /// </summary>
    private void OnFinish()
    {
        GameManager.PopupCloseAll();

        GameManager.Audio.EnableLowpass(false);
        if (CombatManager.Instance != null)
            _ = CombatManager.Instance.IsReplay;
        ReplayData.DecisionInitData = null;

        CrossSceneData.CombatInitData = null;
        ReplayData.GeneratedCreatureData = null;
        CrossSceneData.ReplayData = null;
        CrossSceneData.CombatFinishData = null;

        UnloadAudio();
    }

    /// <summary>
    /// Init data is read from the combat manager instance, not from the CrossSceneData field that
    /// OnFinish has just cleared. The next request keeps the bracket and moves to the following
    /// dungeon index.
    /// </summary>
    public void OnPlayNext()
    {
        OnFinish();
        ContractInitData initData = CombatManager.Instance.InitData;
        GameManager.Connection.FightDungeon(initData.dungeonBracketIndex, initData.dungeonDungeonIndex + 1, 1.5f);
    }
    
    /// <summary>
    /// Unloads the hit, death, run and select sounds of every character and the effect and hit
    /// sounds of every ability effect, skipping null entries.
    /// </summary>
    private void UnloadAudio()
    {
        for (int i = 0; i < Database.Characters.characters.Count; i++)
        {
            TorvonoData torvono = Database.Characters.characters[i];
            if (torvono.OnHit != null)
                torvono.OnHit.UnloadAll();
            if (torvono.OnDeath != null)
                torvono.OnDeath.UnloadAll();
            if (torvono.OnRun != null)
                torvono.OnRun.UnloadAll();
            if (torvono.OnSelect != null)
                torvono.OnSelect.UnloadAll();
        }

        for (int i = 0; i < Database.Characters.Abilities.Count; i++)
        {
            CombatAction action = Database.Characters.Abilities[i];
            if (action.vfxList != null)
            {
                for (int j = 0; j < action.vfxList.Count; j++)
                {
                    if (action.vfxList[j] == null)
                        continue;

                    for (int k = 0; k < action.vfxList[j].FxList.Count; k++)
                    {
                        AudioData sound = action.vfxList[j].FxList[k].EffectSound;
                        if (sound != null)
                            sound.UnloadAll();
                        sound = action.vfxList[j].FxList[k].OnHitSound;
                        if (sound != null)
                            sound.UnloadAll();
                    }
                }
            }
        }
    }
}
