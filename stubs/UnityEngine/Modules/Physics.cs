// Stand-in for Unity's UnityEngine.Physics: rays against the colliders of the loaded scenes, and the trigger
// messages. Nothing falls or pushes: a collider moves only when its object is moved.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private const int IgnoreRaycastLayer = 2;

        private static List<(Collider, Collider)> s_Overlaps = new List<(Collider, Collider)>();

        // Every collider the ray enters within maxDistance, nearest first; triggers count, the Ignore Raycast layer
        // does not (Unity's defaults).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in ActiveColliders())
            {
                if (c.gameObject.layer == IgnoreRaycastLayer) continue;
                if (c.Intersect(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit(c, ray.origin + ray.direction * distance, normal, distance));
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static List<Collider> ActiveColliders()
        {
            var result = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (((Collider)o).enabled) result.Add((Collider)o);
            }
            return result;
        }

        // Run by the frame loop at each fixed step: a pair of colliders, one a trigger and one under a Rigidbody
        // (not the same one), that stops overlapping gets OnTriggerExit on both sides, then one that starts gets
        // OnTriggerEnter; a collider disabled or destroyed meanwhile leaves without a message, as in Unity.
        internal static void StepTriggers()
        {
            List<Collider> colliders = ActiveColliders();
            var overlaps = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(a, b))
                    {
                        overlaps.Add((a, b));
                    }
                }
            }
            List<(Collider, Collider)> previous = s_Overlaps;
            s_Overlaps = overlaps;
            foreach ((Collider a, Collider b) in previous)
            {
                if (!overlaps.Contains((a, b)) && colliders.Contains(a) && colliders.Contains(b)) SendPair(a, b, "OnTriggerExit");
            }
            foreach ((Collider a, Collider b) in overlaps)
            {
                if (!previous.Contains((a, b))) SendPair(a, b, "OnTriggerEnter");
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            a.WorldBounds(out Vector3 minA, out Vector3 maxA);
            b.WorldBounds(out Vector3 minB, out Vector3 maxB);
            return minA.x <= maxB.x && minB.x <= maxA.x && minA.y <= maxB.y && minB.y <= maxA.y && minA.z <= maxB.z && minB.z <= maxA.z;
        }

        private static void SendPair(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        // To the collider's object and, when its Rigidbody sits on a parent, to that object too; disabled scripts
        // get it as well.
        private static void Send(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (!c.m_Destroyed) Lifecycle.Send(c, message, other);
                }
            }
        }
    }
}
