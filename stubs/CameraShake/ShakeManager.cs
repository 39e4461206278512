// Stand-in for Metadesc Camera Shake's ShakeManager: records the shakes asked for; the camera is never shaken.
using System.Collections.Generic;
using UnityEngine;

namespace Metadesc.CameraShake
{
    public class ShakeManager
    {
        public static ShakeManager I { get; } = new ShakeManager();

        public readonly List<string> AddedShakes = new List<string>();

        public void AddShake(string shakeName)
        {
            AddedShakes.Add(shakeName);
        }

        public ShakeResult UpdateAndGetShakeResult()
        {
            return new ShakeResult { DoProcessShake = false, ShakeLocalPos = Vector3.zero, ShakeLocalRot = Quaternion.identity };
        }
    }
}
