/*
 * Drives the running game's lobby through TestGame commands, button presses and direct calls, then
 * checks what the chat list, the name plates over creatures, popups, music and the save show. The
 * constructor puts the game back in the Main scene with every popup closed, so a test may leave
 * popups open. A test must undo any other change it makes. Plate, ChatList, Music and
 * PlayerCreature reread live scene state on each access, so an assert after a step sees that
 * step's effect.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>The player stands in the lobby with no popup open.</summary>
    public LobbyTests()
    {
        // xUnit creates a new instance for every test, so this runs before each one. The scene is
        // reloaded only when a previous test left the lobby, and the waits let the load and the
        // closing popups finish.
        TestGame.Start();
        if (!GameManager.Instance.UserIsInLobby)
        {
            GameManager.LoadScene("Main");
            TestGame.Do("wait 3");
        }
        GameManager.PopupCloseAll();
        TestGame.Do("wait 2");
    }

    private static string PlayerId => GameManager.Data.player.id;

    private static WorldCreatureController PlayerCreature => GameManager.RoomManager.GetCreatureById(PlayerId);

    /// <summary>
    /// Single throws when the scene holds no plate, or more than one, for the user, so a missing or
    /// duplicated plate fails the test here rather than in a later assert.
    /// </summary>
    private static WorldChatRoomItem Plate(string userId) =>
        UnityEngine.Object.FindObjectsOfType<WorldChatRoomItem>().Single(item => item.User.id == userId);

    /// <summary>
    /// This is the chat list as the show command prints it, rich-text tags included, which is why
    /// asserts match fragments such as a name followed by &lt;/link&gt;.
    /// </summary>
    private static string ChatList => TestGame.Do("show UIChatroom");

    /// <summary>The music track playing now, by name.</summary>
    private static string Music => GameManager.Audio.GetComponentsInChildren<AudioSource>()
        .Where(source => source.isPlaying && source.outputAudioMixerGroup == Database.Audio.BackgroundGroup)
        .Select(source => source.name).SingleOrDefault();

    [Fact]
    public void PlayersMessageAndEmojiShowInTheChatAndOverTheirCreature()
    {
        // Setting the text alone sends it, as the asserts show: the field ends empty and the line
        // appears both in the list and over the player's plate. The second emoji item is expected
        // to be the laugh sprite.
        TestGame.Do("set UIChatInputContainer.InputField.text Hello lobby");
        TestGame.Press("EmojiButton");
        TestGame.Do("call UIEmojiItem[1].OnClick");

        Assert.Contains(GameManager.Data.player.name + "</link></color>: Hello lobby", ChatList);
        Assert.Equal("Hello lobby", Plate(PlayerId).TemplateItem.chatText.text);
        Assert.Equal(Database.Sprites.Emojis.GetSpriteById("laugh"), Plate(PlayerId).emojiSprite.sprite);
        Assert.Equal("", UnityEngine.Object.FindObjectOfType<UIChatInputContainer>().InputField.text);

        // The stamp is the hour and minute on the 24-hour clock in a 12-hour culture too; a system
        // line is stamped in UTC.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // en-US uses a 12-hour clock, so the stamp must still come out in 24-hour form. The
        // previous culture is restored right after the call, before the assert can fail.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        // A system message has no sender, so the list labels it System in its own colour.
        RoomManager.NewChatMessage(new IncomingChatMessageWrapper { isSystemMessage = true, message = "Good evening", timestamp = 75900000 }, false);
        CultureInfo.CurrentCulture = culture;
        Assert.Contains("[21:05] <color=#FFD3FF>System</color>: Good evening", ChatList);
    }

    [Fact]
    public void TeamStripOpensItsCreatureAndOfflineNoTeamsAndTheChatSizeButtonGrowsTheChat()
    {
        // Pressing the team strip's character opens its info popup, which must show that
        // character's compact name.
        TestGame.Press("UICharacterSelect");
        Assert.Contains($"creatureName  \"{UnityEngine.Object.FindObjectOfType<UICharacterSelect>().Data.CompactName}\"", TestGame.Do("show ViewCharacterInfo"));
        GameManager.PopupCloseAll();

        // While offline, the team button only posts a disabled notice and leaves the team
        // inventory closed.
        TestGame.Press("Team");
        Assert.Contains("This feature is disabled", TestGame.Do("show SystemMessages"));
        Assert.False(GameManager.CommonUI.Popups.Get<UIControllerTeamInventory>().isOpen);

        // From the middle size to the top one.
        TestGame.Press("ChatResizeButton");
        TestGame.Press("ChatResizeButton");
        Assert.Equal(0.61f, ((RectTransform)UnityEngine.Object.FindObjectOfType<UIChatroom>().transform).anchorMax.y);
    }

    [Fact]
    public void ClickingANameInTheChatOpensThatCreature()
    {
        TestGame.Do("set UIChatInputContainer.InputField.text Look at mine");
        // Last picks the newest line ending in the typed text, so identical lines from earlier
        // tests are passed over.
        TMP_Text line = UnityEngine.Object.FindObjectsOfType<ChatItem>().Select(item => item.content).Last(text => text.text.EndsWith("Look at mine"));
        var rect = (RectTransform)line.transform;

        // The name follows the "[hh:mm] " stamp: its first character is the ninth of the line.
        TestGame.Do($"click {rect.position.x + rect.rect.x + 85} {rect.position.y + rect.rect.y + rect.rect.height - 10}");

        Assert.True(GameManager.CommonUI.Popups.Get<ControllerCharacterInfo>().isOpen);
        // The clicked name is the player's own, so the info must show the player's creature.
        Assert.Contains($"creatureName  \"{PlayerCreature.MetaData.CompactName}\"", TestGame.Do("show ViewCharacterInfo"));
    }

    [Fact]
    public void BotsChatAndWalkAroundTheLobby()
    {
        var bots = CrossSceneData.lobbyContract.items;
        // Positions are recorded before the wait so the assert can show that at least one bot
        // moved.
        var before = bots.ToDictionary(bot => bot.id, bot => GameManager.RoomManager.GetCreatureById(bot.id).transform.position);
        // A server that has not connected yet has no bots to move.
        var unconnected = new GameObject("Unconnected").AddComponent<Torvono.Sandbox.SandboxServer>();
        // Console.Error is redirected for the wait, so anything written to it, the unconnected
        // server included, fails the final assert. It is restored before cleanup so later output
        // goes to the real stream.
        var errors = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(errors);

        TestGame.Do("wait 30");
        Console.SetError(console);
        UnityEngine.Object.Destroy(unconnected.gameObject);

        // Contains with a predicate needs only one bot to have moved and one bot to have chatted
        // during the thirty seconds.
        Assert.Contains(bots, bot => GameManager.RoomManager.GetCreatureById(bot.id).transform.position != before[bot.id]);
        Assert.Contains(bots, bot => ChatList.Contains(bot.CompactName + "</link>"));
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void ChoosingAnotherActiveCreatureReplacesItInTheWorld()
    {
        // The extra creature makes sure FindIndex finds one that is not selected; with only the
        // selected creature it would return -1.
        GameManager.Data.creatures.Add(new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings { uniqueId = Guid.NewGuid().ToString(), prefferedLevel = 1, prefferedEvolution = 1 }));
        WorldCreatureController worldCreature = PlayerCreature;
        int other = GameManager.Data.creatures.FindIndex(creature => creature.id != GameManager.Data.selectedCreature);

        TestGame.Do("call GameManager.PopupOpen<ControllerCharacterInventory>");
        TestGame.Do($"call CharacterGridItemSubItem[{other}].OnClick");
        TestGame.Do("call ViewCharacterInventory.OnAssign");

        string chosen = GameManager.Data.creatures[other].id;
        Assert.Equal(chosen, SaveManager.Load().selectedCreature);
        // The world object is kept and given the new metadata, so the controller, the plate's
        // target and the navigation controller must all still be that same object.
        Assert.Same(worldCreature, PlayerCreature);
        Assert.Equal(chosen, PlayerCreature.MetaData.id);
        Assert.Same(PlayerCreature.transform, Plate(PlayerId).WorldTransform);
        Assert.Same(PlayerCreature, MainManager.Instance.navigationManager.Controller);
    }

    [Fact]
    public void UsingTheDungeonPortalOpensDungeonSelect()
    {
        // Interacting with the portal as the navigation controller acts as the player stepping
        // into it.
        MainManager.Instance.dungeonsPortal.OnInteract(MainManager.Instance.navigationManager.Controller);
        TestGame.Do("wait 1");

        Assert.True(GameManager.CommonUI.Popups.Get<ControllerDungeonSelect>().isOpen);
        Assert.Contains("selectedTitle  \"Dungeon 1\"", TestGame.Do("show ViewDungeonSelect"));
    }

    [Fact]
    public void MusicFollowsTheScene()
    {
        // Only sources on the background mixer group that are playing count, so sound effects do
        // not affect the name.
        Assert.Equal("MenuMusic", Music);

        MainManager.Instance.dungeonsPortal.OnInteract(MainManager.Instance.navigationManager.Controller);
        TestGame.Do("wait 3");
        Assert.Equal("DungeonViewBackground", Music);

        // Closing the dungeon popup must bring the lobby track back once the wait has passed.
        GameManager.PopupCloseAll();
        TestGame.Do("wait 3");
        Assert.Equal("MenuMusic", Music);
    }

    [Fact]
    public void LoggingOutAndInRebuildsTheLobbyOnOneServer()
    {
        // The id is kept to prove the same player returns. The thirty-second wait covers logging
        // out, reconnecting and rebuilding the lobby.
        string player = PlayerId;

        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        TestGame.Do("call ViewSettings.LogOut");
        TestGame.Do("wait 30");

        Assert.True(GameManager.Instance.UserIsInLobby);
        Assert.Equal(player, PlayerId);
        Assert.NotNull(PlayerCreature);
        // Single means logging in again reused the connection's server instead of adding a second
        // one.
        Assert.Single(GameManager.Connection.GetComponentsInChildren<Torvono.Sandbox.SandboxServer>());
        // Only the two welcome lines come from no one in the room.
        Assert.Equal(2, Regex.Matches(ChatList, "System</color>").Count);
    }

    [Fact]
    public void RestartingTheGameFindsTheSamePlayerAndCreatures()
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerSettings>");
        TestGame.Do("set ViewSettings.textNameEnter.text Restarter");
        TestGame.Do("call ViewSettings.ChangeName");
        // The first creature's name is read before the restart so it can be found in the restarted
        // game's screen text.
        string first = GameManager.Data.creatures[0].name;

        (string screen, string errors) = TestGame.StartApart("wait 3\nshow WorldChatRoomItem\ncall GameManager.PopupOpen<ControllerCharacterInventory>\nshow ViewCharacterInventory\n", Application.persistentDataPath);

        // screen joins the output of every show command in the script, so the header and the
        // creature name are both searched in one string.
        Assert.Contains("header  \"Restarter\"", screen);
        Assert.Contains("creatureName  \"" + first + "\"", screen);
        Assert.Equal("", errors);
    }

    [Theory]
    [InlineData("   ")]
    [InlineData("/anim wave")]
    [InlineData("<emoji>:heart")]
    public void OnlyPlainTextBecomesAChatLine(string typed)
    {
        // Counting this player's lines before and after typing shows whether the typing added one.
        string ownLine = GameManager.Data.player.name + "</link>";
        int lines = Regex.Matches(ChatList, ownLine).Count;
        // The bubble is hidden and the emoji cleared first, so any change seen afterwards comes
        // from the typed text.
        Plate(PlayerId).TemplateItem.gameObject.SetActive(false);
        Plate(PlayerId).emojiSprite.sprite = null;

        TestGame.Do("set UIChatInputContainer.InputField.text " + typed);

        Assert.Equal(lines, Regex.Matches(ChatList, ownLine).Count);
        Assert.False(Plate(PlayerId).TemplateItem.gameObject.activeSelf);
        // For the heart command the emoji must become the heart sprite; for the other inputs it
        // must be anything but the heart.
        Assert.Equal(typed == "<emoji>:heart", Plate(PlayerId).emojiSprite.sprite == Database.Sprites.Emojis.GetSpriteById("heart"));
    }

    [Fact]
    public void ASystemMessageShowsAsSystemInTheListOnly()
    {
        // An empty sender id makes this a system message.
        GameManager.RoomManager.NewMessageReceived("", "Server restarts soon");
        TestGame.Do("wait 1");

        Assert.Contains("System</color>: Server restarts soon", ChatList);
        // No bubble in the world may show the text, since no creature sent it.
        Assert.DoesNotContain("Server restarts soon", TestGame.Do("show WorldChatController"));
    }

    [Fact]
    public void BubblesOfCreaturesFarFromThePlayerAreHidden()
    {
        var agent = PlayerCreature.GetComponent<UnityEngine.AI.NavMeshAgent>();
        Vector3 home = agent.transform.position;

        // 200 units along x puts the player far from every bot. The state is read and the player
        // warped home before asserting, so a failure does not leave it far away.
        agent.Warp(home + new Vector3(200, 0, 0));
        TestGame.Do("wait 1");
        bool ownShown = Plate(PlayerId).Content.gameObject.activeSelf;
        // Any runs over every lobby bot, so a single visible bubble fails the test.
        bool anyBotShown = CrossSceneData.lobbyContract.items.Any(bot => Plate(bot.id).Content.gameObject.activeSelf);
        agent.Warp(home);
        TestGame.Do("wait 1");

        Assert.True(ownShown);
        Assert.False(anyBotShown);

        // Near, but behind the camera zoomed in to its closest: hidden as well.
        string botId = CrossSceneData.lobbyContract.items[0].id;
        var botAgent = GameManager.RoomManager.GetCreatureById(botId).GetComponent<UnityEngine.AI.NavMeshAgent>();
        Vector3 botHome = botAgent.transform.position;
        // Zoom 0 is the closest. The zoom is set back to 0.5 and the bot warped home only after
        // its bubble state has been read.
        TestGame.Do("call MainViewCameraController.SetCameraZoom 0");
        botAgent.Warp(home + new Vector3(0, 0, -14.5f));
        TestGame.Do("wait 0.1");
        bool behindShown = Plate(botId).Content.gameObject.activeSelf;
        TestGame.Do("call MainViewCameraController.SetCameraZoom 0.5");
        botAgent.Warp(botHome);

        Assert.False(behindShown);
    }

    [Fact]
    public void APassedRefillTimeRefillsEnergyAndCountsToTheNextDay()
    {
        // Zero energy and a refresh time of 1, long past, make opening dungeon select run the
        // refill.
        GameManager.Data.player.energy = 0;
        GameManager.Data.player.energyRefreshTime = 1;

        MainManager.Instance.dungeonsPortal.OnInteract(MainManager.Instance.navigationManager.Controller);
        TestGame.Do("wait 1");

        Assert.Equal(GameManager.Instance.Config.MAX_ENERGY, GameManager.Data.player.energy);
        Assert.Equal(TimeUtility.StartOfNextDateTimestamp(), GameManager.Data.player.energyRefreshTime);
        // The timer must show hours, minutes and seconds with two digits each.
        Assert.Matches("RefillTimer\\s+text  \"\\d\\d:\\d\\d:\\d\\d\"", TestGame.Do("show ViewDungeonSelect"));
    }
}
