using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One dungeon on the dungeon select path: its number, whether it is completed or still locked,
/// and the selection mark. The path dots are set by ViewDungeonSelect.
/// </summary>
public class DungeonSelectLevelItem : MonoBehaviour
{
    public TMP_Text number;
    public GameObject selection;
    public GameObject completed;
    public GameObject locked;
    public GameObject dotLeft;
    public GameObject dotTopRight;

    private Action<DungeonSelectLevelItem> _onClick;

    /// <summary>
    /// A dungeon is locked until the previous one in the bracket is completed; the first is always
    /// open.
    /// </summary>
    public void InitForDungeon(int bracket, int index, ViewDungeonSelect view)
    {
        number.SetText((index + 1).ToString());
        completed.SetActive(GameManager.Data.DungeonIsCompleted(bracket, index));
        locked.SetActive(index > 0 && !GameManager.Data.DungeonIsCompleted(bracket, index - 1));
    }

    public void ToggleSelection(bool on)
    {
        selection.SetActive(on);
    }

    public void SetOnClickEvent(Action<DungeonSelectLevelItem> onClick)
    {
        _onClick = onClick;
    }

    public void OnClick()
    {
        _onClick?.Invoke(this);
    }
}
