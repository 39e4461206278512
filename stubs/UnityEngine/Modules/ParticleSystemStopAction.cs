// Stand-in for Unity's UnityEngine.ParticleSystemStopAction: what a particle system does once it has stopped.
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }
}
