/*
 * Central singleton audio hub. It routes one-shot AudioData plays into per-asset pools of
 * AudioEvent voices capped by maxVoices, and hands music and ambience requests to two
 * AudioBackgroundLooper components. It also keeps a registry of scene AudioAmbienceEvent sources
 * that Update starts or stops by their distance to the camera's audio listener. Volume levels come
 * from saved settings and are written to exposed mixer parameters, and play requests return early
 * when the group's parameter is at or below -79. The registry only exists after Start runs
 * Startup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
   /// <summary>
   /// Prefab cloned under this object by CreateAudioEvent for every pooled voice.
   /// </summary>
   public AudioEvent audioEventTemplate;
   /// <summary>
   /// Hold levels in settings units, set by ResetSoundLevels and by the matching volume-change
   /// handler.
   /// </summary>
   public int musicLevel;
   public int ambianceLevel;
   /// <summary>
   /// Multiplies each ambience source's maxDistance for the Update cut-off; with maxDistance 20 and
   /// 1.5, sources beyond 30 units are stopped.
   /// </summary>
   public float distanceModifier = 1.5f;

   #region singleton
   public static AudioManager Instance;

   /// <summary>
   /// The first instance becomes Instance and survives scene loads; any later copy destroys its own
   /// game object.
   /// </summary>
   private void Awake()
   {
      if (Instance == null)
      {
         Instance = this;
         DontDestroyOnLoad(this.gameObject);
      }
      else
      {
         Destroy(this.gameObject);
      }
   }
   #endregion
   //General volume
   public static Action<int> BackgroundVolumeChanged;
   /// <summary>
   /// Static events that any caller can invoke with a level; this instance handles them only while
   /// enabled, because OnEnable attaches the handlers and OnDisable removes them.
   /// </summary>
   public static Action<int> AmbianceVolumeChanged;


   //Access to Music and ambience with this references:
   [SerializeField] public AudioDatabase _database;
   /// <summary>
   /// Startup selects lowPassOff through EnableLowpass.
   /// </summary>
   [SerializeField] public AudioMixerSnapshot lowPassOff;
   [SerializeField] public AudioMixerSnapshot lowPassOn;
   /// <summary>
   /// Carries music; the Ambience looper below carries ambience beds started through PlayAmbience.
   /// </summary>
   [SerializeField]
   public AudioBackgroundLooper BackgroundMusic;
   [SerializeField]
   public AudioBackgroundLooper Ambience;
   /// <summary>
   /// Its rolloff curves and distances are copied onto positioned one-shots in PlayClip.
   /// </summary>
   public AudioSource combatSourceTemplate;

   /// <summary>
   /// Voice pools keyed by AudioData instance id; each list grows up to that asset's maxVoices and
   /// is emptied by RemoveAudioEvent.
   /// </summary>
   private Dictionary<int, List<AudioEvent>> _audioEventDict = new Dictionary<int, List<AudioEvent>>();

   /// <summary>
   /// Keyed by game-object instance id; it stays null until Startup, and RegisterAmbience ignores
   /// calls while it is null.
   /// </summary>
   private Dictionary<int, AudioAmbienceEvent> Ambiences;

   private void Start()
   {
      if (AudioManager.Instance != null)
      {
         Startup();
      }
   }

   private void OnEnable()
   {
      BackgroundVolumeChanged += OnBackgroundVolumeChanged;
      AmbianceVolumeChanged += OnAmbianceVolumeChanged;
   }

   private void OnDisable()
   {
      BackgroundVolumeChanged -= OnBackgroundVolumeChanged;
      AmbianceVolumeChanged -= OnAmbianceVolumeChanged;
   }

   /// <summary>
   /// A positive level restarts registered ambiences whose clip was cleared; zero or below stops
   /// the ones that have a clip and clears it, which marks them for the restart path. A restart
   /// still does nothing while the mixer parameter counts as silent.
   /// </summary>
   private void OnAmbianceVolumeChanged(int level)
   {
      ambianceLevel = level;
      if (ambianceLevel > 0)
      {
         foreach (var kvp in Ambiences)
         {
            if(kvp.Value.Source.clip == null)
            {
               Instance.PlayLobbyAmbience(kvp.Value);
            }
         }
      }
      else
      {
         foreach (var kvp in Ambiences)
         {
            if (kvp.Value.Source.clip != null)
            {
               kvp.Value.Source.Stop();
               kvp.Value.Source.clip = null;
            }
         }
      }
   }

   private void OnBackgroundVolumeChanged(int level)
   {
      musicLevel = level;
   }

   void Update()
   {
      // No registered ambiences means nothing to cull; UnRegisterAmbience normally disables the
      // component in that case anyway.
      if (Ambiences == null || Ambiences.Count == 0)
      {
         return;
      }
      //Loop through everything to stop or play sounds that are within
      Transform listener = MainManager.Instance.navigationManager.cameraController.audioListener.transform;
      foreach (var kvp in Ambiences)
      {
         // Out of range means the distance exceeds maxDistance times distanceModifier; such
         // sources are stopped and skipped.
         if(Vector3.Distance(kvp.Value.Source.transform.position, listener.position) > kvp.Value.Source.maxDistance * distanceModifier)
         {
            if(kvp.Value.Source.isPlaying)
            {
               kvp.Value.Source.Stop();
            }
            continue;
         }
         // Any registered source within range that is not playing is started again, so ambience
         // resumes when the listener moves back.
         if(!kvp.Value.Source.isPlaying)
         {
            kvp.Value.Source.Play();
         }
      }

   }

   /// <summary>
   /// Must run before ambiences can register: it applies the saved levels, turns lowpass off and
   /// creates the registry.
   /// </summary>
   void Startup()
   {
      ResetSoundLevels();
      Instance.EnableLowpass(false);
      Ambiences = new Dictionary<int, AudioAmbienceEvent>();
   }

   public static void ResetSoundLevels()
   {
      // Missing settings get 100 for music and sound, and a stored -1 for any of the three levels
      // is replaced by 100; the file is written back only when something changed.
      var settings = FileSaveManager.LoadSettings<SimpleUserSettingsClass>("SimpleUserSettings");
      bool shouldSave = false;
      if (settings == null)
      {
         settings = new SimpleUserSettingsClass();
         settings.musicLevel = 100;
         settings.soundLevel = 100;
         shouldSave = true;
      }

      if (settings.soundLevel == -1)
      {
         settings.soundLevel = 100;
         shouldSave = true;
      }

      if (settings.musicLevel == -1)
      {
         settings.musicLevel = 100;
         shouldSave = true;
      }

      if (settings.ambianceLevel == -1)
      {
         settings.ambianceLevel = 100;
         shouldSave = true;
      }

      // Each 0–100 level becomes a 0–1 slider fraction (50 becomes 0.5) before UISettingsSlider
      // maps it to the mixer value.
      float musicValue = UISettingsSlider.GetVolumeFromSliderValue(settings.musicLevel / 100f);
      SetMixerVolumeLevel(UISettingsSlider.SettingType.Music, musicValue);

      float effectValue = UISettingsSlider.GetVolumeFromSliderValue(settings.soundLevel / 100f);
      SetMixerVolumeLevel(UISettingsSlider.SettingType.Sound, effectValue);

      float ambianceValue = UISettingsSlider.GetVolumeFromSliderValue(settings.ambianceLevel / 100f);
      SetMixerVolumeLevel(UISettingsSlider.SettingType.Ambiance, ambianceValue);

      if (shouldSave)
      {
         settings.Save();
      }

      // Writes through Instance, so the singleton must already be set even though this method is
      // static.
      Instance.musicLevel = settings.musicLevel;
      Instance.ambianceLevel = settings.ambianceLevel;
   }
   public void RegisterAmbience(int id, AudioAmbienceEvent source)
   {
      if (Ambiences == null || Ambiences.ContainsKey(id))
      {
         return;
      }
      Ambiences.Add(id, source);
      // The first registration re-enables the component, which turns Update and the volume
      // handlers back on; the this and gameObject checks cover a destroyed manager.
      if (Ambiences.Count == 1 && this != null && this.gameObject != null)
      {
         this.enabled = true;
      }
   }

   public void UnRegisterAmbience(int id)
   {
      if (Ambiences == null)
      {
         return;
      }
      if (!Ambiences.ContainsKey(id))
      {
         return;
      }
      Ambiences.Remove(id);
      // With no ambiences left the component is disabled, which stops Update and, through
      // OnDisable, detaches the volume-change handlers until the next registration.
      if (Ambiences.Count == 0 && this != null && this.gameObject != null)
      {
         this.enabled = false;
      }
   }

   /// <summary>
   /// 0 and -80 are mixer decibel values, full level or the mixer floor; IsSilance treats the floor
   /// as silent.
   /// </summary>
   public void ToggleMasterVolume(bool isEnabled)
   {
      if (isEnabled)
      {
         SetMixerVolumeLevel(UISettingsSlider.SettingType.AudioMaster, 0);
      }
      else
      {
         SetMixerVolumeLevel(UISettingsSlider.SettingType.AudioMaster, -80);
      }
   }

   /// <summary>
   /// Music writes through the background group's mixer, sound and ambiance both write through the
   /// effects group's mixer, and master writes through the master group's mixer.
   /// </summary>
   public static void SetMixerVolumeLevel(UISettingsSlider.SettingType type, float volume)
   {
      switch (type)
      {
         case UISettingsSlider.SettingType.Music:
            Database.Audio.BackgroundGroup.audioMixer.SetFloat("backgroundVolume", volume);
            break;
         case UISettingsSlider.SettingType.Sound:
            Database.Audio.EffectsGroup.audioMixer.SetFloat("effectsVolume", volume);
            break;
         case UISettingsSlider.SettingType.Ambiance:
            Database.Audio.EffectsGroup.audioMixer.SetFloat("ambianceVolume", volume);
            break;
         case UISettingsSlider.SettingType.AudioMaster:
            Database.Audio.MasterGroup.audioMixer.SetFloat("masterVolume", volume);
            break;
      }
   }

   /// <summary>
   /// Gives the same parameter names SetMixerVolumeLevel writes; any other group gives an empty
   /// string.
   /// </summary>
   public static string GetVolumeParameterBySettingType(AudioGroup type)
   {
      switch (type)
      {
         case AudioGroup.Background://Music
            return "backgroundVolume";
         case AudioGroup.Effect://Sound
            return "effectsVolume";
         case AudioGroup.Ambiance:
            return "ambianceVolume";
      }
      return string.Empty;
   }

   /// <summary>
   /// Enables or disables lowpass filter
   /// </summary>
   /// <param name="state">on or off</param>
   public void EnableLowpass(bool state)
   {
      if (state)
      {
         // Near-instant 0.01 s snapshot transition.
         lowPassOn.TransitionTo(0.01f);
      }
      else
      {
         lowPassOff.TransitionTo(0.01f);
      }
   }

   public static BackgroundMusicType GetBackgroundMusicThatShouldBePlayed()
   {
      // Always Lobby, whatever the current state.
      return BackgroundMusicType.Lobby;
   }

   /// <summary>
   /// Picks the music asset by type: DungeonViewBackground cuts the old track instantly, and
   /// Loading also starts the new one at full volume. A type not listed leaves music null, which
   /// makes the looper fade out.
   /// </summary>
   public void PlayBackgroundMusic(BackgroundMusicType musicType, bool randomTime = false)
   {
      AudioData music = null;
      AudioData ambience = null;
      bool instantFadeout = false;
      bool instantFadein = false;
      if (musicType == BackgroundMusicType.Lobby)
      {
         music = _database.MenuMusic;
      }
      else if (musicType == BackgroundMusicType.DungeonViewBackground)
      {
         music = _database.DungeonViewBackground;
         instantFadeout = true;
      }
      else if (musicType == BackgroundMusicType.Loading)
      {
         music = _database.Loading;
         instantFadeout = true;
         instantFadein = true;
      }
      else if (musicType == BackgroundMusicType.CharacterBackground)
      {
         music = _database.CharacterBackground;
      }
      BackgroundMusic.PlayBackgroundMusic(music, randomTime, instantFadein: instantFadein, instantFadeout: instantFadeout);
      // ambience is never assigned in this method, so this call fades out any running ambience
      // bed.
      if (Ambience != null)
      {
         Ambience.PlayBackgroundMusic(ambience, randomTime);
      }
   }

   public void PlayBackgroundMusic(AudioData music, bool randomTime = false)
   {
      BackgroundMusic.PlayBackgroundMusic(music, randomTime);
   }

   /// <summary>
   /// Returns null when the group's mixer parameter is silent or the pool for this asset is full;
   /// otherwise it configures and starts a pooled voice.
   /// </summary>
   public AudioEvent PlayClip(int id, AudioData data, bool useWorldPosition, Vector3 position)
   {
      var mixerGroup = GetGroupByType(data.group);
      var parameter = GetVolumeParameterBySettingType(data.group);
      mixerGroup.audioMixer.GetFloat(parameter, out float currVolume);
      if (IsSilance(currVolume))
      {
         return null;
      }

      var audioEvent = GetEvent(id, data.maxVoices);
      if (!audioEvent)
      {
         return null;
      }

      // Must come before Play, because it picks the clip and the routing.
      audioEvent.SetAudioData(data);
      audioEvent.Source.Play();
      // Positioned plays copy 3D falloff settings from combatSourceTemplate; the line after the
      // branch sets spatialBlend to 1 for these and 0 otherwise.
      if (useWorldPosition)
      {
         audioEvent.transform.position = position;
         audioEvent.Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, combatSourceTemplate.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
         audioEvent.Source.SetCustomCurve(AudioSourceCurveType.ReverbZoneMix, combatSourceTemplate.GetCustomCurve(AudioSourceCurveType.ReverbZoneMix));
         audioEvent.Source.SetCustomCurve(AudioSourceCurveType.SpatialBlend, combatSourceTemplate.GetCustomCurve(AudioSourceCurveType.SpatialBlend));
         audioEvent.Source.SetCustomCurve(AudioSourceCurveType.Spread, combatSourceTemplate.GetCustomCurve(AudioSourceCurveType.Spread));
         audioEvent.Source.minDistance = combatSourceTemplate.minDistance;
         audioEvent.Source.maxDistance = combatSourceTemplate.maxDistance;
         audioEvent.Source.rolloffMode = combatSourceTemplate.rolloffMode;
      }
      audioEvent.Source.spatialBlend = useWorldPosition == false ? 0 : 1;
      return audioEvent;
   }

   /// <summary>
   /// Anything at or below -79 dB counts as silent, so the -80 floor used by ToggleMasterVolume
   /// qualifies.
   /// </summary>
   private bool IsSilance(float volume)
   {
      return volume <= -79;
   }

   public void PlayAmbience(AudioData ambience, bool randomTime = false)
   {
      Ambience.PlayBackgroundMusic(ambience, randomTime);
   }

   /// <summary>
   /// Sets up the event's own source as a looping, randomly picked clip and plays it, unless the
   /// event or its data is missing or the group parameter is silent. Routing changes only when the
   /// data has a custom mixer.
   /// </summary>
   public void PlayLobbyAmbience(AudioAmbienceEvent ambienceEvent)
   {
      if (ambienceEvent == null)
      {
         return;
      }

      if (ambienceEvent.Data == null)
      {
         return;
      }
      var mixerGroup = GetGroupByType(ambienceEvent.Data.group);
      var parameter = GetVolumeParameterBySettingType(ambienceEvent.Data.group);
      mixerGroup.audioMixer.GetFloat(parameter, out float currVolume);
      if (IsSilance(currVolume))
      {
         return;
      }

      AudioSource source = ambienceEvent.Source;
      int clipsCount = ambienceEvent.Data.clips.Count;
      if (clipsCount > 1)
      {
         source.clip = ambienceEvent.Data.clips[UnityEngine.Random.Range(0, clipsCount)];
      }
      else
      {
         source.clip = ambienceEvent.Data.clips[0];
      }

      source.loop = true;
      if (ambienceEvent.Data.customMixer != null)
      {
         source.outputAudioMixerGroup = ambienceEvent.Data.customMixer;
      }
      source.Play();
   }

   /// <summary>
   /// Builds a fresh child object holding an AudioSource that is not playing yet;
   /// AudioBackgroundLooper destroys it when it replaces or fades out the track. The clip is picked
   /// at random, with no check against the last one.
   /// </summary>
   public AudioSource CreateObject(AudioData data)
   {
      GameObject go = new GameObject()
      {
         name = data.name,
      };
      go.transform.SetParent(this.gameObject.transform);
      AudioSource source = go.AddComponent<AudioSource>();
      var count = data.clips.Count;
      if (count > 1)
      {
         source.clip = data.clips[UnityEngine.Random.Range(0, count)];
      }
      else
      {
         source.clip = data.clips[0];
      }

      if (data.customMixer == null)
      {
         source.outputAudioMixerGroup = Instance.GetGroupByType(data.group);
      }
      else
      {
         source.outputAudioMixerGroup = data.customMixer;
      }
      source.loop = data.loop;
      source.playOnAwake = false;

      return source;
   }

   public AudioMixerGroup GetGroupByType(AudioGroup groupType)
   {
      switch (groupType)
      {
         case AudioGroup.Background:
            return Database.Audio.BackgroundGroup;
         case AudioGroup.Effect:
            return Database.Audio.EffectsGroup;
         case AudioGroup.Ambiance:
            return Database.Audio.AmbianceGroup;
      }
      // Any group other than these three gives null.
      return null;
   }

   /// <summary>
   /// Destroys every pooled voice for the key and forgets the pool; an unknown key is ignored.
   /// </summary>
   public void RemoveAudioEvent(int key)
   {
      if (_audioEventDict.ContainsKey(key))
      {
         var events = _audioEventDict[key];
         for (int i = 0; i < events.Count; i++)
         {
            Destroy(events[i].gameObject);
         }
         _audioEventDict.Remove(key);
      }
   }

   /// <summary>
   /// The first request for an id always creates one voice, even if maxVoices is lower. Later
   /// requests take the first idle voice, or a music voice even while it plays, and otherwise grow
   /// the pool. Destroyed entries are skipped but still count toward the cap, so with maxVoices 5
   /// and five busy effect voices the result is null.
   /// </summary>
   private AudioEvent GetEvent(int id, int maxVoices)
   {
      List<AudioEvent> list;
      if (this._audioEventDict.TryGetValue(id, out list) == false)
      {
         list = new List<AudioEvent>();
         AudioEvent audioEvent = this.CreateAudioEvent();
         list.Add(audioEvent);
         this._audioEventDict.Add(id, list);
         return audioEvent;
      }
      foreach (AudioEvent nextEvent in list)
      {
         if (nextEvent != null && (nextEvent.IsBusy == false || nextEvent.IsMusic))
            return nextEvent;
      }
      if (list.Count < maxVoices)
      {
         AudioEvent createEvent = this.CreateAudioEvent();
         this._audioEventDict[id].Add(createEvent);
         return createEvent;
      }
      return null;
   }

   private AudioEvent CreateAudioEvent()
   {
      return Instantiate(audioEventTemplate, this.transform);
   }
}
