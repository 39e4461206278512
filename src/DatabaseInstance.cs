/*
 * Keeps a single persistent database holder: the first instance survives scene loads and
 * initialises character abilities once, and any later copy destroys its own game object.
 */
using UnityEngine;

public class DatabaseInstance : MonoBehaviour
{
    public static DatabaseInstance Instance { get; set; }

    public Database data;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
            Database.Characters.InitAbilities();
        }
        else
        {
            Destroy(gameObject);
        }
    }

}
