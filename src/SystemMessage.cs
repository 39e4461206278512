/*
 * Shows one coloured text message, keeps it fully visible, fades it out over its final second,
 * then destroys its own object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SystemMessage : MonoBehaviour
{
    public TextMeshProUGUI systemText;
    public CanvasGroup cG;

    private float timeToShow = 1.5f;

    public void Initialize(Color c, string message)
    {
        systemText.color = c;
        systemText.text = message;

        timeToShow = 2.5f;
    }

    private void Update()
    {
        if (timeToShow > 0)
        {
            timeToShow -= Time.deltaTime;
            // With 2.5 s set by Initialize, the alpha stays at 1 until 1 s remains, then falls
            // linearly to 0.
            cG.alpha = Mathf.Min(timeToShow, 1);
            if (timeToShow <= 0)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
