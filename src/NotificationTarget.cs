using UnityEngine;

/// <summary>
/// A notification badge; the screens that own it show and hide it.
/// </summary>
public class NotificationTarget : MonoBehaviour
{
}
