using UnityEngine;

public class TargetPointer : MonoBehaviour
{
    public MeshRenderer mainRenderer;
    public Material prefabMaterial;

    private Material materialInstance;
    public GameObject eyeObj;
    public ParticleSystem system;


    private CreatureController _lastCtrl;
    public void ShowArrow(string type, CreatureController ctrl)
    {
        _lastCtrl = ctrl;

        LeanTween.cancel(eyeObj);
        // The material is instantiated once, so colour changes never affect the shared prefab
        // material.
        if (materialInstance == null)
        {
            materialInstance = Instantiate(prefabMaterial);
        }
        materialInstance.color = Database.Colors.lobbyTargetColors.GetColor(type);
            mainRenderer.material = materialInstance;
        system.Stop();
        system.Play();

    }

    private bool isPlaced;
    private void Update()
    {
        if(_lastCtrl == null)
        {
            return;
        }

        // Within half a unit of the target, the eye eases back to facing forward once; isPlaced
        // stops the tween from restarting every frame.
        if(Vector3.Distance(_lastCtrl.transform.position, transform.position) < 0.5f)
        {
            if(!isPlaced)
            {
                isPlaced = true;
                LeanTween.cancel(eyeObj);
                LeanTween.rotateLocal(eyeObj, Vector3.zero, 0.25f);
            }
        }
        else
        {
            eyeObj.transform.LookAt(_lastCtrl.transform);
            var angle = eyeObj.transform.localEulerAngles.y;
            // Unity reports localEulerAngles in the range 0 to 360; values past 180 are turned to
            // the negative side first.
            if (angle > 180)
            {
                angle -= 360;
            }


            // Angles past 45 on either side are clamped: negative ones are treated as facing right
            // and clamped to -45, the others to +45.
            if (angle > 45 || angle < -45)
            {
                if (NormalizeAngle(angle) > 180 )
                {
                    // RIGHT SIDE
                    angle = -45;
                }
                else
                {
                    // LEFT SIDE
                    angle = 45;
                }
            }


            eyeObj.transform.localEulerAngles = new Vector3(0, angle, 0);
            isPlaced = false;
        }
    }

    /// <summary>
    /// Wraps an angle into the range 0 to 360. For example, -30 becomes 330 and 725 becomes 5;
    /// exactly 360 is left as it is.
    /// </summary>
    public static float NormalizeAngle(float angle)
    {
        while(angle > 360)
        {
            angle -= 360;
        }

        while (angle < 0f)
        {
            angle += 360;
        }

        return angle;
    }
}
