// Stand-in for the engine's UnityEngine.Serialization namespace: four scripts import it, none uses
// a member; the namespace needs one type to exist.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
