using UnityEngine;

/// <summary>
/// The lobby scene's references: its cameras, the dungeon view and the player's navigation.
/// </summary>
public class MainManager : MonoBehaviour
{
    public static MainManager Instance { get; private set; }

    public NavigationController navigationManager;
    public Camera MainCamera;
    public Camera DungeonCamera;
    public GameObject DungeonView;
    public Transform[] dungeonPositions;
    public Portal dungeonsPortal;
    public Transform dungeonAnimationTarget;

    /// <summary>
    /// The dungeon camera's resting place, which the dungeon view eases it back to.
    /// </summary>
    public Vector3 originalPosOfDungeonCamera { get; private set; }

    private void Awake()
    {
        Instance = this;
        originalPosOfDungeonCamera = DungeonCamera.transform.localPosition;
        DungeonView.SetActive(false);
    }
}
