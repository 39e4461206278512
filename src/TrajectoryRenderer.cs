using UnityEngine;

/// <summary>
/// The trajectory line prefab that the prefab database holds; it has no behaviour of its own.
/// </summary>
public class TrajectoryRenderer : MonoBehaviour
{
}
