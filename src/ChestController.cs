/*
 * Drops the chest from 4 units above its resting spot, opens it, and then shows one egg per
 * TorvonoEgg unit in the game-finish rewards before handing control back to CombatManager.
 * Initialize must run first, because it stores the rewards that ShowRewards reads later. The
 * reward sequence starts only when the open animation calls OnShowReward through its animation
 * event. Sound clips are played with null checks, except the egg loop.
 */
using System.Collections;
using UnityEngine;
using Torvono.Combat;

public class ChestController : MonoBehaviour
{
    public Animator animator;
    public GameObject Egg;
    public ParticleSystem openSystem;

    public AudioData chestFall;
    public AudioData chestAppear;
    public AudioData chestOpen;
    public AudioData chestPop;
    public AudioData chestLoop;
    ContractGameFinish _gameFinish;
    /// <summary>
    /// Looping sound of the egg currently on screen; it is stopped and replaced for each new egg,
    /// and stopped again after the last one.
    /// </summary>
    AudioEvent eggLoop;

    public void Initialize(ContractGameFinish gameFinish)
    {
        _gameFinish = gameFinish;
        PlayIdle();
        Egg.SetActive(false);
        openSystem.gameObject.SetActive(false);

        Transform tr = transform;

        Vector3 originalPos = tr.localPosition;
        Vector3 fallingPos = tr.localPosition;
        // The chest is lifted 4 units above its local resting point, and the tween below brings it
        // back down to that point.
        fallingPos += new Vector3(0, 4, 0);
        tr.localPosition = fallingPos;
        chestFall?.Play();

        LeanTween.moveLocal(gameObject, originalPos, 2.99f).setEaseInOutSine();
        // Open fires at 3 seconds, just after the 2.99-second fall has finished.
        LeanTween.delayedCall(3, Open);
    }

    public void Open()
    {
        StartCoroutine(OpenCor());
    }

    public IEnumerator OpenCor()
    {
        PlayAppear();
        chestAppear?.Play();
        // The appear animation gets 1.5 seconds before the open trigger, the open sound and the
        // particles start.
        yield return new WaitForSeconds(1.5f);
        chestOpen?.Play();
        PlayOpen();
        openSystem.gameObject.SetActive(true);
        openSystem.Play();
    }

    public void OnShowReward()
    {
        StartCoroutine(ShowRewards());
    }

    IEnumerator ShowRewards()
    {
        float animTime = 0.75f;
        // False only for the first egg, so the first egg appears without the Pop trigger and pop
        // sound; every later egg plays them.
        bool doOnce = false;

        for (int i = 0; i < _gameFinish.rewards.Count; i++)
        {
            // Only rewards matching the TorvonoEgg item id are shown, one animation per unit of
            // amount: an amount of 3 gives three eggs.
            if (_gameFinish.rewards[i].itemId == Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId)
            {
                for (int a = 0; a < _gameFinish.rewards[i].amount; a++)
                {
                    if (doOnce)
                    {
                        chestPop?.Play();
                        animator.SetTrigger("Pop");
                    }
                    if (eggLoop != null)
                    {
                        eggLoop.Source.Stop();
                        eggLoop = null;
                    }
                    eggLoop = chestLoop.Play();
                    // Each egg restarts at the origin with zero scale, grows to 1.5 and rises to y
                    // = 3 over 0.75 s; with the extra 0.25 s wait, each egg takes 1 s.
                    Egg.transform.localPosition = Vector3.zero;
                    Egg.transform.localScale = Vector3.zero;
                    Egg.gameObject.SetActive(true);
                    LeanTween.scale(Egg, new Vector3(1.5f, 1.5f, 1.5f), animTime);
                    LeanTween.moveLocalY(Egg, 3, animTime).setEaseOutBack();
                    yield return new WaitForSeconds(animTime + 0.25f);
                    doOnce = true;
                }
            }
        }

        // After the last egg, or at once if there were none, the code waits 1 s, stops the loop
        // sound and then tells CombatManager the animations are done.
        yield return new WaitForSeconds(1F);
        if (eggLoop != null)
        {
            eggLoop.Source.Stop();
            eggLoop = null;
        }
        CombatManager.Instance.OnAnimationsDone();
    }

    private void PlayIdle()
    {
        animator.SetTrigger("Idle");
    }
    private void PlayAppear()
    {
        animator.SetTrigger("Appear");
    }
    void PlayOpen()
    {
        animator.SetTrigger("Open");
    }
}
