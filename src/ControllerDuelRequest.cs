using UnityEngine;

/// <summary>
/// Popup with no behaviour of its own.
/// </summary>
public class ControllerDuelRequest : PopupController
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
