/*
 * Asset describing one sound: its clips, mixer routing, voice cap and loop flag. The Play
 * overloads forward to AudioManager.PlayClip keyed by this asset's instance id, which names the
 * manager's voice pool for this sound. AudioEvent reads and writes LastPlayedIndex so consecutive
 * plays avoid repeating a clip. The preload and unload helpers drive loading of the clips' audio
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "[Audio]", menuName = "Scriptable objects/[AudioData]", order = 1)]
public class AudioData : ScriptableObject
{
   public AudioGroup group;
   public List<AudioClip> clips;
   public AudioMixerGroup customMixer;
   [Range(1, 100)]
   public int maxVoices = 5;
   public bool loop;

   /// <summary>
   /// True only when the list exists, is non-empty and every entry is assigned.
   /// </summary>
   public bool HasClipsToPlay()
   {
      if (clips == null)
      {
         return false;
      }

      if (clips.Count <= 0)
      {
         return false;
      }

      for (int i = 0; i < clips.Count; i++)
      {
         if (clips[i] == null)
         {
            return false;
         }
      }
      return true;
   }

   /// <summary>
   /// Compares by reference; clips must not be null when this is called.
   /// </summary>
   public bool ClipsContain(AudioClip clip)
   {
      for (int i = 0; i < clips.Count; i++)
      {
         if (clips[i] == clip)
         {
            return true;
         }
      }
      return false;
   }

   public void LogState()
   {
      if (clips != null)
      {
         for (int i = 0; i < clips.Count; i++)
         {
            if (clips[i] != null)
            {
               Debug.LogError("loadState " + this.name + "  :  "+  clips[i].loadState);
            }
         }
      }
   }

   public void PreloadAll()
   {
      if (clips != null)
      {
         for (int i = 0; i < clips.Count; i++)
         {
            if (clips[i] != null)
            {
               AudioDataLoadState state = clips[i].loadState;
               // Clips that are Loading or Loaded are left alone, and failed loads are requested
               // again.
               if (state == AudioDataLoadState.Unloaded
                   || state == AudioDataLoadState.Failed)
               {
                  clips[i].LoadAudioData();
               }
            }
         }
      }
   }

   public void UnloadAll()
   {
      if (clips != null)
      {
         for (int i = 0; i < clips.Count; i++)
         {
            if (clips[i] != null
                && clips[i].loadState == AudioDataLoadState.Loaded)
            {
               // The first clip unloaded also destroys this asset's pooled voices in AudioManager;
               // later iterations find no pool and do nothing.
               clips[i].UnloadAudioData();
               var id = this.GetInstanceID();
               AudioManager.Instance.RemoveAudioEvent(id);
            }
         }
      }
   }

   public AudioEvent Play(Transform wolrdTransform)
   {
      // This overload and the Vector3 one log a missing clip list, whereas Play(bool, Vector3)
      // returns null silently, and Play() does too since it goes through it.
      if (clips == null || clips.Count == 0)
      {
         Debug.LogError("No audio clips assigned for : " + this.name);
         return null;
      }

      return Play(true, wolrdTransform.position);
   }
   public AudioEvent Play(Vector3 worldPosition)
   {
      if (clips == null || clips.Count == 0)
      {
         Debug.LogError("No audio clips assigned for : " + this.name);
         return null;
      }

      return Play(true, worldPosition);
   }

   /// <summary>
   /// Non-positional: PlayClip sets spatialBlend to 0.
   /// </summary>
   public AudioEvent Play()
   {
      return Play(false, Vector3.zero);
   }

   public AudioEvent Play(bool useWorldPosition, Vector3 position)
   {
      if (clips == null || clips.Count == 0)
      {
         return null;
      }

      var id = GetInstanceID();
      return AudioManager.Instance.PlayClip(id, this, useWorldPosition, position);
   }
   private bool ShowForEffects()
   {
      return group == AudioGroup.Effect;
   }

   /// <summary>
   /// Stays -1 until AudioEvent first picks among several clips; as a private field it is not
   /// serialized with the asset.
   /// </summary>
   private int lastPlayedIndex = -1;
   public int LastPlayedIndex
   {
      get { return lastPlayedIndex; }
   }

   public void SetLastIndex(int index)
   {
      lastPlayedIndex = index;
   }
}
