using UnityEngine.UI;

namespace IxroNix
{
    /// <summary>
    /// Text for labels that seldom change; the modals and map points hold their labels as these.
    /// </summary>
    public class UIStaticText : Text
    {
    }
}
