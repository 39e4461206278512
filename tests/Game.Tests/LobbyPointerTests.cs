using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// The lobby by pointer and by trigger: world clicks through the example's host, and the objects of
/// scene Main that the player's creature walks onto.
/// </summary>
public class LobbyPointerTests
{
    /// <summary>The player stands in the lobby with no popup open (LobbyTests' setup).</summary>
    public LobbyPointerTests() => new LobbyTests();

    private static WorldCreatureController PlayerCreature => GameManager.RoomManager.GetCreatureById(GameManager.Data.player.id);

    private static NavMeshAgent Agent => PlayerCreature.GetComponent<NavMeshAgent>();

    private static Vector3 PlateOf(string name) => GameObject.Find(name).transform.position;

    /// <summary>Puts the creature at a point, standing, as Teleport does, and lets the camera follow it.</summary>
    private static void StandAt(Vector3 point)
    {
        Agent.SetDestination(point);
        Agent.Warp(point);
        TestGame.Do("wait 0.2");
    }

    /// <summary>A mouse click on the screen point where the main camera sees that world point.</summary>
    private static void Click(Vector3 world)
    {
        Vector3 screen = MainManager.Instance.MainCamera.WorldToScreenPoint(world);
        TestGame.Do(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", screen.x, screen.y));
    }

    [Fact]
    public void ClickingTheGroundWalksTheCreatureThereAndSendsItsPosition()
    {
        StandAt(new Vector3(0, 1, 14));
        var ground = new Vector3(6.5f, 0, 16.5f);

        Click(ground);

        Assert.True(Vector3.Distance(ground + Vector3.up, Agent.destination) < 0.01f);
        Assert.Equal(6f, GameManager.Data.userMeta.x);
        Assert.Equal(16f, GameManager.Data.userMeta.z);
        TestGame.Do("wait 2");
        Assert.Equal(Agent.destination, PlayerCreature.transform.position);

        // A short walk: no footstep starts once the creature stands, so each one playing began
        // before it stopped, half a second ago.
        Click(ground + new Vector3(0, 0, -2));
        while (Agent.remainingDistance > 0f)
        {
            TestGame.Do("wait 0.03");
        }
        TestGame.Do("wait 0.5");
        Assert.All(Object.FindObjectsOfType<AudioSource>().Where(source => source.isPlaying && source.clip.name.StartsWith("Foot")),
            footstep => Assert.True(footstep.time > 0.45f));
    }

    [Fact]
    public void TheMoveTargetsEyeTurnsToACreatureSlightlyAside()
    {
        var pointer = new GameObject("MoveTarget").AddComponent<TargetPointer>();
        pointer.mainRenderer = pointer.gameObject.AddComponent<MeshRenderer>();
        pointer.prefabMaterial = new Material();
        pointer.system = pointer.gameObject.AddComponent<ParticleSystem>();
        pointer.eyeObj = new GameObject("Eye");
        pointer.eyeObj.transform.SetParent(pointer.transform);
        pointer.transform.position = PlayerCreature.transform.position + new Vector3(1, 0, -6);

        pointer.ShowArrow("move", PlayerCreature);
        TestGame.Do("wait 0.1");

        // About 10 degrees to the creature's side (350), not turned the full 45 (315).
        Assert.InRange(pointer.eyeObj.transform.localEulerAngles.y, 349f, 352f);
        Object.Destroy(pointer.gameObject);
    }

    [Fact]
    public void APortalPlateOpensItsPopupOnceTheCreatureStandsStillOnIt()
    {
        Vector3 plate = PlateOf("PortalPlateMultiplayer");
        StandAt(plate + new Vector3(0, 1, -3));

        Click(plate + new Vector3(0, 0.1f, 0.9f));
        while (Agent.remainingDistance > 0f)
        {
            Assert.False(GameManager.CommonUI.Popups.AnyPopupIsOpen);
            TestGame.Do("wait 0.03");
        }
        TestGame.Do("wait 0.5");

        Assert.NotNull(Object.FindObjectOfType<ViewMultiplayer>());
    }

    [Fact]
    public void TheNearestHitDecidesAClickAndEmptySkyIsNoClick()
    {
        StandAt(new Vector3(8, 1, 30));
        Vector3 before = PlayerCreature.transform.position;

        // The ray meets the arcade machine before the ground behind it: the machine is used, nothing is walked to.
        Click(GameObject.Find("ArcadeMachine").transform.position + Vector3.up);
        Assert.NotNull(Object.FindObjectOfType<ViewArcadeMachine>());
        GameManager.PopupCloseAll();
        TestGame.Do("wait 1");

        TestGame.Do("click 960 1075");
        TestGame.Do("wait 1");
        Assert.Equal(before, PlayerCreature.transform.position);
        Assert.False(GameManager.CommonUI.Popups.AnyPopupIsOpen);
    }

    [Fact]
    public void APlateIsEnteredOnceWhileStoodOnAndAgainAfterLeavingIt()
    {
        Vector3 plate = PlateOf("PortalPlateDungeon");
        StandAt(plate + Vector3.up);
        TestGame.Do("wait 1");
        Assert.NotNull(Object.FindObjectOfType<ViewOpponents>());

        GameManager.PopupCloseAll();
        TestGame.Do("wait 2");
        Assert.False(GameManager.CommonUI.Popups.AnyPopupIsOpen);

        StandAt(plate + new Vector3(0, 1, -3));
        StandAt(plate + Vector3.up);
        TestGame.Do("wait 1");
        Assert.NotNull(Object.FindObjectOfType<ViewOpponents>());
    }

    [Fact]
    public void ATeleportPutsTheCreatureAtItsOtherSideAndNotBack()
    {
        Vector3 entry = PlateOf("TeleportIn"), exit = PlateOf("TeleportOut");
        StandAt(entry + Vector3.up);
        TestGame.Do("wait 2");

        Assert.Equal(exit + Vector3.up, PlayerCreature.transform.position);

        // A plate laid at the exit opens its popup, even when a collider without an activatable
        // object comes in while the creature waits there.
        Transform plate = GameObject.Find("PortalPlateDungeon").transform;
        Vector3 plateHome = plate.position;
        plate.position = exit;
        TestGame.Do("wait 0.1");
        var puddle = new GameObject("Puddle").AddComponent<BoxCollider>();
        puddle.isTrigger = true;
        puddle.transform.position = exit;
        TestGame.Do("wait 1");
        bool opened = Object.FindObjectOfType<ViewOpponents>() != null;
        Object.Destroy(puddle.gameObject);
        plate.position = plateHome;

        Assert.True(opened);
    }
}
