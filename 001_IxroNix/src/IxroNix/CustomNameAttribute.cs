using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Shows a serialized field in the inspector under another label; the drawing is done by a
    /// property drawer keyed to this type.
    /// </summary>
    public class CustomNameAttribute : PropertyAttribute
    {
        public readonly string name;

        public CustomNameAttribute(string name)
        {
            this.name = name;
        }
    }
}
