/*
 * Keeps one persistent instance that checks the screen orientation every frame and raises the
 * static OrientationChanged event whenever it differs from the last value seen.
 */
using UnityEngine;

public class UIOD : MonoBehaviour
{
    public static UIOD Instance;

    public delegate void OrientationChangeEvent(ScreenOrientation orientation);

    /// <summary>
    /// Starts as null, so the first Update always raises the event with the current orientation.
    /// </summary>
    private ScreenOrientation? lastOrientation = null;

    public static OrientationChangeEvent OrientationChanged;

    private void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else
        {
            // A second instance removes itself, leaving the first one as the only poller.
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (lastOrientation != Screen.orientation)
        {
            if (OrientationChanged != null)
            {
                OrientationChanged(Screen.orientation);
            }

            lastOrientation = Screen.orientation;
        }
    }
}
