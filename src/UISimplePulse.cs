/*
 * While enabled, scales the object from 1 to amplitude and back in a loop, taking speed seconds
 * each way; disabling cancels the loop.
 */
using UnityEngine;

public class UISimplePulse : MonoBehaviour
{
    public float amplitude = 1.15f;
    public float speed = 1f;

    void OnEnable()
    {
        GetComponent<RectTransform>().localScale = Vector3.one;
        LeanTween.scale(this.gameObject, new Vector3(amplitude, amplitude, amplitude), speed).setLoopPingPong();
    }

    private void OnDisable()
    {
        LeanTween.cancel(this.gameObject);
    }
}
