using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// One saved fight in the replay list: who fought and when; a click plays it again.
/// </summary>
public class ReplayListItem : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text date;

    private CombatData _data;

    public void Initialize(CombatData data)
    {
        _data = data;
        title.SetText(string.Join(" vs ", data.initData.users.Select(user => user.name)));
        // The timestamp is in milliseconds since the Unix epoch.
        date.SetText(DateTimeOffset.FromUnixTimeMilliseconds(data.timestamp).LocalDateTime.ToString("g"));
    }

    public void OnClick()
    {
        GameManager.Connection.RequestReplay(_data);
    }
}
