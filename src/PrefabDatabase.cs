/*
 * Gathers prefab references and placement offsets into one asset. Ability effects and dungeon spin
 * effects are kept in string-keyed dictionaries, and footstep particle entries are keyed by
 * surface name. Both lookups return null rather than throwing when the id is empty or unknown, or
 * when the ability dictionary is unassigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "Prefabs Database", menuName = "Scriptable objects/Database/Prefabs", order = 0)]
public class PrefabDatabase : ScriptableObject
{
    public VideoClip introVideo;
    public TrajectoryRenderer TrajectoryRenderer;
    public AbilityEffectsContainer Effects;
    public TargetPointer MoveTarget;
    public List<FootstepToId> FootstepParticles;
    public GameObject Chest;
    public Vector3 startOffset = new Vector3(0f, 0f, 0f);
    public Vector3 endOffset = new Vector3(0f, 0f, 0f);
    public Vector3 startOffsetRotation = new Vector3(0f, 0f, 0f);
    public Vector3 endOffsetRotation = new Vector3(0f, 0f, 0f);
    public Vector3 startOffsetBoss = new Vector3(0f, 0f, 0f);
    public Vector3 endOffsetBoss = new Vector3(0f, 0f, 0f);
    public Vector3 startOffsetBossRotation = new Vector3(0f, 0f, 0f);
    public Vector3 endOffsetBossRotation = new Vector3(0f, 0f, 0f);
    public DungeonSpinEffects DungeonSpinFxes;

    public GameObject ClickCatcher;

    public GameObject GetAbilityPrefab(string id) 
    {
        if (string.IsNullOrEmpty(id)) 
        {
            return null;
        }

        // ContainsKey is checked before indexing, so an unknown id returns null.
        if (Effects != null && Effects.ContainsKey(id)) 
        {
            return Effects[id];
        }    

        return null;
    }
    
    public FootstepToId GetFootstepPrefab(NavMeshAgentBehaviour.WorldSurfaceType surface) {

        // The enum value's name is the key, so a surface matches only an entry whose id equals
        // that name exactly.
        var surfaceAsString = surface.ToString();

        for (var i = 0; i < FootstepParticles.Count; i++) {
            if (FootstepParticles[i].id == surfaceAsString) {
                return FootstepParticles[i];
            }
        }
        return null;
    }
}

[System.Serializable]
public class FootstepToId {
    public string id;
    public string poolingId;
    public float spawnOffset = 0.15f;
}

[System.Serializable]
public class AbilityEffectsContainer : SerializableDictionary<string, GameObject> 
{
    
}

[System.Serializable]
public class DungeonSpinEffects : SerializableDictionary<string, GameObject> 
{
    
}
