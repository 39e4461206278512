/*
 * Asset holding one tile's look and sound: camera field of view, sun intensity, three ambient
 * colors, audio clips and the delay before its background loop starts. SetRenderColors copies the
 * ambient colors straight into RenderSettings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WorldChunk", menuName = "Scriptable objects/World/Chunk", order = 0)]
public class WorldTileSettings : ScriptableObject
{
    public AudioData introClip;
    public AudioData backgroundLoop;
    public AudioData ambienceLoop;
    public int fieldOfView;
    public float directionalLightIntensity;
    /// <summary>
    /// ColorUsage(false, true) hides alpha in the picker and allows HDR values.
    /// </summary>
    [ColorUsage(false, true)] public Color SkyColorHdr;
    [ColorUsage(false, true)] public Color EquatorColorHdr;
    [ColorUsage(false, true)] public Color GrounColorHdr;
    public float introDelay = 4;

    public void SetRenderColors()
    {
        RenderSettings.ambientSkyColor = SkyColorHdr;
        RenderSettings.ambientEquatorColor = EquatorColorHdr;
        RenderSettings.ambientGroundColor = GrounColorHdr;
    }
}
