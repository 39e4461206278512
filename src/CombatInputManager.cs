using UnityEngine;

/// <summary>
/// The combat scene's input owner; combat input reaches the game through its UI and world clicks.
/// </summary>
public class CombatInputManager : MonoBehaviour
{
}
