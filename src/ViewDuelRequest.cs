/*
 * Popup view whose own Start and Update are empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewDuelRequest : PopupView
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
    
}
