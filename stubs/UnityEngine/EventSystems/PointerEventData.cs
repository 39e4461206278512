// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: the pointer event handed to the
// pointer handlers; the game reads none of its data.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
