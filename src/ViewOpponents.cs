/*
 * Popup that, on opening, loads the opponent score settings (or a default record) and moves the
 * list container back to its origin.
 */
using UnityEngine;

public class ViewOpponents : PopupView
{
    public Transform parent;
    public GameObject Prefab;

    public override void OnOpen()
    {
        base.OnOpen();

        var settings = FileSaveManager.LoadSettings<OpponentDataSave>("OpponentScores");
        if (settings == null)
        {
            settings = new OpponentDataSave();
        }

        parent.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
}
