/*
 * Holds the background image and text of one action log entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIActionLogItem : MonoBehaviour
{
    public Image back;
    public TMP_Text mainText;

    public void RecheckIfIsVisible()
    {
    }
}
