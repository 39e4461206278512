/*
 * Forwards the reward animation event to a ChestController on this object or above.
 */
using UnityEngine;

public class ChestAnimatorEvents : MonoBehaviour
{
    public void OnShowReward()
    {
        GetComponentInParent<ChestController>().OnShowReward();
    }
}
