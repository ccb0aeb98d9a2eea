using System;
using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Class for creating a serializable enum with which you can have a custom editor.
    /// Example and further explanations at: http://anisopteragames.com/how-to-serialize-enums-in-unity/
    /// </summary>
    public abstract class SerializableEnumDummy {}
    /// <summary>
    /// The enum is stored by name, so reordering or renumbering members keeps saved data, but
    /// renaming one makes Parse throw.
    /// </summary>
    [Serializable]
    public abstract class SerializableEnum<T> : SerializableEnumDummy where T : struct, IConvertible
    {
        [SerializeField] private string enumValueString;

        private bool enumValueParsed;
        private T enumValue;
        public T Value
        {
            get
            {
                // Parsed lazily once; an empty stored name gives the enum's default value.
                if (!enumValueParsed && !string.IsNullOrEmpty(enumValueString))
                {
                    enumValue = (T)Enum.Parse(typeof(T), enumValueString);
                    enumValueParsed = true;
                }
                return enumValue;
            }
            // Setting updates both the cached value and the serialized name.
            set
            {
                enumValue = value;
                enumValueString = value.ToString();
                enumValueParsed = true;
            }
        }
    }

    
}
