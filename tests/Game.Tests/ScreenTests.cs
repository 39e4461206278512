/*
 * Opens each popup screen from the lobby with TestGame commands and presses, works it, and checks
 * both the live GameManager data and what SaveManager or FileSaveManager reread from disk. Lobby
 * returns to the Main scene with no popup before each test. AddCreature appends a freshly built
 * creature to the player's list, and Slot turns a list index into the grid slot that ViewCreature
 * and the team and item grids click. Several tests set back the settings, language, name or
 * inventory they change, so later tests find them as before.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The popup screens played as the player plays them: opened as their menu buttons open them, their
/// wired buttons called, typed into and dragged through the example's host.
/// </summary>
public class ScreenTests
{
    // ---- helpers: the lobby with no popup open, and what a player may have earned before ----

    private static void Lobby()
    {
        // Unlike the lobby test class's setup, this checks the active scene's name, so it also
        // recovers from a Creator or Combat scene left open.
        TestGame.Start();
        if (SceneManager.GetActiveScene().name != "Main")
        {
            GameManager.LoadScene("Main");
            TestGame.Do("wait 3");
        }
        GameManager.PopupCloseAll();
        TestGame.Do("wait 1");
    }

    private static CreatureMetadata AddCreature(int level = 1, int experience = 0)
    {
        // A new Guid keeps each creature's id distinct; the preferred level and evolution set how
        // the creature is built.
        var creature = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings
        {
            uniqueId = Guid.NewGuid().ToString(),
            onlyDistributables = true,
            prefferedLevel = level,
            prefferedEvolution = 1
        });
        // Experience is set after construction. The creature is appended, so its index in the list
        // is the last one.
        creature.experience = experience;
        GameManager.Data.creatures.Add(creature);
        return creature;
    }

    // The grid slot that shows entry `index` of a list laid out in rows of `wide` and `wide - 1`
    // entries; rows have `slots` slots and the short rows start one slot in.
    private static int Slot(int index, int wide, int slots)
    {
        // Rows alternate between wide and wide - 1 entries. With wide 4 and slots 5, index 5
        // passes the first row of 4 and leaves 1 in row 1, which holds 3, so the slot is 1 * 5 + 1
        // + 1 = 7; the final 1 is the short row's one-slot shift.
        int row = 0;
        while (index >= (row % 2 == 0 ? wide : wide - 1))
        {
            index -= row % 2 == 0 ? wide : wide - 1;
            row++;
        }
        return row * slots + index + row % 2;
    }

    private static void ViewCreature(CreatureMetadata creature)
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerCharacterInventory>");
        // The creature inventory lays out 4 and then 3 creatures in rows of 5 slots, which is why
        // Slot gets 4 and 5 here.
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(creature), 4, 5)}].OnClick");
        TestGame.Do("call ViewCharacterInventory.OnViewCreature");
    }

    private static string Messages => TestGame.Do("show SystemMessages");

    // ---- one test per screen job ----

    [Fact]
    public void SettingsChangesTheUsernameTypedIn()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");

        // The button is enabled for the new name and disabled after the change, when the typed
        // name equals the current one.
        TestGame.Do("set ViewSettings.textNameEnter.text Renamed");
        Assert.Contains("changeUsernameButton  [button]", TestGame.Do("show ViewSettings"));
        TestGame.Do("call ViewSettings.ChangeName");

        Assert.Equal("Renamed", GameManager.Data.player.name);
        Assert.Equal("Renamed", GameManager.Data.userMeta.name);
        // SaveManager.Load rereads the save, proving the name was written and not only changed in
        // memory.
        Assert.Equal("Renamed", SaveManager.Load().player.name);
        Assert.Contains("changeUsernameButton  [button off]", TestGame.Do("show ViewSettings"));
    }

    [Fact]
    public void AudioSliderSetsItsMixerLevelIsSavedWhenTheSettingsCloseAndResetsToFull()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        TestGame.Do("call ViewSettings.OnTabClicked audio");

        // Slider 1 drives the effects mixer: half the slider must give -10 on effectsVolume and a
        // 50% label.
        TestGame.Do("set UISettingsSlider[1].slider.value 0.5");

        Database.Audio.EffectsGroup.audioMixer.GetFloat("effectsVolume", out float volume);
        Assert.Equal(-10f, volume);
        Assert.Contains("\"Sound 50%\"", TestGame.Do("show ViewSettings"));
        // The level reaches the settings file only once the popup closes, so the file is read
        // after Back and a wait.
        TestGame.Do("call ViewSettings.Back");
        TestGame.Do("wait 1");
        Assert.Equal(50, FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings").soundLevel);

        // The slider's reset button puts it back to full.
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        TestGame.Do("call ViewSettings.OnTabClicked audio");
        // GetComponentInChildren with false skips inactive objects, so the press goes to the
        // slider's active button.
        TestGame.Press(UnityEngine.Object.FindObjectsOfType<UISettingsSlider>()[1].GetComponentInChildren<UIButton>(false));
        Database.Audio.EffectsGroup.audioMixer.GetFloat("effectsVolume", out volume);
        Assert.Equal(0f, volume);
        Assert.Contains("\"Sound 100%\"", TestGame.Do("show ViewSettings"));

        // Saving fresh default settings and resetting the mixer undo this test for those that
        // follow.
        new SimpleUserSettingsClass().Save();
        AudioManager.ResetSoundLevels();
    }

    [Fact]
    public void LanguageButtonSwitchesTheLanguageAndMarksItself()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        // The index found here is reused in the asserts, which relies on FindObjectsOfType
        // returning the buttons in the same order each time.
        int german = Array.FindIndex(UnityEngine.Object.FindObjectsOfType<UIChangeLanguageButton>(), b => b.ISO == "de");

        TestGame.Do($"call UIChangeLanguageButton[{german}].OnPointerClick null");

        Assert.Equal("de", LocalizationManager.Language);
        Assert.Equal("de", PlayerPrefs.GetString("language"));
        Assert.True(UnityEngine.Object.FindObjectsOfType<UIChangeLanguageButton>()[german].selectionIndicator.activeSelf);
        // Only one indicator may be lit, so the previous language's mark must turn off.
        Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<UIChangeLanguageButton>().Count(b => b.selectionIndicator.activeSelf));

        // Switching back to English keeps the text asserts of later tests in English.
        LocalizationManager.Instance.ChangeLanguage("en");
    }

    [Fact]
    public void MovementPickerShowsTheKeyboardKeysAndARebindIsSaved()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        TestGame.Do("call ViewSettings.OnTabClicked controls");

        // OnNext moves the picker from the mouse scheme to the keyboard one, which swaps the
        // rebind rows shown.
        TestGame.Do("call UIPicker.OnNext");
        string screen = TestGame.Do("show ViewSettings");
        Assert.Contains("\"Keyboard\"", screen);
        Assert.Contains("MovementKeyboardRebind", screen);
        Assert.DoesNotContain("MovementMouseRebind", screen);

        // The new key must be in the saved bindings file, not only in memory.
        TestGame.Do("call UIKeyRebind.Rebind S");
        Assert.Equal("S", FileSaveManager.LoadSettings<KeyBindingsSettingsClass>("KeyBindingsSettings").GetBinding("move_forward"));
    }

    [Fact]
    public void HudAvatarOpensThePlayersProfileAndShowsTheChosenAvatar()
    {
        Lobby();
        TestGame.Do("call UIMain.OnAvatarPressed");
        Assert.Contains("\"" + GameManager.Data.userMeta.CompactName + "\"", TestGame.Do("show ViewProfile"));

        // Avatar item 1, the second, is saved as avatar_2 and becomes the HUD sprite and the only
        // selected item of the three.
        TestGame.Do("call UIProfileViewAvatarItem[1].OnClick");

        Assert.Equal("avatar_2", PlayerPrefs.GetString("avatar"));
        Assert.Same(Database.Sprites.Avatars.GetSpriteById("avatar_2"), UIMain.Instance.avatar.sprite);
        Assert.Equal(new[] { false, true, false }, UnityEngine.Object.FindObjectsOfType<UIProfileViewAvatarItem>().Select(a => a.SelectionContainer.activeSelf));
    }

    [Fact]
    public void CharacterInfoLevelsUpACreatureWithEnoughExperience()
    {
        Lobby();
        CreatureMetadata creature = AddCreature(1, 100);
        GameManager.Data.player.secondaryCurrency = 1000;
        ViewCreature(creature);

        // With level 1, 100 experience and 1000 coins, the level up costs 50: the result is level
        // 2, 0 experience and 950 coins, both in memory and in the save.
        TestGame.Do("call ViewCharacterInfo.OnLevelUp");

        Assert.Equal(2, creature.level);
        Assert.Equal(0, creature.experience);
        Assert.Equal(950, GameManager.Data.player.secondaryCurrency);
        SaveData saved = SaveManager.Load();
        Assert.Equal(2, saved.GetCreatureById(creature.id).level);
        Assert.Equal(950, saved.player.secondaryCurrency);
        Assert.Contains("\"LVL 2\"", TestGame.Do("show ViewCharacterInfo"));
        Assert.Contains("Your creature reached level 2!", Messages);
    }

    [Fact]
    public void CharacterInfoShowsTheFullNameAndTogglesAllAttributesOrOneOffAndOn()
    {
        Lobby();
        CreatureMetadata creature = AddCreature();
        // Hitpoints are large enough that the first attribute's 5% shows.
        creature.attributes[0].stat = "hitpoints";
        ViewCreature(creature);

        // Pressing the name must show the creature's full name in the tooltip.
        TestGame.Press("creatureName");
        Assert.Contains("\"" + creature.name + "\"", TestGame.Do("show UIBasicInfoTooltip"));

        // The screen dump taken before toggling is the reference: each pair of presses must first
        // change it and then restore it exactly.
        string on = TestGame.Do("show ViewCharacterInfo");
        TestGame.Press("AttributeToggler");
        Assert.NotEqual(on, TestGame.Do("show ViewCharacterInfo"));
        TestGame.Press("AttributeToggler");
        Assert.Equal(on, TestGame.Do("show ViewCharacterInfo"));

        // One attribute alone, off and on.
        TestGame.Press("parts1");
        Assert.NotEqual(on, TestGame.Do("show ViewCharacterInfo"));
        TestGame.Press("parts1");
        Assert.Equal(on, TestGame.Do("show ViewCharacterInfo"));
    }

    [Fact]
    public void EvolvingOpensTheCreatorWithTheCreatureEvolvedAndSaved()
    {
        Lobby();
        // Level 30 and 2500 coins allow evolving. It costs 1000 and leaves 1500.
        CreatureMetadata creature = AddCreature(30);
        GameManager.Data.player.secondaryCurrency = 2500;
        ViewCreature(creature);
        // A creature saved with two attributes only.
        creature.attributes = creature.attributes.Take(2).ToArray();

        // Evolving leads into the Creator scene, which the wait lets load.
        TestGame.Do("call ViewCharacterInfo.OnEvolveUp");
        TestGame.Do("wait 3");

        Assert.Equal("Creator", SceneManager.GetActiveScene().name);
        Assert.Contains("\"Torvono evolved!\"", TestGame.Do("show UICreator"));
        Assert.Equal(2, creature.evolution);
        Assert.Equal(1500, GameManager.Data.player.secondaryCurrency);
        Assert.Equal(2, SaveManager.Load().GetCreatureById(creature.id).evolution);
        BodyBehaviour body = CreatorManager.Instance.creature.Body;
        Assert.NotNull(body.Animator);

        // Evolving the creature shown loads its new body; seed 0 raises the last attribute.
        int rarity = creature.attributes[1].rarity;
        // InitState(0) resets UnityEngine.Random, so the roll inside Evolve gives the same result
        // on every run.
        UnityEngine.Random.InitState(0);
        CreatorManager.Instance.Evolve(creature);
        TestGame.Do("wait 1");
        Assert.Equal(rarity + 1, creature.attributes[1].rarity);
        // A new body object with an animator shows the evolved body was loaded in place of the old
        // one.
        Assert.NotSame(body, CreatorManager.Instance.creature.Body);
        Assert.NotNull(CreatorManager.Instance.creature.Body.Animator);
        // Continue leaves the Creator for the lobby.
        TestGame.Do("call UICreator.OnContinue");
        TestGame.Do("wait 3");
    }

    [Fact]
    public void HatchingAnEggUsesItUpAndOpensTheCreatorWithANewCreature()
    {
        Lobby();
        // The egg is appended last, so its slot is worked out from the last inventory index before
        // the popup opens.
        GameManager.Data.inventory.Add(new Item { itemId = "torvono_egg", uniqueId = "egg-hatch", amount = 1 });
        GameManager.Data.player.secondaryCurrency = 500;
        int creatures = GameManager.Data.creatures.Count;
        string slot = $"call CharacterGridItemSubItem[{Slot(GameManager.Data.inventory.Count - 1, 4, 5)}].OnClick";
        // An alpha release closes the inventory by its button and hatches nothing.
        GameManager.Instance.connectionProfile.extra = "alpha";
        TestGame.Do("call GameManager.PopupOpen<ControllerItemInventory>");
        TestGame.Do(slot);
        string alpha = TestGame.Do("show ViewItemInventory");
        // The alpha flag is cleared right after the screen is read and before the asserts, so a
        // failure cannot leave it set.
        GameManager.Instance.connectionProfile.extra = "";
        Assert.Contains("closeButton  [button]", alpha);
        Assert.DoesNotContain("HatchEgg", alpha);
        TestGame.Press("closeButton");
        TestGame.Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ViewItemInventory>());

        TestGame.Do("call GameManager.PopupOpen<ControllerItemInventory>");
        TestGame.Do(slot);
        TestGame.Press("HatchEgg");
        TestGame.Do("wait 3");

        Assert.Contains("\"New Torvono!\"", TestGame.Do("show UICreator"));
        Assert.Equal(creatures + 1, GameManager.Data.creatures.Count);
        // Hatching takes 100 of the 500 coins and removes the egg from the saved inventory.
        Assert.Equal(400, GameManager.Data.player.secondaryCurrency);
        SaveData saved = SaveManager.Load();
        Assert.Equal(creatures + 1, saved.creatures.Count);
        Assert.DoesNotContain(saved.inventory, item => item.uniqueId == "egg-hatch");
        TestGame.Do("call UICreator.OnContinue");
        TestGame.Do("wait 3");
        Assert.True(GameManager.Instance.UserIsInLobby);
    }

    [Fact]
    public void TeamEditSwapsAChosenCreatureIntoTheActiveTeam()
    {
        Lobby();
        CreatureMetadata newcomer = AddCreature();
        TestGame.Do("call GameManager.PopupOpen<UIControllerTeamInventory>");

        TestGame.Do("call UITeamInventoryItem.Edit");
        TestGame.Do("call UICharacterSelect.OnSelect");
        // The team picker grid holds 3 and then 2 creatures per row in rows of 4 slots, hence Slot
        // with 3 and 4.
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(newcomer), 3, 4)}].OnClick");

        // The swap must reach the team data, the HUD team strip and the saved team.
        Assert.Same(newcomer, GameManager.Data.Team[0]);
        Assert.Same(newcomer, UIMain.Instance.team.characters[0].Data);
        Assert.Equal(newcomer.id, SaveManager.Load().CurrentTeamCreatures[0]);
    }

    [Fact]
    public void TeamsCreatedMadePrimaryAndRemovedAreSaved()
    {
        Lobby();
        string first = GameManager.Data.teamId;
        TestGame.Do("call GameManager.PopupOpen<UIControllerTeamInventory>");

        // The new team is item 1; making it primary changes teamId and saves two teams.
        TestGame.Do("call UIViewTeamInventory.CreateNewTeam");
        TestGame.Do("call UITeamInventoryItem[1].MakePrimary");
        string created = GameManager.Data.teamId;
        Assert.NotEqual(first, created);
        Assert.Equal(created, SaveManager.Load().teamId);
        Assert.Equal(2, SaveManager.Load().teams.Count);

        // The first team is made primary again before item 1 is removed, so only the original team
        // is left in the save.
        TestGame.Do("call UITeamInventoryItem[0].MakePrimary");
        TestGame.Do("call UITeamInventoryItem[1].Remove");
        Assert.Equal(first, SaveManager.Load().teamId);
        Assert.Equal(new[] { first }, SaveManager.Load().teams.Select(t => t.id));
    }

    [Fact]
    public void DungeonSelectPicksThePressedDungeonAndExplainsARewardPressed()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerDungeonSelect>");

        // The path lists dungeon 1, then the row of 3 and 2.
        TestGame.Press(UnityEngine.Object.FindObjectsOfType<DungeonSelectLevelItem>()[2].GetComponent<UIButton>());
        Assert.Contains("selectedTitle  \"Dungeon 2\"", TestGame.Do("show ViewDungeonSelect"));
        Assert.True(UnityEngine.Object.FindObjectsOfType<DungeonSelectLevelItem>()[2].selection.activeSelf);

        // Reward 1 of the selected dungeon is the egg, as its tooltip text shows.
        TestGame.Press(UnityEngine.Object.FindObjectsOfType<UIReward>()[1].GetComponent<UIButton>());
        Assert.Contains("\"Hatches into a new creature.\"", TestGame.Do("show UIBasicInfoTooltip"));

        // With no saved choice, a team above every bracket's levels opens on the last bracket.
        GameManager.PopupCloseAll();
        // Deleting the saved dungeon choice makes the popup pick a bracket from the team's levels.
        File.Delete(FileSaveManager.dataDir + "DungeonData.json");
        var levels = GameManager.Data.Team.ToDictionary(creature => creature, creature => creature.level);
        // The levels are raised to 50 only while the popup opens, and put back from the dictionary
        // before the assert.
        foreach (CreatureMetadata creature in levels.Keys) creature.level = 50;
        TestGame.Do("call GameManager.PopupOpen<ControllerDungeonSelect>");
        foreach (var level in levels) level.Key.level = level.Value;
        Assert.Contains("difficultyText  \"Lvl 15 - 40\"", TestGame.Do("show ViewDungeonSelect"));
    }

    [Fact]
    public void MultiplayerSpendsATearSavesAndLooksForAMatch()
    {
        Lobby();
        GameManager.Data.player.energy = 5;
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        Assert.Contains("\"Multiplayer\"", TestGame.Do("show ViewMultiplayer"));

        // Playing costs one energy, which is saved at once; the popup closes and the Combat scene
        // loads.
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");

        Assert.Equal(4, GameManager.Data.player.energy);
        Assert.Equal(4, SaveManager.Load().player.energy);
        Assert.False(GameManager.CommonUI.Popups.Get<ControllerMultiplayer>().isOpen);
        TestGame.Do("wait 3");
        Assert.Equal("Combat", SceneManager.GetActiveScene().name);
        // Loading Main again puts the game back in the lobby.
        GameManager.LoadScene("Main");
        TestGame.Do("wait 3");
    }

    [Fact]
    public void ArcadeMachineShowsItsCommunityLinks()
    {
        Lobby();

        TestGame.Do("call GameManager.PopupOpen<ControllerArcadeMachine>");

        string screen = TestGame.Do("show ViewArcadeMachine");
        // Both community links from the connection profile must appear in the screen text.
        Assert.Contains(GameManager.Instance.connectionProfile.arcadeDiscordUrl, screen);
        Assert.Contains(GameManager.Instance.connectionProfile.arcadeWebsiteUrl, screen);
    }

    [Fact]
    public void DuelRequestOpensFromAnotherPlayersCreatureInsteadOfItsInfo()
    {
        Lobby();
        // The info opened from plate 1 must offer no level up, and calling its combat handler
        // replaces it with the duel request.
        TestGame.Do("call WorldChatRoomItem[1].OnClick");
        string info = TestGame.Do("show ViewCharacterInfo");
        Assert.Contains("CombatButton  [button off]", info);
        Assert.DoesNotContain("LevelUp", info);

        TestGame.Do("call ViewCharacterInfo.OnButtonCombat");

        Assert.True(GameManager.CommonUI.Popups.Get<ControllerDuelRequest>().isOpen);
        Assert.False(GameManager.CommonUI.Popups.Get<ControllerCharacterInfo>().isOpen);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ValidateRunsTheChosenAnswerAndClosesUnlessKept(bool keepPopup)
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerValidate>");
        string answer = null;
        // The fifth argument sets "no" and the sixth sets "yes". OnPositive must run the sixth,
        // and the popup stays open only when keepPopup is true.
        GameManager.CommonUI.Popups.Get<ControllerValidate>().Initialize("Leave?", "Really leave?", "Yes", "No", () => answer = "no", () => answer = "yes", keepPopup);
        Assert.Contains("\"Really leave?\"", TestGame.Do("show ViewValidate"));

        TestGame.Do("call ViewValidate.OnPositive");

        Assert.Equal("yes", answer);
        Assert.Equal(keepPopup, GameManager.CommonUI.Popups.Get<ControllerValidate>().isOpen);
    }

    [Fact]
    public void PrivacyPolicyAcceptRunsTheCallbackOnceAndCloses()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerPrivacyPolicy>");
        int accepted = 0;
        // A counter rather than a flag shows the callback ran exactly once.
        GameManager.CommonUI.Popups.Get<ControllerPrivacyPolicy>().Initialize(() => accepted++);

        TestGame.Do("call ViewPrivacyPolicy.OnAccepted");

        Assert.Equal(1, accepted);
        Assert.False(GameManager.CommonUI.Popups.Get<ControllerPrivacyPolicy>().isOpen);
    }

    [Fact]
    public void EarlyAccessGateRefusesAWalletWithoutTheNftAndClosesForOneWithIt()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerEarlyAccess>");
        // At this point the wallet holds no token, so access stays denied and the popup offers a
        // reset.
        TestGame.Do("call ViewEarlyAccess.MetamaskSignIn");
        TestGame.Do("wait 1");

        Assert.False(Web3Controller.AccessAllowed);
        string screen = TestGame.Do("show ViewEarlyAccess");
        Assert.Contains("You need a Torvono NFT", screen);
        Assert.Contains("resetButton", screen);
        Assert.True(GameManager.CommonUI.Popups.Get<ControllerEarlyAccess>().isOpen);

        // Reset signs out, so the gate asks to sign in again.
        TestGame.Do("call ViewEarlyAccess.Reset");
        TestGame.Do("wait 1");
        Assert.False(PlayerPrefs.HasKey("web3_account"));
        screen = TestGame.Do("show ViewEarlyAccess");
        Assert.Contains("MetamaskButton", screen);
        Assert.DoesNotContain("You need a Torvono NFT", screen);

        // A log out starts the lobby again, behind the gate.
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        // Logging out rebuilds the lobby with the gate open again, because access is still denied.
        TestGame.Do("call ViewSettings.LogOut");
        TestGame.Do("wait 5");
        Assert.True(GameManager.Instance.UserIsInLobby);
        Assert.True(GameManager.CommonUI.Popups.Get<ControllerEarlyAccess>().isOpen);
        Assert.False(Web3Controller.AccessAllowed);

        // Last, as the wallet keeps its token: the test contract's NFT opens the gate.
        EVM.GiveTestToken(Web3Wallet.Account, "0xCE5936cd45E2d95984a5fB85C066D1449b5d6684", "1");
        TestGame.Do("call ViewEarlyAccess.MetamaskSignIn");
        TestGame.Do("wait 1");

        Assert.True(Web3Controller.AccessAllowed);
        Assert.False(GameManager.CommonUI.Popups.Get<ControllerEarlyAccess>().isOpen);

        // The settings' wallet sign-out shuts the gate again and starts the game anew.
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        // Signing out leaves the lobby at once; after the wait the game restarts with the gate
        // open.
        TestGame.Press("signOutButton");
        Assert.False(Web3Controller.AccessAllowed);
        Assert.False(GameManager.Instance.UserIsInLobby);
        TestGame.Do("wait 3");
        Assert.True(GameManager.Instance.UserIsInLobby);
        Assert.True(GameManager.CommonUI.Popups.Get<ControllerEarlyAccess>().isOpen);
    }

    [Fact]
    public void GameDisabledOpensTheCommunityLinks()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<ControllerGameDisabled>");
        // Opening a URL writes an OpenURL line to standard output, so Console.Out is captured for
        // the two calls and restored before asserting.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);

        TestGame.Do("call ViewGameDisabled.OpenTwitter");
        TestGame.Do("call ViewGameDisabled.OpenDiscord");
        Console.SetOut(console);

        Assert.Contains("OpenURL: " + GameManager.Instance.connectionProfile.twitterUrl, output.ToString());
        Assert.Contains("OpenURL: " + GameManager.Instance.connectionProfile.discoordUrl, output.ToString());
    }

    [Fact]
    public void ReplaysListTheSavedFightsNewestFirst()
    {
        Lobby();
        string folder = Application.persistentDataPath + "/Combat";
        Directory.CreateDirectory(folder);
        // Two fights are written with timestamps 1000 and 2000, so newest first puts New Rival's
        // fight before Old Rival's.
        foreach ((string file, string rival, long time) in new[] { ("old.json", "Old Rival", 1000L), ("new.json", "New Rival", 2000L) })
        {
            var data = new CombatData { initData = new ContractInitData(), timestamp = time };
            data.initData.users.Add(new UserMetadata("me", "Me", false, false, 0));
            data.initData.users.Add(new UserMetadata("rival", rival, true, false, 0));
            File.WriteAllText(Path.Combine(folder, file), JsonUtility.ToJson(data));
        }

        TestGame.Do("call GameManager.PopupOpen<ControllerReplays>");

        // Fights played by other tests are recorded in the same folder.
        string[] titles = UnityEngine.Object.FindObjectsOfType<ReplayListItem>().Select(item => item.title.text).Where(title => title.StartsWith("Me vs ")).ToArray();
        Assert.Equal(new[] { "Me vs New Rival", "Me vs Old Rival" }, titles);
        // The whole Combat folder is deleted afterwards, the fights recorded by other tests
        // included.
        Directory.Delete(folder, true);
    }

    [Fact]
    public void DailyTasksShowProgressAndClaimACompletedOne()
    {
        Lobby();
        int coins = GameManager.Data.player.secondaryCurrency;
        TestGame.Do("call GameManager.PopupOpen<ControllerDailyTasks>");
        // The daily login task is already complete on entering the lobby, shown as 1/1.
        Assert.Contains("\"1/1\"", TestGame.Do("show ViewDailyTasks"));

        TestGame.Do("call DailyTaskItem.OnClaim");

        // Claiming pays 50 coins, checked in the reread save, and marks the task as claimed in its
        // own file.
        Assert.Equal(coins + 50, SaveManager.Load().player.secondaryCurrency);
        var save = FileSaveManager.LoadSettings<DailyQuestsManager.DailyTasksContainer>(DailyQuestsManager.DAILY_TASK_DATA);
        Assert.True(save.GetItemById("daily_login").claimed);
        Assert.Contains("claimed", TestGame.Do("show DailyTaskItem"));
    }

    // ---- the rules and error paths those jobs rest on ----

    [Theory]
    [InlineData("abcd", false)]
    [InlineData("abcde", true)]
    [InlineData("abcdefghijklmno", true)]
    [InlineData("abcdefghijklmnop", false)]
    [InlineData("(current)", false)]
    public void UsernameNeedsFiveToFifteenCharactersAndANewName(string typed, bool accepted)
    {
        // The cases: 4 characters are refused, 5 and 15 accepted, 16 refused, and the current name
        // refused as unchanged.
        Lobby();
        string before = GameManager.Data.player.name;
        // "(current)" is replaced by the player's name at run time, because InlineData values must
        // be constants.
        if (typed == "(current)") typed = before;
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");

        TestGame.Do("set ViewSettings.textNameEnter.text " + typed);
        Assert.Contains(accepted ? "changeUsernameButton  [button]" : "changeUsernameButton  [button off]", TestGame.Do("show ViewSettings"));
        TestGame.Do("call ViewSettings.ChangeName");

        Assert.Equal(accepted ? typed : before, GameManager.Data.player.name);
        if (!accepted)
        {
            Assert.Contains("This name is not valid", Messages);
            // A refused name also clears the input field.
            Assert.Contains("[input \"\"]", TestGame.Do("show ViewSettings"));
        }
        // The name is set back through the connection, so later tests find the original name.
        GameManager.Connection.ChangeUsername(before);
    }

    [Fact]
    public void LevelUpEvolveAndHatchAreRefusedWithoutEnoughCoins()
    {
        Lobby();
        // Level 30 and 3000 experience leave coins as the only thing short: with 10 coins, level
        // up, evolving and hatching must all be refused.
        CreatureMetadata creature = AddCreature(30, 3000);
        GameManager.Data.inventory.Add(new Item { itemId = "torvono_egg", uniqueId = "egg-kept", amount = 1 });
        GameManager.Data.player.secondaryCurrency = 10;
        ViewCreature(creature);

        TestGame.Do("call ViewCharacterInfo.OnLevelUp");
        TestGame.Do("call ViewCharacterInfo.OnEvolveUp");
        // Back closes the info before the item inventory opens for the hatch attempt.
        TestGame.Do("call ViewCharacterInfo.Back");
        TestGame.Do("call GameManager.PopupOpen<ControllerItemInventory>");
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.inventory.Count - 1, 4, 5)}].OnClick");
        TestGame.Do("call ViewItemInventory.OnHatchEgg");
        TestGame.Do("wait 1");

        Assert.Equal(30, creature.level);
        Assert.Equal(1, creature.evolution);
        Assert.Contains(GameManager.Data.inventory, item => item.uniqueId == "egg-kept");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(10, GameManager.Data.player.secondaryCurrency);
        Assert.Contains("\"Not enough Coins\"", Messages);
        // The refusal must name coins only, not gems.
        Assert.DoesNotContain("Gems", Messages);
        // The kept egg is removed so later tests start without it.
        GameManager.Data.RemoveInventoryItem("egg-kept");
    }

    [Fact]
    public void LevelUpBadgeIsHiddenAtTheMaximumLevel()
    {
        Lobby();
        CreatureMetadata creature = AddCreature(99);
        // Experience at TargetExperience would allow a level up below the maximum; at level 99
        // neither the badge nor the button may show.
        creature.experience = creature.TargetExperience;
        ViewCreature(creature);

        string info = TestGame.Do("show ViewCharacterInfo");

        Assert.DoesNotContain("notifTargetLevelUp", info);
        Assert.DoesNotContain("  LevelUp  [button", info);
    }

    [Fact]
    public void CharacterInfoArrowsWrapAroundTheCollection()
    {
        Lobby();
        AddCreature();
        ViewCreature(GameManager.Data.creatures[0]);

        // From index 0, left wraps to the last creature and right wraps back to the first.
        TestGame.Do("call ViewCharacterInfo.OnLeft");
        Assert.Contains($"\"{GameManager.Data.creatures[^1].CompactName}\"", TestGame.Do("show ViewCharacterInfo"));
        TestGame.Do("call ViewCharacterInfo.OnRight");
        Assert.Contains($"\"{GameManager.Data.creatures[0].CompactName}\"", TestGame.Do("show ViewCharacterInfo"));

        // Back returns to the creature inventory the info was opened from.
        TestGame.Do("call ViewCharacterInfo.Back");
        Assert.True(GameManager.CommonUI.Popups.Get<ControllerCharacterInventory>().isOpen);
    }

    [Fact]
    public void TeamEditTakesOneSwapPerSelectionAndRefusesADuplicate()
    {
        Lobby();
        CreatureMetadata first = AddCreature();
        CreatureMetadata second = AddCreature();
        TestGame.Do("call GameManager.PopupOpen<UIControllerTeamInventory>");
        TestGame.Do("call UITeamInventoryItem.Edit");

        TestGame.Do("call UICharacterSelect.OnSelect");
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(first), 3, 4)}].OnClick");
        // One OnSelect allows one swap, so this second click in the same selection is ignored.
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(second), 3, 4)}].OnClick");
        Assert.Same(first, GameManager.Data.Team[0]);

        TestGame.Do("call UICharacterSelect.OnSelect");
        // Choosing first again while it is already in the team is refused with a message and
        // leaves the selection open, so the next click on second swaps it in.
        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(first), 3, 4)}].OnClick");
        Assert.Same(first, GameManager.Data.Team[0]);
        Assert.Contains("Creature is already in the team", Messages);

        TestGame.Do($"call CharacterGridItemSubItem[{Slot(GameManager.Data.creatures.IndexOf(second), 3, 4)}].OnClick");
        Assert.Same(second, GameManager.Data.Team[0]);
    }

    [Fact]
    public void TheLastTeamCannotBeRemoved()
    {
        Lobby();
        TestGame.Do("call GameManager.PopupOpen<UIControllerTeamInventory>");
        Assert.Single(GameManager.Data.teams);

        // With only one team, Remove must keep it and post the notice.
        TestGame.Do("call UITeamInventoryItem.Remove");

        Assert.Single(GameManager.Data.teams);
        Assert.Contains("Need at least one team", Messages);
    }
}
