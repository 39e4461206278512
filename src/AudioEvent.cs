/*
 * Pooled voice made by AudioManager: SetAudioData routes and configures its AudioSource from an
 * AudioData and picks a clip, avoiding the one that asset played last.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AudioEvent : MonoBehaviour
{
   private AudioData _data;
   private AudioSource _audioSource;
   private bool _delayed;

   public AudioSource Source
   {
      get
      {
         if (_audioSource == null)
         {
            _audioSource = GetComponent<AudioSource>();
         }
         return _audioSource;
      }
   }

   public bool IsBusy
   {
      get
      {
         return Source.isPlaying || _delayed;
      }
   }

   public bool IsMusic
   {
      get
      {
         return _data.group == AudioGroup.Background;
      }
   }

   public void SetAudioData(AudioData data)
   {
      _data = data;
      if (data.customMixer == null)
      {
         Source.outputAudioMixerGroup = AudioManager.Instance.GetGroupByType(data.group);
      }
      else
      {
         Source.outputAudioMixerGroup = data.customMixer;
      }
      Source.loop = data.loop;
      Source.playOnAwake = false;
      Source.volume = 100;

      int count = data.clips.Count;
      // A single clip skips the random pick and leaves LastPlayedIndex unchanged.
      if (count == 1)
      {
         Source.clip = data.clips[0];
         return;
      }
      
      int lastIndex = data.LastPlayedIndex;
      int random = 0;
      int whileCount = 0;
      // Draws up to 7 times for an index that differs from the last one; if all 7 match, index 0
      // is used. With 3 clips and last index 2, a draw of 2 repeats the loop and a draw of 0 or 1
      // ends it.
      do
      {
         if (whileCount >= 7)
         {
            random = 0;
            break;
         }
         random = UnityEngine.Random.Range(0, count);
         whileCount++;
      } while (random == lastIndex);

      Source.clip = data.clips[random];
      data.SetLastIndex(random);
   }
}
