/*
 * Each time the object is enabled, restarts the current layer-0 clip at a random normalized time,
 * so copies of one animation play out of step.
 */
using UnityEngine;

public class AnimatorRandomizer : MonoBehaviour
{
	void OnEnable()
	{
		Randomize();
	}
 
	public void Randomize()
	{
		Animator anim = GetComponent<Animator>();

		if (anim == null) {
			return;
		}

		AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo(0);

		if (clipInfo == null || clipInfo.Length == 0) {
			return;
		}

		string originalClip = clipInfo[0].clip.name;
		anim.Play(originalClip, 0, Random.Range(0f, 1f));
	}
}
