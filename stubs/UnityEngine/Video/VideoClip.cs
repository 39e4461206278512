// Stand-in for Unity's UnityEngine.Video.VideoClip: a blank clip that has only its name.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }
}
