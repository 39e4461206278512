// Stand-in for Unity's UnityEngine.Rigidbody: marks the colliders of its object and children as moving ones, whose
// overlaps with triggers raise OnTriggerEnter/OnTriggerExit (see Physics); nothing falls or collides.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
