// Stand-in for the engine's UnityEngine.UI.Mask: its graphic is the object's own Graphic; nothing is clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        public Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }
    }
}
