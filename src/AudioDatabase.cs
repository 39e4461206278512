/*
 * Asset gathering mixer groups and the AudioData entries the game plays by name: music, ambience,
 * UI, footstep and prop sounds. AudioManager reads its groups to route sources and to set exposed
 * volume parameters. The two helper methods map a surface or prop type onto one of these entries
 * and play it.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Audio database", menuName = "Scriptable objects/Database/Audio", order = 1)]
public class AudioDatabase : ScriptableObject
{
   /// <summary>
   /// GetGroupByType returns the first three groups, one per AudioGroup; MasterGroup is used only
   /// for the masterVolume parameter.
   /// </summary>
   public AudioMixerGroup BackgroundGroup;
   public AudioMixerGroup EffectsGroup;
   public AudioMixerGroup AmbianceGroup;
   public AudioMixerGroup MasterGroup;
   //UI
   public AudioData UIClick;

   //Music
   public AudioData MenuMusic;
   public AudioData Loading;
   public AudioData CharacterBackground;
   public AudioData DungeonViewBackground;
   //UI
   public AudioData UINode;
   //ambience
   public AudioData DesertAmbiance;
   public AudioData DesertLavaAmbiance;
   //combat
   public AudioData FootWater;
   public AudioData FootSand;
   public AudioData FootGrass;
   public AudioData FootWood;
   public AudioData FootConcrete;

   public AudioData PropBarrel;
   public AudioData PropBox;
   public AudioData PropSkull;
   public AudioData PropVase;
   public AudioData PropStone;
   public AudioData DungeonPlayFly;
   public AudioData BossExplode;
   public AudioData DungeonGateOpen;

   public float PropCollisionSoundMaxDistance = 5f;

   /// <summary>
   /// Reads the entries through Database.Audio rather than this instance and plays them with
   /// Play(), which makes them 2D; surface types not listed play nothing.
   /// </summary>
   public void PlaySurfaceSound(NavMeshAgentBehaviour.WorldSurfaceType typeOfSurace, Vector3 position)
   {
      switch (typeOfSurace)
      {
         case NavMeshAgentBehaviour.WorldSurfaceType.Water:
            Database.Audio.FootWater.Play();
            break;
         case NavMeshAgentBehaviour.WorldSurfaceType.Sand:
            Database.Audio.FootSand.Play();
            break;
         case NavMeshAgentBehaviour.WorldSurfaceType.Grass:
            Database.Audio.FootGrass.Play();
            break;
         case NavMeshAgentBehaviour.WorldSurfaceType.Wood:
            Database.Audio.FootWood.Play();
            break;
         case NavMeshAgentBehaviour.WorldSurfaceType.Concrete:
            Database.Audio.FootConcrete.Play();
            break;
      }
   }

   /// <summary>
   /// The null-conditional calls skip any prop entry left unassigned.
   /// </summary>
   public void PlayPropSound(Prop.WorldPropType propType)
   {
      switch (propType)
      {
         case Prop.WorldPropType.barrel:
            Database.Audio.PropBarrel?.Play();
            break;
         case Prop.WorldPropType.box:
            Database.Audio.PropBox?.Play();
            break;
         case Prop.WorldPropType.skull:
            Database.Audio.PropSkull?.Play();
            break;
         case Prop.WorldPropType.stone:
            Database.Audio.PropStone?.Play();
            break;
         case Prop.WorldPropType.vase:
            Database.Audio.PropVase?.Play();
            break;
      }
   }
}
