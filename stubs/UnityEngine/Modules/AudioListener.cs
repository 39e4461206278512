// Stand-in for Unity's UnityEngine.AudioListener: marks where sound is heard (nothing is heard).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
