/*
 * Loops a canvas group's alpha between from and to while enabled, with speed seconds per
 * direction. RestartFromMaxAlpha jumps to full alpha, fades once to from, and pops the first child
 * from 0.85 back to full scale. Disabling cancels all tweens on the object.
 */
using UnityEngine;

public class UISimpleCanvasGroupPulse : MonoBehaviour
{
    public float speed = 1f;
    public float from;
    public float to = 1f;

    private void OnEnable()
    {
        GetComponent<CanvasGroup>().alpha = from;

        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), to, speed).setLoopPingPong();
    }

    public void RestartFromMaxAlpha()
    {
        // Cancelling also ends the ping-pong loop, so the pulse resumes only when the object is
        // enabled again.
        LeanTween.cancel(this.gameObject);
        GetComponent<CanvasGroup>().alpha = 1f;
        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), from, speed);

        transform.GetChild(0).transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        LeanTween.scale(transform.GetChild(0).gameObject, Vector3.one, 0.1f);
    }

    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
