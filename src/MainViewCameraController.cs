/*
 * Keeps a camera rig on a target each frame, after other movement, and zooms by moving a pivot
 * along the line from minPosition toward maxPosition2, storing the zoom as the fraction passed in.
 */
using UnityEngine;

public class MainViewCameraController : MonoBehaviour
{
    public AudioListener audioListener;
    Transform target;
    public Transform CameraZoomPivot;
    public Vector3 minPosition;
    public Vector3 maxPosition;
    public Vector3 maxPosition2;
    float currentZoom;

    public void SetMaxPosition2()
    {
        // maxPosition2 becomes three quarters of the way from minPosition to maxPosition, so full
        // zoom then stops short of maxPosition.
        maxPosition2 = Vector3.Lerp(minPosition, maxPosition, 0.75f);
    }

    private void Start()
    {
        // Starts at mid zoom; until SetMaxPosition2 runs, maxPosition2 holds its configured value.
        SetCameraZoom(0.5f);
    }

    public void AssignTarget(Transform t)
    {
        target = t;
    }

    /// <summary>
    /// Runs after Update, so the rig follows where the target ended this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (target == null)
            return;
        if (Vector3.Distance(transform.position, target.transform.position) > Mathf.Epsilon)
            transform.position = target.transform.position;
    }

    public void ForceTargetPosition()
    {
        if (target == null) { return; }
        transform.position = target.transform.position;
    }

    public Vector3 GetCameraZoomByT(float t)
    {
        // Vector3.Lerp clamps t, so values outside 0..1 give the end points, while currentZoom
        // keeps the value exactly as passed.
        return Vector3.Lerp(minPosition, maxPosition2, t);
    }

    public float CurrentZoom => currentZoom;

    public void SetCameraZoom(float t)
    {
        currentZoom = t;
        CameraZoomPivot.localPosition = GetCameraZoomByT(currentZoom);
    }
}
