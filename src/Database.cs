/*
 * Gathers the sub-databases into one asset and exposes each through a static property. Every
 * static accessor goes through DatabaseInstance.Instance.data on each call, so that instance must
 * be loaded before any of them is read. The properties keep no cached copy.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Database", menuName = "Scriptable objects/Database", order = 0)]
public class Database : ScriptableObject
{
    public CharacterDatabase characterDatabase;
    public AudioDatabase audioDatabase;
    public SpritesDatabase spritesDatabase;
    public ColorDatabase colorDatabase;
    public PrefabDatabase prefabDatabase;
    public SandboxDatabase sandboxDatabase;
    public MaterialsDatabase materialsDatabase;
    public ItemsDatabase itemsDatabase;
    
    /// <summary>
    /// All the other static accessors chain from this one.
    /// </summary>
    public static Database Instance => DatabaseInstance.Instance.data;
    public static AudioDatabase Audio => Instance.audioDatabase;
    public static SpritesDatabase Sprites => Instance.spritesDatabase;
    public static ColorDatabase Colors => Instance.colorDatabase;
    public static CharacterDatabase Characters => Instance.characterDatabase;
    public static PrefabDatabase Prefabs => Instance.prefabDatabase;
    public static SandboxDatabase Sandbox => Instance.sandboxDatabase;
    public static MaterialsDatabase Materials => Instance.materialsDatabase;
    public static ItemsDatabase Items => Instance.itemsDatabase;
}
