// Stand-in for the PathCreation example PathFollower (the project's copy with Boost): moves its object along a closed
// path of points at its speed; a boost adds boostSpeed for boostTime seconds. Counts the boosts.
using UnityEngine;

namespace PathCreation.Examples
{
    public class PathFollower : MonoBehaviour
    {
        public Vector3[] path = new Vector3[0];
        public float speed = 2f;
        public float boostSpeed = 4f;
        public float boostTime = 1f;

        private float distanceTravelled;
        private float boostLeft;

        public int BoostCount { get; private set; }

        private bool IsBoosted => boostLeft > 0f;

        public void Boost()
        {
            BoostCount++;
            boostLeft = boostTime;
        }

        private void Update()
        {
            if (path.Length < 2)
            {
                return;
            }
            distanceTravelled += (IsBoosted ? speed + boostSpeed : speed) * Time.deltaTime;
            boostLeft -= Time.deltaTime;
            float total = 0f;
            for (int i = 0; i < path.Length; i++) total += Vector3.Distance(path[i], path[(i + 1) % path.Length]);
            float along = total > 0f ? distanceTravelled % total : 0f;
            for (int i = 0; i < path.Length; i++)
            {
                Vector3 from = path[i], to = path[(i + 1) % path.Length];
                float length = Vector3.Distance(from, to);
                if (along <= length)
                {
                    transform.position = length > 0f ? Vector3.Lerp(from, to, along / length) : from;
                    return;
                }
                along -= length;
            }
        }
    }
}
