/*
 * Places and turns the camera rig with offsets blended by screen aspect ratio, either at once or
 * by tween. The aspect helpers store the last requested target, and Update reapplies it each frame
 * when no tween runs, so resolution changes are picked up. The child camera is reset to its
 * starting pose every frame, and shake is then added on top.
 */
using Metadesc.CameraShake;
using UnityEngine;
using Torvono.Combat;

public class GameCamera : MonoBehaviour
{
    public Camera camera;
    private Quaternion rot;
    private Vector3 pos;

    /// <summary>
    /// The child camera's rest pose, restored each frame before shake is added.
    /// </summary>
    private void Awake()
    {
        rot = camera.transform.localRotation;
        pos = camera.transform.localPosition;
    }

    /// <summary>
    /// Start and end of the position tween, read by OnValueUpdate.
    /// </summary>
    private Vector3 _tempStart;
    private Vector3 _tempEnd;
    /// <summary>
    /// Last requested position, offset and boss flag, which Update reuses to reapply the framing.
    /// </summary>
    private Vector3 _lastPos;
    private Vector3 _lastPosOffset;
    private bool _isBoss;
    
    private Vector3 _lastRot;
    private Vector3 _lastRotOffset;
    private bool _isBossRot;
    
    public void SetCameraPosition(Vector3 position, bool instant = true, float animTime = 1, float delay = 0.1f, bool isBoss = false)
    {
        if (instant)
        {
            transform.position = GetPositionBasedOnAspectRatio(position, isBoss);
        }
        else
        {
            LeanTween.value(this.gameObject,OnValueUpdate,0,1,animTime).setDelay(delay).setEaseInOutQuad();
            _tempStart = transform.position;
            _tempEnd = GetPositionBasedOnAspectRatio(position, isBoss);
        }
    }

    private void OnValueUpdate(float t)
    {
        var pos = Vector3.Lerp(_tempStart, _tempEnd, t);
        // Adds a sideways arc on x from the tile manager's movement curve scaled by 40, e.g. a
        // curve value of 0.25 at some t adds 10 units.
        pos.x += CombatManager.Instance.tileManager.movementCurve.Evaluate(t) * 40f;
        transform.position = pos;
    }

    public void SetCameraRotation(Vector3 rotation, bool instant = true, float animTime = 1, float delay = 0.1f, bool isBoss = false)
    {
        if (instant)
        {
            transform.localEulerAngles = GetRotationBasedOnAspectRatio(rotation, isBoss);
        }
        else
        {
            // The rotation tween has no easing, unlike the eased position tween.
            LeanTween.rotateLocal(this.gameObject, GetRotationBasedOnAspectRatio(rotation, isBoss), animTime).setDelay(delay);
        }
    }

    public void SetCameraPositionAndRotation(Vector3 position, Vector3 rotation, bool isBoss, bool instant = true, float animTime = 1, float delay = 0.1f)
    {
        SetCameraPosition(position, instant, animTime, delay, isBoss);
        SetCameraRotation(rotation, instant, animTime, delay, isBoss);
    }

  
    private Vector3 GetPositionBasedOnAspectRatio(Vector3 position, bool isBoss)
    {
        float width = Screen.width;
        float height = Screen.height;
        float aspect = width / height;
        
        // Maps the aspect ratio to 0..1 between 4:3 and 2.16388, clamped at both ends; 16:9
        // (1.7778) gives about 0.535, which blends the start and end offsets accordingly.
        float ratio = Mathf.InverseLerp(1.33333f, 2.16388f, aspect);

        // Stores the request so Update can rebuild the same framing at a new resolution.
        _isBoss = isBoss;
        _lastPos = position;
        _lastPosOffset =  Vector3.Lerp(isBoss ? Database.Prefabs.startOffsetBoss : Database.Prefabs.startOffset,
            isBoss ? Database.Prefabs.endOffsetBoss : Database.Prefabs.endOffset, ratio);
        
        return _lastPos + _lastPosOffset;
    }
    private Vector3 GetRotationBasedOnAspectRatio(Vector3 rotation, bool isBoss)
    {
        float width = Screen.width;
        float height = Screen.height;
        float aspect = width / height;
        
        float ratio = Mathf.InverseLerp(1.33333f, 2.16388f, aspect);

        _isBossRot = isBoss;
        _lastRot = rotation;
        _lastRotOffset =  Vector3.Lerp(isBoss ? Database.Prefabs.startOffsetBossRotation : Database.Prefabs.startOffsetRotation,
            isBoss ? Database.Prefabs.endOffsetBossRotation : Database.Prefabs.endOffsetRotation, ratio);
        
        return _lastRot + _lastRotOffset;
    }


    private void Update()
    {
        // While any tween runs on this object, the stored target is not reapplied, so it doesn't
        // override the animation.
        if (!LeanTween.isTweening(this.gameObject))
        {
            SetCameraPosition(_lastPos, true,0,0, _isBoss);
            SetCameraRotation(_lastRot, true, 0, 0, _isBossRot);
            
         
        }
        
        _lastWidth = Screen.width;
        _lastHeight = Screen.height;
        
        // Resetting before shake keeps offsets from earlier frames from adding up.
        camera.transform.localRotation = rot;
        camera.transform.localPosition = pos;

        ShakeResult result = ShakeManager.I.UpdateAndGetShakeResult();
        if (result.DoProcessShake)
        {
            camera.transform.localPosition += result.ShakeLocalPos;
            camera.transform.localRotation *= result.ShakeLocalRot;
        }
    }

    private int _lastWidth;
    private int _lastHeight;
}
