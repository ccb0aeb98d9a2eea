// Stand-in for the engine's UnityEngine.UI.Slider: the value is kept within minValue..maxValue, as in the engine. The
// code adds no listener to the slider's change event, so it has none here.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;

        /// <summary>Changing a bound clamps the current value to the new range.</summary>
        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            Set(input, true);
        }

        /// <summary>sendCallback would choose whether the change event fires; there is no listener to call.</summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue);
        }
    }
}
