/*
 * Drives a boss death. Animation events call RunLogic to start particles and swap to the explosion
 * model, then OnBossGoreDone sinks that model and hides it. Reset restores the base model, marks
 * the body alive and rebinds the animator.
 */
using UnityEngine;

public class BossBehaviour : MonoBehaviour
{
	public bool swapModels;
	public bool playParticle;
	public GameObject BaseModel;
	public GameObject ExplosionModel;
	public GameObject ParticleRoot;

	void Awake() { }

	public void TestExplosion()
	{
		GetComponent<BodyBehaviour>().SetAnimationState("IsAlive", false) ;
		GetComponent<BodyBehaviour>().TriggerAnimation(BodyBehaviour.AnimationType.Hurt);
	}

	public void TestExplosionInstant()
	{
		RunLogic();
	}

	public void Reset()
	{
		BaseModel.SetActive(true);
		GetComponent<BodyBehaviour>().SetAnimationState("IsAlive", true);
		// Rebind returns the animator to its default state after the alive flag is set again.
		GetComponent<BodyBehaviour>().Animator.Rebind();
	}

	//Animation Event
	public void RunLogic()
	{
		if (playParticle)
        {
            ParticleRoot.SetActive(true);
            ParticleRoot.GetComponent<ParticleSystem>().Play();
		}
		if (swapModels)
		{
			// The explosion model starts at the local origin, so the later sink begins from y 0.
			ExplosionModel.transform.localPosition = Vector3.zero;
			BaseModel.SetActive(false);
			ExplosionModel.SetActive(true);
			Database.Audio.BossExplode.Play();
		}
	}
	//Animation Event
	public void OnBossGoreDone()
	{
		// Sinks 13 local units over 2 seconds, e.g. from y 0 to y -13, then hides the model.
		LeanTween.moveLocalY(ExplosionModel, ExplosionModel.transform.localPosition.y - 13, 2f).setOnComplete(()=> { ExplosionModel.SetActive(false); });
	}
}
