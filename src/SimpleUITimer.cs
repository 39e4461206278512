using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Counts down to a timestamp (milliseconds, as TimeUtility gives) and shows the time left as
/// hours:minutes:seconds; raises onTimerFinished once when it reaches zero.
/// </summary>
public class SimpleUITimer : MonoBehaviour
{
    public TMP_Text text;
    public UnityEvent onTimerFinished = new UnityEvent();

    private long _endTimestamp;
    private bool _running;

    public void Initialize(long endTimestamp)
    {
        _endTimestamp = endTimestamp;
        _running = true;
        Refresh();
    }

    private void Update()
    {
        if (_running)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        long left = _endTimestamp - TimeUtility.GetCurrentTimestamp();
        if (left <= 0)
        {
            _running = false;
            text.SetText("00:00:00");
            // A listener may start a new countdown with Initialize.
            onTimerFinished.Invoke();
            return;
        }

        TimeSpan span = TimeSpan.FromMilliseconds(left);
        text.SetText(string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds));
    }
}
