/*
 * Sets this RectTransform's horizontal anchors to leave room for the landscape safe-area inset. It
 * applies them at Start and again each time UIOD reports an orientation change, subscribing only
 * while enabled. Orientations other than the two landscape ones reset the anchors to fill the
 * parent.
 */
using UnityEngine;

public class UIODContainer : MonoBehaviour
{
    private void Start()
    {
        ApplySafeArea();
    }

    private void ApplySafeArea()
    {
        // Left inset as a share of the screen width, then halved: width 2000 with safeArea.x 100
        // gives 0.05, then 0.025.
        double sidePadding = (1f / Screen.width) * Screen.safeArea.x;

        sidePadding = sidePadding * 0.5f;

        var targetRect = GetComponent<RectTransform>();

        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            Vector2 min = new Vector2((float)sidePadding, 0);
            Vector2 max = new Vector2(1, 1);

            targetRect.anchorMin = min;
            targetRect.anchorMax = max;
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            // In LandscapeRight the inset is on the right, so it uses the right offset instead.
            sidePadding = (1f / Screen.width) * (Screen.width - Screen.safeArea.x - Screen.safeArea.width) * 0.5f;
            Vector2 min = new Vector2(0, 0);
            Vector2 max = new Vector2(1 - (float)sidePadding, 1);

            targetRect.anchorMin = min;
            targetRect.anchorMax = max;
        }
        else
        {
            // Portrait and other orientations use full anchors, with no inset.
            Vector2 min = new Vector2(0, 0);
            Vector2 max = new Vector2(1, 1);

            targetRect.anchorMin = min;
            targetRect.anchorMax = max;
        }
    }

    private void OnChangedOrientation(ScreenOrientation orientation)
    {
        ApplySafeArea();
    }

    private void OnEnable()
    {
        UIOD.OrientationChanged += OnChangedOrientation;
    }

    private void OnDisable()
    {
        UIOD.OrientationChanged -= OnChangedOrientation;
    }
}
