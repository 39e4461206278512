// Stand-in for the PathCreation example PathFollower (the project's copy with Boost): records the boosts; it follows no path.
using UnityEngine;

namespace PathCreation.Examples
{
    public class PathFollower : MonoBehaviour
    {
        public int BoostCount { get; private set; }

        public void Boost()
        {
            BoostCount++;
        }
    }
}
