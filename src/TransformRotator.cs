/*
 * Spins its transform every frame around whichever local axes are selected.
 */
using UnityEngine;

public class TransformRotator : MonoBehaviour
{
    public int speed = 1;
    public bool x = false;

    public bool y = false;

    public bool z = false;

    // Update is called once per frame
    void Update()
    {
        Vector3 v = transform.localEulerAngles;

        // Scaled by -100 degrees per second per unit of speed; speed 1 at 60 fps turns about -1.67
        // degrees per frame.
        float val = Time.deltaTime * -speed * 100f;

        transform.localEulerAngles = new Vector3(x ? v.x + val : v.x, y ? v.y + val : v.y, z ? v.z + val : v.z);
    }
}
