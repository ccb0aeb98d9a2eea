// Stand-in for the engine's UnityEngine.EventSystems.EventTriggerType (the values the code names, with the
// engine's numbers).
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }
}
