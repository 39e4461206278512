using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One dungeon stage's ground piece: its spawn and camera points, the gates to the next stage,
/// the objects that open as the party enters or leaves, and the reward chest.
/// </summary>
public class WorldTile : MonoBehaviour
{
    [System.Serializable]
    public class TilePositions
    {
        public Transform TeamASpawn;
        public Transform TeamBSpawn;
        public Transform TeamBBossSpawn;
        public Transform CameraPosition;
        public Transform CameraBossPosition;
        public Transform MapEnd;
        public GameObject TeamA;
        public GameObject TeamB;
    }

    public TilePositions positions;
    public WorldTileSettings settings;
    public Animator Gates;
    public float MapSize;
    public NavMeshAgentBehaviour.WorldSurfaceType surface;

    public List<Animator> onEnterObjects;
    public List<Animator> onLeaveObjects;
    public ChestController chest;

    /// <summary>
    /// Readies a tile taken from the pool for its stage: the chest waits hidden until a reward
    /// opens it.
    /// </summary>
    public void Initialize()
    {
        if (chest != null)
        {
            chest.gameObject.SetActive(false);
        }
    }

    public void OpenGates()
    {
        Gates.SetTrigger("Open");
    }

    public void OpenOnEnterObjects(float delay)
    {
        Open(onEnterObjects, delay);
    }

    public void OpenOnLeaveObjects(float delay)
    {
        Open(onLeaveObjects, delay);
    }

    public void ResetOnEnterObjects()
    {
        ResetObjects(onEnterObjects);
    }

    public void ResetOnLeaveObjects()
    {
        ResetObjects(onLeaveObjects);
    }

    public void OnOpenChest(ContractGameFinish gameFinish)
    {
        chest.gameObject.SetActive(true);
        chest.Initialize(gameFinish);
    }

    private void Open(List<Animator> objects, float delay)
    {
        LeanTween.delayedCall(delay, () =>
        {
            foreach (Animator animator in objects)
            {
                animator.SetTrigger("Open");
            }
        });
    }

    private void ResetObjects(List<Animator> objects)
    {
        foreach (Animator animator in objects)
        {
            animator.ResetTrigger("Open");
            animator.Rebind();
        }
    }
}
