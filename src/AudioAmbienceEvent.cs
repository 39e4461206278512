/*
 * Scene-placed looping ambience: when enabled it asks AudioManager to set up and play its own
 * AudioSource, then registers under its game-object id so the manager can stop or restart it by
 * distance; disabling removes that registration.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioAmbienceEvent : MonoBehaviour
{
   public AudioData Data;

   private AudioSource _source = null;
   public AudioSource Source
   {
      get
      {
         // Before Awake has cached the component, a fresh lookup is returned instead.
         if (_source == null)
         {
            return GetComponent<AudioSource>();
         }
         else
         {
            return _source;
         }
      }
   }

   private void Awake()
   {
      _source = this.GetComponent<AudioSource>();
   }


   private void OnEnable()
   {
      AudioManager.Instance.PlayLobbyAmbience(this);
      AudioManager.Instance.RegisterAmbience(this.gameObject.GetInstanceID(), this);
   }

   private void OnDisable()
   {
      AudioManager.Instance.UnRegisterAmbience(this.gameObject.GetInstanceID());
   }
}
