// Stand-in for the engine's UnityEngine.EventSystems.EventSystem: only the type that event data is made for; no
// input is read.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
