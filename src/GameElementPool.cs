/*
 * Recycles GameObjects through per-id queues of inactive instances that live under one persistent
 * pool object. Awake keeps the first instance across scene loads and prewarms each entry in
 * GamePoolingData. GetObject dequeues a parked object or instantiates a new one, and
 * ReturnWorldObject deactivates an object and queues it again under its PrefabId. Pooling is a
 * static shortcut to the same instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameElementPool : MonoBehaviour
{
    [SerializeField] private bool ignorePooling;
    /// <summary>
    /// Prewarm queues are keyed by each entry's genericId, while lookups and returns use
    /// PrefabId.Id.
    /// </summary>
    public Dictionary<string, Queue<GameObject>> PoolDictionary { get; set; }
    public GamePoolingData _database;
    public static GameElementPool Instance;

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            PoolDictionary = new Dictionary<string, Queue<GameObject>>();
            for (int i = 0; i < _database.Objects.Length; i++)
            {
                // Entries that share a genericId share one queue, so their initial amounts add up.
                if (!PoolDictionary.Keys.Contains(_database.Objects[i].genericId))
                {
                    PoolDictionary.Add(_database.Objects[i].genericId, new Queue<GameObject>());
                }

                Queue<GameObject> queue = PoolDictionary[_database.Objects[i].genericId];
                for (int j = 0; j < _database.Objects[i].initialAmount; j++)
                {
                    GameObject newObj = Instantiate(_database.Objects[i].Prefab.gameObject);
                    PrefabId id = newObj.GetComponent<PrefabId>();

                    if(id == null) 
                        id = newObj.AddComponent<PrefabId>();

                    newObj.transform.SetParent(transform);
                    // Parked far off and inactive until GetObject hands it out.
                    newObj.transform.position = new Vector3(10000, 10000, 10000);
                    newObj.SetActive(false);
                    id.AsignId(_database.Objects[i].Id);
                    newObj.name = string.Format("[{0}]{1}", newObj.GetInstanceID(), _database.Objects[i].Prefab.name);
                    queue.Enqueue(newObj);
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ReturnWorldObject(GameObject ob)
    {
        if (ob == null)
            return;

        PrefabId id = ob.GetComponent<PrefabId>();

        if (id == null || ob == null || ob.transform == null || gameObject == null || gameObject.transform == null)
            return;

        // With ignorePooling set, the object is left active and in place rather than being queued
        // again.
        if (ignorePooling) return;
        if (id != null && !string.IsNullOrEmpty(id.Id))
        {
            PoolDictionary[id.Id].Enqueue(ob);
        }

        ob.transform.SetParent(gameObject.transform);
        ob.gameObject.SetActive(false);
    }

    public GameObject GetObject(string id)
    {
        // A fresh object is created only when the queue is missing or empty, and that object goes
        // straight to the caller without entering any queue.
        if (PoolDictionary.TryGetValue(id, out Queue<GameObject> queue) && queue.Count > 0)
        {
            var returnObj = PoolDictionary[id].Dequeue();
            returnObj.gameObject.SetActive(true);
            return returnObj;
        }

        GameObject newObject = CreateNewPoolObject(id);
        if(newObject == null)
        {
            // Null when no database entry's Id matches the requested id.
            return null;
        }
        newObject.gameObject.SetActive(true);
        return newObject;
    }

    private GameObject CreateNewPoolObject(string id)
    {
        for (int j = 0; j < _database.Objects.Length; j++)
        {
            // A linear scan where the first entry with a matching Id wins.
            if (_database.Objects[j].Id == id)
            {
                GameObject newObj = Instantiate(_database.Objects[j].Prefab);
                PrefabId p = newObj.GetComponent<PrefabId>();

                if (p == null)
                    p = newObj.AddComponent<PrefabId>();
                if (p != null)
                {
                    p.gameObject.SetActive(false);
                    p.transform.SetParent(transform);
                    p.AsignId(_database.Objects[j].Id);
                    return newObj;
                }
            }
        }
        return null;
    }

}

public static class Pooling
{
    /// <summary>
    /// Resolves GameElementPool.Instance on every call, so it is null until a pool has run Awake.
    /// </summary>
    public static GameElementPool Universal { get => GameElementPool.Instance; }
    public static void ReturnObject(GameObject ob)
    {
        Universal.ReturnWorldObject(ob);
    }
    public static GameObject GetObject(string id)
    {
        return Universal.GetObject(id);
    }
}
