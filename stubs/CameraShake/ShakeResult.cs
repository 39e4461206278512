// Stand-in for Metadesc Camera Shake's ShakeResult: the offset a camera applies this frame.
using UnityEngine;

namespace Metadesc.CameraShake
{
    public struct ShakeResult
    {
        public bool DoProcessShake;
        public Vector3 ShakeLocalPos;
        public Quaternion ShakeLocalRot;
    }
}
