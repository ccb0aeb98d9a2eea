// Stand-in for the engine's UnityEngine.Animator: a parameter store keyed by name hash. No animation runs, so a
// parameter reads back what was last set (0 / false when never set).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The CRC-32 of the UTF-8 name, as the engine computes it: the same name gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetFloat(int id, float value) { m_Floats[id] = value; }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        /// <summary>A trigger is a bool parameter that the state machine would reset when it fires.</summary>
        public void SetTrigger(int id) { m_Bools[id] = true; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }
    }
}
