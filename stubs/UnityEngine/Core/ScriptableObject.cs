// Stand-in for Unity's UnityEngine.ScriptableObject: a data object outside the scene; Awake and OnEnable run when it
// is loaded.

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
