/*
 * Plays one looping track at a time through an AudioSource object made by
 * AudioManager.CreateObject. Tracks change through frame-stepped coroutines: fade the current
 * source out, destroy it, create the next at zero volume and fade it in. Only one such coroutine
 * runs, because each request stops the previous one before starting its own. A separate LeanTween
 * value tween handles scripted volume fades, and every new music request cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AudioBackgroundLooper : MonoBehaviour
{
   public AudioDatabase _database;
   private AudioSource _currentSource = null;

   private Coroutine fadeRoutine;

   private LTDescr volumeFader;

   public void PlayBackgroundMusic(AudioData data, bool randomTime = false, bool instantFadeout = false, bool instantFadein = false)
   {
      // Cancels every LeanTween on this object, so a fade started by SetSourceVolumeFade stops at
      // whatever level it had reached.
      if (volumeFader != null)
      {
         LeanTween.cancel(this.gameObject);
         volumeFader = null;
      }
      // Null data, or data with an unassigned clip, means stop: the current track fades out and
      // nothing replaces it.
      if (data == null || data.HasClipsToPlay()==false)
      {
         if (_currentSource != null)
         {
            if (fadeRoutine != null)
            {
               StopCoroutine(fadeRoutine);
               fadeRoutine = null;
            }
            fadeRoutine = StartCoroutine(SlowlyTurnOffMusic());
         }
         return;
      }

      /// check if we are trying to play an already playing music in the background, if we are, ignore the call
      if (_currentSource != null
         && _currentSource.isPlaying
         && _currentSource.clip == data.ClipsContain(_currentSource.clip))
      {
         return;
      }

      // Stopping the previous routine first keeps two coroutines from writing the same source's
      // volume at once.
      if (fadeRoutine != null)
      {
         StopCoroutine(fadeRoutine);
         fadeRoutine = null;
      }
      fadeRoutine = StartCoroutine(ChangeMusic(data, randomTime, instantFadeout, instantFadein));
   }

   IEnumerator ChangeMusic(AudioData data, bool randomTime = false, bool instantFadeout = false, bool instantFadein = false)
   {
      if (_currentSource != null && _currentSource.clip != null)
      {
         if (instantFadeout == false)
         {
            // Takes 51 frames from 1.0 down to 0 in steps of 0.02, so the fade length depends on
            // the frame rate.
            for (int i = 50; i >= 0; i--)
            {
               if (_currentSource != null)
               {
                  _currentSource.volume = 0.02f * i;
               }
               yield return new WaitForEndOfFrame();
            }
         }
         if (_currentSource != null)
         {
            _currentSource.Stop();
            // Once the object is destroyed, Unity compares _currentSource equal to null, so later
            // calls treat it as absent.
            Destroy(_currentSource.gameObject);
         }
      }
      _currentSource = AudioManager.Instance.CreateObject(data);
      _currentSource.volume = 0;
      if (randomTime)
      {
         // The start point falls in the first half of the clip; a 120 s clip starts somewhere
         // between 0 and 60 s.
         _currentSource.time = _currentSource.clip.length * Random.Range(0, 0.5f);
      }
      _currentSource.Play();
      if (instantFadein)
      {
         _currentSource.volume = 1;
      }
      else
      {
         // Takes 26 frames from 0 up to 1.0 in steps of 0.04; the assignment after the loop pins
         // full volume.
         for (int i = 0; i <= 25; i++)
         {
            _currentSource.volume = 0.04f * i;
            yield return new WaitForEndOfFrame();
         }
         _currentSource.volume = 1;
      }
   }

   IEnumerator SlowlyTurnOffMusic()
   {
      if (_currentSource != null)
      {
         for (int i = 50; i >= 0; i--)
         {
            if (_currentSource != null)
            {
               _currentSource.volume = 0.02f * i;
            }
            yield return new WaitForEndOfFrame();
         }
         if (_currentSource != null)
         {
            _currentSource.Stop();
            Destroy(_currentSource.gameObject);
         }
      }
   }

   public void SetSourceVolume(float volume)
   {
      if (_currentSource != null)
      {
         _currentSource.volume = volume;
      }
   }

   /// <summary>
   /// The fade always restarts from 0, not from the current level, and tweens to the given volume
   /// over time seconds through OnValueUpdate.
   /// </summary>
   public void SetSourceVolumeFade(float volume, float time)
   {
      if (volumeFader != null)
      {
         LeanTween.cancel(this.gameObject);
         volumeFader = null;
      }
      if (_currentSource != null)
      {
         _currentSource.volume = 0;
         volumeFader = LeanTween.value(this.gameObject, OnValueUpdate, 0, volume, time);
      }
   }

   void OnValueUpdate(float value)
   {
      _currentSource.volume = value;
   }
}
