/*
 * Shows a combat participant's name and keeps its game data for other code to read through
 * UserGameData.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICombatUser : MonoBehaviour
{
    public TMP_Text userName;

    public UIManaPanel manaPanel;

    private UserGameData _userGameData;

    public UserGameData UserGameData => _userGameData;

    private int max;

    public void Initialize(UserGameData userGameData)
    {
        _userGameData = userGameData;
        userName.SetText(userGameData.Metadata.name);
    }
}
